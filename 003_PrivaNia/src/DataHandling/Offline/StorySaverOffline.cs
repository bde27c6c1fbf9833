using System;
using System.IO;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;
using SFB;
using UnityEngine;

namespace PrivaNia.DataHandling.Offline
{
	/// <summary>
	/// Keeps users in a local database; the logged credential is static, so it is shared by every
	/// instance and by the savers built afterwards.
	/// </summary>
	public class AuthenticatorOffline : IAuthenticator
	{
		public static string LoggedUserCredential { get; private set; }

		private UserDatabaseController userDatabaseController = null;

		public AuthenticatorOffline()
		{
			userDatabaseController = new UserDatabaseController();
		}

		public void Register(string name, Action<Communication.Responses.UserRegisterResponse> output, Action<Exception> errorOutput)
		{
			// The generated name code doubles as the credential and later as the login key.
			var userCreated = userDatabaseController.CreateUser(name, out int code, out string nameCode);

			if (userCreated)
			{
				var response = new Communication.Responses.UserRegisterResponse();
				response.success = true;
				response.message = null;
				response.register = new Register();
				response.register.name = name;
				response.register.code = code;
				response.register.name_code = nameCode;
				response.register.id = 0; // This data is not used in offline mode
				response.register.access_token = null; // This data is not used in offline mode
				response.register.credential = nameCode;
				

				// Set only after the user is created, so a failed register leaves the previous
				// credential in place.
				LoggedUserCredential = nameCode;

				output?.Invoke(response);
			}
			else
			{
				// A failure is reported with a null exception, so handlers must not dereference
				// it.
				errorOutput?.Invoke(null);
			}
		}

		public void Login(string nameCode, Action<Communication.Responses.UserLoginResponse> output, Action<string> errorCodeOutput, Action<Exception> errorOutput)
		{
			var userExists = userDatabaseController.UserExists(nameCode, out string name);

			if (userExists)
			{
				var response = new Communication.Responses.UserLoginResponse();
				response.success = true;
				response.message = null;
				response.login = new Login();
				response.login.name = name;
				response.login.token = null; // This data is not used in offline mode

				// A failed login does not clear an earlier credential.
				LoggedUserCredential = nameCode;

				output?.Invoke(response);
			}
			else
			{
				// Unknown users go to errorCodeOutput with a null code, never to errorOutput.
				errorCodeOutput?.Invoke(null);
			}
		}
	}

	public class ContentExporterOffline : OfflineDataHandler, IContentExporter
	{
		/// <summary>
		/// A throwaway MonoBehaviour exists only so a coroutine can run the audio load.
		/// </summary>
		private class ClipRequester : MonoBehaviour
		{
			public System.Collections.IEnumerator GetClip(string clipPath, AudioType audioType, Action<AudioClip> onRetrieved)
			{
				AudioClip audioClip = null;
				var request = UnityEngine.Networking.UnityWebRequestMultimedia.GetAudioClip(clipPath, audioType);

				yield return request.SendWebRequest();
				
				// Only network errors are checked; on them the callback still runs, with a null
				// clip.
				if (!request.isNetworkError)
					audioClip = UnityEngine.Networking.DownloadHandlerAudioClip.GetContent(request);
				
				onRetrieved?.Invoke(audioClip);
			}
		}
		
		private const string StandaloneFolderName = "Standalone";
		/// <summary>
		/// Folder names for the three story parts, in order; exports index this by part, so more
		/// than three parts would overrun it.
		/// </summary>
		private readonly string[] storyPartsNames = new string[]
		{
			"1 - Aquí comienza",
			"2 - Algo sucede",
			"3 - Aquí termina"
		};

		public ContentExporterOffline(string userName) : base(userName) { }

		private void WriteTextFile(string text, string savePath, string fileName)
		{
			if (!Directory.Exists(savePath))
				Directory.CreateDirectory(savePath);

			var filePath = Path.Combine(savePath, fileName + ".txt");

			File.WriteAllText(filePath, text);
		}

		private void WriteBinaryFile(byte[] file, string savePath, string fileName, string extension)
		{
			if (!Directory.Exists(savePath))
				Directory.CreateDirectory(savePath);

			var filePath = Path.Combine(savePath, fileName + "." + extension);

			File.WriteAllBytes(filePath, file);
		}

		private byte[] GetImageFileFromStreamingAssets(string textureName, string subPath, string extension)
		{
			byte[] result = null;
			var sourcePath = Path.Combine(Application.streamingAssetsPath, StandaloneFolderName, subPath, textureName + "." + extension);

			Debug.Log(sourcePath);

			if (File.Exists(sourcePath))
				result = File.ReadAllBytes(sourcePath);

			return result;
		}

		private void GetAudioClipFromStreamingAssets(string clipName, string subPath, AudioType audioType, Action<AudioClip> onRetrieved)
		{
			// The file extension comes from the enum name in lower case, so WAV looks for ".wav".
			var sourcePath = Path.Combine(Application.streamingAssetsPath, StandaloneFolderName, subPath, clipName + "." + audioType.ToString().ToLower());

			Debug.Log(sourcePath);

			if (File.Exists(sourcePath))
			{
				var gameObject = new GameObject("Clip Requester");
				var clipRequester = gameObject.AddComponent<ClipRequester>();

				// The helper object is destroyed only after the callback has run.
				clipRequester.StartCoroutine(clipRequester.GetClip(sourcePath, audioType, clip =>
				{
					Debug.Log(clip.length);
					onRetrieved?.Invoke(clip);
					UnityEngine.Object.Destroy(clipRequester.gameObject);
				}));
			}
			else
			{
				onRetrieved?.Invoke(null);
			}
		}

		/// <summary>
		/// Starts scenario, music and element lookups at once; whichever finishes last calls
		/// onAllContentFetched, which relies on every callback running on one thread.
		/// </summary>
		private void GetContentForStage(Phase phase, Action<ScenarioItemData, System.Collections.Generic.List<StageElement>, StageMusic> onAllContentFetched)
		{
			ScenarioItemData scenarioItem = null;
			var stageElements = new System.Collections.Generic.List<StageElement>();
			StageMusic stageMusic = null;
			
			DatabaseTranslationManager.Instance.GetScenario(phase.stage.id, scenario =>
			{
				scenarioItem = scenario.item;

				// With no assets the count check is met at zero, so scenario and music alone are
				// enough to finish.
				if (stageMusic != null && stageElements.Count == phase.assets.Length)
					onAllContentFetched?.Invoke(scenarioItem, stageElements, stageMusic);
			});

			DatabaseTranslationManager.Instance.GetMusic(phase.music_asset_id, music =>
			{
				stageMusic = new StageMusic { contentObject = music };

				if (scenarioItem != null && stageElements.Count == phase.assets.Length)
					onAllContentFetched?.Invoke(scenarioItem, stageElements, stageMusic);
			});

			for (var j = 0; j < phase.assets.Length; j++)
			{
				DatabaseTranslationManager.Instance.GetElement(phase.assets[j].asset_id, element =>
				{
					stageElements.Add(new StageElement { contentObject = element });

					if (scenarioItem != null && stageMusic != null && stageElements.Count == phase.assets.Length)
						onAllContentFetched?.Invoke(scenarioItem, stageElements, stageMusic);
				});
			}
		}

		private void SaveContent(string exportPath, ScenarioItemData[] scenarios, System.Collections.Generic.List<StageElement>[] elementsPerStage, StageMusic[] music)
		{
			try
			{
				for (var i = 0; i < storyPartsNames.Length; i++)
				{
					var storyPartPath = Path.Combine(exportPath, storyPartsNames[i]);
					var scenarioPath = Path.Combine(storyPartPath, "Escenario");
					var elementsPath = Path.Combine(storyPartPath, "Objetos");
					var audioPath = Path.Combine(storyPartPath, "Ambiente sonoro");
					
					Directory.CreateDirectory(storyPartPath);
					Directory.CreateDirectory(scenarioPath);
					Directory.CreateDirectory(elementsPath);
					Directory.CreateDirectory(audioPath);

					// Expects an entry for every part, filled in by phase order; a missing one
					// throws and the catch below ends the export.
					var scenarioTextureName = scenarios[i].thumbnailSprite.texture.name;
					var scenarioFile = GetImageFileFromStreamingAssets(scenarioTextureName, "scenarios", "png");

					if (scenarioFile == null)
						throw new FileNotFoundException($"The scenario image named '{scenarioTextureName}' was not found in streaming assets.");

					WriteBinaryFile(scenarioFile, scenarioPath, scenarios[i].name, "png");

					var stageMusic = music[i].contentObject.content;
					var musicClipName = stageMusic.audioClip.name;

					// The clip arrives later through a coroutine, so a throw inside this callback
					// escapes the surrounding try and is not logged as an export failure.
					GetAudioClipFromStreamingAssets(musicClipName, "audio", AudioType.WAV, musicClip =>
					{
						if (musicClip == null)
							throw new FileNotFoundException($"The ambient sound named '{musicClipName}' was not found in streaming assets.");

						SavWav.Save(Path.Combine(audioPath, stageMusic.name), musicClip);
					});

					foreach (var element in elementsPerStage[i])
					{
						var elementName = element.ObjectName;
						// Each element gets its own folder named after it, holding its image and
						// sound.
						var elementPath = Path.Combine(elementsPath, elementName);
						var elementTextureName = element.contentObject.content.fullSprite.texture.name;
						var elementFile = GetImageFileFromStreamingAssets(elementTextureName, "elements/images", "png");

						if (elementFile == null)
							throw new FileNotFoundException($"The element image named '{elementTextureName}' was not found in streaming assets.");

						WriteBinaryFile(elementFile, elementPath, elementName, "png");

						var elementClipName = element.contentObject.content.sound.name;

						GetAudioClipFromStreamingAssets(elementClipName, "elements/sounds", AudioType.WAV, elementClip =>
						{
							if (elementClip == null)
								throw new FileNotFoundException($"The element sound named '{elementClipName}' was not found in streaming assets.");

							SavWav.Save(Path.Combine(elementPath, elementName), elementClip);
						});
					}
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("Could not export the files: " + ex.Message);
			}
		}

		public void ExportStoryContent(int storyId)
		{
			try
			{
				var storyFolderName = string.Format(StoryFolderNameFormat, storyId.ToString());
				var mainPath = Path.Combine(baseSavePath, storyFolderName);
				var storyData = reader.ReadJson(mainPath, StoryFileName);
				var story = JsonUtility.FromJson<Story>(storyData);
				
				var suggestedName = $"{story.name} - Elementos de la historia";
				var exportPath = StandaloneFileBrowser.SaveFilePanel("Guardar elementos de la historia", string.Empty, suggestedName, string.Empty);

				if (!string.IsNullOrEmpty(exportPath))
				{
					// The phase folders found here decide how many parts are expected.
					var phaseDirectories = System.IO.Directory.GetDirectories(mainPath, "phase*", System.IO.SearchOption.TopDirectoryOnly);
					var scenarios = new ScenarioItemData[phaseDirectories.Length];
					var elementsPerStage = new System.Collections.Generic.List<StageElement>[phaseDirectories.Length];
					var stagesMusic = new StageMusic[phaseDirectories.Length];
					var phaseContentRetrievedCount = 0;

					for (var i = 0; i < phaseDirectories.Length; i++)
					{
						var phaseData = reader.ReadJson(phaseDirectories[i], PhaseFileName);
						var phase = JsonUtility.FromJson<Phase>(phaseData);

						GetContentForStage(phase, (scenario, elements, music) =>
						{
							// The count rises once per phase, and saving starts only after the
							// last phase reports in.
							phaseContentRetrievedCount++;
							// Results are placed by phase.order rather than by folder order,
							// because lookups can finish in any order.
							scenarios[phase.order] = scenario;
							elementsPerStage[phase.order] = elements;
							stagesMusic[phase.order] = music;

							if (phaseContentRetrievedCount == phaseDirectories.Length)
							{
								SaveContent(exportPath, scenarios, elementsPerStage, stagesMusic);
								// Fetched assets are released only after SaveContent has returned.
								DatabaseTranslationManager.Instance.ReleaseUnusedFetchedAssets();
								Application.OpenURL(exportPath);
							}
						});
					}
				}
			}
			catch (Exception ex)
			{
				Debug.LogError(ex.Message);
			}
		}

		public void ExportStoryText(int storyId)
		{
			try
			{
				var storyFolderName = string.Format(StoryFolderNameFormat, storyId.ToString());
				var mainPath = Path.Combine(baseSavePath, storyFolderName);
				var storyData = reader.ReadJson(mainPath, StoryFileName);
				var story = JsonUtility.FromJson<Story>(storyData);
				
				var suggestedName = $"{story.name} - Historia";
				var exportPath = StandaloneFileBrowser.SaveFilePanel("Guardar historia", string.Empty, suggestedName, string.Empty);

				if (!string.IsNullOrEmpty(exportPath))
				{
					var phaseDirectories = System.IO.Directory.GetDirectories(mainPath, "phase*", System.IO.SearchOption.TopDirectoryOnly);
					
					// The folder listing order is what gets matched to storyPartsNames here, not
					// phase.order.
					for (var i = 0; i < phaseDirectories.Length; i++)
					{
						var storyPartPath = Path.Combine(exportPath, storyPartsNames[i]);
						
						Directory.CreateDirectory(storyPartPath);

						var phaseData = reader.ReadJson(phaseDirectories[i], PhaseFileName);
						var phase = JsonUtility.FromJson<Phase>(phaseData);
						// Only the first image of each phase is exported; its file_url is read as
						// a local path.
						var imageFile = System.IO.File.ReadAllBytes(phase.images[0].file_url);

						WriteTextFile(phase.text, storyPartPath, "Texto");
						WriteBinaryFile(imageFile, storyPartPath, "Captura", "png");
					}

					Application.OpenURL(exportPath);
				}
			}
			catch (Exception ex)
			{
				Debug.LogError(ex.Message);
			}
		}
		
		public void ExportCharacterSheets(int storyId)
		{
			try
			{
				var storyFolderName = string.Format(StoryFolderNameFormat, storyId.ToString());
				var mainPath = Path.Combine(baseSavePath, storyFolderName);
				var storyData = reader.ReadJson(mainPath, StoryFileName);
				var story = JsonUtility.FromJson<Story>(storyData);
				
				var suggestedName = $"{story.name} - Fichas de personajes";
				var exportPath = StandaloneFileBrowser.SaveFilePanel("Guardar personajes", string.Empty, suggestedName, string.Empty);

				if (!string.IsNullOrEmpty(exportPath))
				{
					var characters = story.story_characters;

					for (var i = 0; i < characters.Count; i++)
					{
						// The slot index leads the folder name, so folders sort by slot, for
						// example "2 - Ana".
						var characterName = $"{characters[i].slot_index.ToString()} - {characters[i].name}";
						var characterPath = Path.Combine(exportPath, characterName);
					
						Directory.CreateDirectory(characterPath);
					
						var template = new System.Text.StringBuilder();
						var imageFile = File.ReadAllBytes(characters[i].thumb_url);

						template.AppendLine("Ficha de personaje");
						template.AppendLine();
						template.AppendLine("- Nombre: " + characters[i].name);
						template.AppendLine("- Edad: " + characters[i].age);
						template.AppendLine("- Lo que le gusta: " + characters[i].likes);
						template.AppendLine("- Lo que no le gusta: " + characters[i].dislikes);
						template.AppendLine("- Otras características: " + characters[i].other);

						WriteTextFile(template.ToString(), characterPath, "Ficha de personaje");
						WriteBinaryFile(imageFile, characterPath, characters[i].name, "png");
					}

					Application.OpenURL(exportPath);
				}
			}
			catch (Exception ex)
			{
				Debug.LogError(ex.Message);
			}
		}
		
		public bool ExportCharacterImage(byte[] encodedPng, string fileName)
		{
			// If the panel is cancelled, the write with an empty path throws, and the result is
			// false.
			var savePath = StandaloneFileBrowser.SaveFilePanel("Guardar imagen", string.Empty, fileName, "png");

			try
			{
				File.WriteAllBytes(savePath, encodedPng);
				Application.OpenURL(savePath);
			}
			catch
			{
				return false;
			}

			return true;
		}
	}
}
