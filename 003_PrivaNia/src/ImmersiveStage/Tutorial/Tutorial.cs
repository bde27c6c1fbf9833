/*
 * Runs one tutorial whose slides are its child objects, shown one at a time. Enabling it shows
 * only the first slide. Advance hides the current slide and shows the next; once past the last
 * slide it marks the state data completed and returns false.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage.Tutorial
{
    public class Tutorial : MonoBehaviour
    {
        [SerializeField] string tutorialName = null;
        [SerializeField] TutorialStateData stateData = null;

        int currentIndex = 0;

        private void OnEnable()
        {
            ResetSlides();
        }

        private void ResetSlides()
        {
            currentIndex = 0;
            foreach (Transform t in transform)
            {
                if (t.gameObject.activeSelf)
                    t.gameObject.SetActive(false);
            }
            if(transform.childCount > 0)
                transform.GetChild(0).gameObject.SetActive(true);
        }

        public string GetName()
        {
            return tutorialName;
        }

        public bool GetCompleted()
        {
            return stateData.Completed;
        }

        /// <summary>
        /// With three slides the index goes 0→1 (true), 1→2 (true), then 2→3 (false, Completed
        /// set); any further call also returns false.
        /// </summary>
        public bool Advance()
        {
            if (currentIndex >= transform.childCount)
            {
                stateData.Completed = true;
                return false;
            }
            transform.GetChild(currentIndex).gameObject.SetActive(false);
            currentIndex++;
            if (currentIndex >= transform.childCount)
            {
                stateData.Completed = true;
                return false;
            }
            transform.GetChild(currentIndex).gameObject.SetActive(true);
            return true;
        }
    }
}
