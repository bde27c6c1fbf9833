/*
 * Element menu item with a category and a thumbnail. Menus show the thumbnail and the name, and
 * IsNew is true for ids 200 to 220 inclusive.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Items/Elements/Element Item Data", fileName = "Element Item Data")]
    public class ElementItemData : ItemData, IMenuItemData
    {
        public ElementCategory category;
        public Sprite thumbnailSprite;

        public Sprite GetItemSprite() => thumbnailSprite;
        public string GetItemText() => name;
        public bool IsNew() => id >= 200 && id <= 220;
    }
}
