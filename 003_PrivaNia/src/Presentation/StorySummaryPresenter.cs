/*
 * Sets up the story summary screen from the story's saved parts and turns the user's choice into
 * an end message plus StoryEditionOutput. The constructor fills the view from whichever inputs are
 * non-null, then shows the summary screen. Continue forwards storyEdition unchanged, Exit outputs
 * null, and editing a stage outputs a copy pointed at that stage; each handler sets the output
 * before calling Finalize. Viewing a stage's details only updates the view and does not finalize.
 */
using UnityEngine;

namespace PrivaNia.Presentation
{
    public class StorySummaryPresenter : Presenter<StorySummaryView>
    {
        private readonly StoryEdition storyEdition;
        private readonly StoryCharacters storyCharacters;
        private readonly StageScenarios stageScenarios;
        private readonly StageElements stageElements;
        private readonly StagesMusic stagesMusic;
        private readonly StoryText storyText;

        public StoryEdition StoryEditionOutput { get; private set; }

        public StorySummaryPresenter(StorySummaryView view, StoryEdition storyEdition,
            StoryNameEdition storyNameEdition, StoryCharacters storyCharacters, StageScenarios stageScenarios,
            StageElements stageElements, StagesMusic stagesMusic, StoryText storyText) : base(view)
        {
            this.storyEdition = storyEdition;
            this.storyCharacters = storyCharacters;
            this.stageScenarios = stageScenarios;
            this.stageElements = stageElements;
            this.stagesMusic = stagesMusic;
            this.storyText = storyText;

            // Stays -1 when storyEdition is null, and is passed to SetStagesPreviews as the
            // edited-stage index.
            int stageBeingEditedIndex = -1;

            // Each block below is skipped when its input is null, leaving that part of the view
            // untouched. storyNameEdition is used only here and is not kept.
            if (storyEdition != null)
            {
                stageBeingEditedIndex = storyEdition.stageBeingEditedIndex;
                view.InitializeStoryDetailsPopUp(storyEdition.lastCompletedStageIndex);
            }

            if(stageScenarios != null)
                view.SetStagesPreviews(stageScenarios.stageScreenshotsPerStage, stageBeingEditedIndex);
            if(storyNameEdition != null)
                view.SetStoryName(storyNameEdition.storyName);
            if(storyCharacters != null)
                view.LoadCharacters(storyCharacters.addedCharacters);

            SetInitialScreen();
        }

        protected override void AddViewListeners()
        {
            view.OnContinued += OnContinue;
            view.OnExited += OnExit;
            view.OnEditPreviousStageSelected += OnSelectEditPreviousStage;
            view.OnStoryDetailSelected += OnSelectStoryDetail;
        }

        protected override void RemoveViewListeners()
        {
            view.OnContinued -= OnContinue;
            view.OnExited -= OnExit;
            view.OnEditPreviousStageSelected -= OnSelectEditPreviousStage;
            view.OnStoryDetailSelected -= OnSelectStoryDetail;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(StorySummaryScreen.StorySummary);
        }

        /// <summary>
        /// Assumes storyEdition is not null; the constructor tolerates null but this handler does
        /// not. A last completed index of 0 goes on to the second stage, and any other value to
        /// the third.
        /// </summary>
        private void OnContinue()
        {
            StorySummaryEndMessage summaryEndMessage =
                storyEdition.lastCompletedStageIndex == 0 ? 
                StorySummaryEndMessage.ContinuedToSecondStage : StorySummaryEndMessage.ContinuedToThirdStage;

            // Forwards the same instance, so its stageBeingEditedIndex stays whatever value was
            // loaded.
            StoryEditionOutput = storyEdition;
            view.Finalize(summaryEndMessage);
        }

        private void OnExit()
        {
            // Clears any earlier output so that no story edition is forwarded on exit.
            StoryEditionOutput = null;
            view.Finalize(StorySummaryEndMessage.Exited);
        }

        private void OnSelectEditPreviousStage(int stageIndex)
        {
            // Builds a new StoryEdition instead of changing storyEdition, carrying over only the
            // listed fields and replacing stageBeingEditedIndex with the chosen index.
            StoryEditionOutput = new StoryEdition
            {
                storyId = storyEdition.storyId,
                linkedActivityId = storyEdition.linkedActivityId,
                stageBeingEditedIndex = stageIndex,
                lastCompletedStageIndex = storyEdition.lastCompletedStageIndex,
                isNewStory = storyEdition.isNewStory,
                stagesIds = storyEdition.stagesIds,
                stageImagesIds = storyEdition.stageImagesIds
            };

            StorySummaryEndMessage endMessage;
            
            // Indices 0 to 2 map to the matching stage message. Any other value, for example 5,
            // falls back to the first-stage message, while stageBeingEditedIndex above still holds
            // 5.
            switch (stageIndex)
            {
                case 0:
                    endMessage = StorySummaryEndMessage.SelectedEditFirstStage;
                    break;
                case 1:
                    endMessage = StorySummaryEndMessage.SelectedEditSecondStage;
                    break;
                case 2:
                    endMessage = StorySummaryEndMessage.SelectedEditThirdStage;
                    break;
                default:
                    endMessage = StorySummaryEndMessage.SelectedEditFirstStage;
                    break;
            }

            view.Finalize(endMessage);
        }

        private void OnSelectStoryDetail(int stageIndex)
        {
            // stageIndex must be valid for both textsPerStage and stageScreenshotsPerStage, and
            // storyText and stageScenarios must be non-null here, since the constructor's null
            // checks do not guard these fields.
            string storyDetail = storyText.textsPerStage[stageIndex];
            Sprite stageScreenshot = stageScenarios.stageScreenshotsPerStage[stageIndex];
            view.ShowStageDetails(stageIndex, storyDetail, stageScreenshot);
        }
    }
}
