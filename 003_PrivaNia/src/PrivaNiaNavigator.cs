/*
 * Picks each next view of the application on top of UINavigationController. When a view ends,
 * OnFinishView takes the view kind at the top of navigationHistory and re-reads the generic end
 * message, by name, as that view's own enum. It then hands the message to a per-view handler,
 * which loads the next view. LoadView(ViewKind) pushes history entries, while video, error and
 * confirmation scenes load from scene data without one, after their shared data objects are filled
 * and their buttons wired. currentState records the story stage and immersive mode for handlers of
 * views shared between stages, and quit requests wait behind a confirmation view.
 */
using PrivaNia.Audio;
using PrivaNia.Presentation;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace PrivaNia
{
    /// <summary>
    /// A class that handles the logic of the navigation between the MVP views of the application
    /// </summary>
    public class PrivaNiaNavigator : UINavigationController
    {
        /// <summary>
        /// An enumerable with the states of the application's story flow
        /// </summary>
        private enum FlowState
        {
            /// <summary>
            /// Tracks where the user is in the flow: Auth and MainMenu outside a story, three stage
            /// values set by EnterStageState and three immersive values set by
            /// EnterImmersiveStageState. Handlers for views reached from several stages read it to
            /// choose the next view.
            /// </summary>
            Auth,
            MainMenu,
            FirstStage,
            SecondStage,
            ThirdStage,
            FirstImmersiveStage,
            SecondImmersiveStage,
            ThirdImmersiveStage
        }

        /// <summary>
        /// Source of scene data: viewScenesData maps each ViewKind to its scene, and separate
        /// entries give the error, video and confirmation scenes; the confirmation entry's
        /// sceneName is also what OnWantsToQuitApp compares against.
        /// </summary>
        [Header("Navigation Data")]
        [SerializeField]
        private PrivaNiaNavigationData navigationData = null;

        // Generic data for some views (videos, error data, confirmations)
        [Header("Generic Data")]
        [SerializeField]
        private VideoData videoData = null;

        /// <summary>
        /// Shared error payload, overwritten field by field in OnThrowError before the error scene
        /// loads; the ErrorData passed there is only read.
        /// </summary>
        [SerializeField]
        private ErrorData errorData = null;

        /// <summary>
        /// Shared confirmation payload; LoadConfirmationView rewrites its texts and both actions on
        /// each call, so only the latest confirmation's settings remain.
        /// </summary>
        [SerializeField]
        private ConfirmationData confirmationData = null;


        // Data for videos of single views
        [Header("Videos' Data")]
        [SerializeField]
        private VideoData firstTimeVideoData = null;

        /// <summary>
        /// Played after StoryNamer continues; its button leads to AddCharacter.
        /// </summary>
        [SerializeField]
        private VideoData firstStageVideoData = null;

        /// <summary>
        /// Played after AddCharacter continues; its button leads to CharacterSheets.
        /// </summary>
        [SerializeField]
        private VideoData charactersVideoData = null;

        /// <summary>
        /// Played before the second stage is entered from StorySummary; its button runs
        /// EnterStageState(1, true).
        /// </summary>
        [SerializeField]
        private VideoData secondStageVideoData = null;

        /// <summary>
        /// Same as the second-stage video, but its button runs EnterStageState(2, true).
        /// </summary>
        [SerializeField]
        private VideoData thirdStageVideoData = null;

        // Data for agreements' confirmation
        [Header("Confirmations' Data")]
        [SerializeField]
        private ConfirmationData quitConfirmationData = null;

        // Flow tracker
        private FlowState currentState;

        // Navigation history
        private Stack<ViewKind> navigationHistory = new Stack<ViewKind>();

        /// <summary>
        /// Registers the quit guard and points the quit confirmation's accept action at
        /// QuitApplication; LoadConfirmationView later wraps that action so the overlay is unloaded
        /// around the quit.
        /// </summary>
        protected override void OnStart()
        {
            // Confirmation to close the application
            Application.wantsToQuit += OnWantsToQuitApp;
            quitConfirmationData.acceptAction = QuitApplication;
        }

        /// <summary>
        /// Undoes OnStart: unsubscribes the quit guard so it stops cancelling quits once this
        /// object is gone, and clears the accept action set there.
        /// </summary>
        protected override void OnDestruction()
        {
            // Destroy the confirmation event
            Application.wantsToQuit -= OnWantsToQuitApp;
            quitConfirmationData.acceptAction = null;
        }

        protected override void OnUpdate()
        {
            // Escape is checked once per frame and handled like a platform quit request; the bool
            // result only matters to Application.wantsToQuit and is discarded here.
            if (Input.GetKeyDown(KeyCode.Escape))
                OnWantsToQuitApp();
        }

        protected override void LoadInitialView()
        {
            // The first view is Login, reached with an emptied history.
            EnterAuthenticationState();
        }

        /// <summary>
        /// The top of navigationHistory is taken as the view that just ended, because only
        /// LoadView(ViewKind) pushes and overlay scenes do not. The generic message is therefore
        /// re-read as that view's own enum. View kinds without a case are ignored, and an empty
        /// history makes Stack.Peek throw InvalidOperationException.
        /// </summary>
        protected override void OnFinishView<T>(T endMessage)
        {
            switch (navigationHistory.Peek())
            {
                case ViewKind.Login:
                    OnFinishLogin(GetSpecificMessageType<LoginEndMessage>(endMessage));
                    break;

                case ViewKind.Navigation:
                    OnFinishNavigation(GetSpecificMessageType<NavigationEndMessage>(endMessage));
                    break;

                case ViewKind.StoryStarter:
                    OnFinishStoryStarter(GetSpecificMessageType<StoryStarterEndMessage>(endMessage));
                    break;

                case ViewKind.StoryNamer:
                    OnFinishStoryNamer(GetSpecificMessageType<StoryNamerEndMessage>(endMessage));
                    break;

                case ViewKind.AddCharacter:
                    OnFinishAddCharacter(GetSpecificMessageType<AddCharacterEndMessage>(endMessage));
                    break;

                case ViewKind.CharacterEditor:
                    OnFinishCharacterEditor(GetSpecificMessageType<CharacterEditorEndMessage>(endMessage));
                    break;

                case ViewKind.CharacterSheets:
                    OnFinishCharacterSheets(GetSpecificMessageType<CharacterSheetsEndMessage>(endMessage));
                    break;

                case ViewKind.ScenarioCatalog:
                    OnFinishScenarioCatalog(GetSpecificMessageType<ScenarioCatalogEndMessage>(endMessage));
                    break;

                case ViewKind.ImmersiveStage:
                    OnFinishImmersiveStage(GetSpecificMessageType<ImmersiveStageEndMessage>(endMessage));
                    break;

                case ViewKind.ElementCatalog:
                    OnFinishElementCatalog(GetSpecificMessageType<ElementCatalogEndMessage>(endMessage));
                    break;

                case ViewKind.MusicCatalog:
                    OnFinishMusicCatalog(GetSpecificMessageType<MusicCatalogEndMessage>(endMessage));
                    break;

                case ViewKind.ActivityFullDetails:
                    OnFinishActivityFullDetails(GetSpecificMessageType<ActivityFullDetailsEndMessage>(endMessage));
                    break;

                case ViewKind.Achievements:
                    OnFinishAchievements(GetSpecificMessageType<AchievementsEndMessage>(endMessage));
                    break;

                case ViewKind.Help:
                    OnFinishHelp(GetSpecificMessageType<HelpEndMessage>(endMessage));
                    break;

                case ViewKind.StageSummary:
                    OnFinishStageSummary(GetSpecificMessageType<StageSummaryEndMessage>(endMessage));
                    break;

                case ViewKind.StorySummary:
                    OnFinishStorySummary(GetSpecificMessageType<StorySummaryEndMessage>(endMessage));
                    break;

                case ViewKind.StoryChanges:
                    OnFinishStoryChanges(GetSpecificMessageType<StoryChangesEndMessage>(endMessage));
                    break;

                case ViewKind.StoryEnd:
                    OnFinishStoryEnd(GetSpecificMessageType<StoryEndEndMessage>(endMessage));
                    break;

                case ViewKind.StoryPublish:
                    OnFinishStoryPublish(GetSpecificMessageType<StoryPublishEndMessage>(endMessage));
                    break;

                case ViewKind.ExportTool:
                    OnFinishExportTool(GetSpecificMessageType<ExportToolEndMessage>(endMessage));
                    break;
            }
        }

        /// <summary>
        /// Copies the given error into the shared errorData and opens the error scene without a
        /// history entry. lastView is captured before the error scene replaces the current view, so
        /// the positive button reloads the scene that was showing when the error was raised;
        /// reading .Value assumes some view is currently shown.
        /// </summary>
        protected override void OnThrowError(ErrorData errorData, string[] descriptionParams = null)
        {
            var lastView = currentViewSceneData.Value;

            this.errorData.image = errorData.image;
            this.errorData.title = errorData.title;
            // Example: a description "Could not load {0}" with params ["story"] becomes "Could not
            // load story"; without params the text is used unchanged and braces are not processed.
            this.errorData.description = descriptionParams != null ? string.Format(errorData.description, descriptionParams) : errorData.description;
            this.errorData.errorOptions = errorData.errorOptions;

            // Button text and action are only overwritten for the buttons the options enable, so a
            // disabled button keeps what an earlier error stored.
            if (errorData.errorOptions == ErrorOptions.PositiveOnly || errorData.errorOptions == ErrorOptions.Both)
            {
                this.errorData.positiveButtonText = errorData.positiveButtonText;
                this.errorData.positiveButtonAction = () => LoadView(lastView);
            }

            if (errorData.errorOptions == ErrorOptions.NegativeOnly || errorData.errorOptions == ErrorOptions.Both)
            {
                this.errorData.negativeButtonText = errorData.negativeButtonText;
                // The negative button pops one history entry and reloads the view beneath it,
                // since the error scene itself was never pushed.
                this.errorData.negativeButtonAction = LoadPreviousView;
            }

            LoadView(navigationData.errorSceneData);
        }

        protected override void OnThrowConfirmation(ConfirmationData confirmationData)
        {
            // Confirmations raised by views go through the same wrapping as the quit dialog.
            LoadConfirmationView(confirmationData);
        }


        // PRIVATE METHODS

        private bool OnWantsToQuitApp()
        {
            // The quit dialog only opens when the confirmation scene is not already current, so
            // repeated Escape presses or quit requests do not stack a second dialog. Because scene
            // names are compared, any open confirmation, not only the quit one, suppresses it.
            bool isOnConfirmationView = currentViewSceneData.HasValue && currentViewSceneData.Value.sceneName == navigationData.confirmationSceneData.sceneName;

            if (!isOnConfirmationView)
                LoadConfirmationView(quitConfirmationData);

            // Returning false makes Unity cancel the pending quit; the app only closes through
            // QuitApplication.
            return false;
        }

        private void QuitApplication()
        {
            // The guard is removed first, otherwise Application.Quit would raise wantsToQuit again
            // and this handler's false return would cancel it.
            Application.wantsToQuit -= OnWantsToQuitApp;
            Application.Quit();
        }

        private T GetSpecificMessageType<T>(Enum message) where T : Enum
        {
            // Converts between enum types by member name. For example, a message whose ToString()
            // is "Returned" becomes T.Returned even if the underlying numbers differ. The name
            // must exist in T, otherwise Enum.Parse throws ArgumentException.
            return (T)Enum.Parse(typeof(T), message.ToString());
        }


        // Load methods

        private void LoadView(ViewKind viewKind)
        {
            // Only this overload records history; the top entry is what OnFinishView dispatches on
            // and what LoadPreviousView returns to. Each call pushes, even when the same kind is
            // already on top.
            navigationHistory.Push(viewKind);

            LoadView(navigationData.viewScenesData[viewKind]);
        }

        private void LoadPreviousView(int previousCount)
        {
            // At least one entry must remain after popping so the new top can be peeked. Example:
            // with history Login, Navigation, StoryStarter (count 3), previousCount 2 pops
            // StoryStarter and Navigation and reloads Login; previousCount 3 only logs a warning
            // and changes nothing.
            if (navigationHistory.Count <= previousCount)
            {
                Debug.LogWarning($"Cannot load {previousCount} previous views since there is/are only {navigationHistory.Count} left at the stack.", gameObject);
                return;
            }

            for (int i = 0; i < previousCount; ++i)
                navigationHistory.Pop();

            // The reached view loads from scene data rather than through LoadView(ViewKind), so it
            // is not pushed a second time.
            LoadView(navigationData.viewScenesData[navigationHistory.Peek()]);
        }

        private void LoadPreviousView()
        {
            // Default step back of one view, used by most Returned messages and by the error
            // dialog's negative button.
            LoadPreviousView(1);
        }

        private void LoadVideoView(VideoData videoData, ViewKind nextViewKind)
        {
            // All videos share one videoData, so each call overwrites the previous video's
            // settings.
            this.videoData.CopyDataFrom(videoData);
            // The continue button is only wired when the target kind has a non-empty scene name;
            // otherwise buttonAction is left as CopyDataFrom set it. The target is pushed when the
            // button is pressed, not now.
            if (!string.IsNullOrEmpty(navigationData.viewScenesData[nextViewKind].sceneName)) this.videoData.buttonAction = () => LoadView(nextViewKind);

            // The video scene gets no history entry, so the view that led to the video stays on
            // top of the history.
            LoadView(navigationData.videoSceneData);
        }

        private void LoadVideoView(VideoData videoData, Action continueAction)
        {
            this.videoData.CopyDataFrom(videoData);
            // Wrapped with a null check so a null continueAction makes the button do nothing
            // instead of throwing.
            this.videoData.buttonAction = () => { continueAction?.Invoke(); };

            LoadView(navigationData.videoSceneData);
        }

        private void LoadConfirmationView(ConfirmationData confirmationData)
        {
            // Only texts are copied from the source; its actions are replaced below by wrappers.
            this.confirmationData.title = confirmationData.title;
            this.confirmationData.description = confirmationData.description;
            this.confirmationData.acceptText = confirmationData.acceptText;
            this.confirmationData.cancelText = confirmationData.cancelText;

            // Remove confirmation view and then set event using corresponding UnityAction from passed data
            this.confirmationData.acceptAction = () => { UnloadOverlayView(navigationData.confirmationSceneData, () => { confirmationData.acceptAction?.Invoke(); }); };
            // Both wrappers capture the passed-in confirmationData, not the shared field they are
            // stored in, so pressing a button runs the caller's action instead of the wrapper
            // calling itself. The caller's action is handed to UnloadOverlayView as its callback.
            this.confirmationData.cancelAction = () => { UnloadOverlayView(navigationData.confirmationSceneData, () => { confirmationData.cancelAction?.Invoke(); }); };

            // Loaded without a history entry, so the view underneath stays on top of the history
            // and still receives end messages.
            LoadView(navigationData.confirmationSceneData);
        }


        // Definition of methods to be shared

        private void EnterAuthenticationState()
        {
            currentState = FlowState.Auth;
            // Clearing the history makes Login the only entry, so no step back can leave the
            // authentication state.
            navigationHistory.Clear();

            LoadView(ViewKind.Login);
        }

        private void EnterMainMenuState(bool firstTimeUse = false)
        {
            // Unlike the auth state, the history is not cleared, so entries from earlier views
            // stay beneath Navigation.
            currentState = FlowState.MainMenu;

            // Example: after LoginEndMessage.Registered, firstTimeUse is true and the first-time
            // video plays; its button then pushes StoryStarter instead of Navigation.
            if (!firstTimeUse)
                LoadView(ViewKind.Navigation);
            else
                LoadVideoView(firstTimeVideoData, ViewKind.StoryStarter);
        }

        private void EnterStageState(int stageIndex, bool isLoadingFromBeginning = true)
        {
            // Stage 0 starts at StoryNamer, stages 1 and 2 at StoryChanges. With
            // isLoadingFromBeginning false, or an index outside 0 to 2, no view is chosen and the
            // method steps back one view; an out-of-range index also leaves currentState
            // unchanged.
            ViewKind viewToInvoke = ViewKind.NONE;

            switch(stageIndex)
            {
                case 0:
                    currentState = FlowState.FirstStage;

                    if (isLoadingFromBeginning)
                        viewToInvoke = ViewKind.StoryNamer;
                    break;

                case 1:
                    currentState = FlowState.SecondStage;

                    if (isLoadingFromBeginning)
                        viewToInvoke = ViewKind.StoryChanges;
                    break;

                case 2:
                    currentState = FlowState.ThirdStage;

                    if (isLoadingFromBeginning)
                        viewToInvoke = ViewKind.StoryChanges;
                    break;
            }

            // Example: Returned from ImmersiveStage while in SecondImmersiveStage calls
            // EnterStageState(1, false). currentState becomes SecondStage, and the ImmersiveStage
            // entry is popped, reloading the view beneath it.
            if (viewToInvoke != ViewKind.NONE)
                LoadView(viewToInvoke);
            else
                LoadPreviousView();
        }

        private void EnterImmersiveStageState(int stageIndex)
        {
            // An index outside 0 to 2 leaves currentState as it was but still pushes
            // ImmersiveStage.
            switch (stageIndex)
            {
                case 0:
                    currentState = FlowState.FirstImmersiveStage;
                    break;

                case 1:
                    currentState = FlowState.SecondImmersiveStage;
                    break;

                case 2:
                    currentState = FlowState.ThirdImmersiveStage;
                    break;
            }

            LoadView(ViewKind.ImmersiveStage);
        }


        // MVP views finish methods

        private void OnFinishLogin(LoginEndMessage message)
        {
            // Registration takes the first-time path with its introductory video; a plain login
            // goes straight to Navigation.
            switch (message)
            {
                case LoginEndMessage.Registered:
                    EnterMainMenuState(true);
                    break;

                case LoginEndMessage.LoggedIn:
                    EnterMainMenuState(false);
                    break;
            }
        }

        private void OnFinishNavigation(NavigationEndMessage message)
        {
            switch (message)
            {
                // A new story and an interrupted one both open StoryStarter.
                case NavigationEndMessage.StartedNewStory:
                    LoadView(ViewKind.StoryStarter);
                    break;

                case NavigationEndMessage.ContinuedInterruptedStory:
                    LoadView(ViewKind.StoryStarter);
                    break;

                // Editing a stage opens its ImmersiveStage directly, while continuing a stage
                // starts at that stage's first view via EnterStageState.
                case NavigationEndMessage.EditedExistingStoryFirstStage:
                    EnterImmersiveStageState(0);
                    break;

                case NavigationEndMessage.EditedExistingStorySecondStage:
                    EnterImmersiveStageState(1);
                    break;

                case NavigationEndMessage.EditedExistingStoryThirdStage:
                    EnterImmersiveStageState(2);
                    break;

                case NavigationEndMessage.ContinuedFromFirstStage:
                    EnterStageState(0, true);
                    break;

                case NavigationEndMessage.ContinuedFromSecondStage:
                    EnterStageState(1, true);
                    break;

                case NavigationEndMessage.ContinuedFromThirdStage:
                    EnterStageState(2, true);
                    break;

                // A completed story skips the stages and opens StoryEnd.
                case NavigationEndMessage.ContinuedCompletedStory:
                    LoadView(ViewKind.StoryEnd);
                    break;
            }
        }

        private void OnFinishStoryStarter(StoryStarterEndMessage message)
        {
            switch (message)
            {
                case StoryStarterEndMessage.StartedNewStory:
                    // A new story always begins at stage 0, so StoryNamer is pushed next.
                    EnterStageState(0, true);
                    break;

                case StoryStarterEndMessage.Returned:
                    EnterMainMenuState(false);
                    break;
            }
        }

        private void OnFinishStoryNamer(StoryNamerEndMessage message)
        {
            switch (message)
            {
                case StoryNamerEndMessage.Continued:
                    // The stage-one video plays first; its button pushes AddCharacter, leaving
                    // StoryNamer beneath it in the history.
                    LoadVideoView(firstStageVideoData, ViewKind.AddCharacter);
                    break;

                case StoryNamerEndMessage.Returned:
                    EnterMainMenuState(false);
                    break;
            }
        }

        private void OnFinishAddCharacter(AddCharacterEndMessage message)
        {
            switch (message)
            {
                case AddCharacterEndMessage.Continued:
                    // The characters video leads to CharacterSheets, whose handler moves on to
                    // ScenarioCatalog while in FirstStage.
                    LoadVideoView(charactersVideoData, ViewKind.CharacterSheets);
                    break;

                case AddCharacterEndMessage.SelectedCharacterSlot:
                    // CharacterEditor is pushed on top of AddCharacter; its handler comes back
                    // here while in FirstStage.
                    LoadView(ViewKind.CharacterEditor);
                    break;

                case AddCharacterEndMessage.Returned:
                    LoadPreviousView();
                    break;
            }
        }

        private void OnFinishCharacterEditor(CharacterEditorEndMessage message)
        {
            switch (message)
            {
                // An added or incomplete character returns one view during FirstStage; in any
                // other state the flow goes forward to CharacterSheets, pushed on top of the
                // editor.
                case CharacterEditorEndMessage.AddedCharacter:
                case CharacterEditorEndMessage.EditedIncompleteCharacter:
                    switch (currentState)
                    {
                        case FlowState.FirstStage:
                            LoadPreviousView();
                            break;

                        default:
                            LoadView(ViewKind.CharacterSheets);
                            break;
                    }
                    break;

                case CharacterEditorEndMessage.Returned:
                // Returning and editing a complete character both step back one view without
                // showing the sheets.
                case CharacterEditorEndMessage.EditedCompleteCharacter:
                    LoadPreviousView();
                    break;
            }
        }

        private void OnFinishCharacterSheets(CharacterSheetsEndMessage message)
        {
            switch (message)
            {
                // Continued is only handled in FirstStage, which moves on to ScenarioCatalog, and
                // in the immersive states, which step back one view; in any other state nothing is
                // loaded.
                case CharacterSheetsEndMessage.Continued:
                    switch (currentState)
                    {
                        case FlowState.FirstStage:
                            LoadView(ViewKind.ScenarioCatalog);
                            break;

                        case FlowState.FirstImmersiveStage:
                        case FlowState.SecondImmersiveStage:
                        case FlowState.ThirdImmersiveStage:
                            LoadPreviousView();
                            break;
                    }
                    break;

                case CharacterSheetsEndMessage.ContinuedFromSingleSheet:
                    // Pops both the sheets and the view beneath them. Example: in SecondStage,
                    // StoryChanges opens CharacterEditor, an added character pushes
                    // CharacterSheets, and this case then returns to StoryChanges.
                    LoadPreviousView(2);
                    break;

                case CharacterSheetsEndMessage.Returned:
                    LoadPreviousView();
                    break;
            }
        }

        private void OnFinishScenarioCatalog(ScenarioCatalogEndMessage message)
        {
            switch (message)
            {
                case ScenarioCatalogEndMessage.SelectedScenario:
                    // In FirstStage the chosen scenario opens the first immersive stage, keeping
                    // ScenarioCatalog in the history; in later stages or immersive states it steps
                    // back one view. In Auth or MainMenu nothing is loaded.
                    switch (currentState)
                    {
                        case FlowState.FirstStage:
                            EnterImmersiveStageState(0);
                            break;

                        case FlowState.SecondStage:
                        case FlowState.ThirdStage:
                        case FlowState.FirstImmersiveStage:
                        case FlowState.SecondImmersiveStage:
                        case FlowState.ThirdImmersiveStage:
                            LoadPreviousView();
                            break;
                    }
                    break;

                case ScenarioCatalogEndMessage.Returned:
                    LoadPreviousView();
                    break;
            }
        }


        private void OnFinishImmersiveStage(ImmersiveStageEndMessage message)
        {
            switch (message)
            {
                // Each tool selection pushes its view on top of ImmersiveStage; most of those
                // views come back through LoadPreviousView.
                case ImmersiveStageEndMessage.SelectedChangeScenario:
                    LoadView(ViewKind.ScenarioCatalog);
                    break;

                case ImmersiveStageEndMessage.SelectedAddMusic:
                    LoadView(ViewKind.MusicCatalog);
                    break;

                case ImmersiveStageEndMessage.SelectedAddElement:
                    LoadView(ViewKind.ElementCatalog);
                    break;

                case ImmersiveStageEndMessage.SelectedAddCharacter:
                    LoadView(ViewKind.CharacterEditor);
                    break;

                case ImmersiveStageEndMessage.SelectedEditCharacter:
                    LoadView(ViewKind.CharacterEditor);
                    break;

                case ImmersiveStageEndMessage.SelectedShowCharactersSheets:
                    LoadView(ViewKind.CharacterSheets);
                    break;

                case ImmersiveStageEndMessage.SelectedShowActivity:
                    LoadView(ViewKind.ActivityFullDetails);
                    break;

                case ImmersiveStageEndMessage.SelectedShowAchievements:
                    LoadView(ViewKind.Achievements);
                    break;

                case ImmersiveStageEndMessage.SelectedShowHelp:
                    LoadView(ViewKind.Help);
                    break;

                case ImmersiveStageEndMessage.Completed:
                    // Completing a stage stops the ambient sound and switches the background music
                    // to the named track before StageSummary opens.
                    AmbientSoundSceneManager.sceneInstance.StopAmbientSound(true);
                    BGMusicSceneManager.sceneInstance.PlayTrack("amb_introclean", false);

                    LoadView(ViewKind.StageSummary);
                    break;

                case ImmersiveStageEndMessage.Returned:
                    // stageIndex stays -1 when the state is not immersive; EnterStageState then
                    // leaves currentState unchanged and just steps back one view.
                    int stageIndex = -1;

                    switch (currentState)
                    {
                        case FlowState.FirstImmersiveStage:
                            stageIndex = 0;
                            break;

                        case FlowState.SecondImmersiveStage:
                            stageIndex = 1;
                            break;

                        case FlowState.ThirdImmersiveStage:
                            stageIndex = 2;
                            break;
                    }

                    EnterStageState(stageIndex, false);
                    break;
            }
        }

        private void OnFinishElementCatalog(ElementCatalogEndMessage message)
        {
            switch (message)
            {
                // Adding an element and returning both step back to whatever is beneath the
                // catalog in the history.
                case ElementCatalogEndMessage.AddedElement:
                case ElementCatalogEndMessage.Returned:
                    LoadPreviousView();
                    break;
            }
        }

        private void OnFinishMusicCatalog(MusicCatalogEndMessage message)
        {
            switch (message)
            {
                // As with the element catalog, both outcomes step back one view.
                case MusicCatalogEndMessage.AddedMusic:
                case MusicCatalogEndMessage.Returned:
                    LoadPreviousView();
                    break;
            }
        }

        private void OnFinishActivityFullDetails(ActivityFullDetailsEndMessage message)
        {
            switch (message)
            {
                // Only Returned is handled; any other message leaves the current view in place.
                case ActivityFullDetailsEndMessage.Returned:
                    LoadPreviousView();
                    break;
            }
        }

        private void OnFinishAchievements(AchievementsEndMessage message)
        {
            switch (message)
            {
                // Only Returned is handled, stepping back one view.
                case AchievementsEndMessage.Returned:
                    LoadPreviousView();
                    break;
            }
        }

        private void OnFinishHelp(HelpEndMessage message)
        {
            switch (message)
            {
                // Help can be pushed from ImmersiveStage or StageSummary, and Returned goes back
                // to whichever opened it.
                case HelpEndMessage.Returned:
                    LoadPreviousView();
                    break;
            }
        }

        private void OnFinishStageSummary(StageSummaryEndMessage message)
        {
            switch (message)
            {
                // Moving on passes through StorySummary, whose handler plays the next stage's
                // video; finishing goes to StoryEnd.
                case StageSummaryEndMessage.ContinuedToNextStage:
                    LoadView(ViewKind.StorySummary);
                    break;

                case StageSummaryEndMessage.ContinuedToFinish:
                    LoadView(ViewKind.StoryEnd);
                    break;

                case StageSummaryEndMessage.Returned:
                    LoadPreviousView();
                    break;

                case StageSummaryEndMessage.SelectedHelp:
                    LoadView(ViewKind.Help);
                    break;
            }
        }

        private void OnFinishStorySummary(StorySummaryEndMessage message)
        {
            switch (message)
            {
                case StorySummaryEndMessage.Exited:
                    EnterMainMenuState(false);
                    break;

                case StorySummaryEndMessage.ContinuedToSecondStage:
                    // The stage is entered only when the video's button is pressed;
                    // EnterStageState then pushes StoryChanges for that stage.
                    LoadVideoView(secondStageVideoData, () => EnterStageState(1, true));
                    break;

                case StorySummaryEndMessage.ContinuedToThirdStage:
                    LoadVideoView(thirdStageVideoData, () => EnterStageState(2, true));
                    break;

                case StorySummaryEndMessage.SelectedEditFirstStage:
                    // Editing an earlier stage reopens its ImmersiveStage with the matching
                    // immersive state.
                    EnterImmersiveStageState(0);
                    break;

                case StorySummaryEndMessage.SelectedEditSecondStage:
                    EnterImmersiveStageState(1);
                    break;

                case StorySummaryEndMessage.SelectedEditThirdStage:
                    EnterImmersiveStageState(2);
                    break;
            }
        }

        private void OnFinishStoryChanges(StoryChangesEndMessage message)
        {
            switch (message)
            {
                case StoryChangesEndMessage.Continued:
                    // Only the second and third stages are handled, since EnterStageState opens
                    // StoryChanges only for them; in any other state nothing is loaded.
                    switch (currentState)
                    {
                        case FlowState.SecondStage:
                            EnterImmersiveStageState(1);
                            break;

                        case FlowState.ThirdStage:
                            EnterImmersiveStageState(2);
                            break;
                    }
                    break;

                case StoryChangesEndMessage.WentSomewhere:
                    // Each change pushes a catalog or the editor. Their handlers see SecondStage
                    // or ThirdStage and step back here, except an added or incomplete character,
                    // which goes on to CharacterSheets first.
                    LoadView(ViewKind.ScenarioCatalog);
                    break;

                case StoryChangesEndMessage.FoundSomeone:
                    LoadView(ViewKind.CharacterEditor);
                    break;

                case StoryChangesEndMessage.FoundSomething:
                    LoadView(ViewKind.ElementCatalog);
                    break;

                case StoryChangesEndMessage.Returned:
                    LoadPreviousView();
                    break;
            }
        }

        private void OnFinishStoryEnd(StoryEndEndMessage message)
        {
            switch (message)
            {
                case StoryEndEndMessage.SelectedShowActivity:
                    // Activity details is pushed and steps back here; Continued moves on to
                    // StoryPublish.
                    LoadView(ViewKind.ActivityFullDetails);
                    break;

                case StoryEndEndMessage.Continued:
                    LoadView(ViewKind.StoryPublish);
                    break;

                case StoryEndEndMessage.Exited:
                    EnterMainMenuState(false);
                    break;

                case StoryEndEndMessage.SelectedEditFirstStage:
                    // Editing a stage from the end view reopens that stage's ImmersiveStage.
                    EnterImmersiveStageState(0);
                    break;

                case StoryEndEndMessage.SelectedEditSecondStage:
                    EnterImmersiveStageState(1);
                    break;

                case StoryEndEndMessage.SelectedEditThirdStage:
                    EnterImmersiveStageState(2);
                    break;
            }
        }

        private void OnFinishStoryPublish(StoryPublishEndMessage message)
        {
            switch(message)
            {
                case StoryPublishEndMessage.SelectedViewStory:
                    // Viewing the story, exiting and continuing all return to Navigation through
                    // the main menu state.
                    EnterMainMenuState(false);
                    break;

                case StoryPublishEndMessage.Exited:
                    EnterMainMenuState(false);
                    break;

                case StoryPublishEndMessage.Continued:
                    EnterMainMenuState(false);
                    break;

                case StoryPublishEndMessage.SelectedDownloadCharacters:
                    // The export tool is pushed on top of StoryPublish, so its Returned comes back
                    // here.
                    LoadView(ViewKind.ExportTool);
                    break;
            }
        }

        private void OnFinishExportTool(ExportToolEndMessage message)
        {
            switch (message)
            {
                case ExportToolEndMessage.Returned:
                    // Only Returned is handled, stepping back one view to StoryPublish when the
                    // tool was opened from there.
                    LoadPreviousView();
                    break;
            }
        }
    }
}
