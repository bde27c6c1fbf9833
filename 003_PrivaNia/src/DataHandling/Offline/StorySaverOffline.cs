/*
 * Holds the offline side of the data layer: a local login that records the user's name code, an
 * exporter that copies a story's text, images, sounds and character sheets into folders the user
 * picks, and a saver that keeps stories as JSON files. The static LoggedUserCredential set by
 * register or login is what DataSavingUtility passes as the user name, so it picks the saver's
 * root folder. The saver treats story.json as an aggregate: every phase, character and objective
 * write is followed by an upsert into it, and new ids come from PlayerPrefs counters. The exporter
 * reads that same layout back, placing each phase by its order field.
 */
using System;
using System.IO;
using PrivaNia.Communication;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;
using SFB;
using UnityEngine;

namespace PrivaNia.DataHandling.Offline
{
	/// <summary>
	/// Checks users against the local UserDatabaseController; a successful register or login stores
	/// the name code in the static LoggedUserCredential, which outlives this instance.
	/// </summary>
	public class AuthenticatorOffline : IAuthenticator
	{
		/// <summary>
		/// Static, so every instance and caller sees the last user who registered or logged in; it
		/// stays null until the first success.
		/// </summary>
		public static string LoggedUserCredential { get; private set; }

		private UserDatabaseController userDatabaseController = null;

		public AuthenticatorOffline()
		{
			userDatabaseController = new UserDatabaseController();
		}

		/// <summary>
		/// On success the generated name code is returned as both name_code and credential and kept
		/// as the logged user, so registering also logs the new user in. When CreateUser reports
		/// false only errorOutput runs and the logged user is unchanged.
		/// </summary>
		public void Register(string name, Action<Communication.Responses.UserRegisterResponse> output, Action<Exception> errorOutput)
		{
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
				

				LoggedUserCredential = nameCode;

				output?.Invoke(response);
			}
			else
			{
				errorOutput?.Invoke(null);
			}
		}

		/// <summary>
		/// A known name code returns the stored name and becomes the logged user; an unknown one
		/// goes to errorCodeOutput and leaves LoggedUserCredential as it was.
		/// </summary>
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

				LoggedUserCredential = nameCode;

				output?.Invoke(response);
			}
			else
			{
				errorCodeOutput?.Invoke(null);
			}
		}
	}

	/// <summary>
	/// Exports a locally saved story into folders chosen through a native save dialog. Story and
	/// phase data come from the JSON layout the saver writes, while scenario and element images and
	/// sounds are copied from StreamingAssets, found by the texture or clip name of assets fetched
	/// through DatabaseTranslationManager.
	/// </summary>
	public class ContentExporterOffline : OfflineDataHandler, IContentExporter
	{
		/// <summary>
		/// Throwaway MonoBehaviour that exists so a coroutine can run; each audio load gets its own
		/// GameObject, destroyed once the clip is handed over.
		/// </summary>
		private class ClipRequester : MonoBehaviour
		{
			/// <summary>
			/// Loads a clip through UnityWebRequest from a local file path, waits for the request,
			/// disposes it, and passes the decoded clip, or null on a network error, to
			/// onRetrieved.
			/// </summary>
			public System.Collections.IEnumerator GetClip(string clipPath, AudioType audioType, Action<AudioClip> onRetrieved)
			{
				AudioClip audioClip = null;
				var request = UnityEngine.Networking.UnityWebRequestMultimedia.GetAudioClip(clipPath, audioType);

				yield return request.SendWebRequest();
				
				if (!request.isNetworkError)
					audioClip = UnityEngine.Networking.DownloadHandlerAudioClip.GetContent(request);
				request.Dispose();
				
				onRetrieved?.Invoke(audioClip);
			}
		}
		
		/// <summary>
		/// Subfolder of StreamingAssets with the source media, e.g. scenario images are read from
		/// StreamingAssets/Standalone/scenarios/&lt;texture&gt;.png.
		/// </summary>
		private const string StandaloneFolderName = "Standalone";
		/// <summary>
		/// Folder names of the three export parts; a phase is exported into the entry whose index
		/// equals its order, so order 0 fills the first one.
		/// </summary>
		private readonly string[] storyPartsNames = new string[]
		{
			"1 - Aquí comienza",
			"2 - Algo sucede",
			"3 - Aquí termina"
		};

		public ContentExporterOffline(string userName) : base(userName) { }

		/// <summary>
		/// Creates the folder if needed and writes fileName.txt, replacing any file of that name.
		/// </summary>
		private void WriteTextFile(string text, string savePath, string fileName)
		{
			if (!Directory.Exists(savePath))
				Directory.CreateDirectory(savePath);

			var filePath = Path.Combine(savePath, fileName + ".txt");

			File.WriteAllText(filePath, text);
		}

		/// <summary>
		/// Like WriteTextFile for bytes, with the extension given without its dot, e.g. "png"
		/// yields fileName.png.
		/// </summary>
		private void WriteBinaryFile(byte[] file, string savePath, string fileName, string extension)
		{
			if (!Directory.Exists(savePath))
				Directory.CreateDirectory(savePath);

			var filePath = Path.Combine(savePath, fileName + "." + extension);

			File.WriteAllBytes(filePath, file);
		}

		/// <summary>
		/// Returns the bytes of StreamingAssets/Standalone/subPath/textureName.extension, or null
		/// when that file is absent, which SaveContent turns into a FileNotFoundException.
		/// </summary>
		private byte[] GetImageFileFromStreamingAssets(string textureName, string subPath, string extension)
		{
			byte[] result = null;
			var sourcePath = Path.Combine(Application.streamingAssetsPath, StandaloneFolderName, subPath, textureName + "." + extension);

			Debug.Log(sourcePath);

			if (File.Exists(sourcePath))
				result = File.ReadAllBytes(sourcePath);

			return result;
		}

		/// <summary>
		/// The extension is the AudioType name in lower case, so AudioType.WAV looks for
		/// clipName.wav. When the file exists the clip is loaded by a coroutine and onRetrieved
		/// runs later, after this method has returned; when it is missing onRetrieved gets null
		/// right away.
		/// </summary>
		private void GetAudioClipFromStreamingAssets(string clipName, string subPath, AudioType audioType, Action<AudioClip> onRetrieved)
		{
			var sourcePath = Path.Combine(Application.streamingAssetsPath, StandaloneFolderName, subPath, clipName + "." + audioType.ToString().ToLower());

			Debug.Log(sourcePath);

			if (File.Exists(sourcePath))
			{
				var gameObject = new GameObject("Clip Requester");
				var clipRequester = gameObject.AddComponent<ClipRequester>();

				clipRequester.StartCoroutine(clipRequester.GetClip(sourcePath, audioType, clip =>
				{
					if (clip != null) Debug.Log(clip.length);
					onRetrieved?.Invoke(clip);
					// The requester's GameObject is destroyed only after the callback, so it lives
					// exactly as long as the load.
					UnityEngine.Object.Destroy(clipRequester.gameObject);
				}));
			}
			else
			{
				onRetrieved?.Invoke(null);
			}
		}

		/// <summary>
		/// Starts one scenario lookup, one music lookup and one lookup per phase asset, and calls
		/// onAllContentFetched once every result is in. Each callback stores its piece and then
		/// checks whether the others are already there, so whichever finishes last fires it, in any
		/// arrival order. With no assets the element count 0 already matches, so scenario and music
		/// alone complete the set.
		/// </summary>
		private void GetContentForStage(Phase phase, Action<ScenarioItemData, System.Collections.Generic.List<StageElement>, StageMusic> onAllContentFetched)
		{
			ScenarioItemData scenarioItem = null;
			var stageElements = new System.Collections.Generic.List<StageElement>();
			StageMusic stageMusic = null;
			
			DatabaseTranslationManager.Instance.GetScenario(phase.stage.id, scenario =>
			{
				scenarioItem = scenario.item;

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
					// Elements are appended in the order their lookups complete, which can differ
					// from the order of phase.assets.
					stageElements.Add(new StageElement { contentObject = element });

					if (scenarioItem != null && stageMusic != null && stageElements.Count == phase.assets.Length)
						onAllContentFetched?.Invoke(scenarioItem, stageElements, stageMusic);
				});
			}
		}

		/// <summary>
		/// Writes the three export parts, each with a scenario image, an ambient sound and one
		/// folder per element holding its image and sound, taking part i from index i of each
		/// array. Images are copied at once; every sound is written later from its clip callback.
		/// </summary>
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

					// The source file is found by the name of the texture behind the thumbnail
					// sprite, while the copy is named after the scenario.
					var scenarioTextureName = scenarios[i].thumbnailSprite.texture.name;
					var scenarioFile = GetImageFileFromStreamingAssets(scenarioTextureName, "scenarios", "png");

					// A missing image jumps to the catch below, so the remaining parts and
					// elements are not written.
					if (scenarioFile == null)
						throw new FileNotFoundException($"The scenario image named '{scenarioTextureName}' was not found in streaming assets.");

					WriteBinaryFile(scenarioFile, scenarioPath, scenarios[i].name, "png");

					var stageMusic = music[i].contentObject.content;
					var musicClipName = stageMusic.audioClip.name;

					GetAudioClipFromStreamingAssets(musicClipName, "audio", AudioType.WAV, musicClip =>
					{
						if (musicClip == null)
							throw new FileNotFoundException($"The ambient sound named '{musicClipName}' was not found in streaming assets.");

						SavWav.Save(Path.Combine(audioPath, stageMusic.name), musicClip);
					});

					foreach (var element in elementsPerStage[i])
					{
						var elementName = element.ObjectName;
						// Each element gets its own folder named after ObjectName, holding both
						// its image and its sound under that same name.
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

		/// <summary>
		/// Reads story.json only to suggest a name, asks for a target, then loads every phase
		/// folder and fetches its stage content. Results arrive asynchronously, so they go into
		/// arrays indexed by phase.order and a counter tracks them; when it reaches the number of
		/// phase folders the content is written, fetched assets are released and the folder is
		/// opened. E.g. folders phase_4, phase_5, phase_6 with orders 2, 0, 1 fill slots 2, 0, 1,
		/// and the third callback to arrive starts the save.
		/// </summary>
		public void ExportStoryContent(int storyId)
		{
			try
			{
				// Story folders are named from the id, e.g. story 7 is read from story_7 under the
				// user's root.
				var storyFolderName = string.Format(StoryFolderNameFormat, storyId.ToString());
				var mainPath = Path.Combine(baseSavePath, storyFolderName);
				var storyData = reader.ReadJson(mainPath, StoryFileName);
				var story = JsonUtility.FromJson<Story>(storyData);
				
				var suggestedName = $"{story.name} - Elementos de la historia";
				var exportPath = StandaloneFileBrowser.SaveFilePanel("Guardar elementos de la historia", string.Empty, suggestedName, string.Empty);

				// Nothing is exported when the dialog yields no path.
				if (!string.IsNullOrEmpty(exportPath))
				{
					// Matches the top-level phase_{id} folders; phase_image folders sit one level
					// deeper, and character and objective folders do not start with phase.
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
							// The counter moves only inside callbacks, so the save runs once, when
							// the last phase's content has arrived.
							phaseContentRetrievedCount++;
							scenarios[phase.order] = scenario;
							elementsPerStage[phase.order] = elements;
							stagesMusic[phase.order] = music;

							if (phaseContentRetrievedCount == phaseDirectories.Length)
							{
								SaveContent(exportPath, scenarios, elementsPerStage, stagesMusic);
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

		/// <summary>
		/// For each phase, writes its text as Texto.txt and a copy of its first image as
		/// Captura.png into its part folder, then opens the export folder. Any failure, such as a
		/// phase without an image, is logged by the catch and ends the remaining phases.
		/// </summary>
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
					
					for (var i = 0; i < phaseDirectories.Length; i++)
					{
						var phaseData = reader.ReadJson(phaseDirectories[i], PhaseFileName);
						var phase = JsonUtility.FromJson<Phase>(phaseData);
						// Each phase goes to the part of its order, whatever order its folder is listed in.
						var storyPartPath = Path.Combine(exportPath, storyPartsNames[phase.order]);
						
						Directory.CreateDirectory(storyPartPath);

						// file_url holds the absolute local path SaveImage returned when the image
						// was stored, so it can be read directly.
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
		
		/// <summary>
		/// Writes one folder per story character, named slot then name (slot 2 gives "2 -
		/// &lt;name&gt;"), holding a text sheet built from the character's fields and a copy of its
		/// thumbnail as &lt;name&gt;.png.
		/// </summary>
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
						var characterName = $"{characters[i].slot_index.ToString()} - {characters[i].name}";
						var characterPath = Path.Combine(exportPath, characterName);
					
						Directory.CreateDirectory(characterPath);
					
						var template = new System.Text.StringBuilder();
						// thumb_url is the local path where SaveStoryCharacter stored the
						// thumbnail.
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
		
		/// <summary>
		/// Asks where to save the PNG and writes it there, returning true only if writing and
		/// opening succeed; an empty or invalid path from the dialog makes WriteAllBytes throw,
		/// which also returns false.
		/// </summary>
		public bool ExportCharacterImage(byte[] encodedPng, string fileName)
		{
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

    /// <summary>
    /// Persists stories offline as JSON under the user's folder. Each record type has its own file,
    /// such as story_{s}/phase_{p}/phase.json or
    /// story_{s}/story_character_{c}/story_character.json, and story.json keeps a copy of every
    /// phase, character and objective, so each write of a child record is followed by an
    /// UpdateStoryFile upsert. Image bytes live apart in images/phases and images/characters, and
    /// records keep only their paths. All callbacks run before the public method returns.
    /// </summary>
    public class StorySaverOffline : OfflineDataHandler, IStorySaver
    {
        public StorySaverOffline(string userName) : base(userName) { }

        /// <summary>
        /// Reads the last id under prefKey (0 when absent), adds one and saves at once, so ids
        /// start at 1 and are not reused after records are deleted. The keys carry no user name, so
        /// all local users share one sequence per record type.
        /// </summary>
        private int GetNextId(string prefKey)
        {
            int nextValue = PlayerPrefs.GetInt(prefKey, 0) + 1;
            PlayerPrefs.SetInt(prefKey, nextValue);
            PlayerPrefs.Save();
            return nextValue;
        }


        /// <summary>
        /// Loads story.json, applies each given change and writes the whole story back. Every
        /// optional argument has a no-change value (null, empty or -1). Phases, characters and
        /// objectives are matched by id: an existing entry is replaced in place, otherwise the new
        /// one is appended. Returns false without writing when story.json is missing.
        /// </summary>
        private bool UpdateStoryFile(int storyId, string newName = null, Phase newPhase = null, StoryCharacter newCharacter = null, StoryObjective newObjective = null, int deletedCharacterId = -1, string thumbnailUrl = null)
        {
            bool success = false;
            string folderName = string.Format(StoryFolderNameFormat, storyId);
            string storyFilePath = Path.Combine(baseSavePath, folderName);
            string jsonFromFile = reader.ReadJson(storyFilePath, StoryFileName);
            if (jsonFromFile != null)
            {
                Story story = JsonUtility.FromJson<Story>(jsonFromFile);
                if (!string.IsNullOrEmpty(newName)) story.name = newName;
                if (newPhase != null)
                {
                    // A newly created phase has an id no entry carries yet, so FindIndex gives -1
                    // and it is appended.
                    int phaseIndex = story.story_phase.FindIndex(p => p.id == newPhase.id);
                    if (phaseIndex != -1) story.story_phase[phaseIndex] = newPhase;
                    else story.story_phase.Add(newPhase);
                }
                if (newCharacter != null)
                {
                    int characterIndex = story.story_characters.FindIndex(c => c.id == newCharacter.id);
                    if (characterIndex != -1) story.story_characters[characterIndex] = newCharacter;
                    else story.story_characters.Add(newCharacter);
                }
                // Runs after the character upsert, so passing the same id to both leaves the
                // character removed.
                if (deletedCharacterId != -1)
                {
                    int storyCharacterIndex = story.story_characters.FindIndex(c => c.id == deletedCharacterId);
                    if (storyCharacterIndex != -1) story.story_characters.RemoveAt(storyCharacterIndex);
                }
                if (newObjective != null)
                {
                    int storyObjectiveIndex = story.story_objectives.FindIndex(o => o.id == newObjective.id);
                    if (storyObjectiveIndex != -1) story.story_objectives[storyObjectiveIndex] = newObjective;
                    else story.story_objectives.Add(newObjective);
                }
                // Set by UpdatePhaseFile when the image of the order-0 phase changes, making that
                // image the story's thumbnail.
                if (!string.IsNullOrEmpty(thumbnailUrl)) story.thumbnail_url = thumbnailUrl;
                jsonFromFile = JsonUtility.ToJson(story, true);
                writer.WriteJson(jsonFromFile, storyFilePath, StoryFileName);

                success = true;
            }
            else
            {
                Debug.LogError("Cannot update the story file because it doesn't exist.");
            }
            return success;
        }

        /// <summary>
        /// Loads phase.json, overwrites it with the request fields and/or the new image, writes it
        /// back and then upserts the phase into story.json. updatedPhase is the saved phase only
        /// when both steps succeed, null otherwise.
        /// </summary>
        private bool UpdatePhaseFile(int phaseId, int storyId, out Phase updatedPhase, PhaseRequest phaseRequest = null, PhaseImage phaseImage = null)
        {
            bool success = false;
            string folderStoryName = string.Format(StoryFolderNameFormat, storyId);
            string phaseFolderName = string.Format(PhaseFolderNameFormat, phaseId);
            string phaseFilePath = Path.Combine(baseSavePath, folderStoryName, phaseFolderName);
            string jsonFromFile = reader.ReadJson(phaseFilePath, PhaseFileName);
            if (jsonFromFile != null)
            {
                Phase phase = JsonUtility.FromJson<Phase>(jsonFromFile);
                string newThumbnailUrl = null;

                if (phaseRequest != null)
                {
                    // Every request field is copied, including order, so an update can move the
                    // phase to another export part and change whether its image sets the
                    // thumbnail.
                    phase.story_id = phaseRequest.story_id;
                    phase.stage = new Stage { id = phaseRequest.stage_id };
                    phase.music_asset_id = phaseRequest.music_asset_id;
                    phase.phase_status_id = phaseRequest.phase_status_id;
                    phase.order = phaseRequest.order;
                    phase.text = phaseRequest.text;
                    phase.annotations = phaseRequest.annotations;
                    phase.key_words = phaseRequest.key_words;
                    phase.stage_position_x = phaseRequest.stage_position_x;
                    phase.is_finished = phaseRequest.is_finished;
                    phase.is_day = phaseRequest.is_day;
                    phase.assets = phaseRequest.assets;
                    phase.characters = phaseRequest.characters;
                }
                if (phaseImage != null)
                {
                    // A phase keeps a single image: the new one replaces the array rather than
                    // being added.
                    phase.images = new PhaseImage[] { phaseImage };
                    // Only the order-0 phase drives the thumbnail; for any other order
                    // newThumbnailUrl stays null and UpdateStoryFile leaves thumbnail_url alone.
                    if (phase.order == 0) newThumbnailUrl = phaseImage.file_url;
                }

                jsonFromFile = JsonUtility.ToJson(phase, true);
                writer.WriteJson(jsonFromFile, phaseFilePath, PhaseFileName);

                // The story is found through the story_id stored in the phase, which the request
                // has just set when one was given, not through the storyId argument.
                success = UpdateStoryFile(phase.story_id, null, phase, null, null, -1, newThumbnailUrl);
                updatedPhase = success ? phase : null;
            }
            else
            {
                updatedPhase = null;
                Debug.LogError("Cannot update the phase file because it doesn't exist.");
            }
            return success;
        }

        /// <summary>
        /// Phase image bytes live in the shared images/phases folder, outside the phase folder, so
        /// each is deleted by path before the phase folder and its phase_image subfolders are
        /// removed recursively. A missing phase.json is only logged, and story.json is not changed
        /// here.
        /// </summary>
        private void DeletePhaseFile(int phaseId, int storyId)
        {
            string folderStoryName = string.Format(StoryFolderNameFormat, storyId);
            string phaseFolderName = string.Format(PhaseFolderNameFormat, phaseId);
            string phaseFilePath = Path.Combine(baseSavePath, folderStoryName, phaseFolderName);
            string jsonFromFile = reader.ReadJson(phaseFilePath, PhaseFileName);
            if (jsonFromFile != null)
            {
                Phase phase = JsonUtility.FromJson<Phase>(jsonFromFile);
                for (int i = 0; i < phase.images.Length; i++) DeleteFile(phase.images[i].file_url);
                DeleteDirectory(phaseFilePath);
            }
            else
            {
                Debug.Log("Cannot delete the phase file because it doesn't exist.");
            }
        }

        /// <summary>
        /// Writes the bytes to savePath/fileName and returns that full path, which records keep as
        /// file_url, thumb_url or icon_url; saving again with the same fileName replaces the
        /// earlier file.
        /// </summary>
        private string SaveImage(byte[] image, string savePath, string fileName)
        {
            string fullPath = Path.Combine(savePath, fileName);
            if (!Directory.Exists(savePath)) Directory.CreateDirectory(savePath);
            File.WriteAllBytes(fullPath, image);
            return fullPath;
        }

        /// <summary>
        /// Both delete helpers do nothing when the target is already gone, so repeated deletes do
        /// not throw.
        /// </summary>
        private void DeleteFile(string filePath)
        {
            if (File.Exists(filePath)) File.Delete(filePath);
        }

        private void DeleteDirectory(string directoryPath)
        {
            if (Directory.Exists(directoryPath)) Directory.Delete(directoryPath, true);
        }

        /// <summary>
        /// Copies the request into the character, storing slot_index as text. asset_id -1 means a
        /// character built from head, face, body and expression parts; any other value links a
        /// single asset instead, and the fields of the branch not taken keep what they held.
        /// </summary>
        private void UpdateCharacter(StoryCharacter storyCharacter, StoryCharacterRequest storyCharacterRequest, string thumbUrl, string iconUrl)
        {
            storyCharacter.name = storyCharacterRequest.name;
            storyCharacter.age = storyCharacterRequest.age;
            storyCharacter.likes = storyCharacterRequest.likes;
            storyCharacter.dislikes = storyCharacterRequest.dislikes;
            storyCharacter.other = storyCharacterRequest.other;
            storyCharacter.thumb_url = thumbUrl;
            storyCharacter.icon_url = iconUrl;
            storyCharacter.skin_color = storyCharacterRequest.skin_color;
            storyCharacter.hair_color = storyCharacterRequest.hair_color;
            storyCharacter.slot_index = storyCharacterRequest.slot_index.ToString();
            storyCharacter.character_contexture_id = storyCharacterRequest.character_contexture_id;
            if (storyCharacterRequest.asset_id == -1)
            {
                storyCharacter.character_head = new CharacterBodyPart { id = storyCharacterRequest.character_head_id };
                storyCharacter.character_face = new CharacterBodyPart { id = storyCharacterRequest.character_face_id };
                storyCharacter.character_body = new CharacterBodyPart { id = storyCharacterRequest.character_body_id };
                storyCharacter.character_expression = new CharacterBodyPart { id = storyCharacterRequest.character_expression_id };
            }
            else
            {
                storyCharacter.asset = new Asset { id = storyCharacterRequest.asset_id };
            }
        }

        /// <summary>
        /// Creates story_{id}/story.json with a fresh id and the given name and hands the story
        /// back; an activityId other than -1 is only warned about and not stored.
        /// </summary>
        public void SaveStory(string storyName, int activityId, Action<Story> output, Action errorOutput)
        {
            if (activityId != -1) Debug.LogWarning("Cannot link an activity to a story with the offline version.");

            Story story = new Story
            {
                id = GetNextId(LastStoryIdKey),
                name = storyName,
            };
            string jsonStory = JsonUtility.ToJson(story, true);
            string folderName = string.Format(StoryFolderNameFormat, story.id);
            string storyFolderPath = Path.Combine(baseSavePath, folderName);
            writer.WriteJson(jsonStory, storyFolderPath, StoryFileName);

            output?.Invoke(story);
        }

        /// <summary>
        /// An empty newName leaves the name as it is yet still counts as success, since the story
        /// file exists.
        /// </summary>
        public void UpdateStory(int storyId, string newName, Action output, Action errorOutput)
        {
            if (UpdateStoryFile(storyId, newName)) output?.Invoke();
            else errorOutput?.Invoke();
        }

        /// <summary>
        /// Removes every phase and character first, because their image files live outside the
        /// story folder and the final recursive delete would not reach them. Each
        /// DeleteStoryCharacter rewrites story.json on disk, but the loop walks the copy read here,
        /// so its indices stay valid.
        /// </summary>
        public void DeleteStory(int storyId, Action output, Action errorOutput)
        {
            string folderName = string.Format(StoryFolderNameFormat, storyId);
            string storyFilePath = Path.Combine(baseSavePath, folderName);
            string jsonFromFile = reader.ReadJson(storyFilePath, StoryFileName);
            if (jsonFromFile != null)
            {
                Story story = JsonUtility.FromJson<Story>(jsonFromFile);
                for (int p = 0; p < story.story_phase.Count; p++) DeletePhaseFile(story.story_phase[p].id, story.id);
                for (int c = 0; c < story.story_characters.Count; c++) DeleteStoryCharacter(story.story_characters[c].id, story.id, null, null);
                DeleteDirectory(storyFilePath);
                output?.Invoke();
            }
            else
            {
                Debug.Log("Cannot delete the story file because it doesn't exist.");
                errorOutput?.Invoke();
            }
        }

        /// <summary>
        /// Builds the phase with a fresh id from the request, writes
        /// story_{s}/phase_{id}/phase.json and appends the phase to story.json; errorOutput runs
        /// when story.json cannot be found. Images are not set here; SavePhaseImage adds one.
        /// </summary>
        public void SavePhase(PhaseRequest phaseRequest, Action<Phase> output, Action errorOutput)
        {
            Phase phase = new Phase
            {
                id = GetNextId(LastPhaseIdKey),
                story_id = phaseRequest.story_id,
                stage = new Stage { id = phaseRequest.stage_id },
                music_asset_id = phaseRequest.music_asset_id,
                phase_status_id = phaseRequest.phase_status_id,
                order = phaseRequest.order,
                text = phaseRequest.text,
                annotations = phaseRequest.annotations,
                key_words = phaseRequest.key_words,
                stage_position_x = phaseRequest.stage_position_x,
                is_finished = phaseRequest.is_finished,
                is_day = phaseRequest.is_day,
                assets = phaseRequest.assets,
                characters = phaseRequest.characters,
            };
            string jsonPhase = JsonUtility.ToJson(phase, true);

            string folderStoryName = string.Format(StoryFolderNameFormat, phaseRequest.story_id);
            string phaseFolderName = string.Format(PhaseFolderNameFormat, phase.id);
            string phaseFolderPath = Path.Combine(baseSavePath, folderStoryName, phaseFolderName);
            writer.WriteJson(jsonPhase, phaseFolderPath, PhaseFileName);

            if (UpdateStoryFile(phase.story_id, null, phase)) output?.Invoke(phase);
            else errorOutput?.Invoke();
        }

        /// <summary>
        /// The phase folder is located through phaseRequest.story_id, so the request must name the
        /// story whose folder holds the phase.
        /// </summary>
        public void UpdatePhase(int phaseId, PhaseRequest phaseRequest, Action<Phase> output, Action errorOutput)
        {
            if (UpdatePhaseFile(phaseId, phaseRequest.story_id, out Phase updatedPhase, phaseRequest)) output?.Invoke(updatedPhase);
            else errorOutput?.Invoke();
        }

        /// <summary>
        /// Stores the bytes in images/phases under fileName, records them as a new PhaseImage in
        /// story_{s}/phase_{p}/phase_image_{id}/phase_image.json, then makes it the phase's only
        /// image, which also updates the story and, for the order-0 phase, its thumbnail.
        /// </summary>
        public void SavePhaseImage(int storyId, int phaseId, byte[] image, string fileName, Action<PhaseImage> output, Action errorOutput)
        {
            // Every phase image of the user shares this folder, so the caller's fileName decides
            // whether an older file is replaced.
            string phaseImagePath = Path.Combine(baseSavePath, ImagesFolderName, PhaseImagesFolderName);
            string filePath = SaveImage(image, phaseImagePath, fileName);

            PhaseImage phaseImage = new PhaseImage
            {
                id = GetNextId(LastPhaseImageIdKey),
                file_url = filePath,
            };
            string jsonPhaseImage = JsonUtility.ToJson(phaseImage, true);
            string folderStoryName = string.Format(StoryFolderNameFormat, storyId);
            string phaseFolderName = string.Format(PhaseFolderNameFormat, phaseId);
            string phaseImageFolderName = string.Format(PhaseImageFolderNameFormat, phaseImage.id);
            string phaseImageFilePath = Path.Combine(baseSavePath, folderStoryName, phaseFolderName, phaseImageFolderName);
            writer.WriteJson(jsonPhaseImage, phaseImageFilePath, PhaseImageFileName);

            if (UpdatePhaseFile(phaseId, storyId, out Phase updatedPhase, null, phaseImage)) output?.Invoke(phaseImage);
            else errorOutput?.Invoke();
        }

        /// <summary>
        /// Keeps the PhaseImage id and record folder but points file_url at the newly written file,
        /// then reapplies the image to the phase and story. A missing record gives errorOutput
        /// before any bytes are written.
        /// </summary>
        public void UpdatePhaseImage(int phaseImageId, int storyId, int phaseId, byte[] image, string fileName, Action<PhaseImage> output, Action errorOutput)
        {
            string folderStoryName = string.Format(StoryFolderNameFormat, storyId);
            string phaseFolderName = string.Format(PhaseFolderNameFormat, phaseId);
            string phaseImageFolderName = string.Format(PhaseImageFolderNameFormat, phaseImageId);
            string phaseImageFilePath = Path.Combine(baseSavePath, folderStoryName, phaseFolderName, phaseImageFolderName);
            string jsonFromFile = reader.ReadJson(phaseImageFilePath, PhaseImageFileName);
            if (jsonFromFile != null)
            {
                PhaseImage phaseImage = JsonUtility.FromJson<PhaseImage>(jsonFromFile);
                string phaseImagePath = Path.Combine(baseSavePath, ImagesFolderName, PhaseImagesFolderName);
                string filePath = SaveImage(image, phaseImagePath, fileName);
                phaseImage.file_url = filePath;
                jsonFromFile = JsonUtility.ToJson(phaseImage, true);
                writer.WriteJson(jsonFromFile, phaseImageFilePath, PhaseImageFileName);

                if (UpdatePhaseFile(phaseId, storyId, out Phase updatedPhase, null, phaseImage)) output?.Invoke(phaseImage);
                else errorOutput?.Invoke();
            }
            else
            {
                Debug.Log("Cannot update the phase image file because it doesn't exist.");
                errorOutput?.Invoke();
            }
        }

        /// <summary>
        /// Saves thumb and icon into images/characters, creates the character with a fresh id,
        /// writes story_{s}/story_character_{id}/story_character.json and appends it to story.json.
        /// </summary>
        public void SaveStoryCharacter(StoryCharacterRequest storyCharacterRequest, int storyId, Action<StoryCharacter> output, Action errorOutput)
        {
            string characterImagePath = Path.Combine(baseSavePath, ImagesFolderName, CharacterImagesFolderName);
            string thumbPath = SaveImage(storyCharacterRequest.thumb, characterImagePath, storyCharacterRequest.thumb_file_name);
            string iconPath = SaveImage(storyCharacterRequest.icon, characterImagePath, storyCharacterRequest.icon_file_name);

            StoryCharacter storyCharacter = new StoryCharacter { id = GetNextId(LastStoryCharacterIdKey) };
            UpdateCharacter(storyCharacter, storyCharacterRequest, thumbPath, iconPath);
            string folderStoryName = string.Format(StoryFolderNameFormat, storyId);
            string storyCharacterFolderName = string.Format(StoryCharacterFolderNameFormat, storyCharacter.id);
            string jsonStoryCharacter = JsonUtility.ToJson(storyCharacter, true);
            string storyCharacterFilePath = Path.Combine(baseSavePath, folderStoryName, storyCharacterFolderName);
            writer.WriteJson(jsonStoryCharacter, storyCharacterFilePath, StoryCharacterFileName);

            if (UpdateStoryFile(storyId, null, null, storyCharacter)) output?.Invoke(storyCharacter);
            else errorOutput?.Invoke();
        }

        /// <summary>
        /// Rewrites the stored character from the request with newly saved thumb and icon paths and
        /// upserts it into story.json under the same id.
        /// </summary>
        public void UpdateStoryCharacter(int characterId, StoryCharacterRequest storyCharacterRequest, int storyId, Action output, Action errorOutput)
        {
            string folderStoryName = string.Format(StoryFolderNameFormat, storyId);
            string storyCharacterFolderName = string.Format(StoryCharacterFolderNameFormat, characterId);
            string storyCharacterFilePath = Path.Combine(baseSavePath, folderStoryName, storyCharacterFolderName);
            string jsonFromFile = reader.ReadJson(storyCharacterFilePath, StoryCharacterFileName);
            if (jsonFromFile != null)
            {
                StoryCharacter storyCharacter = JsonUtility.FromJson<StoryCharacter>(jsonFromFile);
                string characterImagePath = Path.Combine(baseSavePath, ImagesFolderName, CharacterImagesFolderName);
                string thumbPath = SaveImage(storyCharacterRequest.thumb, characterImagePath, storyCharacterRequest.thumb_file_name);
                string iconPath = SaveImage(storyCharacterRequest.icon, characterImagePath, storyCharacterRequest.icon_file_name);
                UpdateCharacter(storyCharacter, storyCharacterRequest, thumbPath, iconPath);
                jsonFromFile = JsonUtility.ToJson(storyCharacter, true);
                writer.WriteJson(jsonFromFile, storyCharacterFilePath, StoryCharacterFileName);

                if (UpdateStoryFile(storyId, null, null, storyCharacter)) output?.Invoke();
                else errorOutput?.Invoke();
            }
            else
            {
                Debug.Log("Cannot update the story character file because it doesn't exist.");
                errorOutput?.Invoke();
            }
        }

        /// <summary>
        /// Deletes the thumb and icon files, the character folder and then its entry in story.json;
        /// DeleteStory calls it with null callbacks, which the null-conditional invokes allow.
        /// </summary>
        public void DeleteStoryCharacter(int characterId, int storyId, Action output, Action errorOutput)
        {
            string folderStoryName = string.Format(StoryFolderNameFormat, storyId);
            string storyCharacterFolderName = string.Format(StoryCharacterFolderNameFormat, characterId);
            string storyCharacterFilePath = Path.Combine(baseSavePath, folderStoryName, storyCharacterFolderName);
            string jsonFromFile = reader.ReadJson(storyCharacterFilePath, StoryCharacterFileName);
            if (jsonFromFile != null)
            {
                StoryCharacter storyCharacter = JsonUtility.FromJson<StoryCharacter>(jsonFromFile);
                DeleteFile(storyCharacter.thumb_url);
                DeleteFile(storyCharacter.icon_url);
                DeleteDirectory(storyCharacterFilePath);

                if (UpdateStoryFile(storyId, null, null, null, null, characterId)) output?.Invoke();
                else errorOutput?.Invoke();
            }
            else
            {
                Debug.Log("Cannot delete the story character file because it doesn't exist.");
                errorOutput?.Invoke();
            }
        }

        /// <summary>
        /// Creates an objective link with a fresh id and a created_at in the round-trip ("o")
        /// format of local time, writes it to story_{s}/story_objective_{id}/story_objective.json
        /// and appends it to story.json.
        /// </summary>
        public void SaveStoryObjective(int storyId, int objectiveId, Action output, Action errorOutput)
        {
            StoryObjective storyObjective = new StoryObjective
            {
                id = GetNextId(LastStoryObjectiveIdKey),
                objective_id = objectiveId,
                story_id = storyId,
                created_at = DateTime.Now.ToString("o")
            };
            string folderStoryName = string.Format(StoryFolderNameFormat, storyId);
            string storyObjectiveFolderName = string.Format(StoryObjectiveFolderNameFormat, storyObjective.id);
            string jsonStoryObjective = JsonUtility.ToJson(storyObjective, true);
            string storyObjectiveFilePath = Path.Combine(baseSavePath, folderStoryName, storyObjectiveFolderName);
            writer.WriteJson(jsonStoryObjective, storyObjectiveFilePath, StoryObjectiveFileName);

            if (UpdateStoryFile(storyId, null, null, null, storyObjective)) output?.Invoke();
            else errorOutput?.Invoke();
        }
    }
}
