/*
 * Connects stage buttons to a details popup. Initialize stores and hides the popup, and enables
 * buttons and cursor changers only up to the last completed stage. It also wires each available
 * button to raise an event with its stage index. A listener then decides the content and calls
 * ShowStageDetails to fill and open the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Fentetor.MouseCursor;

namespace PrivaNia.UI
{
    public class StorySummaryPopupsController : MonoBehaviour
    {
        [Header("UI References")]
        [SerializeField] private Button[] stageDetailsButtons = new Button[StoryData.StagesCount];
        [SerializeField] private MouseCursorChanger[] mouseCursorChanger = new MouseCursorChanger[StoryData.StagesCount];

        private StageDetailsPopUp storyDetailsPopUp;
        public event Action<int> OnStageDetailsSelected;

        private void OnDestroy()
        {
            for (int i = 0; i < stageDetailsButtons.Length; i++)
                stageDetailsButtons[i].onClick.RemoveAllListeners();
        }

        public void Initialize(StageDetailsPopUp storyDetailsPopUp, int lastCompletedStageIndex)
        {
            this.storyDetailsPopUp = storyDetailsPopUp;
            this.storyDetailsPopUp.gameObject.SetActive(false);

            for (int i = 0; i < StoryData.StagesCount; i++)
            {
                bool available = i <= lastCompletedStageIndex;
                // Disabling the components rather than the objects keeps locked stages visible but
                // unclickable.
                stageDetailsButtons[i].enabled = available;
                mouseCursorChanger[i].enabled = available;

                if (available)
                {
                    // The loop variable is copied so that each lambda keeps its own stage index
                    // instead of the final value of i.
                    int stageIndex = i;
                    stageDetailsButtons[i].onClick.AddListener(() =>
                    {
                        OnStageDetailsSelected?.Invoke(stageIndex);
                    });
                }
            }
        }

        public void ShowStageDetails(string title, string story, Sprite preview)
        {
            // Before Initialize has run, this logs a warning and returns without showing anything.
            if(!storyDetailsPopUp)
            {
                Debug.LogWarning("The controller was not yet initialized.");
                return;
            }

            storyDetailsPopUp.SetTitle(title);
            storyDetailsPopUp.SetStoryText(story);
            storyDetailsPopUp.SetStoryPreview(preview);

            // The popup is activated only after all three values are set, so it never shows stale
            // content.
            storyDetailsPopUp.gameObject.SetActive(true);
        }
    }
}
