/*
 * Editor-created asset listing Addressable references to music items; ItemList supplies all of its
 * behaviour.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Items/Audio/Music Items List", fileName = "Music Items List")]
    public class MusicItemsDataList : ItemList<MusicItemData>
    { }
}
