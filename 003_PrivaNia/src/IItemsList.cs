using System.Collections.Generic;
using UnityEngine.AddressableAssets;

namespace PrivaNia
{
    /// <summary>
    /// A list of addressable item references.
    /// </summary>
    public interface IItemsList
    {
        List<AssetReference> Items { get; }
    }
}
