/*
 * Scenario menu item with a thumbnail and a ScenarioType. Menus show the thumbnail and the name,
 * and it is never flagged as new.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Items/Scenarios/Scenario Item Data", fileName = "Scenario Item Data")]
    public class ScenarioItemData : ItemData, IMenuItemData
    {
        public Sprite thumbnailSprite;
        public ScenarioType scenarioType;

        public Sprite GetItemSprite() => thumbnailSprite;
        public string GetItemText() => name;
        public bool IsNew() => false;
    }
}
