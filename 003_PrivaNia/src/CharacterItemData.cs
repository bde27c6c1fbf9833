/*
 * Base for character part items. Subclasses fix BodyPart, and menus get the thumbnail and the
 * name, with IsNew true for ids 200 to 209 inclusive.
 */
using UnityEngine;

namespace PrivaNia
{
    public abstract class CharacterItemData : ItemData, IMenuItemData
    {
        public Sprite thumbnailSprite;
        public abstract BodyPart BodyPart { get; }

        public Sprite GetItemSprite() => thumbnailSprite;
        public string GetItemText() => name;
        public bool IsNew() => id >= 200 && id <= 209;
    }
}
