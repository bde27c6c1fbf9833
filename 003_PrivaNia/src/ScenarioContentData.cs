/*
 * Editor-created scenario content asset holding the scenario prefab and an Addressable reference
 * to its default music, keyed by id.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace PrivaNia
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Content/Scenarios/Scenario Content Data", fileName = "Scenario Content Data")]
    public class ScenarioContentData : ScriptableObject
    {
        public int id;
        public GameObject scenarioPrefab;
        public AssetReference defaultMusicReference;
    }
}
