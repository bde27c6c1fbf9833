/*
 * Editor-created asset listing Addressable references to body items; all of its behaviour comes
 * from ItemList.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Content/Characters/Lists/Bodies List", fileName = "Body Items List")]
    public class CharacterBodyItemDataList : ItemList<CharacterBodyItemData>
    { }
}
