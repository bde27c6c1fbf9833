/*
 * Manages the character slots of a story being edited, working on a copy of the incoming slot
 * array. Removal is confirmed first, then the story saver deletes the character by id; only on
 * success is the slot cleared and its assets queued for release. Queued releases run when the user
 * continues or picks a slot, each of which publishes the working slots through Output and
 * finalizes the view. A confirmed return calls ReleaseAssetReferences on the incoming characters
 * instead and leaves an empty Output.
 */
using System;
using PrivaNia.DataHandling;
using UnityEngine.AddressableAssets;
using Object = UnityEngine.Object;

namespace PrivaNia.Presentation
{
    public class AddCharacterPresenter : Presenter<AddCharacterView>
    {
        private readonly IStorySaver storySaver;
        
        public StoryCharacters Output { get; private set; }

        private readonly StoryEdition storyEdition;
        private readonly StoryCharacters storyCharacters;

        /// <summary>
        /// Working slot array indexed like the view's elements; a null entry is an empty slot.
        /// </summary>
        CharacterData[] addedCharacters;

        /// <summary>
        /// Holds references of removed characters so their assets are released only when the screen
        /// is left by continuing or selecting a slot.
        /// </summary>
        RemovedAssetsReleaser removedAssetsReleaser;

        public AddCharacterPresenter(AddCharacterView view, StoryEdition storyEdition, StoryCharacters storyCharacters) : base(view)
        {
            // Platform-specific saver, used here only to delete a character.
            storySaver = DataSavingUtility.CreateStorySaverForPlatform();

            this.storyEdition = storyEdition;
            this.storyCharacters = storyCharacters;

            removedAssetsReleaser = new RemovedAssetsReleaser();

            // Copied so removals here do not touch the caller's array until Output is built; an
            // input with none gets every slot empty.
            if (storyCharacters.addedCharacters != null)
            {
                addedCharacters = new CharacterData[storyCharacters.addedCharacters.Length];
                Array.Copy(storyCharacters.addedCharacters, addedCharacters, addedCharacters.Length);
            }
            else
                addedCharacters = new CharacterData[StoryData.CharacterSlotsCount];

            // Continue needs at least one non-null slot.
            SetContinueOptionAvailability();

            // The view indexes this array for each element, so it must be at least as long as the
            // element list.
            view.LoadAddedCharacters(addedCharacters);
            SetInitialScreen();
        }

        protected override void AddViewListeners()
        {
            view.OnContinued += OnContinue;
            view.OnReturnedSelected += OnSelectReturn;
            view.OnAddCharacterSelected += OnSelectAddCharacter;
            view.OnEditCharacterSelected += OnSelectEditCharacter;
            view.OnRemoveCharacterSelected += OnSelectRemoveCharacter;
        }

        protected override void RemoveViewListeners()
        {
            view.OnContinued -= OnContinue;
            view.OnReturnedSelected -= OnSelectReturn;
            view.OnAddCharacterSelected -= OnSelectAddCharacter;
            view.OnEditCharacterSelected -= OnSelectEditCharacter;
            view.OnRemoveCharacterSelected -= OnSelectRemoveCharacter;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(AddCharacterScreen.AddCharacter);
        }

        /// <summary>
        /// Array.FindIndex returns -1 when every slot is null, e.g. {null, null, null} disables
        /// Continue while {null, c, null} enables it.
        /// </summary>
        private void SetContinueOptionAvailability()
        {
            bool atLeastOneCharacterAdded = false;
            if(addedCharacters != null)
                atLeastOneCharacterAdded = Array.FindIndex(addedCharacters, character => character != null) != -1;
            view.SetContinueButtonInteractable(atLeastOneCharacterAdded);
        }

        private void OnContinue()
        {
            removedAssetsReleaser.ReleaseRemovedAssets();

            // Carries the working slots and the original id arrays forward, with
            // nextSlotToAddIndex -1 where slot selection passes the chosen index.
            Output = new StoryCharacters
            {
                addedCharacters = addedCharacters,
                storyCharactersIds = this.storyCharacters.storyCharactersIds,
                phaseCharactersIdsPerStage = this.storyCharacters.phaseCharactersIdsPerStage,

                nextSlotToAddIndex = -1
            };
            
            view.Finalize(AddCharacterEndMessage.Continued);
        }

        private void OnSelectReturn()
        {
            view.ShowReturnConfirmation(OnConfirmReturn);
        }

        /// <summary>
        /// Returning discards the edits: Output becomes a new default StoryCharacters rather than
        /// staying null.
        /// </summary>
        private void OnConfirmReturn()
        {
            storyCharacters.ReleaseAssetReferences();

            Output = new StoryCharacters();

            view.Finalize(AddCharacterEndMessage.Returned);
        }

        private void OnSelectAddCharacter(int characterIndex)
        {
            removedAssetsReleaser.ReleaseRemovedAssets();

            Output = new StoryCharacters
            {
                addedCharacters = addedCharacters,
                nextSlotToAddIndex = characterIndex,
                storyCharactersIds = storyCharacters.storyCharactersIds,
                phaseCharactersIdsPerStage = storyCharacters.phaseCharactersIdsPerStage
            };
            
            view.Finalize(AddCharacterEndMessage.SelectedCharacterSlot);
        }

        /// <summary>
        /// Edit builds the same Output and end message as add, handing the chosen slot on in
        /// nextSlotToAddIndex.
        /// </summary>
        private void OnSelectEditCharacter(int characterIndex)
        {
            removedAssetsReleaser.ReleaseRemovedAssets();

            Output = new StoryCharacters
            {
                addedCharacters = addedCharacters,
                nextSlotToAddIndex = characterIndex,
                storyCharactersIds = storyCharacters.storyCharactersIds,
                phaseCharactersIdsPerStage = storyCharacters.phaseCharactersIdsPerStage
            };
            
            view.Finalize(AddCharacterEndMessage.SelectedCharacterSlot);
        }

        private void OnSelectRemoveCharacter(int characterIndex)
        {
            // The index is captured in the lambda so accepting the confirmation removes the slot
            // that was picked.
            view.ShowRemoveCharacterConfirmation(() => OnRemoveCharacter(characterIndex));
        }

        private void OnRemoveCharacter(int characterIndex)
        {
            // The view sends -1 when it cannot find the clicked element; this and any other
            // out-of-range index is ignored.
            if(characterIndex < 0 || characterIndex >= addedCharacters.Length)
                return;
            
            // The id is read from storyCharactersIds at the slot's index, so that array must line
            // up with the slots.
            storySaver.DeleteStoryCharacter
            (
                characterId: storyCharacters.storyCharactersIds[characterIndex],
                storyId: storyEdition.storyId,
                output: () =>
                {
                    // Success: both asset references, when set, are queued for release, then the
                    // slot is cleared, its preview emptied and Continue re-checked.
                    if (addedCharacters[characterIndex] != null)
                    {
                        if(addedCharacters[characterIndex].objectItemReference != null)
                            removedAssetsReleaser.AddAssetToRemove(addedCharacters[characterIndex].objectItemReference);

                        if(addedCharacters[characterIndex].objectReference != null)
                            removedAssetsReleaser.AddAssetToRemove(addedCharacters[characterIndex].objectReference);
                    }

                    addedCharacters[characterIndex] = null;

                    view.RemoveCharacterFromSlot(characterIndex);
                    SetContinueOptionAvailability();
                },
                errorOutput: () =>
                {
                    // On failure the slot and its assets stay as they were and only an error is
                    // shown.
                    view.ShowRemoveCharacterError();
                }
            );
        }
    }
}
