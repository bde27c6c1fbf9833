/*
 * Editor-created asset listing Addressable references to scenario items; all of its behaviour
 * comes from ItemList.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Items/Scenarios/Scenario Data List", fileName = "Scenarios Data List")]
    public class ScenarioItemsDataList : ItemList<ScenarioItemData>
    { }
}
