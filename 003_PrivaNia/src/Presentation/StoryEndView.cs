/*
 * Acts as the Unity half of the end-of-story screen. It builds a StoryEndPresenter from seven data
 * assets and forwards button clicks, name edits and stage selections as events. The presenter uses
 * its setters to fill the previews, the name field, the activity button and the stage details
 * pop-up. Stage details go through StorySummaryPopupsController, which this view initializes and
 * listens to.
 */
using System;
using PrivaNia.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Presentation
{
    public class StoryEndView : View<StoryEndPresenter, StoryEndScreen, StoryEndEndMessage>, IThrowErrorView
    {
        // Actions events
        public event Action OnShowActivitySelected = null;
        public event Action OnContinued = null;
        public event Action OnExited = null;
        public event Action<string> OnStoryNameEdited = null;
        public event Action<int> OnEditPreviousStageSelected = null;
        public event Action<int> OnStageDetailsSelected = null;

        // Throw error events
        public event Action<ErrorData, string[]> OnErrorThrown = null;

        #region Methods

        // Presenter
        protected override void OnInitialize ()
        {
            // The presenter's constructor calls back into this view at once, so the popup
            // controller and the previews get their data during initialization.
            presenter = new StoryEndPresenter(
                this,
                storyEditionData.data,
                storyNameEditionData.data,
                storyCharactersData.data,
                stageScenariosData.data,
                stageElementsData.data,
                stagesMusicData.data,
                storyTextData.data
                );
        }

        protected override void OnFinalize ()
        {
            // Only the story edition and the name are written back. The other data passed in is
            // only read by this screen. A null output, as on exit, keeps the existing data.
            if (presenter.StoryEditionOutput != null) storyEditionData.data = presenter.StoryEditionOutput;
            if (presenter.StoryNameEditionOutput != null) storyNameEditionData.data = presenter.StoryNameEditionOutput;
        }

        // Unity
        protected override void OnStart ()
        {   
            // The name field reports every value change, so the presenter sees each keystroke
            // rather than a final submit.
            storySummaryPopupsController.OnStageDetailsSelected += OnSelectStageDetails;
            activityButton.onClick.AddListener(OnSelectShowActivity);
            continueButton.onClick.AddListener(OnContinue);
            exitButton.onClick.AddListener(OnExit);
            storyNameField.onValueChanged.AddListener(OnEditStoryName);

            AddEditButtonsListeners();
        }

        protected override void OnDestruction ()
        {
            storySummaryPopupsController.OnStageDetailsSelected -= OnSelectStageDetails;
            activityButton.onClick.RemoveListener(OnSelectShowActivity);
            continueButton.onClick.RemoveListener(OnContinue);
            exitButton.onClick.RemoveListener(OnExit);
            storyNameField.onValueChanged.RemoveListener(OnEditStoryName);

            RemoveEditButtonsListeners();
        }

        private void AddEditButtonsListeners ()
        {
            for (int i = 0; i < stageEditButtons.Length; i++) 
            {
                // The copy gives each lambda its own stage index; capturing i directly would give
                // every button the loop's final value.
                int stageIndex = i;
                stageEditButtons[i].onClick.AddListener(() => OnSelectEditPreviousStage(stageIndex));
            }
        }

        private void RemoveEditButtonsListeners ()
        {
            // The lambdas added above are not stored, so they cannot be removed one by one. This
            // clears every listener on those buttons, including any added elsewhere.
            for (int i = 0; i < stageEditButtons.Length; i++) stageEditButtons[i].onClick.RemoveAllListeners();
        }

        // Actions events invokers
        private void OnSelectShowActivity ()
        {
            OnShowActivitySelected?.Invoke();
        }

        private void OnContinue ()
        {
            OnContinued?.Invoke();
        }

        private void OnExit ()
        {
            OnExited?.Invoke();
        }

        private void OnEditStoryName (string input)
        {
            OnStoryNameEdited?.Invoke(input);
        }

        private void OnSelectEditPreviousStage (int stageIndex)
        {
            OnEditPreviousStageSelected?.Invoke(stageIndex);
        }

        private void OnSelectStageDetails (int stageIndex)
        {
            OnStageDetailsSelected?.Invoke(stageIndex);
        }

        // Group methods
        public void InitializeStoryDetailsPopUp (int lastCompletedStageIndex)
        {
            // Gives the popup controller the pop-up to use together with the last completed stage
            // index from the story edition.
            storySummaryPopupsController.Initialize(stageDetailsPopUp, lastCompletedStageIndex);
        }

        public void SetStagesPreviews (Sprite[] stageCaptures)
        {
            // Loops StoryData.StagesCount times over both arrays, so stageCaptures and
            // stagePreviews each need at least that many entries.
            for (int i = 0; i < StoryData.StagesCount; i++) stagePreviews[i].sprite = stageCaptures[i];
        }

        public void SetStoryName (string storyName)
        {
            storyNameField.text = storyName;
        }

        public void SetActivityButtonAvailable (bool isAvailable)
        {
            // Hides the button object entirely instead of disabling it.
            activityButton.gameObject.SetActive(isAvailable);
        }

        public void ShowStageDetails (int stageIndex, string story, Sprite preview)
        {
            // The title comes from stagesInfoData by stage index, while the text and the preview
            // come from the presenter.
            string stageTitle = stagesInfoData.stageTitles[stageIndex];
            storySummaryPopupsController.ShowStageDetails(stageTitle, story, preview);
        }

        public void ShowStoryUpdateError ()
        {
            // Raised with no format arguments for whichever listener shows errors.
            OnErrorThrown?.Invoke(storyUpdateErrorData, null);
        }

        #endregion

        #region Variables

        [Header("Story End")]
        [SerializeField] private Button activityButton = null;
        [SerializeField] private Button continueButton = null;
        [SerializeField] private Button exitButton = null;
        [SerializeField] private TMP_InputField storyNameField = null;
        /// <summary>
        /// Both arrays start at StoryData.StagesCount entries. SetStagesPreviews and
        /// AddEditButtonsListeners index the serialized arrays from the Inspector.
        /// </summary>
        [SerializeField] private Image[] stagePreviews = new Image[StoryData.StagesCount];
        [SerializeField] private Button[] stageEditButtons = new Button[StoryData.StagesCount];
        [SerializeField] private StorySummaryPopupsController storySummaryPopupsController = null;
        [SerializeField] private StageDetailsPopUp stageDetailsPopUp = null;

        [Header("Input & Output Data")]
        [SerializeField] private StoryEditionData storyEditionData = null;
        [SerializeField] private StoryNameEditionData storyNameEditionData = null;
        [SerializeField] private StoryCharactersData storyCharactersData = null;
        [SerializeField] private StageScenariosData stageScenariosData = null;
        [SerializeField] private StageElementsData stageElementsData = null;
        [SerializeField] private StagesMusicData stagesMusicData = null;
        [SerializeField] private StoryTextData storyTextData = null;
        
        [Header("Other Data")]
        [SerializeField] private StagesInfoData stagesInfoData = null;

        [Header("Error Data")]
        [SerializeField] private ErrorData storyUpdateErrorData = null;

        #endregion
    }
}
