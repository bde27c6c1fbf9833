/*
 * Shows the current stage's characters, screenshot and text, and after a confirmed continue saves
 * that stage to the backend and advances the story's editing progress. The save runs as a callback
 * chain: the phase is created or updated, then its thumbnail image, then the saved phase is
 * reloaded to learn the ids given to its characters. Only after that are the outputs built and the
 * view finalized. The story's last completed stage index decides between creating and updating. A
 * failed request hides loading, shows a save error and stops the chain before any output is set.
 */
using System;
using PrivaNia.Communication.Requests;
using PrivaNia.Communication.Model;
using PrivaNia.Common;
using PrivaNia.DataHandling;
using PhaseRequest = PrivaNia.Communication.Requests.PhaseRequest;

namespace PrivaNia.Presentation
{
    public class StageSummaryPresenter : Presenter<StageSummaryView>
    {
        /// <summary>
        /// The saver and loader for the current platform are created by the constructor rather than
        /// passed in.
        /// </summary>
        private readonly IStorySaver storySaver = null;
        private readonly IStoryLoader storyLoader = null;

        private readonly StoryEdition storyEdition = null;
        private readonly StoryCharacters storyCharacters = null;
        private readonly StageScenarios stageScenarios = null;
        private readonly StageElements stageElements = null;
        private readonly StagesMusic stagesMusic = null;
        private readonly StoryText storyText = null;

        public StoryEdition StoryEditionOutput { get; private set; }
        public StoryCharacters StoryCharactersOutput { get; private set; }

        /// <summary>
        /// Create a stage summary presenter, which displays all the data added in a given stage, allows for returning to editing, or confirming the information and saving.
        /// </summary>
        /// <param name="view"> The view that will use this presenter. </param>
        /// <param name="storyEdition"> Data of the current story being edited. </param>
        /// <param name="storyCharacters"> Characters added in the story. </param>
        /// <param name="stageScenarios"> Scenarios added per stage. </param>
        /// <param name="stageElements"> Elements added per stage. </param>
        /// <param name="stagesMusic"> Music for all the stages in the story. </param>
        /// <param name="storyText"> Text used for all the stages in the story. </param>
        public StageSummaryPresenter(StageSummaryView view, StoryEdition storyEdition, StoryCharacters storyCharacters, StageScenarios stageScenarios,
            StageElements stageElements, StagesMusic stagesMusic, StoryText storyText) : base(view)
        {
            storySaver = DataSavingUtility.CreateStorySaverForPlatform();
            storyLoader = DataSavingUtility.CreateStoryLoaderForPlatform();

            this.storyEdition = storyEdition;
            this.storyCharacters = storyCharacters;
            this.stageScenarios = stageScenarios;
            this.stageElements = stageElements;
            this.stagesMusic = stagesMusic;
            this.storyText = storyText;

            int currentStageIndex = -1;
            if(storyEdition != null)
                currentStageIndex = storyEdition.stageBeingEditedIndex;

            // Add character data from script
            if (storyCharacters != null)
                view.LoadCharacters(storyCharacters.addedCharacters, currentStageIndex);

            // Add preview for stage from script
            if (stageScenarios != null)
                view.LoadStagePreview(stageScenarios.stageScreenshotsPerStage[currentStageIndex]);

            // Add story text for stage from script
            if (storyText != null)
                view.LoadStoryText(storyText.textsPerStage[currentStageIndex]);

            SetInitialScreen();
        }

        protected override void AddViewListeners()
        {
            view.OnContinued += OnContinue;
            view.OnReturned += OnReturn;
            view.OnHelpSelected += OnSelectHelp;
        }

        protected override void RemoveViewListeners()
        {
            view.OnContinued -= OnContinue;
            view.OnReturned -= OnReturn;
            view.OnHelpSelected -= OnSelectHelp;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(StageSummaryScreen.StageSummary);
        }

        private void OnContinue()
        {
            // Saving waits for the player's confirmation, with ConfirmContinue passed as its
            // callback.
            view.ShowContinueConfirmation(ConfirmContinue);
        }

        private void ConfirmContinue()
        {
            int currentStageIndex = storyEdition.stageBeingEditedIndex;
            // The last stage index; the next stage index is capped at it.
            int finalStageIndex = 2;
            int currentCompletedStageIndex = storyEdition.lastCompletedStageIndex;
            // Example: editing stage 1 with last completed 0 gives newLast 1, next min(2, 2) = 2
            // and ContinuedToNextStage; editing stage 2 gives newLast 2, next min(3, 2) = 2 and
            // ContinuedToFinish.
            int newLastCompletedStageIndex = Math.Max(currentCompletedStageIndex, storyEdition.stageBeingEditedIndex);
            int nextStageIndex = Math.Min(newLastCompletedStageIndex + 1, finalStageIndex);
            var endMessage = newLastCompletedStageIndex == finalStageIndex ? 
                StageSummaryEndMessage.ContinuedToFinish : StageSummaryEndMessage.ContinuedToNextStage;
            bool completed = endMessage == StageSummaryEndMessage.ContinuedToFinish;

            // A stage counts as already saved when progress has reached it or the whole story is
            // complete; for example, last completed 0 while editing stage 1 gives false, so stage
            // 1 is created rather than updated.
            bool isEditingPreviousStage = currentCompletedStageIndex >= currentStageIndex || currentCompletedStageIndex == finalStageIndex;
            // Outputs are built only in the innermost callback, so a failed request leaves the
            // view on this screen with no output set by this attempt.
            SaveStageData(currentStageIndex, isEditingPreviousStage, (phase, phaseImage) =>
            {
                UpdateSavedStageData(currentStageIndex, phase, phaseImage, (stagesIds, stageImagesIds, phaseCharactersIds) =>
                {
                    // Update data characters per stage
                    var phaseCharactersIdsPerStage = storyCharacters.phaseCharactersIdsPerStage;
                    // phaseCharactersIds is this same per-stage entry, updated in place in
                    // UpdateSavedStageData, so the assignment keeps the array pointing at the new
                    // ids.
                    phaseCharactersIdsPerStage[currentStageIndex] = phaseCharactersIds;

                    // Update story edition with updated data
                    StoryEditionOutput = new StoryEdition {
                        storyId = storyEdition.storyId,
                        linkedActivityId = storyEdition.linkedActivityId,
                        stageBeingEditedIndex = nextStageIndex,
                        lastCompletedStageIndex = newLastCompletedStageIndex,
                        isNewStory = storyEdition.isNewStory,
                        isComplete = completed,
                        stagesIds = stagesIds,
                        stageImagesIds = stageImagesIds,
                    };

                    // Added characters and story character ids are carried over; only the
                    // per-stage phase character ids change.
                    StoryCharactersOutput = new StoryCharacters {
                        addedCharacters = storyCharacters.addedCharacters,
                        storyCharactersIds = storyCharacters.storyCharactersIds,
                        phaseCharactersIdsPerStage = phaseCharactersIdsPerStage,
                    };

                    view.Finalize(endMessage);
                });
            });
        }

        private void SaveStageData(int currentStageIndex, bool isEditingPreviousStage, Action<Phase, PhaseImage> callback)
        {
            // Get data
            CharacterData[] addedCharacters = storyCharacters.addedCharacters;
            // Every value sent in the request is taken for the current stage only.
            StageScenario stageScenario = stageScenarios.scenariosPerStage[currentStageIndex];
            var stageElementsOnStage = stageElements.elementsPerStage[currentStageIndex];
            StageMusic stageMusic = stagesMusic.musicPerStage[currentStageIndex];
            int[] storyCharactersIds = storyCharacters.storyCharactersIds;
            int[] phaseCharactersIds = storyCharacters.phaseCharactersIdsPerStage[currentStageIndex];
            string stageStoryText = storyText.textsPerStage[currentStageIndex];
            // A stage with no stored camera position is saved at x = 0, and only the x coordinate
            // is sent.
            float stageCameraXPosition = stageScenarios.cameraPositionsPerStage[currentStageIndex].HasValue ? 
                stageScenarios.cameraPositionsPerStage[currentStageIndex].Value.x : 0f;

            int storyId = storyEdition.storyId;
            PhaseRequest phaseRequest = DatabaseTranslationManager.Instance.GetPhaseRequest(addedCharacters, stageScenario,
                stageElementsOnStage, stageMusic, storyCharactersIds, phaseCharactersIds, storyId, currentStageIndex,
                stageStoryText, stageCameraXPosition);

            // Get stage screenshot
            byte[] phaseThumbnail = stageScenarios.GetEncodedStageScreenshot(currentStageIndex, storyEdition.storyId, out string fileName);

            if (!isEditingPreviousStage)
            {
                // This stage wasn't saved before, create it in the database
                SaveStage(phaseRequest, phaseThumbnail, fileName, callback);
            }
            else
            {
                // This stage already existed, update it and its thumbnail with the current data
                int savedPhaseId = storyEdition.stagesIds[currentStageIndex];
                // Updating uses the phase and image ids stored when this stage was first created.
                int savedPhaseImageId = storyEdition.stageImagesIds[currentStageIndex];
                UpdateStage(savedPhaseId, savedPhaseImageId, phaseRequest, phaseThumbnail, fileName, callback);
            }
        }

        private void SaveStage(PhaseRequest phaseRequest, byte[] phaseThumbnail, string fileName, Action<Phase, PhaseImage> callback)
        {
            view.ShowLoading();

            // The image is saved only after the phase, because it needs the new phase id together
            // with the story id from the request.
            storySaver.SavePhase(phaseRequest,
            (savedPhase) => {
                storySaver.SavePhaseImage(phaseRequest.story_id, savedPhase.id, phaseThumbnail, fileName,
                (savedPhaseImage) => {
                    view.HideLoading();
                    callback?.Invoke(savedPhase, savedPhaseImage);
                },
                () => {
                    view.HideLoading();
                    view.ShowStageSaveError();
                });
            },
            () => {
                view.HideLoading();
                view.ShowStageSaveError();
            });
        }

        private void UpdateStage(int phaseId, int phaseImageId, PhaseRequest phaseRequest, byte[] phaseThumbnail, string fileName, Action<Phase, PhaseImage> callback)
        {
            view.ShowLoading();

            // The existing phase record is updated first, and its id is then passed to the image
            // update.
            storySaver.UpdatePhase(phaseId, phaseRequest,
            (updatedPhase) => {
                storySaver.UpdatePhaseImage(phaseImageId, phaseRequest.story_id, phaseId, phaseThumbnail, fileName,
                (updatedPhaseImage) => {
                    view.HideLoading();
                    callback?.Invoke(updatedPhase, updatedPhaseImage);
                },
                () => {
                    view.HideLoading();
                    view.ShowStageSaveError();
                });
            },
            () => {
                view.HideLoading();
                view.ShowStageSaveError();
            });
        }

        // Get data from updated saved phase to set the character ids, and call callback with all updated data
        private void UpdateSavedStageData(int currentStageIndex, Phase phase, PhaseImage phaseImage, Action<int[], int[], int[]> callback)
        {
            // These are the story edition's own arrays, so the id writes below change the input
            // data as well as feeding the new output.
            int[] stagesIds = storyEdition.stagesIds;
            int[] stageImagesIds = storyEdition.stageImagesIds;
            int[] phaseCharactersIds = storyCharacters.phaseCharactersIdsPerStage[currentStageIndex];

            view.ShowLoading();

            // Example: the first save of stage 1 stores its new phase id at index 1, and a later
            // confirm of stage 1 then takes the update path using that id.
            stagesIds[currentStageIndex] = phase.id;
            stageImagesIds[currentStageIndex] = phaseImage.id;

            storyLoader.GetPhase(phase.id, (updatedPhase) =>
            {
                view.HideLoading();
                for (int i = 0; i < storyCharacters.storyCharactersIds.Length; i++)
                {
                    // phaseCharactersIds runs parallel to storyCharactersIds: each story character
                    // gets, at the same position, the id of the phase character that references
                    // it, and characters absent from the phase keep their previous entry.
                    int phaseCharacterIndex = Array.FindIndex(updatedPhase.characters, c => c.story_character_id == storyCharacters.storyCharactersIds[i]);
                    if (phaseCharacterIndex != -1)
                        phaseCharactersIds[i] = updatedPhase.characters[phaseCharacterIndex].id;
                }
                callback?.Invoke(stagesIds, stageImagesIds, phaseCharactersIds);
            },
            () =>
            {
                view.HideLoading();
                view.ShowStageSaveError();
            });
        }

        private void OnReturn()
        {
            // Only the story edition output is set here; StoryCharactersOutput is left untouched.
            StoryEditionOutput = storyEdition;
            view.Finalize(StageSummaryEndMessage.Returned);
        }

        private void OnSelectHelp()
        {
            // Opening help also leaves editing progress unchanged.
            StoryEditionOutput = storyEdition;
            view.Finalize(StageSummaryEndMessage.SelectedHelp);
        }
    }
}
