/*
 * Stores one music entry per stage and frees their assets. ReleaseAssetReferences queues each
 * entry's item and content references, skipping empty stages and null references, then releases
 * them in one call.
 */
using UnityEngine;
using PrivaNia.Common;

namespace PrivaNia.Presentation
{
	public class StagesMusic
	{
		public StageMusic[] musicPerStage;

		public StagesMusic()
		{
            // Entries start null until a stage's music is set.
            musicPerStage = new StageMusic[StoryData.StagesCount];
		}

		public void ReleaseAssetReferences()
		{
            AddressableAssetsManager assetsManager = Singleton<AddressableAssetsManager>.Instance;
			for (int stageIndex = 0; stageIndex < musicPerStage.Length; stageIndex++)
			{
				if (musicPerStage[stageIndex] == null) continue;

				if (musicPerStage[stageIndex].ItemReference != null)
					assetsManager.AddReferenceToRemove(musicPerStage[stageIndex].ItemReference);

				if (musicPerStage[stageIndex].ContentReference != null)
					assetsManager.AddReferenceToRemove(musicPerStage[stageIndex].ContentReference);
			}

			assetsManager.ReleaseRemovedAssets();
		}
    }
}
