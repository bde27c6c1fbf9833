/*
 * Editor-created asset listing Addressable references to face items; all of its behaviour comes
 * from ItemList.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Content/Characters/Lists/Faces List", fileName = "Face Items List")]
    public class CharacterFaceItemDataList : ItemList<CharacterFaceItemData>
    { }
}
