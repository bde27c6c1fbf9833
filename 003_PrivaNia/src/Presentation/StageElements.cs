/*
 * Holds one list of stage elements per stage and frees their content assets.
 * ReleaseAssetReferences queues every non-null content reference on the addressable manager, then
 * releases the queue in one call.
 */
using System.Collections.Generic;
using UnityEngine;
using PrivaNia.Common;

namespace PrivaNia.Presentation
{
	public class StageElements
	{
		public StageElement elementAddedThroughChanges;

        public float nextElementPositionX;
        public bool shouldReplaceFirstElement;

        public List<StageElement>[] elementsPerStage;

		public StageElements()
		{
            // Only the array is built. Each stage's list stays null until assigned, and the
            // release loop skips null lists.
            elementsPerStage = new System.Collections.Generic.List<StageElement>[StoryData.StagesCount];
		}

		public void ReleaseAssetReferences()
		{
			AddressableAssetsManager assetsManager = Singleton<AddressableAssetsManager>.Instance;
			for (int phaseIndex = 0; phaseIndex < elementsPerStage.Length; phaseIndex++)
			{
				List<StageElement> stageElements = elementsPerStage[phaseIndex];
				if (stageElements == null) continue;

				for (int i = 0; i < stageElements.Count; i++)
				{
					if (stageElements[i].ContentReference != null)
						assetsManager.AddReferenceToRemove(stageElements[i].ContentReference);
				}
			}

			assetsManager.ReleaseRemovedAssets();
		}
    }
}
