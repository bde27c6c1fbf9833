/*
 * Keeps per-stage scenario, screenshot and camera-position arrays, each sized to
 * StoryData.StagesCount. A stage's screenshot can be exported as PNG bytes. ReleaseAssetReferences
 * queues each scenario's item and content references, then releases them together.
 */
using UnityEngine;
using PrivaNia.Common;

namespace PrivaNia.Presentation
{
	public class StageScenarios
	{
        public StageScenario[] scenariosPerStage;
        public Sprite[] stageScreenshotsPerStage;											// Screenshots taken to display stage tabs
        /// <summary>
        /// Nullable entries let a stage have no stored camera position, which stays distinct from
        /// the origin.
        /// </summary>
        public Vector3?[] cameraPositionsPerStage;
		
		public StageScenarios()
		{
            scenariosPerStage = new StageScenario[StoryData.StagesCount];
            stageScreenshotsPerStage = new Sprite[StoryData.StagesCount];
            cameraPositionsPerStage = new Vector3?[StoryData.StagesCount];
		}

		public byte[] GetEncodedStageScreenshot(int stageIndex, int storyId, out string fileName)
		{
            byte[] encodedPicture = null;
            fileName = null;
			// An out-of-range index or a missing screenshot returns null bytes and a null name.
			// For example, stage 2 of story 15 yields "15_2.png".
			if (stageIndex >= 0 && stageIndex < StoryData.StagesCount && stageScreenshotsPerStage[stageIndex] != null)
			{
				// Encodes the sprite's whole texture, not just the sprite's rectangle.
				encodedPicture = stageScreenshotsPerStage[stageIndex].texture.EncodeToPNG();
                fileName = string.Format("{0}_{1}.png", storyId, stageIndex);
			}

            return encodedPicture;
		}

		public void ReleaseAssetReferences()
		{
			AddressableAssetsManager assetsManager = Singleton<AddressableAssetsManager>.Instance;
			for (int stageIndex = 0; stageIndex < scenariosPerStage.Length; stageIndex++)
			{
				if (scenariosPerStage[stageIndex] == null) continue;

				if (scenariosPerStage[stageIndex].ItemReference != null) 
                    assetsManager.AddReferenceToRemove(scenariosPerStage[stageIndex].ItemReference);

				if (scenariosPerStage[stageIndex].ContentReference != null) 
                    assetsManager.AddReferenceToRemove(scenariosPerStage[stageIndex].ContentReference);
			}

			assetsManager.ReleaseRemovedAssets();
		}
    }
}
