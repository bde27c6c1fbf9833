/*
 * Collects asset references to let go and hands them in one batch to the shared
 * AddressableAssetsManager. That manager queues only references it holds as active, and releases
 * an asset only once the last active entry for it is gone.
 */
using System.Collections.Generic;
using PrivaNia.Common;
using UnityEngine.AddressableAssets;

namespace PrivaNia
{
    public class RemovedAssetsReleaser
    {
        private readonly List<AssetReference> referencesToRemove;

        public RemovedAssetsReleaser()
        {
            referencesToRemove = new List<AssetReference>();
        }

        public void AddAssetToRemove(AssetReference assetReference)
        {
            if (assetReference != null)
                referencesToRemove.Add(assetReference);
        }

        public void ReleaseRemovedAssets()
        {
            var assetRefManager = Singleton<AddressableAssetsManager>.Instance;
            assetRefManager.AddReferencesToRemove(referencesToRemove);
            // Emptied before the manager's release pass, so the next batch starts empty.
            referencesToRemove.Clear();
            assetRefManager.ReleaseRemovedAssets();
        }
    }
}
