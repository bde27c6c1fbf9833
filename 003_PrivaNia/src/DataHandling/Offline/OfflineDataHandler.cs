/*
 * Base for the offline classes: each instance owns a JSON reader and writer and a per-user root
 * folder under Unity's persistent data path, created on construction. The constants fix the
 * on-disk layout subclasses share, e.g. a story lives in story_{id}/story.json and its phases in
 * story_{id}/phase_{id}/phase.json, while image bytes go to images/phases and images/characters.
 * The Last...IdKey names are the PlayerPrefs keys under which the saver keeps the last id it
 * issued for each record type.
 */
using System.IO;
using PrivaNia.Communication.Model;
using UnityEngine;

namespace PrivaNia.DataHandling.Offline
{
	public abstract class OfflineDataHandler
	{
		protected JsonFileWriter writer;
		protected JsonFileReader reader;

		protected string baseSavePath;

		protected const string LastStoryIdKey = "lastStoryId";
		protected const string LastPhaseIdKey = "lastPhaseId";
		protected const string LastPhaseImageIdKey = "lastPhaseImageId";
		protected const string LastStoryCharacterIdKey = "lastStoryCharacterId";
		protected const string LastStoryObjectiveIdKey = "lastStoryObjectiveId";

		protected const string StoryFileName = "story";
		protected const string PhaseFileName = "phase";
		protected const string PhaseImageFileName = "phase_image";
		protected const string StoryCharacterFileName = "story_character";
		protected const string StoryObjectiveFileName = "story_objective";

		protected const string StoryFolderNameFormat = "story_{0}";
		protected const string PhaseFolderNameFormat = "phase_{0}";
		protected const string PhaseImageFolderNameFormat = "phase_image_{0}";
		protected const string StoryCharacterFolderNameFormat = "story_character_{0}";
		protected const string StoryObjectiveFolderNameFormat = "story_objective_{0}";

		protected const string ImagesFolderName = "images";
		protected const string PhaseImagesFolderName = "phases";
		protected const string CharacterImagesFolderName = "characters";

		public OfflineDataHandler(string userName)
		{
			writer = new JsonFileWriter();
			reader = new JsonFileReader();

			baseSavePath = Path.Combine(Application.persistentDataPath, userName);

			if (!Directory.Exists(baseSavePath))
			{
				Directory.CreateDirectory(baseSavePath);
			}
		}
	}
}
