/*
 * Shows one activity's full details and a journal tab whose progress lives in a journal data
 * object. Initialization builds the presenter from the activity data, which calls back into
 * LoadActivityDetails, and then restores the journal toggles and text fields when both saved
 * arrays exist. On finalize the current toggle states and field texts are copied back into the
 * journal data, so they outlast the screen. Connection errors are raised to listeners as an error
 * event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PrivaNia.Audio;
using PrivaNia.UI;
using TMPro;

namespace PrivaNia.Presentation
{
    public class ActivityFullDetailsView : View<ActivityFullDetailsPresenter, ActivityFullDetailsScreen, ActivityFullDetailsEndMessage>, IThrowErrorView
    {
        [Header("Activity Full Details")]
        [SerializeField] private Button returnButton = null;

        [SerializeField] private GameObject journalTab = null;

        [SerializeField] private ActivityDetailsView activityDetailsView = null;
        [SerializeField] private JournalView journalView = null;

        [Header("Music")]
        [SerializeField] private string musicName = "amb_introflutes";

        [Header("Input Data")]
        [SerializeField] private ActivityData activityData = null;
        
        [Header("Input & Output Data")]
        [SerializeField] private JournalData journalData = null;

        [Header("Error Data")]
        [SerializeField] private ErrorData connectionErrorData = null;
        
        public event Action OnReturned;

        public event Action<ErrorData, string[]> OnErrorThrown;

        protected override void OnInitialize()
        {
            presenter = new ActivityFullDetailsPresenter(this, activityData.data);

            // The journal is restored only when both arrays are non-null; if only one was saved,
            // neither is loaded.
            if (journalData != null)
            {
                if (journalData.Steps != null && journalData.DifficultyExperience != null)
                {
                    LoadJournalData();
                }
            }
        }

        protected override void OnStart()
        {
            returnButton.onClick.AddListener(OnReturn);

            BGMusicSceneManager.sceneInstance.PlayTrack(musicName, false);
        }

        /// <summary>
        /// Saving on finalize means the journal data holds the screen's state at the moment it is
        /// left.
        /// </summary>
        protected override void OnFinalize()
        {
            SaveJournalData();
        }

        protected override void OnDestruction()
        {
            returnButton.onClick.RemoveListener(OnReturn);
        }

        private void OnReturn()
        {
            OnReturned?.Invoke();
        }

        public void ShowConnectionError()
        {
            OnErrorThrown?.Invoke(connectionErrorData, null);
        }

        public void LoadActivityDetails(Communication.Model.Activity activity)
        {
            activityDetailsView.SetActivityTitle(activity.title);
            activityDetailsView.SetDueDate(activity.due_date);
            activityDetailsView.SetTeacherName(activity.teacher_name);
            activityDetailsView.SetTarget(activity.target);
            activityDetailsView.SetMissionTitle(activity.mission_label);
            activityDetailsView.SetMissionDescription(activity.mission);
            activityDetailsView.SetBeforeStartTitle(activity.before_start_label);
            activityDetailsView.SetBeforeStartDescription(activity.before_start);
            activityDetailsView.SetRememberTitle(activity.remember_label);
            activityDetailsView.SetRememberDescription(activity.remember);
            activityDetailsView.SetCharactersDefinitionTitle(activity.characters_definition_label);
            activityDetailsView.SetCharactersDefinitionDescription(activity.characters_definition);

            // If the journal has no sections, deactivate the journal tab button.
            bool hasStoryStructureSection = Convert.ToBoolean(activity.has_tasks);
            bool hasDifficultySection = Convert.ToBoolean(activity.has_indicators);
            // With both converted flags false the whole tab is hidden; otherwise each section is
            // set on its own, e.g. tasks true and indicators false shows only the story structure
            // section.
            if (!hasStoryStructureSection && !hasDifficultySection)
            {
                journalTab.SetActive(false);
            }
            else
            {
                journalTab.SetActive(true);
                journalView.ToggleStoryStructureSection(hasStoryStructureSection);
                journalView.ToggleDifficultySection(hasDifficultySection);
            }
        }

        private void LoadJournalData()
        {
            // Pushes saved step flags into the toggles and saved texts into the input fields;
            // called only once both arrays are known to be non-null.
            journalView.SetToggles(journalData.Steps);
            journalView.SetInputFields(journalData.DifficultyExperience);
        }

        private void SaveJournalData()
        {
            if (journalData != null)
            {
                Toggle[] toggles = journalView.GetToggles();
                // A missing or empty steps array is sized to the toggle count; an existing one
                // keeps its length and the loop reads that many toggles, so a saved array must not
                // be longer than the toggle list.
                if (journalData.Steps == null || journalData.Steps.Length == 0)
                {
                    journalData.Steps = new bool[toggles.Length];
                }
                for (int i = 0; i < journalData.Steps.Length; i++)
                {
                    journalData.Steps[i] = toggles[i].isOn;
                }
                
                TMP_InputField[] inputFields = journalView.GetInputFields();
                // Same rule for texts: a missing or empty array is sized to the field count,
                // otherwise each saved slot takes the text of the field at the same index.
                if (journalData.DifficultyExperience == null || journalData.DifficultyExperience.Length == 0)
                {
                    journalData.DifficultyExperience = new string[inputFields.Length];
                }
                for (int i = 0; i < journalData.DifficultyExperience.Length; i++)
                {
                    journalData.DifficultyExperience[i] = inputFields[i].text;
                }
            }
        }
    }
}
