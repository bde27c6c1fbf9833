/*
 * Runs the logic of the story changes screen, where the stage being edited can hold a scenario, an
 * added character and an element. The constructor reads what the current stage holds from the
 * input data and shows it through the view. The remove handlers ask for confirmation, then release
 * assets and clear local state. Every navigation handler writes all three outputs (scenarios with
 * music, characters, elements) before it finalizes, and the view copies these outputs back into
 * its data assets. The output objects reuse the input arrays and lists, so writes made here also
 * change the input data.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PrivaNia.DataHandling;
using PrivaNia.Common;

namespace PrivaNia.Presentation {
    public class StoryChangesPresenter : Presenter<StoryChangesView> {
        private readonly IStorySaver storySaver;

        private readonly StoryEdition storyEdition;
        private readonly StageScenarios stageScenarios;
        private readonly StagesMusic stagesMusic;
        private readonly StoryCharacters storyCharacters;
        private readonly StageElements stageElements;

        /// <summary>
        /// Local copies of what the current stage holds. Removals only clear these fields or empty
        /// the shared list, and the Write methods turn them into output.
        /// </summary>
        private StageScenario updatedScenario = null;
        private CharacterData addedCharacter = null;
        private List<StageElement> addedElementsForStage = null;
        /// <summary>
        /// Slot of the character found at load, or -1 when there was none. It stays set after that
        /// character is removed, so its slot can be cleared on output and reused when a new
        /// character is added.
        /// </summary>
        private int addedCharacterIndex;

        public StageScenarios StageScenariosOutput { get; private set; }
        public StagesMusic StagesMusicOutput { get; private set; }
        public StoryCharacters StoryCharactersOutput { get; private set; }
        public StageElements StageElementsOutput { get; private set; }


        public StoryChangesPresenter(
            StoryChangesView view,
            StoryEdition storyEdition,
            StoryNameEdition storyNameEdition,
            StageScenarios stageScenarios,
            StagesMusic stagesMusic,
            StoryCharacters storyCharacters,
            StageElements stageElements
        ) : base(view) {
            // Only the character removal uses this saver.
            storySaver = DataSavingUtility.CreateStorySaverForPlatform();

            this.storyEdition = storyEdition;
            this.stageScenarios = stageScenarios;
            this.stagesMusic = stagesMusic;
            this.storyCharacters = storyCharacters;
            this.stageElements = stageElements;

            int stageIndex = -1;

            if (storyEdition != null) {
                stageIndex = storyEdition.stageBeingEditedIndex;
                view.SetHeaderSpriteBasedOnStoryStage(storyEdition.stageBeingEditedIndex);
            }

            // These loaders must run before UpdateContinueButtonText, which reads the fields they
            // set.
            LoadScenario(stageIndex);
            LoadAddedCharacter();
            LoadAddedElement(stageIndex);

            if (storyNameEdition != null) {
                view.SetStoryTitle(storyNameEdition.storyName);
            }

            UpdateContinueButtonText();

            SetInitialScreen();
        }

        protected override void AddViewListeners() {
            view.OnGoSomewhereSelected += OnSelectGoSomewhere;
            view.OnRemoveScenarioSelected += OnSelectRemoveScenario;
            view.OnFindSomeoneSelected += OnSelectFindSomeone;
            view.OnRemoveCharacterSelected += OnSelectRemoveCharacter;
            view.OnFindSomethingSelected += OnSelectFindSomething;
            view.OnRemoveElementSelected += OnSelectRemoveElement;
            view.OnContinued += OnContinue;
            view.OnReturned += OnReturn;
        }

        protected override void RemoveViewListeners() {
            view.OnGoSomewhereSelected -= OnSelectGoSomewhere;
            view.OnRemoveScenarioSelected -= OnSelectRemoveScenario;
            view.OnFindSomeoneSelected -= OnSelectFindSomeone;
            view.OnRemoveCharacterSelected -= OnSelectRemoveCharacter;
            view.OnFindSomethingSelected -= OnSelectFindSomething;
            view.OnRemoveElementSelected -= OnSelectRemoveElement;
            view.OnContinued -= OnContinue;
            view.OnReturned -= OnReturn;
        }

        protected override void SetInitialScreen() {
            view.ShowScreen(StoryChangesScreen.StoryChanges);
        }

        private void UpdateContinueButtonText() {
            // A scenario, a character or a non-empty element list each count as a change and
            // select the first label. When all three are empty, the no-changes label is used.
            bool hasChanges = updatedScenario != null || addedCharacter != null || (addedElementsForStage != null && addedElementsForStage.Count > 0);
            view.SetContinueButtonText(hasChanges ? "Continuar mi historia" : "Continuar sin cambios");
        }

        private void LoadScenario(int currentStageIndex) {
            // Reads the stored scenario for the stage straight from the input array, so a null
            // entry means the stage has none and the node shows empty.
            updatedScenario = stageScenarios.scenariosPerStage[currentStageIndex];

            if (updatedScenario != null) {
                view.LoadScenarioForStage(updatedScenario.ThumbnailSprite, updatedScenario.ObjectName);
            } else {
                view.SetEmptyScenarioSlot();
            }
        }

        private void LoadAddedCharacter() {
            CharacterData[] addedCharacters = storyCharacters.addedCharacters;
            int currentStageIndex = storyEdition.stageBeingEditedIndex;

            // Only a character added through this screen for this same stage counts; characters
            // added elsewhere or for other stages leave the node empty. When none is found, adding
            // is allowed only while the character array still has an empty slot.
            addedCharacter = System.Array.Find(addedCharacters, c => c != null && c.wasAddedThroughStoryChanges && c.stageIndexOfAddition == currentStageIndex);

            if (addedCharacter != null) {
                addedCharacterIndex = System.Array.IndexOf(addedCharacters, addedCharacter);
                view.LoadCharacterForStage(addedCharacter.thumbnailSprite, addedCharacter.sheetData.name);
            } else {
                addedCharacterIndex = -1;
                view.SetEmptyCharacterSlot();
                view.SetAddCharacterInteractable(storyCharacters.GetFirstEmptySlotIndex() != -1);
            }
        }

        private void LoadAddedElement(int currentStageIndex) {
            addedElementsForStage = stageElements.elementsPerStage[currentStageIndex];
            // The node shows elementAddedThroughChanges, or the first element in the stage's list
            // when the stage left none; the list decides whether the slot is empty.
            StageElement baseElement = stageElements.elementAddedThroughChanges ?? addedElementsForStage?.FirstOrDefault();

            if (addedElementsForStage != null && addedElementsForStage.Count > 0) {
                view.LoadElementForStage(baseElement.ThumbnailSprite, baseElement.ObjectName);
            } else {
                view.SetEmptyElementSlot();
            }
        }

        private void WriteScenarioAndMusicOutput(bool isContinuing = false) {
            StageScenario[] updatedScenarios = stageScenarios.scenariosPerStage;
            StageMusic[] updatedMusic = stagesMusic.musicPerStage;

            // Only a missing scenario needs handling. A present one is already in the array,
            // because updatedScenario was read from it.
            if (updatedScenario == null) {
                int currentStageIndex = storyEdition.stageBeingEditedIndex;

                if (isContinuing && currentStageIndex > 0) {
                    // When continuing without a scenario, the stage copies the previous stage's
                    // scenario and music. The first stage has none to copy. The index is clamped
                    // to 0..2, so stage 3 copies stage 2.
                    int sourceIndex = Math.Min(Math.Max(currentStageIndex - 1, 0), 2);

                    // These assignments go into the input arrays themselves. The copied scenario
                    // and music references are then registered as active with the addressable
                    // manager.
                    updatedScenarios[currentStageIndex] = updatedScenarios[sourceIndex];
                    updatedMusic[currentStageIndex] = updatedMusic[sourceIndex];

                    AddressableAssetsManager addressableManager = Singleton<AddressableAssetsManager>.Instance;
                    addressableManager.AddActiveReference(updatedScenarios[currentStageIndex].ItemReference);
                    addressableManager.AddActiveReference(updatedScenarios[currentStageIndex].ContentReference);
                    addressableManager.AddActiveReference(updatedMusic[currentStageIndex].ItemReference);
                    addressableManager.AddActiveReference(updatedMusic[currentStageIndex].ContentReference);
                } else if (updatedScenarios[currentStageIndex] != null) {
                    updatedScenarios[currentStageIndex] = null;
                }
            }

            StageScenariosOutput = new StageScenarios {
                scenariosPerStage = updatedScenarios,
                stageScreenshotsPerStage = stageScenarios.stageScreenshotsPerStage,
                cameraPositionsPerStage = stageScenarios.cameraPositionsPerStage
            };

            StagesMusicOutput = new StagesMusic {
                musicPerStage = updatedMusic
            };
        }

        private void WriteStoryCharactersOutput(int nextSlotToAddIndex = -1, bool isEditingSingleSheet = false, bool isAddingThroughChanges = false) {
            CharacterData[] updatedCharacters = storyCharacters.addedCharacters;

            // A character that was loaded and then removed on this screen still has its index, so
            // its slot is nulled. With index -1 nothing was loaded, and the array is left as it
            // is.
            if (addedCharacter == null && addedCharacterIndex != -1) {
                updatedCharacters[addedCharacterIndex] = null;
            }

            StoryCharactersOutput = new StoryCharacters() {
                addedCharacters = updatedCharacters,
                nextSlotToAddIndex = nextSlotToAddIndex,
                isEditingSingleSheet = isEditingSingleSheet,
                isAddingThroughChanges = isAddingThroughChanges,
                storyCharactersIds = storyCharacters.storyCharactersIds,
                phaseCharactersIdsPerStage = storyCharacters.phaseCharactersIdsPerStage
            };
        }

        private void WriteStageElementsOutput(bool shouldReplaceFirstElement = false) {
            List<StageElement>[] updatedElementsPerStage = stageElements.elementsPerStage;
            // Writes the list back into the current stage's slot, possibly emptied by a removal.
            updatedElementsPerStage[storyEdition.stageBeingEditedIndex] = addedElementsForStage;

            StageElementsOutput = new StageElements {
                elementsPerStage = updatedElementsPerStage,
                elementAddedThroughChanges = stageElements.elementAddedThroughChanges,
                shouldReplaceFirstElement = shouldReplaceFirstElement
            };
        }

        private void OnSelectGoSomewhere() {
            WriteScenarioAndMusicOutput();
            WriteStoryCharactersOutput();
            WriteStageElementsOutput();
            view.Finalize(StoryChangesEndMessage.WentSomewhere);
        }

        private void OnSelectRemoveScenario() {
            void AcceptAction() {
                AddressableAssetsManager addressableManager = Singleton<AddressableAssetsManager>.Instance;
                // Releases both the scenario content and its default music before clearing the
                // local scenario. The array slot itself is cleared later, by
                // WriteScenarioAndMusicOutput.
                addressableManager.AddReferenceToRemove(updatedScenario.ContentReference);
                addressableManager.AddReferenceToRemove(updatedScenario.contentObject.content.defaultMusicReference);
                addressableManager.ReleaseRemovedAssets();

                updatedScenario = null;
                view.SetEmptyScenarioSlot();
                UpdateContinueButtonText();
            }

            view.ShowRemoveScenarioConfirmation(AcceptAction);
        }

        private void OnSelectFindSomeone() {
            bool isAddingNewCharacter = addedCharacter == null;
            // Three cases, traced. No character at load and none now: the first empty slot is
            // used. A character loaded at slot 2 and then removed: slot 2 is reused. A character
            // still present: its own position in the array is used. The flag passed as
            // isEditingSingleSheet is true only when no character is present.
            int nextSlotToAddIndex = isAddingNewCharacter ? addedCharacterIndex == -1 ? storyCharacters.GetFirstEmptySlotIndex() : addedCharacterIndex : Array.FindIndex(storyCharacters.addedCharacters, character => character == addedCharacter);

            WriteScenarioAndMusicOutput();
            WriteStoryCharactersOutput(nextSlotToAddIndex, isAddingNewCharacter, true);
            WriteStageElementsOutput();
            view.Finalize(StoryChangesEndMessage.FoundSomeone);
        }

        private void OnSelectRemoveCharacter() {
            void AcceptAction() {
                // The character is deleted from storage first. Local state and assets change only
                // in the success callback, so a failed delete shows an error and leaves the node
                // as it was.
                storySaver.DeleteStoryCharacter(
                    storyCharacters.storyCharactersIds[addedCharacter.slotIndex],
                    storyEdition.storyId,
                    output: () => {
                        if (addedCharacter.objectId != -1) {
                            AddressableAssetsManager addressableManager = Singleton<AddressableAssetsManager>.Instance;
                            addressableManager.AddReferenceToRemove(addedCharacter.objectItemReference);
                            addressableManager.AddReferenceToRemove(addedCharacter.objectReference);
                            addressableManager.ReleaseRemovedAssets();
                        }

                        // Clearing this field is what later makes WriteStoryCharactersOutput null
                        // the character's slot.
                        addedCharacter = null;
                        view.SetEmptyCharacterSlot();
                        UpdateContinueButtonText();
                    },
                    errorOutput: () => {
                        view.ShowRemoveCharacterError();
                    }
                );
            }

            view.ShowRemoveCharacterConfirmation(AcceptAction);
        }

        private void OnSelectFindSomething() {
            WriteScenarioAndMusicOutput();
            WriteStoryCharactersOutput();
            // Only this path sets shouldReplaceFirstElement in the output.
            WriteStageElementsOutput(shouldReplaceFirstElement: true);
            view.Finalize(StoryChangesEndMessage.FoundSomething);
        }

        private void OnSelectRemoveElement() {
            void AcceptAction() {
                AddressableAssetsManager addressableManager = Singleton<AddressableAssetsManager>.Instance;
                // Releases the first element's content, then clears the whole list. This list is
                // the one stored in stageElements for this stage, so that stage's input data
                // empties as well.
                addressableManager.AddReferenceToRemove(addedElementsForStage[0].ContentReference);
                addressableManager.ReleaseRemovedAssets();

                addedElementsForStage.Clear();
                view.SetEmptyElementSlot();
                UpdateContinueButtonText();
            }

            view.ShowRemoveElementConfirmation(AcceptAction);
        }

        private void OnContinue() {
            // Only this path passes isContinuing, so only continuing can copy the previous stage's
            // scenario and music into an empty stage.
            WriteScenarioAndMusicOutput(isContinuing: true);
            WriteStoryCharactersOutput();
            WriteStageElementsOutput();
            view.Finalize(StoryChangesEndMessage.Continued);
        }

        /// <summary>
        /// Returning writes the same outputs as leaving for a node, so removals made on this screen
        /// persist even when going back.
        /// </summary>
        private void OnReturn() {
            WriteScenarioAndMusicOutput();
            WriteStoryCharactersOutput();
            WriteStageElementsOutput();
            view.Finalize(StoryChangesEndMessage.Returned);
        }
    }
}
