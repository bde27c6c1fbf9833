using System;
using System.Collections;
using UnityEngine;

namespace PrivaNia
{
    /// <summary>
    /// Show and Hide wait for the length of the first controller clip whose name contains "Show" or
    /// "Hide"; with no such clip the wait is zero and onComplete fires on the next frame.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class AnimatedPanel : MonoBehaviour
    {
        #region Variables

        [Header("Panel Animation Fields")]

        [SerializeField]
        private bool deactivateOnHide = true;

        private Animator animator = null;
        private Coroutine transitionRoutine = null;

        private float showDuration = 0;
        private float hideDuration = 0;

        private const string ShowPanelTriggerName = "Show";
        private const string HidePanelTriggerName = "Hide";

        public float ShowDuration { get { return showDuration; } }
        public float HideDuration { get { return hideDuration; } }
        public bool IsTransitioning
        {
            get
            {
                return transitionRoutine != null;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Must run before Show or Hide, which use the cached animator and durations.
        /// </summary>
        public void Initialize()
        {
            // Get the animator
            animator = GetComponent<Animator>();

            // Matching is by substring, so any clip name containing "Show" counts, and the first
            // match in the array wins.
            AnimationClip showClip = Array.Find(animator.runtimeAnimatorController.animationClips, clip => clip.name.Contains(ShowPanelTriggerName));
            AnimationClip hideClip = Array.Find(animator.runtimeAnimatorController.animationClips, clip => clip.name.Contains(HidePanelTriggerName));

            // Check clips were found
            showDuration = showClip != null ? showClip.length : 0;
            hideDuration = hideClip != null ? hideClip.length : 0;
        }

        /// <summary>
        /// Clearing transitionRoutine before invoking onComplete lets the callback start a new
        /// transition without it being seen as still running.
        /// </summary>
        private IEnumerator Transitioning(float transitionDuration, Action onComplete)
        {
            yield return new WaitForSeconds(transitionDuration);

            transitionRoutine = null;
            onComplete?.Invoke();
        }

        /// <summary>
        /// Should be used to show the view
        /// </summary>
        public void Show(Action onComplete = null)
        {
            // Check if the panel is already transitioning to hide it before start
            if (IsTransitioning)
                StopCoroutine(transitionRoutine);

            // Activation comes before the trigger and the coroutine, because an inactive object
            // can neither animate nor start coroutines.
            gameObject.SetActive(true);

            animator.SetTrigger(ShowPanelTriggerName);

            transitionRoutine = StartCoroutine(Transitioning(showDuration, onComplete));
        }


        /// <summary>
        /// Should be used to hide the view
        /// </summary>
        public void Hide(Action onComplete = null)
        {
            // Check if the panel is already transitioning to show it before end
            if (IsTransitioning)
                StopCoroutine(transitionRoutine);

            // Deactivation is appended after the caller's callback, so the caller runs while the
            // panel is still active.
            if(deactivateOnHide)
                 onComplete += () => gameObject.SetActive(false);

            // A panel that is already inactive can neither animate nor start the wait, so it
            // completes at once.
            if (!gameObject.activeInHierarchy)
            {
                transitionRoutine = null;
                onComplete?.Invoke();
                return;
            }

            animator.SetTrigger(HidePanelTriggerName);

            // Interrupting a transition drops its onComplete, so an interrupted Show or Hide never
            // reports completion.
            transitionRoutine = StartCoroutine(Transitioning(hideDuration, onComplete));
        }
        #endregion
    }
}
