using UnityEngine;

namespace PrivaNia
{
    /// <summary>
    /// What a menu item shows: its picture, its text, and whether it is new.
    /// </summary>
    public interface IMenuItemData
    {
        Sprite GetItemSprite();

        string GetItemText();

        bool IsNew();
    }
}
