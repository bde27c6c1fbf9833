/*
 * Forms the Unity half of the story changes screen. It builds a StoryChangesPresenter from six
 * data assets and turns clicks on the three nodes and the two buttons into events the presenter
 * subscribes to. The presenter uses the setters here to fill the nodes, the title, the stage
 * header and the continue label. Removal confirmations and the character deletion error are raised
 * as events for a listener outside this class. On finalize, each presenter output that was set
 * replaces its asset's data.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using PrivaNia.UI;

namespace PrivaNia.Presentation {
    public class StoryChangesView : View<StoryChangesPresenter, StoryChangesScreen, StoryChangesEndMessage>, IThrowErrorView, IThrowConfirmationView {

        [Header("Story Changes")]

        [SerializeField]
        private GameObject[] headerSprites = null;

        [SerializeField]
        private TMP_Text storyTitleText = null;

        [SerializeField]
        private StoryChangesNode goSomewhere = null;

        [SerializeField]
        private StoryChangesNode findSomeone = null;

        [SerializeField]
        private StoryChangesNode findSomething = null;

        /// <summary>
        /// Canvas group over the character node. It is dimmed and made non-interactive when no
        /// character slot is free.
        /// </summary>
        [SerializeField]
        private CanvasGroup findSomeoneGroup = null;

        [SerializeField]
        private Button continueButton = null;

        [SerializeField]
        private Button exitButton = null;

        [SerializeField]
        private TMP_Text continueButtonText = null;

        [Header("Inputs & Outputs")]

        [SerializeField]
        private StoryEditionData storyEditionData = null;

        [SerializeField]
        private StoryNameEditionData storyNameEditionData = null;

        [SerializeField]
        private StageScenariosData stageScenariosData = null;

        [SerializeField]
        private StagesMusicData stagesMusicData = null;

        [SerializeField]
        private StoryCharactersData storyCharactersData = null;

        [SerializeField]
        private StageElementsData stageElementsData = null;

        [Header("Confirmation Data")]

        [SerializeField]
        private ConfirmationData removeScenarioConfirmation = null;

        [SerializeField]
        private ConfirmationData removeCharacterConfirmation = null;

        [SerializeField]
        private ConfirmationData removeElementConfirmation = null;

        [Header("Error Data")]

        [SerializeField]
        private ErrorData deleteCharacterError = null;


        /// <summary>
        /// The presenter subscribes to these events in AddViewListeners. Each one is raised by one
        /// private forwarder below.
        /// </summary>
        public event Action OnGoSomewhereSelected;

        public event Action OnFindSomeoneSelected;

        public event Action OnFindSomethingSelected;

        public event Action OnRemoveScenarioSelected;

        public event Action OnRemoveCharacterSelected;

        public event Action OnRemoveElementSelected;

        public event Action OnContinued;

        public event Action OnReturned;

        public event Action<ErrorData, string[]> OnErrorThrown;

        public event Action<ConfirmationData> OnConfirmationThrown;


        protected override void OnInitialize() {
            // Named arguments keep the six data assets matched to the presenter's parameters. The
            // presenter's constructor already pushes the initial state back into this view.
            presenter = new StoryChangesPresenter(
                view: this,
                storyEdition: storyEditionData.data,
                storyNameEdition: storyNameEditionData.data,
                stageScenarios: stageScenariosData.data,
                stagesMusic: stagesMusicData.data,
                storyCharacters: storyCharactersData.data,
                stageElements: stageElementsData.data
            );
        }

        /// <summary>
        /// An output that is still null leaves that asset's data as it was. The presenter's
        /// navigation handlers set all four outputs before finalizing.
        /// </summary>
        protected override void OnFinalize() {
            if (presenter.StageScenariosOutput != null) {
                stageScenariosData.data = presenter.StageScenariosOutput;
            }

            if (presenter.StagesMusicOutput != null) {
                stagesMusicData.data = presenter.StagesMusicOutput;
            }

            if (presenter.StoryCharactersOutput != null) {
                storyCharactersData.data = presenter.StoryCharactersOutput;
            }

            if (presenter.StageElementsOutput != null) {
                stageElementsData.data = presenter.StageElementsOutput;
            }
        }

        protected override void OnStart() {
            // OnDestruction removes these with the matching Remove methods, which must stay in
            // step with the Add methods.
            AddGoSomewhereListeners();
            AddFindSomeoneListeners();
            AddFindSomethingListeners();

            continueButton.onClick.AddListener(OnContinue);
            exitButton.onClick.AddListener(OnReturn);
        }

        protected override void OnDestruction() {
            RemoveGoSomewhereListeners();
            RemoveFindSomeoneListeners();
            RemoveFindSomethingListeners();

            continueButton.onClick.RemoveListener(OnContinue);
            exitButton.onClick.RemoveListener(OnReturn);
        }

        /// <summary>
        /// Add and edit raise the same event, so the presenter gets no hint of which one was
        /// pressed.
        /// </summary>
        private void AddGoSomewhereListeners() {
            goSomewhere.OnAddSelected += OnSelectGoSomewhere;
            goSomewhere.OnEditSelected += OnSelectGoSomewhere;
            goSomewhere.OnRemoveSelected += OnSelectRemoveScenario;
        }

        private void AddFindSomeoneListeners() {
            findSomeone.OnAddSelected += OnSelectFindSomeone;
            findSomeone.OnEditSelected += OnSelectFindSomeone;
            findSomeone.OnRemoveSelected += OnSelectRemoveCharacter;
        }

        private void AddFindSomethingListeners() {
            findSomething.OnAddSelected += OnSelectFindSomething;
            findSomething.OnEditSelected += OnSelectFindSomething;
            findSomething.OnRemoveSelected += OnSelectRemoveElement;
        }

        private void RemoveGoSomewhereListeners() {
            goSomewhere.OnAddSelected -= OnSelectGoSomewhere;
            goSomewhere.OnEditSelected -= OnSelectGoSomewhere;
            goSomewhere.OnRemoveSelected -= OnSelectRemoveScenario;
        }

        private void RemoveFindSomeoneListeners() {
            findSomeone.OnAddSelected -= OnSelectFindSomeone;
            findSomeone.OnEditSelected -= OnSelectFindSomeone;
            findSomeone.OnRemoveSelected -= OnSelectRemoveCharacter;
        }

        private void RemoveFindSomethingListeners() {
            findSomething.OnAddSelected -= OnSelectFindSomething;
            findSomething.OnEditSelected -= OnSelectFindSomething;
            findSomething.OnRemoveSelected -= OnSelectRemoveElement;
        }

        private void OnSelectGoSomewhere() {
            OnGoSomewhereSelected?.Invoke();
        }

        private void OnSelectFindSomeone() {
            OnFindSomeoneSelected?.Invoke();
        }

        private void OnSelectFindSomething() {
            OnFindSomethingSelected?.Invoke();
        }

        private void OnSelectRemoveScenario() {
            OnRemoveScenarioSelected?.Invoke();
        }

        private void OnSelectRemoveCharacter() {
            OnRemoveCharacterSelected?.Invoke();
        }

        private void OnSelectRemoveElement() {
            OnRemoveElementSelected?.Invoke();
        }

        private void OnContinue() {
            OnContinued?.Invoke();
        }

        private void OnReturn() {
            OnReturned?.Invoke();
        }

        public void SetStoryTitle(string title) {
            storyTitleText.text = title;
        }

        public void SetContinueButtonText(string text) {
            continueButtonText.text = text;
        }

        /// <summary>
        /// Indexes outside 0..2 return without touching any header, so the last shown state stays.
        /// For stage 1, header 1 is activated and every other header is deactivated.
        /// </summary>
        public void SetHeaderSpriteBasedOnStoryStage(int stageIndex) {
            if (stageIndex < 0 || stageIndex > 2) {
                return;
            }

            for (int i = 0; i < headerSprites.Length; i++) {
                if (i == stageIndex) {
                    headerSprites[i].SetActive(true);
                } else {
                    headerSprites[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// The three Load methods fill a node with a thumbnail and a name, and the matching
        /// SetEmpty methods reset it. The presenter calls one or the other for each node when it
        /// loads and after each removal.
        /// </summary>
        public void LoadScenarioForStage(Sprite thumbnail, string scenarioName) {
            goSomewhere.SetNodeData(thumbnail, scenarioName);
        }

        public void LoadCharacterForStage(Sprite thumbnail, string characterName) {
            findSomeone.SetNodeData(thumbnail, characterName);
        }

        public void LoadElementForStage(Sprite thumbnail, string elementName) {
            findSomething.SetNodeData(thumbnail, elementName);
        }

        public void SetEmptyScenarioSlot() {
            goSomewhere.SetAsEmpty();
        }

        public void SetEmptyCharacterSlot() {
            findSomeone.SetAsEmpty();
        }

        public void SetEmptyElementSlot() {
            findSomething.SetAsEmpty();
        }

        /// <summary>
        /// When not interactable, the alpha also drops to 0.5 so the node looks disabled; true
        /// restores full opacity.
        /// </summary>
        public void SetAddCharacterInteractable(bool interactable) {
            findSomeoneGroup.interactable = interactable;
            findSomeoneGroup.alpha = interactable ? 1f : 0.5f;
        }

        /// <summary>
        /// Each confirmation asset is shared, so assigning its acceptAction replaces any previous
        /// one. The wrapper lets a null onAccept do nothing.
        /// </summary>
        public void ShowRemoveScenarioConfirmation(Action onAccept) {
            removeScenarioConfirmation.acceptAction = delegate { onAccept?.Invoke(); };
            OnConfirmationThrown?.Invoke(removeScenarioConfirmation);
        }

        public void ShowRemoveCharacterConfirmation(Action onAccept) {
            removeCharacterConfirmation.acceptAction = delegate { onAccept?.Invoke(); };
            OnConfirmationThrown?.Invoke(removeCharacterConfirmation);
        }

        public void ShowRemoveElementConfirmation(Action onAccept) {
            removeElementConfirmation.acceptAction = delegate { onAccept?.Invoke(); };
            OnConfirmationThrown?.Invoke(removeElementConfirmation);
        }

        /// <summary>
        /// Raises the deletion error with no format arguments.
        /// </summary>
        public void ShowRemoveCharacterError() {
            OnErrorThrown?.Invoke(deleteCharacterError, null);
        }
    }
}
