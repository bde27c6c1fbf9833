/*
 * A stage object for a placed element. It supplies the item's thumbnail, or null when the content
 * or item is missing, plus optional placement values that stay null until assigned.
 */
using UnityEngine;

namespace PrivaNia
{
    public class StageElement : StageObject<ElementContentData, ElementItemData>
    {
        public Sprite ThumbnailSprite
        {
            get
            {
                if (contentObject != null && contentObject.item != null)
                {
                    return contentObject.item.thumbnailSprite;
                }
                return null;
            }
        }

        public Vector3? Position { get; set; } = null;
        public float? ScaleFactor { get; set; } = null;
        public float? Rotation { get; set; } = null;
        public bool Flipped { get; set; } = false;
    }
}
