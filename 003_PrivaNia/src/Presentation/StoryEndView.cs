using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

using PrivaNia.UI;

namespace PrivaNia.Presentation {
    /// <summary>
    /// Final story screen view. It forwards stage edit clicks as indices 0 to 2 and copies cloned
    /// outputs back when closing.
    /// </summary>
    public class StoryEndView : View<StoryEndPresenter, StoryEndScreen, StoryEndEndMessage>, IThrowErrorView {

        [Header("Story End")]

        [SerializeField]
        private Button showActivityButton = null;

        [SerializeField]
        private Button continueButton = null;

        [SerializeField]
        private Button exitButton = null;

        [SerializeField]
        private TMP_InputField storyNameInput = null;

        [SerializeField]
        private Button[] stageEditSlots = new Button[Defaults.MaxStagesInStory];

        [SerializeField]
        private TMP_Text[] stageNodeTexts = new TMP_Text[Defaults.MaxStagesInStory];

        [SerializeField]
        private Image[] stagesPreviews = new Image[Defaults.MaxStagesInStory];

        [Header("Stage Details")]

        [SerializeField]
        private GameObject[] linesSuggestions = null;

        [SerializeField]
        private Button noStageDetailsButton = null;

        [SerializeField]
        private Image stageScreenshotFromDetailsPopUp = null;

        [SerializeField]
        private TMP_Text stageTextFromDetailsPopUp = null;

        [Header("Inputs & Outputs")]

        [SerializeField]
        private StoryEditionData storyEditionData = null;

        [SerializeField]
        private StoryCharactersData storyCharactersData = null;

        [SerializeField]
        private StageScenariosData stageScenariosData = null;

        [SerializeField]
        private StageElementsData stageElementsData = null;

        [SerializeField]
        private StagesMusicData stagesMusicData = null;

        [SerializeField]
        private StoryTextData storyTextData = null;

        [SerializeField]
        private StoryNameEditionData storyNameEditionData = null;

        [Header("Error Data")]

        [SerializeField]
        private ErrorData storyUpdatingErrorData = null;


        public event Action OnShowActivitySelected;

        public event Action OnContinued;

        public event Action OnExited;

        public event Action<string> OnStoryNameEdited;

        public event Action<int> OnEditPreviousStageSelected;

        public event Action<int> OnStageDetailsSelected;

        public event Action<ErrorData, string[]> OnErrorThrown;


        protected override void OnInitialize() {
            presenter = new StoryEndPresenter(
                view: this,
                storyEdition: storyEditionData.data,
                storyNameEdition: storyNameEditionData.data,
                storyCharacters: storyCharactersData.data,
                stageScenarios: stageScenariosData.data,
                stageElements: stageElementsData.data,
                stagesMusic: stagesMusicData.data,
                storyText: storyTextData.data
            );
        }

        /// <summary>
        /// The outputs are cloned, so the shared assets do not alias the presenter's objects,
        /// including the unchanged storyEdition passed on by show-activity.
        /// </summary>
        protected override void OnFinalize() {
            if (presenter.StoryEditionOutput != null) {
                storyEditionData.data = (StoryEdition)presenter.StoryEditionOutput.Clone();
            }

            if (presenter.StoryNameEditionOutput != null) {
                storyNameEditionData.data = (StoryNameEdition)presenter.StoryNameEditionOutput.Clone();
            }
        }

        protected override void OnStart() {
            showActivityButton.onClick.AddListener(OnShowActivity);
            continueButton.onClick.AddListener(OnContinue);
            exitButton.onClick.AddListener(OnExit);
            // onEndEdit reports a name only when editing ends, not on every keystroke.
            storyNameInput.onEndEdit.AddListener(OnEditStoryName);

            AddStageEditListeners(0, OnEditFirstStage);
            AddStageEditListeners(1, OnEditSecondStage);
            AddStageEditListeners(2, OnEditThirdStage);

            noStageDetailsButton.onClick.AddListener(OnHideStageDetails);
        }

        protected override void OnDestruction() {
            showActivityButton.onClick.RemoveListener(OnShowActivity);
            continueButton.onClick.RemoveListener(OnContinue);
            exitButton.onClick.RemoveListener(OnExit);
            storyNameInput.onEndEdit.RemoveListener(OnEditStoryName);

            RemoveStageEditListeners(0, OnEditFirstStage);
            RemoveStageEditListeners(1, OnEditSecondStage);
            RemoveStageEditListeners(2, OnEditThirdStage);

            noStageDetailsButton.onClick.RemoveListener(OnHideStageDetails);
        }

        private void OnShowActivity() {
            OnShowActivitySelected?.Invoke();
        }

        private void OnContinue() {
            OnContinued?.Invoke();
        }

        private void OnExit() {
            OnExited?.Invoke();
        }

        private void OnEditStoryName(string newName) {
            OnStoryNameEdited?.Invoke(newName);
        }

        /// <summary>
        /// Each stage slot needs a StateButton component; without one, GetComponent returns null
        /// and adding the listener throws.
        /// </summary>
        private void AddStageEditListeners(int index, UnityAction listener) {
            stageEditSlots[index].GetComponent<StateButton>().OnClicked.AddListener(listener);
        }

        private void RemoveStageEditListeners(int index, UnityAction listener) {
            stageEditSlots[index].GetComponent<StateButton>().OnClicked.RemoveListener(listener);
        }

        public void SetStoryName(string name) {
            storyNameInput.text = name;
        }

        public void SetActivityButtonAvailable(bool availability) {
            // The two buttons are exclusive: with a linked activity, Continue is enabled and Show
            // Activity is disabled, and the reverse without one.
            continueButton.interactable = availability;
            showActivityButton.interactable = !availability;
        }

        /// <summary>
        /// Exactly one suggestion is shown, the one whose index equals the value passed, which is
        /// lastCompletedStageIndex. If the value is out of range, every suggestion is hidden.
        /// </summary>
        public void InitializeStoryDetailsPopUp(int numberOfLines) {
            for (int i = 0; i < linesSuggestions.Length; i++) {
                if (i == numberOfLines) {
                    linesSuggestions[i].SetActive(true);
                } else {
                    linesSuggestions[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Stages without a screenshot keep the preview sprite set in the scene.
        /// screenshotsPerStage must not be longer than stagesPreviews.
        /// </summary>
        public void SetStagesPreviews(Sprite[] screenshotsPerStage) {
            for (int i = 0; i < screenshotsPerStage.Length; i++) {
                if (screenshotsPerStage[i] != null) {
                    stagesPreviews[i].sprite = screenshotsPerStage[i];
                }
            }
        }
        private void OnEditFirstStage() {
            OnEditPreviousStageSelected?.Invoke(0);
        }

        private void OnEditSecondStage() {
            OnEditPreviousStageSelected?.Invoke(1);
        }

        private void OnEditThirdStage() {
            OnEditPreviousStageSelected?.Invoke(2);
        }

        public void SetStoryNodeText(string text, int stageIndex) {
            stageNodeTexts[stageIndex].text = text;
        }

        public void ShowStageDetails(int stageIndex, string stageText, Sprite stageScreenshot) {
            stageScreenshotFromDetailsPopUp.sprite = stageScreenshot;
            stageTextFromDetailsPopUp.text = stageText;
        }

        private void OnHideStageDetails() {
            stageScreenshotFromDetailsPopUp.sprite = null;
            stageTextFromDetailsPopUp.text = null;
        }

        public void ShowStoryUpdateError() {
            OnErrorThrown?.Invoke(storyUpdatingErrorData, null);
        }
    }
}
