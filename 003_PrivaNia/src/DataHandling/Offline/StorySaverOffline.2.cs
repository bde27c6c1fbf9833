using System;
using System.IO;
using PrivaNia.Communication;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;
using UnityEngine;

namespace PrivaNia.DataHandling.Offline
{
    /// <summary>
    /// Writes stories and their phases, images, characters and objectives as JSON files, and keeps
    /// a summary copy of each child inside the story file.
    /// </summary>
    public class StorySaverOffline : OfflineDataHandler, IStorySaver
    {
        public StorySaverOffline(string userName) : base(userName) { }

        /// <summary>
        /// Ids come from a per-type counter in PlayerPrefs that starts at 1 on first use, e.g. 0
        /// stored gives 1, then 2. The counter is saved before returning, so an id is used up even
        /// when the save that follows fails.
        /// </summary>
        private int GetNextId(string prefKey)
        {
            int nextValue = PlayerPrefs.GetInt(prefKey, 0) + 1;
            PlayerPrefs.SetInt(prefKey, nextValue);
            PlayerPrefs.Save();
            return nextValue;
        }


        /// <summary>
        /// Loads the story file, merges whichever optional changes are given and writes it back.
        /// Phases, characters and objectives are replaced by matching id or appended when new.
        /// Null, empty or -1 arguments leave their part unchanged. Returns false only when the
        /// story file can't be read.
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
                // Removal runs after the upsert, so passing the same id as newCharacter and
                // deletedCharacterId leaves it removed.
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
        /// Rewrites the phase file and then mirrors the phase into its story file, so both copies
        /// stay in step. updatedPhase is null whenever false is returned.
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
                    // A phase keeps only its latest image; any earlier entry is dropped from the
                    // list.
                    phase.images = new PhaseImage[] { phaseImage };
                    // The image of the phase at order 0 becomes the story thumbnail.
                    if (phase.order == 0) newThumbnailUrl = phaseImage.file_url;
                }

                jsonFromFile = JsonUtility.ToJson(phase, true);
                writer.WriteJson(jsonFromFile, phaseFilePath, PhaseFileName);

                // The story id is taken from the phase after the request is applied, so a request
                // with another story_id updates that story's file, not the folder's.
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

        private void DeletePhaseFile(int phaseId, int storyId)
        {
            string folderStoryName = string.Format(StoryFolderNameFormat, storyId);
            string phaseFolderName = string.Format(PhaseFolderNameFormat, phaseId);
            string phaseFilePath = Path.Combine(baseSavePath, folderStoryName, phaseFolderName);
            string jsonFromFile = reader.ReadJson(phaseFilePath, PhaseFileName);
            if (jsonFromFile != null)
            {
                Phase phase = JsonUtility.FromJson<Phase>(jsonFromFile);
                // Image files live in a shared images folder outside the phase folder, so they are
                // removed one by one before the folder.
                for (int i = 0; i < phase.images.Length; i++) DeleteFile(phase.images[i].file_url);
                DeleteDirectory(phaseFilePath);
            }
            else
            {
                Debug.Log("Cannot delete the phase file because it doesn't exist.");
            }
        }

        /// <summary>
        /// Creates the folder when needed and overwrites any file with the same name; returns the
        /// full path, which is stored as the file url.
        /// </summary>
        private string SaveImage(byte[] image, string savePath, string fileName)
        {
            string fullPath = Path.Combine(savePath, fileName);
            if (!Directory.Exists(savePath)) Directory.CreateDirectory(savePath);
            File.WriteAllBytes(fullPath, image);
            return fullPath;
        }

        private void DeleteFile(string filePath)
        {
            if (File.Exists(filePath)) File.Delete(filePath);
        }

        private void DeleteDirectory(string directoryPath)
        {
            // Recursive, so everything under the folder goes too.
            if (Directory.Exists(directoryPath)) Directory.Delete(directoryPath, true);
        }

        private void UpdateCharacter(StoryCharacter storyCharacter, StoryCharacterRequest storyCharacterRequest, string thumbUrl, string iconUrl)
        {
            storyCharacter.name = storyCharacterRequest.name;
            storyCharacter.age = storyCharacterRequest.age;
            storyCharacter.likes = storyCharacterRequest.likes;
            storyCharacter.dislikes = storyCharacterRequest.dislikes;
            storyCharacter.other = storyCharacterRequest.other;
            // Thumb and icon paths come from the saved files, not from the request.
            storyCharacter.thumb_url = thumbUrl;
            storyCharacter.icon_url = iconUrl;
            storyCharacter.skin_color = storyCharacterRequest.skin_color;
            storyCharacter.hair_color = storyCharacterRequest.hair_color;
            // The request holds the slot index as a number, but the stored character keeps it as
            // text.
            storyCharacter.slot_index = storyCharacterRequest.slot_index.ToString();
            storyCharacter.character_contexture_id = storyCharacterRequest.character_contexture_id;
            // An asset_id of -1 means the character is built from body parts; any other value
            // links an asset and leaves the body parts untouched.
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

        public void SaveStory(string storyName, int activityId, Action<Story> output, Action errorOutput)
        {
            // The activity link is ignored offline; the story is still saved.
            if (activityId != -1) Debug.LogWarning("Cannot link an activity to a story with the offline version.");

            Story story = new Story
            {
                id = GetNextId(LastStoryIdKey),
                name = storyName,
            };
            // A new story is written with only its id and name; children are added later through
            // UpdateStoryFile.
            string jsonStory = JsonUtility.ToJson(story, true);
            string folderName = string.Format(StoryFolderNameFormat, story.id);
            string storyFolderPath = Path.Combine(baseSavePath, folderName);
            writer.WriteJson(jsonStory, storyFolderPath, StoryFileName);

            output?.Invoke(story);
        }

        public void UpdateStory(int storyId, string newName, Action output, Action errorOutput)
        {
            if (UpdateStoryFile(storyId, newName)) output?.Invoke();
            else errorOutput?.Invoke();
        }

        public void DeleteStory(int storyId, Action output, Action errorOutput)
        {
            string folderName = string.Format(StoryFolderNameFormat, storyId);
            string storyFilePath = Path.Combine(baseSavePath, folderName);
            string jsonFromFile = reader.ReadJson(storyFilePath, StoryFileName);
            if (jsonFromFile != null)
            {
                Story story = JsonUtility.FromJson<Story>(jsonFromFile);
                for (int p = 0; p < story.story_phase.Count; p++) DeletePhaseFile(story.story_phase[p].id, story.id);
                // Passing null callbacks keeps each character deletion from firing this method's
                // callbacks. Each deletion also rewrites the story file just before the folder is
                // removed.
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

            // The phase file is written before the story file is checked, so it stays on disk when
            // the story is missing.
            if (UpdateStoryFile(phase.story_id, null, phase)) output?.Invoke(phase);
            else errorOutput?.Invoke();
        }

        public void UpdatePhase(int phaseId, PhaseRequest phaseRequest, Action<Phase> output, Action errorOutput)
        {
            if (UpdatePhaseFile(phaseId, phaseRequest.story_id, out Phase updatedPhase, phaseRequest)) output?.Invoke(updatedPhase);
            else errorOutput?.Invoke();
        }

        public void SavePhaseImage(int storyId, int phaseId, byte[] image, string fileName, Action<PhaseImage> output, Action errorOutput)
        {
            // Image bytes go to a shared images folder, while the phase image JSON goes inside the
            // phase folder.
            string phaseImagePath = Path.Combine(baseSavePath, ImagesFolderName, PhaseImagesFolderName);
            string filePath = SaveImage(image, phaseImagePath, fileName);

            PhaseImage phaseImage = new PhaseImage
            {
                id = GetNextId(LastPhaseImageIdKey),
                file_url = filePath,
            };
            string jsonPhase = JsonUtility.ToJson(phaseImage, true);
            string folderStoryName = string.Format(StoryFolderNameFormat, storyId);
            string phaseFolderName = string.Format(PhaseFolderNameFormat, phaseId);
            string phaseImageFolderName = string.Format(PhaseImageFolderNameFormat, phaseImage.id);
            string phaseImageFilePath = Path.Combine(baseSavePath, folderStoryName, phaseFolderName, phaseImageFolderName);
            writer.WriteJson(jsonPhase, phaseImageFilePath, PhaseImageFileName);

            if (UpdatePhaseFile(phaseId, storyId, out Phase updatedPhase, null, phaseImage)) output?.Invoke(phaseImage);
            else errorOutput?.Invoke();
        }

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
                // The new bytes are written under the new file name; a file saved under an earlier
                // name stays on disk.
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

        public void SaveStoryCharacter(StoryCharacterRequest storyCharacterRequest, int storyId, Action<StoryCharacter> output, Action errorOutput)
        {
            // Both images are written before the character gets an id, so a failed image write
            // uses up no id.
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

        public void DeleteStoryCharacter(int characterId, int storyId, Action output, Action errorOutput)
        {
            string folderStoryName = string.Format(StoryFolderNameFormat, storyId);
            string storyCharacterFolderName = string.Format(StoryCharacterFolderNameFormat, characterId);
            string storyCharacterFilePath = Path.Combine(baseSavePath, folderStoryName, storyCharacterFolderName);
            string jsonFromFile = reader.ReadJson(storyCharacterFilePath, StoryCharacterFileName);
            if (jsonFromFile != null)
            {
                StoryCharacter storyCharacter = JsonUtility.FromJson<StoryCharacter>(jsonFromFile);
                // Image files are removed first, since they sit outside the character folder
                // deleted next.
                DeleteFile(storyCharacter.thumb_url);
                DeleteFile(storyCharacter.icon_url);
                DeleteDirectory(storyCharacterFilePath);

                // The last argument removes the character from the story's list; the folder is
                // already gone even if this fails.
                if (UpdateStoryFile(storyId, null, null, null, null, characterId)) output?.Invoke();
                else errorOutput?.Invoke();
            }
            else
            {
                Debug.Log("Cannot delete the story character file because it doesn't exist.");
                errorOutput?.Invoke();
            }
        }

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
