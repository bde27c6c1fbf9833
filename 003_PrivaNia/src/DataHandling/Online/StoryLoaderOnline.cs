/*
 * Implements the same interfaces online by delegating each call to the ServerCommunicationManager
 * singleton, and builds export URLs for the platform URL opener. Responses that carry a success
 * flag are unwrapped: the payload goes to output when success is true, while a false flag and an
 * exception both go to the parameterless errorOutput, dropping the detail. Server calls that
 * report completion with no response object simply run output.
 */
using System;
using System.Collections.Generic;
using PrivaNia.Common;
using PrivaNia.Communication;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Responses;

namespace PrivaNia.DataHandling.Online
{
	/// <summary>
	/// Passes register and login straight to the server manager with the caller's callbacks, so
	/// errors keep their Exception and error-code details, unlike the loader and saver below.
	/// </summary>
	public class AuthenticatorOnline : IAuthenticator
	{
		public void Register(string name, Action<UserRegisterResponse> output, Action<Exception> errorOutput)
		{
			Singleton<ServerCommunicationManager>.Instance.Register(name, output, errorOutput);
		}

		public void Login(string nameCode, Action<UserLoginResponse> output, Action<string> errorCodeOutput, Action<Exception> errorOutput)
		{
			Singleton<ServerCommunicationManager>.Instance.Login(nameCode, output, errorCodeOutput, errorOutput);
		}
	}

	/// <summary>
	/// Each export is a URL made of the base path, a resource path with the id filled in and an
	/// export suffix, handed to the opener from UrlOpenerCreator.
	/// </summary>
	public class ContentExporterOnline : IContentExporter
	{
		private IUrlOpener urlOpener = null;

		public ContentExporterOnline()
		{
			urlOpener = UrlOpenerCreator.Create();
		}

		public void ExportStoryContent(int storyId)
		{
			// E.g. story 12 gives the base path, then storyUrl formatted with "12", then zipUrl;
			// the text export uses the same resource with pdfUrl.
			var url = Endpoints.GetBasePath() + string.Format(Endpoints.Stories.storyUrl, storyId.ToString()) + Endpoints.Exports.zipUrl;

			urlOpener.OpenUrl(url);
		}

		public void ExportStoryText(int storyId)
		{
			var url = Endpoints.GetBasePath() + string.Format(Endpoints.Stories.storyUrl, storyId.ToString()) + Endpoints.Exports.pdfUrl;

			urlOpener.OpenUrl(url);
		}

		public void ExportCharacterSheets(int storyId)
		{
			// Character sheets use storyCharacterUrl, filled with the story id rather than a
			// character id.
			var url = Endpoints.GetBasePath() + string.Format(Endpoints.StoryCharacters.storyCharacterUrl, storyId.ToString()) + Endpoints.Exports.pdfUrl;

			urlOpener.OpenUrl(url);
		}

		public bool ExportCharacterImage(byte[] encodedPng, string fileName)
		{
			return true;
		}
	}

	/// <summary>
	/// All three getters follow the unwrap pattern; only the response field passed on differs.
	/// </summary>
	public class StoryLoaderOnline : IStoryLoader
	{
		public void GetStories(Action<List<Story>> output, Action errorOutput)
		{
			Singleton<ServerCommunicationManager>.Instance.GetStories(response =>
			{
				if (response.success)
					output?.Invoke(response.stories);
				else
					errorOutput?.Invoke();
			}, exception =>
			{
				errorOutput?.Invoke();
			});
		}
		
		public void GetPhase(int phaseId, Action<Phase> output, Action errorOutput)
		{
			Singleton<ServerCommunicationManager>.Instance.GetPhase(phaseId, response =>
			{
				if (response.success)
					output?.Invoke(response.phase);
				else
					errorOutput?.Invoke();
			}, exception =>
			{
				errorOutput?.Invoke();
			});
		}

		public void GetActivity(int activityId, Action<Activity> output, Action errorOutput)
		{
			Singleton<ServerCommunicationManager>.Instance.GetActivity(activityId, response =>
			{
				if (response.success)
					output?.Invoke(response.activity);
				else
					errorOutput?.Invoke();
			}, exception =>
			{
				errorOutput?.Invoke();
			});
		}
	}

	/// <summary>
	/// Calls that return a record read it from a response field named per call: story, phase,
	/// phase_image, asset or story_character.
	/// </summary>
	public class StorySaverOnline : IStorySaver
	{
		public void SaveStory(string storyName, int activityId, Action<Story> output, Action errorOutput)
		{
			Singleton<ServerCommunicationManager>.Instance.PostStory(storyName, activityId, response =>
			{
				if (response.success)
					output?.Invoke(response.story);
				else
					errorOutput?.Invoke();
			}, exception =>
			{
				errorOutput?.Invoke();
			});
		}
		
		public void UpdateStory(int storyId, string newName, Action output, Action errorOutput)
		{
			// PutStory reports completion without a response object, so there is no success flag
			// to check.
			Singleton<ServerCommunicationManager>.Instance.PutStory(storyId, newName, () =>
			{
				output?.Invoke();
			}, exception =>
			{
				errorOutput?.Invoke();
			});
		}

		public void DeleteStory(int storyId, Action output, Action errorOutput)
		{
			Singleton<ServerCommunicationManager>.Instance.DeleteStory(storyId, () =>
			{
				output?.Invoke();
			}, exception =>
			{
				errorOutput?.Invoke();
			});
		}

		public void SavePhase(Communication.Requests.PhaseRequest phaseRequest, Action<Phase> output, Action errorOutput)
		{
			Singleton<ServerCommunicationManager>.Instance.PostPhase(phaseRequest, response =>
			{
				if (response.success)
					output?.Invoke(response.phase);
				else
					errorOutput?.Invoke();
			}, exception =>
			{
				errorOutput?.Invoke();
			});
		}

		public void UpdatePhase(int phaseId, Communication.Requests.PhaseRequest phaseRequest, Action<Phase> output, Action errorOutput)
		{
			Singleton<ServerCommunicationManager>.Instance.PutPhase(phaseId, phaseRequest, response =>
			{
				if (response.success)
					output?.Invoke(response.phase);
				else
					errorOutput?.Invoke();
			}, exception =>
			{
				errorOutput?.Invoke();
			});
		}

		public void SavePhaseImage(int storyId, int phaseId, byte[] image,string fileName, Action<PhaseImage> output, Action errorOutput)
		{
			Singleton<ServerCommunicationManager>.Instance.PostPhaseImage(phaseId, image, fileName, response =>
			{
				if (response.success)
					output?.Invoke(response.phase_image);
				else
					errorOutput?.Invoke();
			}, exception =>
			{
				errorOutput?.Invoke();
			});
		}

		public void UpdatePhaseImage(int phaseImageId, int storyId, int phaseId, byte[] image, string fileName, Action<PhaseImage> output, Action errorOutput)
		{
			Singleton<ServerCommunicationManager>.Instance.PutPhaseImage(phaseImageId, phaseId, image, fileName, response =>
			{
				// The updated image is read from the asset field of the response, not phase_image
				// as in SavePhaseImage.
				if (response.success)
					output?.Invoke(response.asset);
				else
					errorOutput?.Invoke();
			}, exception =>
			{
				errorOutput?.Invoke();
			});
		}

		public void SaveStoryCharacter(Communication.Requests.StoryCharacterRequest storyCharacterRequest, int storyId, Action<StoryCharacter> output, Action errorOutput)
		{
			Singleton<ServerCommunicationManager>.Instance.PostStoryCharacter(storyCharacterRequest, storyId, response =>
			{
				if (response.success)
					output?.Invoke(response.story_character);
				else
					errorOutput?.Invoke();
			}, exception =>
			{
				errorOutput?.Invoke();
			});
		}

		public void UpdateStoryCharacter(int characterId, Communication.Requests.StoryCharacterRequest storyCharacterRequest, int storyId, Action output, Action errorOutput)
		{
			Singleton<ServerCommunicationManager>.Instance.PutStoryCharacter(characterId, storyCharacterRequest, storyId, () =>
			{
				output?.Invoke();
			}, exception =>
			{
				errorOutput?.Invoke();
			});
		}

		public void DeleteStoryCharacter(int characterId, int storyId, Action output, Action errorOutput)
		{
			Singleton<ServerCommunicationManager>.Instance.DeleteStoryCharacter(characterId, () =>
			{
				output?.Invoke();
			}, exception =>
			{
				errorOutput?.Invoke();
			});
		}

		public void SaveStoryObjective(int storyId, int objectiveId, Action output, Action errorOutput)
		{
			// Success carries no payload here; only the flag chooses between output and
			// errorOutput.
			Singleton<ServerCommunicationManager>.Instance.PostStoryObjective(storyId, objectiveId, response =>
			{
				if (response.success)
					output?.Invoke();
				else
					errorOutput?.Invoke();
			}, exception =>
			{
				errorOutput?.Invoke();
			});
		}
	}
}
