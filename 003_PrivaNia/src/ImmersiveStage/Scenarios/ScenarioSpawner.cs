/*
 * Replaces any previously spawned scenario. It destroys the old instance, instantiates the content
 * data's prefab under this transform and returns the new Scenario component.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage.Scenarios {
	public class ScenarioSpawner : MonoBehaviour {
		private Scenario spawnedScenario = null;

		public Scenario SpawnScenario(ScenarioContentData scenarioContentData) {
			if(spawnedScenario) Destroy(spawnedScenario.gameObject);

			GameObject scenarioObject = Instantiate<GameObject>(scenarioContentData.scenarioPrefab, transform);
			spawnedScenario = scenarioObject.GetComponent<Scenario>();
			return spawnedScenario;
		}
	}
}
