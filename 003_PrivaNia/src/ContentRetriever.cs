using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using PrivaNia.Common;

namespace PrivaNia
{
    /// <summary>
    /// This class is responsible for requesting items and/or content, through the use of Unity's Addressable Assets System.
    /// It requests items using a reference.
    /// </summary>
    /// <typeparam name="IT">Item Type</typeparam>
    /// <typeparam name="CT">Content Type</typeparam>
    public class ContentRetriever<IT, CT> : IDisposable
        where IT : ItemData
        where CT : ScriptableObject
    {
        /// <summary>
        /// Null when built with the parameterless constructor; GetItems and GetItemReference then
        /// only log a warning.
        /// </summary>
        private readonly ItemList<IT> itemsList;

        private List<AssetReference> itemReferencesToRelease = new List<AssetReference>();
        private List<AssetReference> contentReferencesToRelease = new List<AssetReference>();

        public ContentRetriever()
        {
            itemsList = null;
        }

        public ContentRetriever(ItemList<IT> itemsList)
        {
            this.itemsList = itemsList;
        }

        /// <summary>
        /// Releases everything this retriever loaded, except references the manager still marks as
        /// active.
        /// </summary>
        public void Dispose()
        {
            ReleaseAssetReferences(itemReferencesToRelease);
            ReleaseAssetReferences(contentReferencesToRelease);
        }

        /// <summary>
        /// Uses the reference's single shared handle: starts a load, waits on the load already
        /// running, or returns the finished result.
        /// </summary>
        private void LoadAsset<T>(AssetReference assetReference, Action<T> onRetrieved, Action onError)
        {
            if (assetReference != null)
            {
                // when the handle is invalid, load the asset
                if (!assetReference.OperationHandle.IsValid())
                {
                    // If a load is already running, awaiting it avoids starting a second load on
                    // the same reference.
                    assetReference.LoadAssetAsync<T>().Completed +=
                        (AsyncOperationHandle<T> handle) => OnCompleteLoadAsset<T>(assetReference, onRetrieved, onError);
                }
                // if the operation handle is still running, use the Completed event to retrieve the asset
                else if (!assetReference.OperationHandle.IsDone)
                {
                    assetReference.OperationHandle.Completed +=
                        (AsyncOperationHandle handle) => OnCompleteLoadAsset<T>(assetReference, onRetrieved, onError);
                }
                // use the result right away if the operation is done
                else
                {
                    // A finished handle with a null result is reported as an error.
                    if (assetReference.OperationHandle.Result != null)
                        onRetrieved?.Invoke((T)assetReference.OperationHandle.Result);
                    else
                    {
                        onError?.Invoke();
                    }
                }
            }
            else
            {
                onError?.Invoke();
            }
        }

        private void OnCompleteLoadAsset<T>(AssetReference assetReference, Action<T> onRetrieved, Action onError)
        {
            // the handle is valid AND the asset operation has succeeded
            if (assetReference.OperationHandle.IsValid() && assetReference.OperationHandle.Status == AsyncOperationStatus.Succeeded)
                onRetrieved?.Invoke((T)assetReference.OperationHandle.Result);

            // the handle isn't valid or the asset operation has failed; a failed load is let go,
            // so that a later request loads the asset again
            else
            {
                if (assetReference.OperationHandle.IsValid()) assetReference.ReleaseAsset();
                onError?.Invoke();
            }
        }

        private void ReleaseAssetReferences(List<AssetReference> references)
        {
            foreach (var reference in references)
            {
                // Assets still in active use elsewhere are skipped, so they are never freed while
                // they are shown.
                if (!Singleton<AddressableAssetsManager>.Instance.IsReferenceUsed(reference)
                    && reference.IsValid())
                {
                    reference.ReleaseAsset();
                }
            }

            references.Clear();
        }

        public void GetItems(Action<List<IT>> onRetrieved, Action onError)
        {
            if (itemsList == null)
            {
                Debug.LogWarning("This content retriever wasn't assigned a list of item references");
                return;
            }

            // Results are put in list order by index, whatever order the loads finish in.
            var items = new IT[itemsList.items.Count];
            int itemsRetrievedCount = 0;

            for (int i = 0; i < itemsList.items.Count; i++)
            {
                int itemIndex = i;
                LoadAsset(
                    itemsList.items[i],
                    onRetrieved: (IT item) =>
                    {
                        if (!itemReferencesToRelease.Contains(itemsList.items[itemIndex]))
                            itemReferencesToRelease.Add(itemsList.items[itemIndex]);

                        items[itemIndex] = item;

                        // Callback fires only when all loads succeed; an error calls onError per
                        // failure and onRetrieved never fires. An empty list never invokes either.
                        if (++itemsRetrievedCount == itemsList.items.Count)
                            onRetrieved?.Invoke(items.ToList());
                    },
                    onError: () => { onError?.Invoke(); }
                );
            }
        }

        public void GetItem(AssetReference itemReference, Action<IT> onRetrieved, Action onError)
        {
            LoadAsset(
                itemReference,
                onRetrieved: (IT item) =>
                {
                    // Kept once per reference, so Dispose releases it only once.
                    if (!itemReferencesToRelease.Contains(itemReference)) itemReferencesToRelease.Add(itemReference);
                    onRetrieved?.Invoke(item);
                },
                onError: () => { onError?.Invoke(); }
            );
        }

        public void GetContent(AssetReference contentReference, Action<CT> onRetrieved, Action onError)
        {
            LoadAsset(
                contentReference,
                onRetrieved: (CT content) =>
                {
                    if (!contentReferencesToRelease.Contains(contentReference)) contentReferencesToRelease.Add(contentReference);
                    onRetrieved?.Invoke(content);
                },
                onError: () => { onError?.Invoke(); }
            );
        }

        /// <summary>
        /// Gets a reference from the dataset of item references based on the index provided,
        /// </summary>
        /// <param name="itemIndex">The index of this reference.</param>
        /// <returns>A reference to an item asset using Unity's Addressable Assets system.</returns>
        public AssetReference GetItemReference(int itemIndex)
        {
            if (itemsList == null)
            {
                Debug.LogWarning("This content retriever wasn't assigned a list of item references");
                return null;
            }
            else if (itemIndex < 0 || itemIndex >= itemsList.items.Count)
            {
                Debug.LogWarning($"The list of items doesn't contain an index of {itemIndex}.");
                return null;
            }

            return itemsList.items[itemIndex];
        }
    }
}
