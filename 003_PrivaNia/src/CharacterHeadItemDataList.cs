/*
 * Editor-created asset listing Addressable references to head items; all of its behaviour comes
 * from ItemList.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Content/Characters/Lists/Heads List", fileName = "Head Items List")]
    public class CharacterHeadItemDataList : ItemList<CharacterHeadItemData>
    { }
}
