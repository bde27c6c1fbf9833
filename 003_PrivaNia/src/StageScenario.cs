/*
 * A stage object for a scenario that adds the item's thumbnail sprite, or null when the content
 * object or item is missing.
 */
using UnityEngine;

namespace PrivaNia
{
    public class StageScenario : StageObject<ScenarioContentData, ScenarioItemData>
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
    }
}
