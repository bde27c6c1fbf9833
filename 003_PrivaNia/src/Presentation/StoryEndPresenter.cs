/*
 * Runs the end-of-story screen. It shows the stage previews and the story name, tracks edits to
 * the name and decides where the story goes next. Each exit path sets StoryEditionOutput and
 * StoryNameEditionOutput before finalizing, and the view writes any non-null output back to its
 * assets. Continuing is the only path that saves, and it finalizes only after the save succeeds.
 */
using UnityEngine;

using PrivaNia.DataHandling;

namespace PrivaNia.Presentation {
    public class StoryEndPresenter : Presenter<StoryEndView> {
        private readonly IStorySaver storySaver;

        private readonly StoryEdition storyEdition;
        private readonly StoryNameEdition storyNameEdition;
        private readonly StoryCharacters storyCharacters;
        private readonly StageScenarios stageScenarios;
        private readonly StageElements stageElements;
        private readonly StagesMusic stagesMusic;
        private readonly StoryText storyText;

        /// <summary>
        /// Last value typed in the name field. While it is null or empty, every output uses the
        /// stored name instead.
        /// </summary>
        private string updatedStoryName = null;

        public StoryEdition StoryEditionOutput { get; private set; }
        public StoryNameEdition StoryNameEditionOutput { get; private set; }


        public StoryEndPresenter(
            StoryEndView view,
            StoryEdition storyEdition,
            StoryNameEdition storyNameEdition,
            StoryCharacters storyCharacters,
            StageScenarios stageScenarios,
            StageElements stageElements,
            StagesMusic stagesMusic,
            StoryText storyText
        ) : base(view) {
            // Only OnContinue uses this saver.
            storySaver = DataSavingUtility.CreateStorySaverForPlatform();

            this.storyEdition = storyEdition;
            this.storyNameEdition = storyNameEdition;
            this.storyCharacters = storyCharacters;
            this.stageScenarios = stageScenarios;
            this.stageElements = stageElements;
            this.stagesMusic = stagesMusic;
            this.storyText = storyText;

            // Stays -1 when there is no story edition, which hides the activity button below.
            int linkedActivityId = -1;

            if (storyEdition != null) {
                linkedActivityId = storyEdition.linkedActivityId;
                view.InitializeStoryDetailsPopUp(storyEdition.lastCompletedStageIndex);
            }

            if (stageScenarios != null) {
                view.SetStagesPreviews(stageScenarios.stageScreenshotsPerStage);
            }

            if (storyEdition != null) {
                view.SetStoryName(storyNameEdition.storyName);
            }

            view.SetActivityButtonAvailable(linkedActivityId != -1);

            SetInitialScreen();
        }

        protected override void AddViewListeners() {
            view.OnShowActivitySelected += OnSelectShowActivity;
            view.OnContinued += OnContinue;
            view.OnExited += OnExit;
            view.OnStoryNameEdited += OnEditStoryName;
            view.OnEditPreviousStageSelected += OnSelectEditPreviousStage;
            view.OnStageDetailsSelected += OnSelectStageDetails;
        }

        protected override void RemoveViewListeners() {
            view.OnShowActivitySelected -= OnSelectShowActivity;
            view.OnContinued -= OnContinue;
            view.OnExited -= OnExit;
            view.OnStoryNameEdited -= OnEditStoryName;
            view.OnEditPreviousStageSelected -= OnSelectEditPreviousStage;
            view.OnStageDetailsSelected -= OnSelectStageDetails;
        }

        protected override void SetInitialScreen() {
            view.ShowScreen(StoryEndScreen.StoryEnd);
        }

        private void OnSelectShowActivity() {
            // The story edition is passed on unchanged; only the name may differ.
            StoryEditionOutput = storyEdition;
            StoryNameEditionOutput = new StoryNameEdition {
                storyName = !string.IsNullOrEmpty(updatedStoryName) ? updatedStoryName : storyNameEdition.storyName
            };
            view.Finalize(StoryEndEndMessage.SelectedShowActivity);
        }

        private void OnContinue() {
            // Marks the story complete and sets the edited stage to -1, keeping the rest of the
            // edition.
            StoryEditionOutput = new StoryEdition {
                storyId = storyEdition.storyId,
                linkedActivityId = storyEdition.linkedActivityId,
                stageBeingEditedIndex = -1,
                lastCompletedStageIndex = storyEdition.lastCompletedStageIndex,
                isNewStory = storyEdition.isNewStory,
                isComplete = true,
                stagesIds = storyEdition.stagesIds,
                stageImagesIds = storyEdition.stageImagesIds
            };
            StoryNameEditionOutput = new StoryNameEdition {
                storyName = !string.IsNullOrEmpty(updatedStoryName) ? updatedStoryName : storyNameEdition.storyName
            };

            // Both outputs are assigned before the save. On failure the loading overlay hides and
            // the error shows without finalizing, so the user stays on this screen and the outputs
            // remain until another action replaces them.
            view.ShowLoading();
            storySaver.UpdateStory(
                storyEdition.storyId,
                StoryNameEditionOutput.storyName,
                output: () => {
                    view.HideLoading();
                    view.Finalize(StoryEndEndMessage.Continued);
                },
                errorOutput: () => {
                    view.HideLoading();
                    view.ShowStoryUpdateError();
                }
            );
        }

        private void OnExit() {
            // Null outputs make the view's OnFinalize keep the existing data, so exiting discards
            // any name edit.
            StoryEditionOutput = null;
            StoryNameEditionOutput = null;
            view.Finalize(StoryEndEndMessage.Exited);
        }

        private void OnEditStoryName(string newName) {
            // Every change in the field overwrites this value, including clearing it to empty.
            updatedStoryName = newName;
        }

        private void OnSelectEditPreviousStage(int stageIndex) {
            // Points the edition at the chosen stage; isComplete is not copied over here.
            StoryEditionOutput = new StoryEdition {
                storyId = storyEdition.storyId,
                stageBeingEditedIndex = stageIndex,
                lastCompletedStageIndex = storyEdition.lastCompletedStageIndex,
                linkedActivityId = storyEdition.linkedActivityId,
                isNewStory = storyEdition.isNewStory,
                stagesIds = storyEdition.stagesIds,
                stageImagesIds = storyEdition.stageImagesIds
            };
            StoryNameEditionOutput = new StoryNameEdition {
                storyName = !string.IsNullOrEmpty(updatedStoryName) ? updatedStoryName : storyNameEdition.storyName
            };

            // Maps the index to its end message. Any index other than 0, 1 or 2 falls back to the
            // first-stage message.
            StoryEndEndMessage endMessage = stageIndex switch {
                0 => StoryEndEndMessage.SelectedEditFirstStage,
                1 => StoryEndEndMessage.SelectedEditSecondStage,
                2 => StoryEndEndMessage.SelectedEditThirdStage,
                _ => StoryEndEndMessage.SelectedEditFirstStage
            };
            view.Finalize(endMessage);
        }

        private void OnSelectStageDetails(int stageIndex) {
            // Looks up the stage's text and screenshot by the same index, so both arrays need an
            // entry for it.
            string stageStoryText = this.storyText.textsPerStage[stageIndex];
            Sprite stageScreenshot = stageScenarios.stageScreenshotsPerStage[stageIndex];
            view.ShowStageDetails(stageIndex, stageStoryText, stageScreenshot);
        }
    }
}
