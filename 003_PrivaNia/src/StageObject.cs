using PrivaNia.Communication.Model;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace PrivaNia
{
    /// <summary>
    /// This is the base class for any type of object that this application might use.
    /// Contains references to object's content (prefab or scriptable object) and item.
    /// Interfaces can be implemented indirectly, thru the corresponding member in this class.
    /// </summary>
    /// <typeparam name="CT">Content Type</typeparam>
    /// <typeparam name="IT">Item Type</typeparam>
    public abstract class StageObject<CT, IT> where CT : ScriptableObject
                                              where IT : ItemData
    {
        /// <summary>
        /// May be null; every accessor below returns a null or -1 fallback in that case.
        /// </summary>
        public AddressableContent<CT, IT> contentObject;

        public AssetReference ItemReference
        {
            get
            {
                // Null when no content is assigned, and the null is what lets the release
                // collectors skip it.
                return contentObject != null ? contentObject.ItemReference : null;
            }
        }

        public AssetReference ContentReference
        {
            get
            {
                return contentObject != null ? contentObject.ContentReference : null;
            }
        }

        /// <summary>
        /// -1 when there is no content or item, which keeps it separate from real ids.
        /// </summary>
        public int ObjectId
        {
            get
            {
                if (contentObject == null || contentObject.item == null) return -1;

                return contentObject.item.id;
            }
        }

        public string ObjectName
        {
            get
            {
                if (contentObject == null || contentObject.item == null) return null;

                return contentObject.item.name;
            }
        }
    }
}
