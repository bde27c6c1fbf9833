/*
 * Tracks the Addressables asset references that are in use and releases them in deferred batches.
 * Callers register each use with AddActiveReference and queue releases with AddReferenceToRemove
 * or AddReferencesToRemove. ReleaseRemovedAssets then drops one active entry for each queued
 * reference. It calls ReleaseAsset only once no entry for that reference remains, so a reference
 * added twice counts as two uses.
 */
using System.Collections.Generic;
using UnityEngine.AddressableAssets;
using PrivaNia.Common;

namespace PrivaNia
{
    public class AddressableAssetsManager : Singleton<AddressableAssetsManager>
    {
        /* Stores which references are active, regardless of preview or story play.
         * This is necessary to avoid the duplication of assets,
         * e.g. user is previewing an element which is also used in the active story. */
        private List<AssetReference> activeReferences = new List<AssetReference>();

        /// <summary>
        /// Holds only references that were active when they were queued. It is cleared after each
        /// release pass.
        /// </summary>
        private List<AssetReference> referencesToRelease = new List<AssetReference>();

        public bool IsReferenceUsed(AssetReference assetReference)
        {
            return activeReferences.Contains(assetReference);
        }

        public void AddActiveReference(AssetReference assetReference)
        {
            // Duplicates are not filtered, so each add needs its own queued removal before the
            // asset is released.
            if (assetReference != null)
                activeReferences.Add(assetReference);
        }

        public void AddReferenceToRemove(AssetReference assetReference)
        {
            if (assetReference != null && activeReferences.Contains(assetReference))
                referencesToRelease.Add(assetReference);
        }

        public void AddReferencesToRemove(IEnumerable<AssetReference> assetReferences)
        {
            foreach (var reference in assetReferences)
                AddReferenceToRemove(reference);
        }

        public void ReleaseRemovedAssets()
        {
            for (int i = 0; i < referencesToRelease.Count; i++)
            {
                activeReferences.Remove(referencesToRelease[i]);
                // Example: a reference added twice and queued once loses one entry on the line
                // above. Find still returns the other entry, so the asset stays loaded.
                if (activeReferences.Find(assetRef => assetRef == referencesToRelease[i]) == null)
                {
                    if (referencesToRelease[i].IsValid())
                        referencesToRelease[i].ReleaseAsset();
                }
            }

            referencesToRelease.Clear();
        }
    }
}
