/*
 * Resolves a database id to an item in a loaded item catalog, then asynchronously loads that
 * item's content asset and hands both back as one AddressableContent. FetchContent starts the
 * catalog load through a ContentRetriever built over the given item list. The catalog callback
 * maps the database id to an app id through the proxy, finds the item, and asks the same retriever
 * for its content. A missing catalog, a missing item or a failed content load ends in onError;
 * success ends in onFetched.
 */
using PrivaNia.DataHandling;
using PrivaNia.Presentation.ScriptableObjects;
using System;
using UnityEngine;

namespace PrivaNia.DataHandling
{
    public class AddressableContentFetcher<IT, CT> where IT : ItemData
                                                   where CT : ScriptableObject
    {
        private readonly DatabaseIdProxy databaseIdProxy;
        private readonly ContentRetriever<IT, CT> contentRetriever;

        public AddressableContentFetcher(ItemList<IT> itemsList, DatabaseIdProxy databaseIdProxy)
        {
            this.databaseIdProxy = databaseIdProxy;
            contentRetriever = new ContentRetriever<IT, CT>(itemsList);
        }

        public void FetchContent(int databaseId, Action<AddressableContent<CT, IT>> onFetched, Action onError)
        {
            // Both callbacks may run later, after this method has returned, so callers must not
            // expect a result on return.
            contentRetriever.GetItems((items) => OnContentCatalogLoaded(items, databaseId, onFetched, onError), () => onError?.Invoke());
        }

        /// <summary>
        /// Dispose all unused assets acquired through Addressable's Asset Reference
        /// </summary>
        public void DisposeUnusedAssets()
        {
            contentRetriever.Dispose();
        }

        void OnContentCatalogLoaded(System.Collections.Generic.List<IT> items, int databaseId, Action<AddressableContent<CT, IT>> onFetched, Action onError)
        {
            if (items != null)
            {
                // The proxy converts the database id again for each item inspected, and the first
                // item whose id matches is used.
                IT itemData = items.Find(item => item.id == databaseIdProxy.GetAppIdFromDatabaseId(databaseId));
                if (itemData)
                {
                    contentRetriever.GetContent(itemData.contentReference, (content) =>
                    {
                        // The item's index in the catalog list is passed to GetItemReference to
                        // pick the reference that goes with it.
                        var addressableContentPosition = items.IndexOf(itemData);
                        var addressableContent = new AddressableContent<CT, IT>()
                        {
                            itemReference = contentRetriever.GetItemReference(addressableContentPosition),
                            content = content,
                            item = itemData
                        };
                        onFetched?.Invoke(addressableContent);
                    }, () => onError?.Invoke());
                }
                else
                {
                    onError?.Invoke();
                }
            }
            else
            {
                onError?.Invoke();
            }
        }
    }
}
