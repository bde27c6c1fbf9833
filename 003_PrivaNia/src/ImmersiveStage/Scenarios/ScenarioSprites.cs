/*
 * Holds the scenario's left anchor, right anchor and foreground renderers as arrays set in the
 * Inspector. The arrays are returned as-is, so callers share the same instances.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage.Scenarios {
	public class ScenarioSprites : MonoBehaviour {
		[Header("Anchors")]
		[SerializeField] private SpriteRenderer[] leftAnchors = null;
		[SerializeField] private SpriteRenderer[] rightAnchors = null;
		[SerializeField] private SpriteRenderer[] foregroundSprites = null;

		public SpriteRenderer[] LeftAnchors => leftAnchors;
		public SpriteRenderer[] RightAnchors => rightAnchors;
		public SpriteRenderer[] ForegroundSprites => foregroundSprites;
	}
}
