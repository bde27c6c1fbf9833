/*
 * Editor-created asset listing Addressable references to expression items; all of its behaviour
 * comes from ItemList.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Content/Characters/Lists/Expressions List", fileName = "Expressions Items List")]
    public class CharacterExpressionItemDataList : ItemList<CharacterExpressionItemData>
    { }
}
