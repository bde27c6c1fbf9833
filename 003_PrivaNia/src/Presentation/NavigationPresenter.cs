/*
 * Runs the navigation screens that come before story editing: a gallery of saved stories, a detail
 * view of one story, and an interrupted-story prompt. Its constructor rebuilds a `StoryData` from
 * incoming edition data when an existing story is returning from editing; otherwise it releases
 * that data's assets, and `SetInitialScreen` then opens the story view or loads the gallery. View
 * events fire the handlers, which load stories, stages, characters and activities through
 * asynchronous success/error callbacks. Each path that leaves the module goes through
 * `WriteOutputs`, which fills the output properties and then calls `view.Finalize` with a message
 * naming the chosen action.
 */
namespace PrivaNia.Presentation
{
    using System.Collections.Generic;
    using UnityEngine;
    using Communication.Model;
    using PrivaNia.Common;
    using PrivaNia.DataHandling;

    /// <summary>
    /// Navigation module presenter, it must mediate between the data model and its view.
    /// </summary>
    public class NavigationPresenter : Presenter<NavigationView>
    {
        #region PROPERTIES
        /// <summary>
        /// Loader and saver are picked per platform by `DataSavingUtility`; the loader serves the
        /// gallery, stage and activity requests, and the saver is used only for deletion.
        /// </summary>
        private readonly IStorySaver storySaver;
        private readonly IStoryLoader storyLoader;

        /// <summary>
        /// Kept only so `WriteOutputs` can copy its `nameCode` into `UserOutput`.
        /// </summary>
        private readonly User user;
        
        /// <summary>
        /// Story shown on the interrupted-story screen; `SetInitialScreen` checks it first, before
        /// `storyBeingViewed`.
        /// </summary>
        private StoryData storyInterrupted;
        /// <summary>
        /// Story shown in the story view, or null while the gallery is shown; the stage, continue
        /// and delete handlers all read it.
        /// </summary>
        private StoryData storyBeingViewed;

        /// <summary>
        /// Output properties are what the view copies into its data assets on finalize;
        /// `WriteOutputs` sets all of them together, and sets the story ones to null for a new
        /// story.
        /// </summary>
        public StoryEdition StoryEditionOutput { get; private set; }
        public StoryNameEdition StoryNameEditionOutput { get; private set; }
        public StoryCharacters StoryCharactersOutput { get; private set; }
        public StageScenarios StageScenariosOutput { get; private set; }
        public StageElements StageElementsOutput { get; private set; }
        public StagesMusic StagesMusicOutput { get; private set; }
        public StoryText StoryTextOutput { get; private set; }
        public Activity ActivityOutput { get; private set; }
        public User UserOutput { get; private set; }
        public LocalAchievementsStatus LocalAchievementsStatusOutput { get; private set; }
        #endregion

        #region VARIABLES
        /// <summary>
        /// Gallery contents; after a load, index 0 holds a null entry that stands for the
        /// create-new item, so `Count` is 0 only while no load has finished.
        /// </summary>
        private List<StoryData> storiesData = new List<StoryData>();

        /// <summary>
        /// Set by `OnLoadAllStories` and passed on as `UserOutput.isFirstStory`; it stays false if
        /// the gallery was never loaded, for example when the module opened straight on the story
        /// view.
        /// </summary>
        private bool noStories = false;
        #endregion

        #region PRESENTER LIFECYCLE
        public NavigationPresenter(
            NavigationView view,
            User user,
            StoryEdition storyEdition,
            StoryNameEdition storyNameEdition,
            StoryCharacters storyCharacters,
            StageScenarios stageScenarios,
            StageElements stageElements,
            StagesMusic stagesMusic,
            StoryText storyText,
            LocalAchievementsStatus localAchievementsStatus)
            : base(view)
        {
            // Both created before any handler can run, since `SetInitialScreen` below may already
            // call `GetStories`.
            storySaver = DataSavingUtility.CreateStorySaverForPlatform();
            storyLoader = DataSavingUtility.CreateStoryLoaderForPlatform();

            // Rebuilding the story from incoming data makes `SetInitialScreen` pick the story
            // view. The other inputs are read without null checks in this branch, so they must be
            // present whenever `storyEdition` is.
            this.user = user;

            // Check for unfinished story creation
            if (storyEdition != null && !storyEdition.isNewStory)
            {
                // The incoming story is completed when its last stage, index 2, is completed.
                storyBeingViewed = new StoryData
                {
                    id = storyEdition.storyId,

                    name = storyNameEdition.storyName,

                    addedCharacters = storyCharacters.addedCharacters,
                    stagesScenarios = stageScenarios.scenariosPerStage,
                    elementsPerStage = stageElements.elementsPerStage,
                    stagesMusic = stagesMusic.musicPerStage,
                    stageScreenshots = stageScenarios.stageScreenshotsPerStage,
                    cameraPositions = stageScenarios.cameraPositionsPerStage,
                    lastCompletedStageIndex = storyEdition.lastCompletedStageIndex,
                    textsPerStage = storyText.textsPerStage,
                    localAchievementsUnlocked = localAchievementsStatus.unlocked,

                    stageIds = storyEdition.stagesIds,
                    stageImageIds = storyEdition.stageImagesIds,
                    storyCharactersIds = storyCharacters.storyCharactersIds,
                    phaseCharactersIdsPerStage = storyCharacters.phaseCharactersIdsPerStage,
                    activityId = storyEdition.linkedActivityId,
                    completed = storyEdition.lastCompletedStageIndex == 2
                };
            }
            else
            {
                // No returning story: the incoming stage data is no longer needed, so its asset
                // references are released. Each input is null-checked because any of them may be
                // absent.
                storyBeingViewed = null;

                if(storyCharacters != null)
                    storyCharacters.ReleaseAssetReferences();
                if (stageScenarios != null)
                    stageScenarios.ReleaseAssetReferences();
                if (stageElements != null)
                    stageElements.ReleaseAssetReferences();
                if (stagesMusic != null)
                    stagesMusic.ReleaseAssetReferences();
            }

            // Cleared here, so the initial screen is either the story view or the gallery.
            storyInterrupted = null;

            // Fills the character slots from the incoming data before the first screen is chosen.
            if (storyCharacters != null)
                this.view.LoadCharacters(storyCharacters.addedCharacters);

            SetInitialScreen();
        }

        /// <summary>
        /// Each subscription has a matching removal in `RemoveViewListeners`; a new view event
        /// needs both lines, or the handler keeps running after removal.
        /// </summary>
        protected override void AddViewListeners()
        {
            view.OnEditStorySelected += OnEditStory;
            view.OnEditStageSelected += OnEditStage;
            view.OnStageDetailsSelected += OnSelectStageDetails;
            view.OnReturned += OnReturn;
            view.OnNewStoryStarted += OnStartNewStory;
            view.OnInterruptedStoryContinued += OnContinueInterruptedStory;
            view.OnInterruptedStoryDismissed += OnDismissInterruptedStory;
            view.OnContinueStoryInViewSelected += OnContinueStoryInView;
            view.OnDeleteStorySelected += OnDeleteStory;
        }

        protected override void RemoveViewListeners()
        {
            view.OnEditStorySelected -= OnEditStory;
            view.OnEditStageSelected -= OnEditStage;
            view.OnStageDetailsSelected -= OnSelectStageDetails;
            view.OnReturned -= OnReturn;
            view.OnNewStoryStarted -= OnStartNewStory;
            view.OnInterruptedStoryContinued -= OnContinueInterruptedStory;
            view.OnInterruptedStoryDismissed -= OnDismissInterruptedStory;
            view.OnContinueStoryInViewSelected -= OnContinueStoryInView;
            view.OnDeleteStorySelected -= OnDeleteStory;
        }

        /// <summary>
        /// Precedence: interrupted story, then viewed story, then gallery. Only the gallery branch
        /// starts a network load, and it shows the gallery screen before the stories arrive.
        /// </summary>
        protected override void SetInitialScreen()
        {
            NavigationScreen screenToShow = NavigationScreen.NONE;

            if (storyInterrupted!= null)
            {
                screenToShow = NavigationScreen.StoryInterrupted;
            }
            else if (storyBeingViewed != null)
            {
                screenToShow = NavigationScreen.StoryView;
                UpdateStoryInView(storyBeingViewed);
            }
            else
            {
                screenToShow = NavigationScreen.Gallery;
                GetStories();
            }

            view.ShowScreen(screenToShow);
        }
        #endregion

        #region HELPERS
        /// <summary>
        /// Two nested asynchronous steps: the loader fetches the raw stories, then `LoadStories`
        /// turns each into `StoryData`. The loading indicator shown here is hidden by whichever
        /// callback ends the chain, and both failure points report the same error.
        /// </summary>
        private void GetStories()
        {
            view.ShowLoading();
            storyLoader.GetStories(
                // On get stories success.
                stories =>
                {
                    // Create base story data and add stories to list
                    LoadStories(stories,
                        () => // On load stories data success
                        {
                            view.HideLoading();
                            OnLoadAllStories();
                        },

                        () => // On load stories data error
                        { 
                            view.HideLoading();
                            view.ShowGetStoriesError();
                        }
                    );
                },

                // On get stories error.
                () =>
                {
                    view.HideLoading();
                    view.ShowGetStoriesError();
                }
            );
        }

        /// <summary>
        /// Rebuilds `storiesData` from scratch, converting each story in parallel through
        /// `DatabaseTranslationManager`. Completion is detected by count: `onLoaded` fires when the
        /// number of converted items equals the input count. Items are added in callback order, so
        /// list order can differ from input order. A null or empty list calls `onLoaded` at once,
        /// which later yields a gallery that holds only the create-new entry.
        /// </summary>
        private void LoadStories(List<Story> stories, System.Action onLoaded, System.Action onError)
        {
            storiesData.Clear();

            if (stories != null && stories.Count > 0)
            {
                for (int i = 0; i < stories.Count; i++)
                {
                    // Each conversion reports separately, so `onError` runs once for every story
                    // that fails to convert.
                    SingletonMonoBehaviour<DatabaseTranslationManager>.Instance.CreateBaseStoryData(stories[i],
                        storyData =>
                        {
                            // Assign placeholder thumbnail
                            if (storyData.thumbnailSprite == null)
                                storyData.thumbnailSprite = view.PlaceholderStoryThumbnail;

                            storiesData.Add(storyData);

                            // With 3 input stories, the third callback to arrive brings `Count` to
                            // 3 and triggers `onLoaded`, whichever story it belongs to.
                            if (storiesData.Count == stories.Count)
                                onLoaded?.Invoke();
                        },
                        () =>
                        {
                            onError?.Invoke();
                        }
                    );
                }
            }
            else
            {
                onLoaded?.Invoke();
            }
        }

        /// <summary>
        /// `bool.CompareTo` orders false before true; comparing y to x reverses that, so completed
        /// stories come first. For example, [false, true, false] becomes [true, false, false], and
        /// `List.Sort` does not keep the order of equal items.
        /// </summary>
        private void OnLoadAllStories()
        {
            // Sort by activity completition status
            storiesData.Sort((x, y) => y.completed.CompareTo(x.completed));

            // Add FAKE story used for creation of new ones
            storiesData.Insert(0, null);
            // Checked after the null entry is inserted, so a count of 1 means no real story was
            // loaded.
            noStories = storiesData.Count == 1;

            view.LoadGalleryItems(storiesData);
        }

        /// <summary>
        /// Also stores the story as the one being viewed. The progress state is the stage after the
        /// last completed one: -1 or any value other than 0–2 stays `EditingFirstStage`, 0 gives
        /// `EditingSecondStage`, 1 gives `EditingThirdStage`, and 2 gives `Finished`.
        /// </summary>
        private void UpdateStoryInView(StoryData storyData)
        {
            storyBeingViewed = storyData;
            StoryProgressState storyProgressState = StoryProgressState.EditingFirstStage;
            switch (storyData.lastCompletedStageIndex)
            {
                case 0:
                    storyProgressState = StoryProgressState.EditingSecondStage;
                    break;
                case 1:
                    storyProgressState = StoryProgressState.EditingThirdStage;
                    break;
                case 2:
                    storyProgressState = StoryProgressState.Finished;
                    break;
                default:
                    break;
            }
            view.SetStoryProgress(storyProgressState);

            // A stage id of -1 means that stage does not exist yet, so its edit button is hidden;
            // `stageIds` needs at least `StoryData.StagesCount` entries.
            for (int i = 0; i < StoryData.StagesCount; i++)
                view.SetEditStageButtonActive(i, storyData.stageIds[i] != -1);

            view.InitializeStoryDetailsPopUp(storyData.lastCompletedStageIndex);
            view.SetStagesPreviews(storyData.stageScreenshots);
            view.SetStoryName(storyData.name);
            view.LoadCharacters(storyData.addedCharacters);
            view.LoadLocalAchievements(storyData.localAchievementsUnlocked);
        }

        /// <summary>
        /// Frees fetched image assets that are not used elsewhere in the database before the newly
        /// loaded story is shown.
        /// </summary>
        private void ShowStoryViewScreen(StoryData storyData)
        {
            // Release and destroy all image assets of the story being edited,
            // except for the ones being used in the database (ex: Character images)
            SingletonMonoBehaviour<DatabaseTranslationManager>.Instance.ReleaseUnusedFetchedAssets();

            UpdateStoryInView(storyData);
            view.ShowScreen(NavigationScreen.StoryView);
        }

        /// <summary>
        /// Maps a stage index to its edit end message; any index outside 0–2 falls back to the
        /// first-stage message.
        /// </summary>
        private NavigationEndMessage GetStageEditNavigationEndMessage(int stageIndex)
        {
            switch (stageIndex)
            {
                case 0:
                    return NavigationEndMessage.EditedExistingStoryFirstStage;
                case 1:
                    return NavigationEndMessage.EditedExistingStorySecondStage;
                case 2:
                    return NavigationEndMessage.EditedExistingStoryThirdStage;
                default:
                    return NavigationEndMessage.EditedExistingStoryFirstStage;
            }
        }

        /// <summary>
        /// The argument is the stage that comes next, so 3, reached after the last stage (index 2)
        /// is completed, falls to the default and yields `ContinuedCompletedStory`.
        /// </summary>
        private NavigationEndMessage GetContinueStoryNavigationEndMessage(int stageIndex)
        {
            switch (stageIndex)
            {
                case 0:
                    return NavigationEndMessage.ContinuedFromFirstStage;
                case 1:
                    return NavigationEndMessage.ContinuedFromSecondStage;
                case 2:
                    return NavigationEndMessage.ContinuedFromThirdStage;
                default:
                    return NavigationEndMessage.ContinuedCompletedStory;
            }
        }

        /// <summary>
        /// Fills every output before `onFinish` runs, because `onFinish` finalizes the view, which
        /// copies these properties. `UserOutput` is built on every call; the story outputs come
        /// from `storyData`, or are all null for a new story.
        /// </summary>
        private void WriteOutputs(StoryData storyData, int stageToEditIndex, System.Action onFinish)
        {
            UserOutput = new User()
            {
                nameCode = user.nameCode,
                isFirstStory = noStories
            };

            // `stageToEditIndex` becomes `stageBeingEditedIndex`; `isNewStory` is false because
            // the story already exists.
            if (storyData != null)
            {
                StoryEditionOutput = new StoryEdition
                {
                    storyId = storyData.id,
                    linkedActivityId = storyData.activityId,
                    stageBeingEditedIndex = stageToEditIndex,
                    lastCompletedStageIndex = storyData.lastCompletedStageIndex,
                    stagesIds = storyData.stageIds,
                    stageImagesIds = storyData.stageImageIds,
                    isNewStory = false,
                    isComplete = storyData.completed
                };

                StoryNameEditionOutput = new StoryNameEdition
                {
                    storyName = storyData.name
                };

                StoryCharactersOutput = new StoryCharacters()
                {
                    addedCharacters = storyData.addedCharacters,
                    storyCharactersIds = storyData.storyCharactersIds,
                    phaseCharactersIdsPerStage = storyData.phaseCharactersIdsPerStage
                };

                StageScenariosOutput = new StageScenarios()
                {
                    scenariosPerStage = storyData.stagesScenarios,
                    stageScreenshotsPerStage = storyData.stageScreenshots,
                    cameraPositionsPerStage = storyData.cameraPositions
                };

                StageElementsOutput = new StageElements()
                {
                    elementsPerStage = storyData.elementsPerStage
                };

                StagesMusicOutput = new StagesMusic()
                {
                    musicPerStage = storyData.stagesMusic
                };

                StoryTextOutput = new StoryText()
                {
                    textsPerStage = storyData.textsPerStage
                };

                // Reset achievements and set the correct state for the story
                SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.ResetAchievements();
                for (int i = 0; i < storyData.localAchievementsUnlocked.Length; i++)
                    SingletonMonoBehaviour<StoryEventsManager>.Instance.GetLocalAchievement(i).Unlocked = storyData.localAchievementsUnlocked[i];

                LocalAchievementsStatusOutput = new LocalAchievementsStatus()
                {
                    unlocked = storyData.localAchievementsUnlocked
                };

                // An `activityId` of -1 means no linked activity, so the story finishes at once
                // and `ActivityOutput` is not assigned on that path. If the fetch fails,
                // `onFinish` is not called and the module stays open with an error shown.
                if (storyData.activityId != -1)
                {
                    view.ShowLoading();
                    storyLoader.GetActivity(storyData.activityId,
                        activity =>
                        {
                            view.HideLoading();
                            ActivityOutput = activity;

                            // Move to next scene
                            onFinish?.Invoke();
                        },
                        () =>
                        {
                            view.HideLoading();
                            view.ShowGetStoriesError();
                        }
                    );
                }
                else
                    onFinish?.Invoke();
            }
            else
            {
                // New-story path: clearing the outputs makes finalize write null into every story
                // data asset.
                StoryEditionOutput = null;
                StoryNameEditionOutput = null;
                StoryCharactersOutput = null;
                StageScenariosOutput = null;
                StageElementsOutput = null;
                StagesMusicOutput = null;
                StoryTextOutput = null;
                ActivityOutput = null;
                LocalAchievementsStatusOutput = null;

                // Move to next scene
                onFinish?.Invoke();
            }
        }
        #endregion

        #region NAVIGATION FUNCTIONALITY
        /// <summary>
        /// Loads everything the story view needs: characters first, then each existing stage. The
        /// counter is shared by all stage callbacks, and the view is shown only when it reaches
        /// `StoryData.StagesCount`. With `stageIds` {5, -1, -1}, the two missing stages are counted
        /// during the loop and the third count comes when stage 5 finishes loading. If any request
        /// fails, the count is never reached, the loading indicator is hidden and an error is
        /// shown.
        /// </summary>
        private void OnEditStory(StoryData storyData)
        {
            int stagesLoadedCount = 0;

            view.ShowLoading();

            // Gives each stage a fresh array of `CharacterSlotsCount` ids before the loaders run,
            // so ids from an earlier load are not carried over.
            for (int i = 0; i < StoryData.StagesCount; i++)
                storyData.phaseCharactersIdsPerStage[i] = new int[StoryData.CharacterSlotsCount];

            SingletonMonoBehaviour<DatabaseTranslationManager>.Instance.LoadCharactersForStory(storyData,

                // On loaded story characters
                () =>
                {
                    // Stages are requested only after the characters have loaded.
                    for (int i = 0; i < StoryData.StagesCount; i++)
                    {
                        // If stage is valid, load it
                        if (storyData.stageIds[i] != -1)
                        {
                            storyLoader.GetPhase(storyData.stageIds[i],
                                // On success
                                phase =>
                                {
                                    SingletonMonoBehaviour<DatabaseTranslationManager>.Instance.LoadStoryStageData(storyData, phase,
                                        // On loaded stage
                                        () =>
                                        {
                                            // When all stages loaded, update view
                                            if (++stagesLoadedCount == StoryData.StagesCount)
                                            {
                                                view.HideLoading();
                                                ShowStoryViewScreen(storyData);
                                            }
                                        },
                                        // On loading stage error
                                        () =>
                                        {
                                            view.HideLoading();
                                            view.ShowGetStagesError();
                                        }
                                    );
                                },
                                // On error
                                () =>
                                {
                                    view.HideLoading();
                                    view.ShowGetStagesError();
                                }
                            );
                        }
                        else
                        {
                            // When all stages loaded, update view
                            if (++stagesLoadedCount == StoryData.StagesCount)
                            {
                                view.HideLoading();
                                ShowStoryViewScreen(storyData);
                            }
                        }
                    }
                },

                // On loading story characters error
                () => 
                {
                    view.HideLoading();
                    view.ShowGetStoryCharactersError();
                }
            );
        }

        private void OnReturn()
        {
            OnReturn(false);
        }

        /// <summary>
        /// Assets are released before the reference is cleared. The gallery reloads only when it
        /// was never loaded (empty list) or when a reload is forced after a deletion; otherwise the
        /// cached `storiesData` is shown again.
        /// </summary>
        private void OnReturn(bool forceGalleryRefresh)
        {
            // Release assets used by story
            storyBeingViewed.ReleasePreviewedAssets();
            storyBeingViewed = null;
            if (storiesData.Count == 0 || forceGalleryRefresh)
                GetStories();
            view.ShowScreen(NavigationScreen.Gallery);
        }

        /// <summary>
        /// Returns to the gallery screen without starting a story load.
        /// </summary>
        private void OnDismissInterruptedStory()
        {
            storyInterrupted = null;
            view.ShowScreen(NavigationScreen.Gallery);
        }

        /// <summary>
        /// A null story gives a new-story output set; the stage index passed here is not read on
        /// that path.
        /// </summary>
        private void OnStartNewStory()
        {
            WriteOutputs(null, 0, () =>
            {
                view.Finalize(NavigationEndMessage.StartedNewStory);
            });
        }

        private void OnContinueInterruptedStory()
        {
            // Continues at the stage after the last completed one: 1 gives index 2 and
            // `ContinuedFromThirdStage`, and 2 gives 3 and `ContinuedCompletedStory`.
            int stageToEditIndex = storyInterrupted.lastCompletedStageIndex + 1;
            NavigationEndMessage endMessage = GetContinueStoryNavigationEndMessage(stageToEditIndex);

            WriteOutputs(storyInterrupted, stageToEditIndex, () =>
            {
                view.Finalize(endMessage);
            });
        }

        private void OnEditStage(int stageIndex)
        {
            NavigationEndMessage endMessage = GetStageEditNavigationEndMessage(stageIndex);

            WriteOutputs(storyBeingViewed, stageIndex, () =>
            {
                view.Finalize(endMessage);
            });
        }

        /// <summary>
        /// Reads the stage text and screenshot at `stageIndex`, so the index must lie within the
        /// viewed story's arrays.
        /// </summary>
        private void OnSelectStageDetails(int stageIndex)
        {
            string story = storyBeingViewed.textsPerStage[stageIndex];
            Sprite preview = storyBeingViewed.stageScreenshots[stageIndex];

            view.ShowStageDetails(stageIndex, story, preview);
        }

        private void OnContinueStoryInView()
        {
            int stageToEditIndex = storyBeingViewed.lastCompletedStageIndex + 1;
            NavigationEndMessage endMessage = GetContinueStoryNavigationEndMessage(stageToEditIndex);

            WriteOutputs(storyBeingViewed, stageToEditIndex, () =>
            {
                view.Finalize(endMessage);
            });
        }

        /// <summary>
        /// The deletion runs only if the user accepts the confirmation. On success,
        /// `OnReturn(true)` forces a gallery reload, and the loading indicator shown here is hidden
        /// by `GetStories`' callbacks.
        /// </summary>
        private void OnDeleteStory()
        {
            view.ShowDeleteStoryConfirmation(() =>
            {
                view.ShowLoading();

                storySaver.DeleteStory(storyBeingViewed.id,

                    // On success deleting story, refresh screen
                    () =>
                    {
                        OnReturn(true);
                    },

                    // On error
                    () =>
                    {
                        view.HideLoading();
                        view.ShowDeleteStoryError();
                    }
                );
            });
        }
        #endregion
    }
}
