/*
 * Generic base for item list assets. T only constrains the subclass, because the list itself
 * stores untyped AssetReferences.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace PrivaNia
{
    public abstract class ItemList<T> : ScriptableObject, IItemsList where T : ItemData
    {
        public List<AssetReference> items;

        public List<AssetReference> Items => items;
    }
}
