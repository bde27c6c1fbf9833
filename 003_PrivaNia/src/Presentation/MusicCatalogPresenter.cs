/*
 * Drives the music catalog view. On construction it disables the select button, shows loading and
 * asks the retriever for the music items, which the view then lists. Each selection change looks
 * the track up in a local cache of fetched content. If the track is missing, the content is
 * fetched and previewed when it arrives, but only if no other track was picked meanwhile.
 * Confirming puts a new StageMusic at the stage being edited, swaps the addressable references
 * held for the old and new music, publishes the result through StagesMusicOutput and finalizes the
 * view; returning publishes the input unchanged.
 */
using System.Collections.Generic;
using PrivaNia.Common;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// Presenter for the music catalog; loads the music list, fetches and previews each selection,
    /// and sets the chosen music for the stage being edited.
    /// </summary>
    public class MusicCatalogPresenter : Presenter<MusicCatalogView>
    {
        // Output
        public StagesMusic StagesMusicOutput { get; private set; }

        // Model
        private readonly ContentRetriever<MusicItemData, MusicContentData> musicRetriever;
        /// <summary>
        /// Cache of content already fetched, so reselecting a track does not request it again.
        /// </summary>
        private List<MusicContentData> musicContentRetrieved = new List<MusicContentData>();
        /// <summary>
        /// Filled by the GetItems success callback. Its order gives the index passed to
        /// GetItemReference on confirmation, and it stays empty if the list request fails.
        /// </summary>
        private List<MusicItemData> availableMusic = new List<MusicItemData>();

        /// <summary>
        /// Read only on confirmation, for the index of the stage whose music is replaced.
        /// </summary>
        private readonly StoryEdition storyEdition;
        /// <summary>
        /// Source of musicPerStage on confirmation, and on return handed back as the output object
        /// itself.
        /// </summary>
        private readonly StagesMusic stagesMusic;

        /// <summary>
        /// Content last played by PreviewMusic. Confirmation stores this as the new music's content
        /// rather than looking the confirmed item up in the cache.
        /// </summary>
        private MusicContentData musicPreviewed;
        /// <summary>
        /// Id of the latest selection; late content replies for any other track are ignored.
        /// </summary>
        private int lastMusicChosenId;

        #region Constructor & Destructor Methods
        public MusicCatalogPresenter(MusicCatalogView view, ContentRetriever<MusicItemData, MusicContentData> musicRetriever,
                                     StoryEdition storyEdition, StagesMusic stagesMusic) : base(view)
        {
            this.musicRetriever = musicRetriever;
            this.storyEdition = storyEdition;
            this.stagesMusic = stagesMusic;

            // Starts the item request, which disables the select button until a selection's
            // content is ready.
            GetAvailableMusic();
            SetInitialScreen();
        }

        /// <summary>
        /// Disposes the retriever passed in, so that retriever is not usable after this presenter
        /// is disposed.
        /// </summary>
        protected override void OnDispose()
        {
            musicRetriever.Dispose();
        }
        #endregion

        #region Abstract Methods
        /// <summary>
        /// Pairs with RemoveViewListeners, which detaches the same three handlers.
        /// </summary>
        protected override void AddViewListeners()
        {
            view.OnMusicSelectionChanged += OnChangeMusicSelection;
            view.OnConfirmMusicSelected += OnConfirmMusicSelection;
            view.OnReturned += OnReturn;
        }

        protected override void RemoveViewListeners()
        {
            view.OnMusicSelectionChanged -= OnChangeMusicSelection;
            view.OnConfirmMusicSelected -= OnConfirmMusicSelection;
            view.OnReturned -= OnReturn;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(MusicCatalogScreen.MusicCatalog);
        }
        #endregion

        #region Retrieval Methods
        void GetAvailableMusic()
        {
            // The select button stays disabled until content for a selection arrives.
            view.SetSelectMusicButtonInteractable(false);
            view.ShowLoading();

            // On success the list replaces availableMusic and goes to the view. On failure only
            // the error is shown and availableMusic stays empty.
            musicRetriever.GetItems(
            (List<MusicItemData> musicItems) =>
            {
                view.HideLoading();
                availableMusic = musicItems;
                view.LoadMusic(musicItems);
            },
            () =>
            {
                view.HideLoading();
                view.ShowMusicError();
            });
        }
        #endregion

        #region Listening Methods
        /// <summary>
        /// On a cache hit the button is enabled and the track previews at once. On a miss the
        /// button is disabled and the content is requested. Example: select A (id 1), then B (id 2)
        /// before A's content arrives; A's reply is cached but not played, because
        /// lastMusicChosenId is now 2.
        /// </summary>
        void OnChangeMusicSelection(MusicItemData musicItem)
        {
            // Matches by id; Find gives null when nothing matches, which counts as not retrieved.
            MusicContentData musicContent = musicContentRetrieved.Find(content => content.id == musicItem.id);
            bool isMusicContentAlreadyRetrieved = musicContent != null;

            // Recorded before the request so that a reply for an earlier selection can be told
            // apart.
            lastMusicChosenId = musicItem.id;
            view.SetSelectMusicButtonInteractable(isMusicContentAlreadyRetrieved);

            if (!isMusicContentAlreadyRetrieved)
            {
                musicRetriever.GetContent(
                    musicItem.contentReference,
                    (MusicContentData retrievedContent) =>
                    {
                        // Keeps the cache free of a second copy when two requests for one track
                        // are in flight.
                        if (!musicContentRetrieved.Contains(retrievedContent))
                            musicContentRetrieved.Add(retrievedContent);

                        // musicItem here is the item captured when this request was made, not the
                        // current selection.
                        if (lastMusicChosenId == musicItem.id)
                        {
                            PreviewMusic(retrievedContent);
                            view.SetSelectMusicButtonInteractable();
                        }
                    },
                    () => { view.ShowMusicError(); }
                );
            }
            else
            {
                PreviewMusic(musicContent);
            }
        }

        void PreviewMusic(MusicContentData musicContent)
        {
            musicPreviewed = musicContent;
            view.PlayMusic(musicPreviewed.audioClip);
        }

        /// <summary>
        /// Replaces the music of the stage being edited with the confirmed item and the last
        /// previewed content.
        /// </summary>
        void OnConfirmMusicSelection(MusicItemData musicItem)
        {
            var musicPerStage = stagesMusic.musicPerStage;
            // Used directly as an index into musicPerStage, with no range check here.
            int selectedStageIndex = storyEdition.stageBeingEditedIndex;
            var addressableAssetsManager = Singleton<AddressableAssetsManager>.Instance;
            // Null when the stage has no music yet, in which case nothing is released.
            var previousMusic = musicPerStage[selectedStageIndex];

            // The item reference is found by the item's position in availableMusic. IndexOf uses
            // the list's equality and gives -1 if the item is absent.
            var newMusic = new StageMusic
            {
                contentObject = new AddressableContent<MusicContentData, MusicItemData>
                {
                    itemReference = musicRetriever.GetItemReference(availableMusic.IndexOf(musicItem)),
                    content = musicPreviewed,
                    item = musicItem
                }
            };

            // The new music is locked before the previous one is released, so choosing the same
            // track again keeps it loaded.
            addressableAssetsManager.AddActiveReference(newMusic.ItemReference);
            addressableAssetsManager.AddActiveReference(newMusic.ContentReference);
            if (previousMusic != null)
            {
                addressableAssetsManager.AddReferenceToRemove(previousMusic.ItemReference);
                addressableAssetsManager.AddReferenceToRemove(previousMusic.ContentReference);
                // Queues both previous references, then releases them in one pass.
                addressableAssetsManager.ReleaseRemovedAssets();
            }

            musicPerStage[selectedStageIndex] = newMusic;
            // The output wraps the musicPerStage taken from stagesMusic, with this stage's entry
            // replaced.
            StagesMusicOutput = new StagesMusic
            {
                musicPerStage = musicPerStage
            };
            // Finalize comes after the output is set, so whatever handles AddedMusic can read the
            // new StagesMusicOutput.
            view.Finalize(MusicCatalogEndMessage.AddedMusic);
        }

        void OnReturn()
        {
            // Returning hands back the input object and adds or releases no references.
            StagesMusicOutput = stagesMusic;
            view.Finalize(MusicCatalogEndMessage.Returned);
        }
        #endregion
    }
}
