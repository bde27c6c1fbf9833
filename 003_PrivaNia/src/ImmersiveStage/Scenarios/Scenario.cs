/*
 * Exposes a spawned scenario prefab's left and right anchors, foreground sprites, help phrases and
 * word-position parent through read-only properties. Most of these forward to the ScenarioSprites
 * and HelpPhrasesSetter components, which RequireComponent keeps on the same object.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage.Scenarios {
	[RequireComponent(typeof(ScenarioSprites), typeof(HelpPhrasesSetter))]
	public class Scenario : MonoBehaviour {
		[SerializeField] private ScenarioSprites scenarioSprites = null;
		[SerializeField] private HelpPhrasesSetter helpPhrasesSetter = null;
		[SerializeField] private Transform wordPositionsParent = null;
		public SpriteRenderer[] LeftAnchors => scenarioSprites.LeftAnchors;
		public SpriteRenderer[] RightAnchors => scenarioSprites.RightAnchors;
		public SpriteRenderer[] ForegroundSprites => scenarioSprites.ForegroundSprites;

		public string[] Phrases => helpPhrasesSetter.FinalPhrases;
		public Transform WordPositionsParent => wordPositionsParent;
	}
}
