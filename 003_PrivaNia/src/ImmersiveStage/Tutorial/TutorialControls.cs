/*
 * Owns the tutorials that are its direct children and runs at most one of them at a time with a
 * shared next button. ActivateTutorial starts a named tutorial that is not yet completed, but only
 * when none is active. Each press of the next button advances that tutorial. When it runs out of
 * slides, the controller hides it and the button and raises OnFinishTutorial with its name. If
 * every tutorial is then completed, it also raises OnFinishAllTutorials.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.ImmersiveStage.Tutorial
{
    public class TutorialControls : MonoBehaviour
    {
        [SerializeField] Button nextButton = null;
        List<Tutorial> tutorials = new List<Tutorial>();

        Tutorial activeTutorial = null;

        public event Action OnFinishAllTutorials = null;
        public event Action<string> OnFinishTutorial = null;

        private void Awake()
        {
            nextButton.onClick.AddListener(AdvanceCurrentTutorial);
            // As the last sibling, the button draws over the tutorial overlays and stays
            // clickable.
            nextButton.transform.SetAsLastSibling();
            nextButton.gameObject.SetActive(false);

            for (int i = 0; i < transform.childCount; i++)
            {
                var t = transform.GetChild(i).GetComponent<Tutorial>();
                if (t != null)
                    tutorials.Add(t);
            }
            foreach (var t in tutorials)
            {
                t.gameObject.SetActive(false);
            }

            if(AllTutorialsFinished())
                OnFinishAllTutorials?.Invoke();
        }

        private void OnDestroy()
        {
            nextButton.onClick.RemoveListener(AdvanceCurrentTutorial);
        }

        //Next button callback
        public void AdvanceCurrentTutorial()
        {
            if (activeTutorial == null)
                return;
            bool advanced = activeTutorial.Advance();
            if (!advanced)
            {
                nextButton.gameObject.SetActive(false);
                activeTutorial.gameObject.SetActive(false);
                var finishedTutorialName = activeTutorial.GetName();
                // Cleared before OnFinishTutorial is raised, so a handler can call
                // ActivateTutorial to chain the next tutorial, which would otherwise be refused.
                activeTutorial = null;

                OnFinishTutorial?.Invoke(finishedTutorialName);

                if (AllTutorialsFinished())
                    OnFinishAllTutorials?.Invoke();
            }
        }

        public bool AllTutorialsFinished()
        {
            return tutorials.TrueForAll(t => t.GetCompleted());
        }

        /// <summary>
        /// Does nothing when a tutorial is already running, the name is empty, no child has that
        /// name, or that tutorial is completed. If several children share a name, the first match
        /// wins.
        /// </summary>
        public void ActivateTutorial(string tutorialName)
        {
            if (activeTutorial != null) return;
            if (string.IsNullOrEmpty(tutorialName)) return;

            var tutorial = tutorials.Find(t => t.GetName() == tutorialName);

            if (tutorial == null) return;
            if (tutorial.GetCompleted()) return;

            activeTutorial = tutorial;

            nextButton.gameObject.SetActive(true);
            activeTutorial.gameObject.SetActive(true);
        }

        public bool HasActiveTutorial()
        {
            if (activeTutorial != null)
                return true;
            return false;
        }
    }
}
