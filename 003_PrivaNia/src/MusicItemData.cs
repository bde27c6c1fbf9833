/*
 * Music menu item shown by name only: it has no sprite and is never flagged as new.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Items/Audio/Music Item Data", fileName = "Music Item Data")]
    public class MusicItemData : ItemData, IMenuItemData
    {
        public Sprite GetItemSprite() => null;
        public string GetItemText() => name;
        public bool IsNew() => false;
    }
}
