/*
 * Base for catalogue item assets: a name, an id and an Addressable reference to the item's
 * content, exposed through IDatabaseObject.
 */
using PrivaNia.Communication.Model;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace PrivaNia
{
    public abstract class ItemData : ScriptableObject, IDatabaseObject
    {
        public string name;
        public int id;
        public AssetReference contentReference;

        public int Id => id;
        public string Name => name;
    }
}
