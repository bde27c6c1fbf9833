using UnityEngine;

namespace PrivaNia.ImmersiveStage.Tutorial
{
    /// <summary>
    /// Skips this slide as soon as it is shown when its target is inactive, because there is
    /// nothing to point at.
    /// </summary>
    public class ConditionalTutorialBalloonActivator : MonoBehaviour
    {
        [SerializeField] private Tutorial belongingTutorial = null;
        [SerializeField] private Transform target = null;

        private void OnEnable()
        {
            // Skipping the last slide ends the tutorial, so the controls close it as the next
            // button would.
            if (!target.gameObject.activeSelf && !belongingTutorial.Advance())
            {
                belongingTutorial.GetComponentInParent<TutorialControls>().AdvanceCurrentTutorial();
            }
        }
    }
}
