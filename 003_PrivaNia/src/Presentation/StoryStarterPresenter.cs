/*
 * Runs the start of story creation. The user either starts a story right away or first enters an
 * activity code, which is looked up on the server and, if found, shown and remembered. Starting
 * saves a new story linked to the chosen activity id, or to -1 when there is none. When the save
 * succeeds, it builds a fresh set of outputs (edition, name, characters, scenarios, elements,
 * music, text and achievements status) before finalizing. The chosen activity is the state shared
 * by the lookup, the change-activity action and the new-story path.
 */
using PrivaNia.Communication;
using PrivaNia.Communication.Model;
using PrivaNia.Common;
using PrivaNia.DataHandling;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// Presenter the manages the story creation start.
    /// </summary>
    public class StoryStarterPresenter : Presenter<StoryStarterView>
    {
        // Presenter output propeties
        public StoryEdition StoryEditionOutput { get; private set; }
        public StoryNameEdition StoryNameEditionOutput { get; private set; }
        public StoryCharacters StoryCharactersOutput { get; private set; }
        public StageScenarios StageScenariosOutput { get; private set; }
        public StageElements StageElementsOutput { get; private set; }
        public StagesMusic StagesMusicOutput { get; private set; }
        public StoryText StoryTextOutput { get; private set; }
        public LocalAchievementsStatus LocalAchievementsStatusOutput { get; private set; }
        public Activity ActivityOutput { get; private set; }

        private readonly IStorySaver storySaver;
        /// <summary>
        /// Set by a successful activity lookup and cleared by changing activity; read both when the
        /// story is saved and when its edition is built.
        /// </summary>
        private Activity chosenActivity;


        public StoryStarterPresenter(StoryStarterView view) : base(view)
        {
            storySaver = DataSavingUtility.CreateStorySaverForPlatform();
            SetInitialScreen();
        }


        protected override void AddViewListeners()
        {
            view.OnReturnedSelected += OnReturn;
            view.OnNewStoryStarted += OnStartNewStory;
            view.OnActivityChecked += OnCheckActivity;
            view.OnChangeActivitySelected += OnSelectChangeActivity;
        }

        protected override void RemoveViewListeners()
        {
            view.OnReturnedSelected -= OnReturn;
            view.OnNewStoryStarted -= OnStartNewStory;
            view.OnActivityChecked -= OnCheckActivity;
            view.OnChangeActivitySelected -= OnSelectChangeActivity;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(StoryStarterScreen.Welcome);
        }


        private void OnReturn()
        {
            view.Finalize(StoryStarterEndMessage.Returned);
        }

        private void OnStartNewStory()
        {
            // The welcome buttons are disabled before the asynchronous save starts, so they cannot
            // trigger further actions while it is pending.
            view.DisableWelcomeScreenButtons();

            // -1 stands for no linked activity, the same value the new edition's linkedActivityId
            // uses below.
            int activityId = chosenActivity != null ? chosenActivity.id : -1;

            view.ResetJournalData();

            storySaver.SaveStory(
                "Nueva historia",
                activityId,
                (Story story) =>
                {
                    // Only a successful save builds the outputs and finalizes; on failure the view
                    // shows an error and the presenter stays on this step.
                    StartEditingNewStory(story);
                },
                () =>
                {
                    view.ShowStoryError();
                 }
            );
        }

        private void OnCheckActivity(string activityCode)
        {
            view.DisableWelcomeScreenButtons();

            // A null, empty or whitespace-only code such as "  " never reaches the server and goes
            // straight to the activity error for that code.
            if (!string.IsNullOrEmpty(activityCode) && !string.IsNullOrWhiteSpace(activityCode))
            {
                view.SetActivityLoadingStatus(true);
                // The second callback treats a failed lookup by naming the entered code in the
                // error, while the third shows a general connection error; each clears the loading
                // status first.
                Singleton<ServerCommunicationManager>.Instance.SearchActivity(activityCode, (activity) =>
                {
                    chosenActivity = activity;
                    view.SetActivityLoadingStatus(false);
                    view.LoadActivityDetails(activity);
                    view.ShowScreen(StoryStarterScreen.ActivityDetails);
                },
                (exception) =>
                {
                    view.SetActivityLoadingStatus(false);
                    view.ShowActivityError(activityCode);
                },
                (exception) =>
                {
                    view.SetActivityLoadingStatus(false);
                    view.ShowConnectionError();
                });
            }
            else
            {
                view.ShowActivityError(activityCode);
            }
        }

        private void OnSelectChangeActivity()
        {
            view.EnableWelcomeScreenButtons();
            // Clearing the activity means a story started afterwards is saved and edited with
            // activity id -1.
            chosenActivity = null;
            view.ShowScreen(StoryStarterScreen.Welcome);
        }

        private void StartEditingNewStory(Story story)
        {
            // A new story opens on stage 0 with lastCompletedStageIndex -1, one below the first
            // stage index, so no stage counts as finished.
            StoryEditionOutput = new StoryEdition()
            {
                storyId = story.id,
                linkedActivityId = chosenActivity != null ? chosenActivity.id : -1,
                stageBeingEditedIndex = 0,
                lastCompletedStageIndex = -1,
                isNewStory = true
            };

            // Achievements are reset in the shared manager and a fresh local status is output, so
            // nothing from an earlier story carries over.
            SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.ResetAchievements();
            LocalAchievementsStatusOutput = new LocalAchievementsStatus();

            // Null when the user started without choosing an activity.
            ActivityOutput = chosenActivity;

            StoryNameEditionOutput = new StoryNameEdition();
            StoryCharactersOutput = new StoryCharacters();
            StageScenariosOutput = new StageScenarios();
            StageElementsOutput = new StageElements();
            StagesMusicOutput = new StagesMusic();
            StoryTextOutput = new StoryText();

            // Gives every stage its own array of CharacterSlotsCount ints, all 0 when created; the
            // indexing requires phaseCharactersIdsPerStage to already hold at least StagesCount
            // entries.
            for (int i = 0; i < StoryData.StagesCount; i++)
                StoryCharactersOutput.phaseCharactersIdsPerStage[i] = new int[StoryData.CharacterSlotsCount];

            // All outputs are assigned before finalizing with StartedNewStory, so they are in
            // place when the step ends.
            view.Finalize(StoryStarterEndMessage.StartedNewStory);
        }
    }
}
