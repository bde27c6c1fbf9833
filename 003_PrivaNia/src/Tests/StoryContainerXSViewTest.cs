/*
 * Drives two story views from test controls. The slider picks a stage, which is shown in a label
 * and cast to a StoryProgressState. The star toggles push their states for the current stage to
 * the achievements view.
 */
using PrivaNia.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivaNia.Tests
{
    public class StoryContainerXSViewTest : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI stageLabel = null;
        [SerializeField] private Slider stageSlider = null;
        [SerializeField] private List<Toggle> starToggles = new List<Toggle>();
        [SerializeField] private StoryProgressView storyStepsContainerXsView = null;
        [SerializeField] private StoryLocalAchievementsView storyLocalAchievementsContainerXsView = null;

        private int stage = 0;

        private void Start()
        {
            stageSlider.onValueChanged.AddListener(ChangeStage);
            // Applies the starting stage 0 once, so the label and progress view are set before the
            // slider moves.
            ChangeStage(stage);
            foreach (Toggle starToggle in starToggles)
                starToggle.onValueChanged.AddListener(ActivateStars);
        }

        private void ChangeStage(float value)
        {
            // The cast truncates, so a slider value of 2.7 becomes stage 2.
            stage = (int) value;

            stageLabel.text = $"Etapa *{stage}*";
            storyStepsContainerXsView.SetCurrentState((StoryProgressState) stage);
        }

        private void ActivateStars(bool value)
        {
            foreach (Toggle starToggle in starToggles)
                storyLocalAchievementsContainerXsView.ChangeStarStateFromStep(stage, starToggle.transform.GetSiblingIndex(), starToggle.isOn);
        }
    }
}
