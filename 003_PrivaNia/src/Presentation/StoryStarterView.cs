/*
 * Drives the welcome screen, where the user can start a story directly or first look up an
 * activity by its code. Button clicks and code-field edits become events, and the
 * StoryStarterPresenter created in OnInitialize responds through the public Show, Set and Load
 * methods. Listeners are attached in OnStart and detached in OnDestruction using the same method
 * groups. When the view finalizes, the presenter's outputs are copied into the serialized data
 * assets. Errors are not displayed here; they are raised through OnErrorThrown with one of three
 * ErrorData assets.
 */
using System;
using PrivaNia.UI;
using PrivaNia.Communication.Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Presentation
{
    public class StoryStarterView : View<StoryStarterPresenter, StoryStarterScreen, StoryStarterEndMessage>,
                                    IThrowErrorView
    {
        [Header("Welcome Screen")]
        [SerializeField] private Button backButton = null;
        [SerializeField] private Button startNewStoryButton = null;
        [SerializeField] private Button viewActivityButton = null;
        [SerializeField] private TMP_Text checkActivityButtonText = null;
        /// <summary>
        /// Its text is what OnActivityChecked sends, untrimmed, and whether it is blank decides if
        /// viewActivityButton can be clicked.
        /// </summary>
        [SerializeField] private TMP_InputField activityCodeInputField = null;

        [Header("Activity Details")]
        [SerializeField] private Button useActivityButton = null;
        [SerializeField] private Button changeActivityButton = null;
        [SerializeField] private ActivityDetailsView activityDetailsView = null;

        /// <summary>
        /// Filled in OnFinalize from the presenter, except journalData, which is only cleared by
        /// ResetJournalData.
        /// </summary>
        [Header("Output Data")]
        [SerializeField] private StoryEditionData storyEditionData = null;
        [SerializeField] private StoryNameEditionData storyNameEditionData = null;
        [SerializeField] private StoryCharactersData storyCharactersData = null;
        [SerializeField] private StageScenariosData stageScenariosData = null;
        [SerializeField] private StageElementsData stageElementsData = null;
        [SerializeField] private StagesMusicData stagesMusicData = null;
        [SerializeField] private StoryTextData storyTextData = null;
        [SerializeField] private LocalAchievementsStatusData localAchievementsStatusData = null;
        [SerializeField] private ActivityData activityData = null;
        [SerializeField] private JournalData journalData = null;

        /// <summary>
        /// ShowActivityError uses activityErrorData and passes the rejected code as its argument;
        /// the story and connection errors carry no arguments.
        /// </summary>
        [Header("Errors Data")]
        [SerializeField] private ErrorData activityErrorData = null;
        [SerializeField] private ErrorData storyErrorData = null;
        [SerializeField] private ErrorData connectionErrorData = null;

        /// <summary>
        /// Carries the code field's text exactly as typed, including any surrounding spaces.
        /// </summary>
        public event Action<string> OnActivityChecked = null;
        /// <summary>
        /// Raised by both startNewStoryButton and useActivityButton, so a handler cannot tell from
        /// the event which button was clicked.
        /// </summary>
        public event Action OnNewStoryStarted = null;
        public event Action OnChangeActivitySelected = null;
        public event Action OnReturnedSelected = null;

        public event Action<ErrorData, string[]> OnErrorThrown;

        protected override void OnInitialize()
        {
            // Must exist before OnFinalize runs, because OnFinalize reads every output from
            // presenter.
            presenter = new StoryStarterPresenter(this);
        }

        protected override void OnFinalize()
        {
            // Each asset's data is overwritten unconditionally, so an output the presenter left
            // null becomes null in the asset.
            storyEditionData.data = presenter.StoryEditionOutput;
            storyNameEditionData.data = presenter.StoryNameEditionOutput;
            storyCharactersData.data = presenter.StoryCharactersOutput;
            stageScenariosData.data = presenter.StageScenariosOutput;
            stageElementsData.data = presenter.StageElementsOutput;
            stagesMusicData.data = presenter.StagesMusicOutput;
            storyTextData.data = presenter.StoryTextOutput;
            localAchievementsStatusData.data = presenter.LocalAchievementsStatusOutput;
            activityData.data = presenter.ActivityOutput;
        }

        protected override void OnStart()
        {
            AddUIListeners();
            ResetWelcomeFields();
        }

        protected override void OnDestruction()
        {
            RemoveUIListeners();
        }

        private void AddUIListeners()
        {
            backButton.onClick.AddListener(OnSelectReturn);
            activityCodeInputField.onValueChanged.AddListener(OnActivityCodeFill);
            startNewStoryButton.onClick.AddListener(OnStartNewStory);
            viewActivityButton.onClick.AddListener(OnCheckActivity);
            useActivityButton.onClick.AddListener(OnStartNewStory);
            changeActivityButton.onClick.AddListener(OnSelectChangeActivity);
        }

        /// <summary>
        /// Each removal uses the same method group as its matching add; delegates built from the
        /// same method on the same instance compare equal, so every listener is matched and
        /// removed.
        /// </summary>
        private void RemoveUIListeners()
        {
            backButton.onClick.RemoveListener(OnSelectReturn);
            activityCodeInputField.onValueChanged.RemoveListener(OnActivityCodeFill);
            startNewStoryButton.onClick.RemoveListener(OnStartNewStory);
            viewActivityButton.onClick.RemoveListener(OnCheckActivity);
            useActivityButton.onClick.RemoveListener(OnStartNewStory);
            changeActivityButton.onClick.RemoveListener(OnSelectChangeActivity);
        }

        private void ResetWelcomeFields()
        {
            // The explicit disable on the next line keeps the view button off whether or not
            // clearing the text raises a change event.
            activityCodeInputField.text = string.Empty;
            viewActivityButton.interactable = false;
            checkActivityButtonText.text = "Ver actividad";
        }

        private void OnActivityCodeFill(string input)
        {
            // Only a code containing at least one non-whitespace character enables the button: ""
            // and "   " leave it off, and " A1 " turns it on.
            viewActivityButton.interactable = !string.IsNullOrEmpty(input) && !string.IsNullOrWhiteSpace(input);
        }

        /// <summary>
        /// Does not check the code field, so the view button can be enabled while the field is
        /// blank, until the next edit reapplies OnActivityCodeFill's rule.
        /// </summary>
        public void EnableWelcomeScreenButtons()
        {
            startNewStoryButton.interactable = true;
            viewActivityButton.interactable = true;
        }

        public void DisableWelcomeScreenButtons()
        {
            startNewStoryButton.interactable = false;
            viewActivityButton.interactable = false;
        }

        private void OnSelectReturn()
        {
            OnReturnedSelected?.Invoke();
        }

        private void OnStartNewStory()
        {
            OnNewStoryStarted?.Invoke();
        }

        private void OnCheckActivity()
        {
            OnActivityChecked?.Invoke(activityCodeInputField.text);
        }

        private void OnSelectChangeActivity()
        {
            OnChangeActivitySelected?.Invoke();
        }

        public void ShowActivityError(string incorrectCode)
        {
            OnErrorThrown?.Invoke(activityErrorData, new[] { incorrectCode });
        }

        public void ShowStoryError()
        {
            OnErrorThrown?.Invoke(storyErrorData, null);
        }

        public void ShowConnectionError()
        {
            OnErrorThrown?.Invoke(connectionErrorData, null);
        }

        /// <summary>
        /// While a lookup runs, the view button is disabled and shows a loading label. Passing
        /// false re-enables the button whatever the field holds and restores the idle label also
        /// set by ResetWelcomeFields.
        /// </summary>
        public void SetActivityLoadingStatus(bool isLoading)
        {
            viewActivityButton.interactable = !isLoading;
            checkActivityButtonText.text = !isLoading ? "Ver actividad" : "Cargando...";
        }

        /// <summary>
        /// activity must be non-null. Each label field goes to its title setter and its paired text
        /// to the matching description setter; title, due date, teacher and target are passed as
        /// given.
        /// </summary>
        public void LoadActivityDetails(Activity activity)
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
        }

        /// <summary>
        /// Clears the journal's steps and difficulty experience; OnFinalize does not write
        /// journalData, so this is the only change the view makes to it.
        /// </summary>
        public void ResetJournalData()
        {
            journalData.Steps = null;
            journalData.DifficultyExperience = null;
        }
    }
}
