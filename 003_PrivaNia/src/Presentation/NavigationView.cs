/*
 * Unity view for the navigation module: it owns the serialized UI references and data assets and
 * turns button, gallery and popup input into C# events that the presenter subscribes to.
 * `OnInitialize` builds the presenter from the `.data` of the output data assets, and `OnFinalize`
 * writes the presenter's outputs back into the same assets. The presenter drives the screen
 * through the public methods, and errors and confirmations are handed on through `OnErrorThrown`
 * and `OnConfirmationThrown`.
 */
namespace PrivaNia.Presentation
{
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;
    using PrivaNia.UI;
    using UnityEngine.Events;
    using PrivaNia.ImmersiveStage.Tutorial;
    using System;

    /// <summary>
    /// Navigation module view, it must handle its UI presentation.
    /// </summary>
    public class NavigationView : View<NavigationPresenter, NavigationScreen, NavigationEndMessage>, IThrowErrorView, IThrowConfirmationView
    {
        #region EVENTS
        /// <summary>
        /// Presenter-facing events; each is raised by a private forwarder below, only when
        /// something is subscribed.
        /// </summary>
        public event Action<StoryData> OnEditStorySelected;
        public event Action<int> OnEditStageSelected;
        public event Action<int> OnStageDetailsSelected;
        public event Action OnContinueStoryInViewSelected;
        public event Action OnDeleteStorySelected;
        public event Action OnReturned;
        public event Action OnNewStoryStarted;
        public event Action OnInterruptedStoryContinued;
        public event Action OnInterruptedStoryDismissed;
        /// <summary>
        /// Every call in this class passes null as the string-array argument.
        /// </summary>
        public event Action<ErrorData, string[]> OnErrorThrown;
        public event Action<ConfirmationData> OnConfirmationThrown;
        #endregion

        #region INSPECTOR VARIABLES
        [Header("Gallery")]
        [SerializeField] private ItemViewerMenu galleryStoriesViewer = null;

        [Header("Story Interrupted")]
        [SerializeField] private Button dismissStoryButton = null;
        [SerializeField] private Button continueStoryButton = null;

        [Header("Story Viewer")]
        [SerializeField] private Button returnButton = null;
        [SerializeField] private TMP_Text storyNameText = null;
        /// <summary>
        /// Default sizes of 3 stages and 4 slots. `SetStagesPreviews` indexes `stagePreviews` up to
        /// `StoryData.StagesCount`, and `LoadCharacters` indexes `characterSlots` by character
        /// position, so the inspector arrays must be at least that long.
        /// </summary>
        [SerializeField] private Image[] stagePreviews = new Image[3];
        [SerializeField] private Button[] stageEditButtons = new Button[3];
        [SerializeField] private StoryCharacterElement[] characterSlots = new StoryCharacterElement[4];
        [SerializeField] private Button continueStoryInViewButton = null;
        [SerializeField] private Sprite stageThumbnailPlaceholder = null;
        [SerializeField] private StorySummaryPopupsController storySummaryPopupsController = null;
        [SerializeField] private StageDetailsPopUp stageDetailsPopUp = null;
        [SerializeField] private StoryProgressView storyProgressView = null;
        [SerializeField] private StepLocalAchievementsView localAchievementsStarsGroup = null;
        [SerializeField] private Button deleteStoryButton = null;

        [Header("Thumbnails")]
        [SerializeField] private Sprite placeholderStoryThumbnail = null;
        
        [Header("Output Data")]
        [SerializeField] private StoryEditionData storyEditionData = null;
        [SerializeField] private StoryNameEditionData storyNameEditionData = null;
        [SerializeField] private StoryCharactersData storyCharactersData = null;
        [SerializeField] private StageScenariosData stageScenariosData = null;
        [SerializeField] private StageElementsData stageElementsData = null;
        [SerializeField] private StagesMusicData stagesMusicData = null;
        [SerializeField] private StoryTextData storyTextData = null;
        [SerializeField] private ActivityData activityData = null;
        [SerializeField] private UserData userData = null;
        [SerializeField] private LocalAchievementsStatusData localAchievementsStatusData = null;
        /// <summary>
        /// Touched only in `OnFinalize`, where its `Completed` flag is reset.
        /// </summary>
        [SerializeField] private TutorialStateData bigNotificationStateData = null;

        [Header("Other Data")]
        [SerializeField] private StagesInfoData stagesInfoData = null;

        [Header("Error Data")]
        [SerializeField] private ErrorData getStoriesErrorData = null;
        [SerializeField] private ErrorData getStagesErrorData = null;
        [SerializeField] private ErrorData getStoryCharactersErrorData = null;
        [SerializeField] private ErrorData deleteStoryErrorData = null;

        [Header("Confirmation Data")]
        [SerializeField] private ConfirmationData deleteStoryConfirmationData = null;
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Read by the presenter as the thumbnail for stories that have none.
        /// </summary>
        public Sprite PlaceholderStoryThumbnail => placeholderStoryThumbnail;
        #endregion

        #region VIEW LIFECYCLE
        protected override void OnInitialize()
        {
            // The presenter's constructor already calls into this view (it shows a screen, loads
            // characters, and may start a story load), so the serialized references it uses must
            // be assigned before this runs.
            presenter = new NavigationPresenter(
                this,
                userData.data,
                storyEditionData.data,
                storyNameEditionData.data,
                storyCharactersData.data,
                stageScenariosData.data,
                stageElementsData.data,
                stagesMusicData.data,
                storyTextData.data,
                localAchievementsStatusData.data
            );
        }

        protected override void OnFinalize()
        {
            // Null outputs overwrite the assets too: after `StartedNewStory`, every story data
            // asset ends up null.
            storyEditionData.data = presenter.StoryEditionOutput;
            storyNameEditionData.data = presenter.StoryNameEditionOutput;
            storyCharactersData.data = presenter.StoryCharactersOutput;
            stageScenariosData.data = presenter.StageScenariosOutput;
            stageElementsData.data = presenter.StageElementsOutput;
            stagesMusicData.data = presenter.StagesMusicOutput;
            storyTextData.data = presenter.StoryTextOutput;
            activityData.data = presenter.ActivityOutput;
            userData.data = presenter.UserOutput;
            localAchievementsStatusData.data = presenter.LocalAchievementsStatusOutput;

            // Reset notification flag for next load
            bigNotificationStateData.Completed = false;
        }

        /// <summary>
        /// Each subscription here is undone in `OnDestruction`.
        /// </summary>
        protected override void OnStart()
        {
            storySummaryPopupsController.OnStageDetailsSelected += OnSelectStageDetails;

            AddButtonListeners();
            AddGalleryMenuItemsListeners();
            AddStageEditButtonsListeners();
        }

        protected override void OnDestruction()
        {
            storySummaryPopupsController.OnStageDetailsSelected -= OnSelectStageDetails;

            RemoveButtonListeners();
            RemoveGalleryMenuItemsListeners();
            RemoveStageEditButtonsListeners();
        }
        #endregion

        #region LISTENERS MANAGEMENT
        private void AddButtonListeners()
        {
            dismissStoryButton.onClick.AddListener(OnDismissInterruptedStory);
            continueStoryButton.onClick.AddListener(OnContinueInterruptedStory);
            returnButton.onClick.AddListener(OnReturn);
            continueStoryInViewButton.onClick.AddListener(OnSelectContinueStoryInView);
            deleteStoryButton.onClick.AddListener(OnDeleteStory);
        }

        private void RemoveButtonListeners()
        {
            dismissStoryButton.onClick.RemoveListener(OnDismissInterruptedStory);
            continueStoryButton.onClick.RemoveListener(OnContinueInterruptedStory);
            returnButton.onClick.RemoveListener(OnReturn);
            continueStoryInViewButton.onClick.RemoveListener(OnSelectContinueStoryInView);
            deleteStoryButton.onClick.RemoveListener(OnDeleteStory);
        }

        /// <summary>
        /// The index is copied into a local so that each lambda captures its own value; capturing
        /// `i` directly would make every button report the final loop value.
        /// </summary>
        private void AddStageEditButtonsListeners()
        {
            for (int i = 0; i < stageEditButtons.Length; i++)
            {
                int stageIndex = i;
                stageEditButtons[i].onClick.AddListener(() => OnSelectEditStage(stageIndex));
            }
        }

        /// <summary>
        /// The lambdas cannot be removed by reference, so all listeners are cleared, including any
        /// others on these buttons.
        /// </summary>
        private void RemoveStageEditButtonsListeners()
        {
            for (int i = 0; i < stageEditButtons.Length; i++)
                stageEditButtons[i].onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Subscribes only to `StoryActivityItem` entries present in the menu at the time of the
        /// call; `OfType` skips other item types.
        /// </summary>
        private void AddGalleryMenuItemsListeners()
        {
            var storyActivityItems = galleryStoriesViewer.GetMenuItems()
                .OfType<StoryActivityItem>()
                .ToArray();

            if (storyActivityItems != null)
            {
                for (int i = 0; i < storyActivityItems.Length; i++)
                {
                    storyActivityItems[i].OnEditSelected += OnEditStory;
                    storyActivityItems[i].OnCreateNewSelected += OnStartNewStory;
                }
            }
        }

        /// <summary>
        /// Queries the menu again, so it unsubscribes from the items present at destruction.
        /// </summary>
        private void RemoveGalleryMenuItemsListeners()
        {
            StoryActivityItem[] storyActivityItems = galleryStoriesViewer.GetMenuItems()
                .OfType<StoryActivityItem>()
                .ToArray();

            if (storyActivityItems != null)
            {
                for (int i = 0; i < storyActivityItems.Length; i++)
                {
                    storyActivityItems[i].OnEditSelected -= OnEditStory;
                    storyActivityItems[i].OnCreateNewSelected -= OnStartNewStory;
                }
            }
        }
        #endregion

        #region SELECTION HANDLING
        private void OnEditStory(StoryData storyData)
        {
            OnEditStorySelected?.Invoke(storyData);
        }

        private void OnReturn()
        {
            OnReturned?.Invoke();
        }

        private void OnStartNewStory()
        {
            OnNewStoryStarted?.Invoke();
        }

        private void OnSelectEditStage(int stageIndex)
        {
            OnEditStageSelected?.Invoke(stageIndex);
        }

        private void OnSelectStageDetails(int stageIndex)
        {
            OnStageDetailsSelected?.Invoke(stageIndex);
        }

        private void OnSelectContinueStoryInView()
        {
            OnContinueStoryInViewSelected?.Invoke();
        }

        private void OnDeleteStory()
        {
            OnDeleteStorySelected?.Invoke();
        }

        private void OnContinueInterruptedStory()
        {
            OnInterruptedStoryContinued?.Invoke();
        }

        private void OnDismissInterruptedStory()
        {
            OnInterruptedStoryDismissed?.Invoke();
        }
        #endregion

        #region PUBLIC INTERFACE
        /// <summary>
        /// Passes the popup and the last completed stage index to the summary controller.
        /// </summary>
        public void InitializeStoryDetailsPopUp(int lastCompletedStageIndex)
        {
            storySummaryPopupsController.Initialize(stageDetailsPopUp, lastCompletedStageIndex);
        }

        /// <summary>
        /// The list passed in starts with the presenter's null create-new entry.
        /// </summary>
        public void LoadGalleryItems(System.Collections.Generic.List<StoryData> storiesData)
        {
            galleryStoriesViewer.LoadItems(storiesData, -1);
        }

        /// <summary>
        /// A null array leaves the previews unchanged; a null entry shows the placeholder, so
        /// {shot, null, null} shows the capture in the first slot and the placeholder in the other
        /// two.
        /// </summary>
        public void SetStagesPreviews(Sprite[] stageCaptures)
        {
            if (stageCaptures == null)
                return;

            for (int i = 0; i < StoryData.StagesCount; i++)
                stagePreviews[i].sprite = stageCaptures[i] != null ? stageCaptures[i] : stageThumbnailPlaceholder;
        }

        public void SetStoryName(string storyName)
        {
            storyNameText.text = storyName;
        }

        /// <summary>
        /// Activates or deactivates the button's whole GameObject rather than only its
        /// interactivity.
        /// </summary>
        public void SetEditStageButtonActive(int stageIndex, bool activate)
        {
            stageEditButtons[stageIndex].gameObject.SetActive(activate);
        }

        public void SetStoryProgress(StoryProgressState storyProgressState)
        {
            storyProgressView.SetCurrentState(storyProgressState);
        }

        /// <summary>
        /// Slot i shows character i, and a null entry empties its slot.
        /// </summary>
        public void LoadCharacters(CharacterData[] addedCharacters)
        {
            for (int i = 0; i < addedCharacters.Length; i++)
            {
                if (addedCharacters[i] != null)
                {
                    string characterName = addedCharacters[i].sheetData.name;
                    BodyType bodyType = addedCharacters[i].bodyType;
                    Sprite thumbnail = addedCharacters[i].thumbnailSprite;
                    characterSlots[i].SetCharacterPreview(characterName, bodyType, thumbnail, null);
                }
                else
                {
                    characterSlots[i].SetPreviewEmpty();
                }

            }
        }

        /// <summary>
        /// Star i follows flag i.
        /// </summary>
        public void LoadLocalAchievements(bool[] unlockedStates)
        {
            for (int i = 0; i < unlockedStates.Length; i++)
                localAchievementsStarsGroup.ToggleStar(i, unlockedStates[i]);
        }

        public void ShowStageDetails(int stageIndex, string story, Sprite preview)
        {
            // Looks up the title by stage index.
            string title = stagesInfoData.stageTitles[stageIndex];

            storySummaryPopupsController.ShowStageDetails(title, story, preview);
        }

        public void ShowGetStoriesError()
        {
            OnErrorThrown?.Invoke(getStoriesErrorData, null);
        }

        public void ShowGetStagesError()
        {
            OnErrorThrown?.Invoke(getStagesErrorData, null);
        }

        public void ShowGetStoryCharactersError()
        {
            OnErrorThrown?.Invoke(getStoryCharactersErrorData, null);
        }

        public void ShowDeleteStoryError()
        {
            OnErrorThrown?.Invoke(deleteStoryErrorData, null);
        }

        /// <summary>
        /// Replaces the asset's previous accept action, so only the latest request runs on accept;
        /// declining never calls `onAccept`.
        /// </summary>
        public void ShowDeleteStoryConfirmation(Action onAccept)
        {
            deleteStoryConfirmationData.acceptAction = () => { onAccept?.Invoke(); };

            OnConfirmationThrown?.Invoke(deleteStoryConfirmationData);
        }
        #endregion
    }
}
