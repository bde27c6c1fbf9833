/*
 * Editor-created asset listing Addressable references to element items; all of its behaviour comes
 * from ItemList.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Items/Elements/Element Items Data List", fileName = "Element Items Data List")]
    public class ElementItemsDataList : ItemList<ElementItemData>
    { }
}
