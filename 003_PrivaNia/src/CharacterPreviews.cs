using UnityEngine;

namespace PrivaNia
{
    /// <summary>
    /// The sprites captured of a character when it is saved: its full body and its thumbnail.
    /// </summary>
    public class CharacterPreviews
    {
        public Sprite fullBodySprite;
        public Sprite thumbnailSprite;
    }
}
