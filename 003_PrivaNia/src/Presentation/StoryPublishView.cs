/*
 * Backs the story publish screen in Unity: on initialization it builds a StoryPublishPresenter
 * from the contents of four serialized data assets, and on finalization it copies the presenter's
 * StoryEditionOutput back into the story edition asset. OnStart ties each button's click to a
 * private invoker, and OnDestruction removes the same listeners. Each invoker only raises a
 * matching public Action event for subscribers to handle. Other code updates the screen through
 * the public setters: stage preview sprites, the description text and the download popup's
 * visibility. OnFinalize reads the presenter field, so it depends on OnInitialize having run
 * first.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Presentation
{
    public class StoryPublishView : View<StoryPublishPresenter, StoryPublishScreen, StoryPublishEndMessage>
    {
        // Actions events
        public event Action OnShareStorySelected = null;
        public event Action OnGoToWebsiteSelected = null;
        public event Action OnViewStorySelected = null;
        public event Action OnExited = null;
        public event Action OnDownloadContentSelected = null;
        public event Action OnDownloadElementsSelected = null;
        public event Action OnDownloadCharactersSelected = null;
        public event Action OnDownloadCharactersSheetsSelected = null;
        public event Action OnDownloadStorySelected = null;

        #region Methods

        // Presenter
        protected override void OnInitialize ()
        {
            // The presenter gets this view plus whatever each asset's data field holds at
            // initialization time.
            presenter = new StoryPublishPresenter(
                this,
                userData.data,
                storyEditionData.data,
                storyNameEditionData.data,
                stageScenariosData.data
                );
        }

        protected override void OnFinalize ()
        {
            // This is the view's only write to its data assets.
            storyEditionData.data = presenter.StoryEditionOutput;
        }

        // Unity
        protected override void OnStart ()
        {
            // The continue button raises the share-story event, not a separate continue event.
            continueButton.onClick.AddListener(OnSelectShareStory);
            goToWebsiteButton.onClick.AddListener(OnSelectGoToWebsite);
            exitButton.onClick.AddListener(OnExit);
            viewStoryButton.onClick.AddListener(OnSelectViewStory);

            downloadContentButton.onClick.AddListener(OnSelectDownloadContent);
            downloadElementsButton.onClick.AddListener(OnSelectDownloadElements);
            downloadCharactersButton.onClick.AddListener(OnSelectDownloadCharacters);
            downloadCharactersSheetsButton.onClick.AddListener(OnSelectDownloadCharactersSheets);
            downloadStoryButton.onClick.AddListener(OnSelectDownloadStory);
        }

        protected override void OnDestruction ()
        {
            // Each RemoveListener passes the same method group given to AddListener in OnStart. A
            // button wired there but left out here would keep its listener after this view is
            // destroyed.
            continueButton.onClick.RemoveListener(OnSelectShareStory);
            goToWebsiteButton.onClick.RemoveListener(OnSelectGoToWebsite);
            exitButton.onClick.RemoveListener(OnExit);
            viewStoryButton.onClick.RemoveListener(OnSelectViewStory);
            
            downloadContentButton.onClick.RemoveListener(OnSelectDownloadContent);
            downloadElementsButton.onClick.RemoveListener(OnSelectDownloadElements);
            downloadCharactersButton.onClick.RemoveListener(OnSelectDownloadCharacters);
            downloadCharactersSheetsButton.onClick.RemoveListener(OnSelectDownloadCharactersSheets);
            downloadStoryButton.onClick.RemoveListener(OnSelectDownloadStory);
        }

        // Actions events invokers
        private void OnSelectShareStory ()
        {
            // With no subscribers the null-conditional call does nothing, so a click is simply
            // ignored.
            OnShareStorySelected?.Invoke();
        }

        private void OnSelectGoToWebsite ()
        {
            OnGoToWebsiteSelected?.Invoke();
        }

        private void OnSelectViewStory ()
        {
            OnViewStorySelected?.Invoke();
        }

        private void OnExit ()
        {
            OnExited?.Invoke();
        }

        private void OnSelectDownloadContent ()
        {
            OnDownloadContentSelected?.Invoke();
        }

        private void OnSelectDownloadElements ()
        {
            OnDownloadElementsSelected?.Invoke();
        }

        private void OnSelectDownloadCharacters ()
        {
            OnDownloadCharactersSelected?.Invoke();
        }

        private void OnSelectDownloadCharactersSheets ()
        {
            OnDownloadCharactersSheetsSelected?.Invoke();
        }

        private void OnSelectDownloadStory ()
        {
            OnDownloadStorySelected?.Invoke();
        }

        // Group methods
        public void SetStagesPreviews (Sprite[] stageCaptures)
        {
            // The loop bound is StoryData.StagesCount, not either array's length. Both
            // stageCaptures and stagePreviews need at least that many entries. For example, if
            // StagesCount were 3, a two-element array would throw IndexOutOfRangeException at i =
            // 2.
            for (int i = 0; i < StoryData.StagesCount; i++) stagePreviews[i].sprite = stageCaptures[i];
        }

        public void SetStoryDescription (string description)
        {
            storyDescriptionText.text = description;
        }

        public void ShowDownloadPopup ()
        {
            // The popup is shown and hidden only by activating or deactivating its GameObject.
            downloadPopup.SetActive(true);
        }

        public void HideDownloadPopup ()
        {
            downloadPopup.SetActive(false);
        }
        #endregion

        #region Variables

        [Header("Story Publish")]
        [SerializeField] private Button continueButton = null;
        [SerializeField] private Button goToWebsiteButton = null;
        [SerializeField] private Button viewStoryButton = null;
        [SerializeField] private Button downloadContentButton = null;
        [SerializeField] private Button exitButton = null;
        [SerializeField] private TMP_Text storyDescriptionText = null;
        /// <summary>
        /// Unity serialization overwrites this initializer with the length set in the inspector.
        /// That serialized length is the one SetStagesPreviews indexes into.
        /// </summary>
        [SerializeField] private Image[] stagePreviews = new Image[StoryData.StagesCount];
        [SerializeField] private GameObject downloadPopup = null;
        [SerializeField] private Button downloadElementsButton = null;
        [SerializeField] private Button downloadCharactersButton = null;
        [SerializeField] private Button downloadCharactersSheetsButton = null;
        [SerializeField] private Button downloadStoryButton = null;

        /// <summary>
        /// Of these assets, only storyEditionData is written back, in OnFinalize.
        /// </summary>
        [Header("Input & Output Data")]
        [SerializeField] private UserData userData = null;
        [SerializeField] private StoryEditionData storyEditionData = null;
        [SerializeField] private StoryNameEditionData storyNameEditionData = null;
        [SerializeField] private StageScenariosData stageScenariosData = null;

        #endregion
    }
}
