using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using PrivaNia.Communication.Model;

namespace PrivaNia
{
    /// <summary>
    /// This class pairs an Item with its Content.
    /// The content contains the info that can be shared between multiple items with the same contents
    /// (e.g. the same prefab is used for many items, so that prefab and other info are part of the Content).
    /// </summary>
    /// <typeparam name="CT">Content Type</typeparam>
    /// <typeparam name="IT">Item Type</typeparam>
    public class AddressableContent<CT, IT> where CT : ScriptableObject
                                             where IT : ItemData
    {
        public AssetReference itemReference;
        public CT content;
        public IT item;

        public AssetReference ItemReference
        {
            get { return itemReference; }
        }

        public AssetReference ContentReference
        {
            get { return item.contentReference; }
        }
    }
}
