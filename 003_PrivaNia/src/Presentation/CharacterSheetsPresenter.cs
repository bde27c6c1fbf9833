/*
 * Drives the character sheets screen. The constructor clones the incoming story characters so that
 * editing happens on copies, picks the first sheet to show, and loads either the whole set or one
 * sheet into the view. Continuing first checks each sheet for completeness, saves every edited
 * character through the story saver, and only then finalizes with the clones as output.
 * Downloading saves the same way before exporting. Returning compares clones with originals to
 * decide whether to ask for confirmation, then resets sheet data on the incoming characters and
 * passes them out.
 */
using System;
using PrivaNia.Communication.Requests;
using PrivaNia.DataHandling;
using PrivaNia.Common;

namespace PrivaNia.Presentation
{
	public class CharacterSheetsPresenter : Presenter<CharacterSheetsView>
	{
		#region Private Properties
		private readonly IStorySaver storySaver;
		private readonly IContentExporter contentExporter;

		//Input
		private readonly StoryEdition storyEdition;
		private readonly StoryCharacters storyCharacters;

		//Output
		public StoryCharacters StoryCharactersOutput { get; private set; }

		/// <summary>
		/// Clones of the incoming characters, indexed by slot. Null slots stay null, and the whole
		/// array stays null when addedCharacters is null.
		/// </summary>
		private CharacterData[] charactersToEdit;
		private int selectedSheetIndex;
		#endregion

		#region Constructors
		public CharacterSheetsPresenter(CharacterSheetsView view, StoryEdition storyEdition, StoryCharacters storyCharacters) : base(view)
		{
			storySaver = DataSavingUtility.CreateStorySaverForPlatform();
			contentExporter = ContentExporterCreator.GetContentExporter();

			this.storyCharacters = storyCharacters;
			this.storyEdition = storyEdition;
			
			if (storyCharacters.addedCharacters != null)
			{
				// Partially defined characters take priority over the added ones when they exist.
				var characterArray = storyCharacters.partiallyDefinedCharacters == null ? storyCharacters.addedCharacters : storyCharacters.partiallyDefinedCharacters;
				charactersToEdit = Array.ConvertAll(characterArray, character => CharacterData.GetClone(character));

				if (!storyCharacters.isEditingSingleSheet)
				{
					// -1 means no sheet was remembered, so the first non-null slot is used
					// instead: for slots [null, A, B] the index is 1.
					selectedSheetIndex = storyCharacters.lastSheetInViewIndex == -1 ? Array.FindIndex(charactersToEdit, character => character != null) : storyCharacters.lastSheetInViewIndex;
					view.LoadCharacters(charactersToEdit, selectedSheetIndex);
				}
				else
				{
					// In single-sheet mode the slot about to be filled is the only sheet shown.
					selectedSheetIndex = storyCharacters.nextSlotToAddIndex;
					view.LoadSingleCharacter(charactersToEdit[selectedSheetIndex], selectedSheetIndex);
				}
			}
			SetInitialScreen();
		}	
		#endregion

		#region Listeners
		protected override void AddViewListeners()
		{
			view.OnCharacterSheetSelected += OnSelectCharacterSheet;
			view.OnContinued += OnContinue;
			view.OnDownloadSelected += OnDownloadSheets;
			view.OnReturned += OnReturn;
			view.OnApplicationClosed += OnCloseApplication;
		}

		protected override void RemoveViewListeners()
		{
			view.OnCharacterSheetSelected -= OnSelectCharacterSheet;
			view.OnContinued -= OnContinue;
			view.OnDownloadSelected -= OnDownloadSheets;
			view.OnReturned -= OnReturn;
			view.OnApplicationClosed -= OnCloseApplication;
		}

		protected override void SetInitialScreen()
		{
			view.ShowScreen(CharacterSheetsScreen.CharacterSheet);
		}
		#endregion

		#region Private Methods
		private bool HasMadeChanges()
		{
			bool hasMadeChanges = false;
			// Only slots that are non-null in both arrays are compared, so an added or removed
			// character alone does not count as a change.
			for (int i = 0; i < StoryData.CharacterSlotsCount; i++)
				if (storyCharacters.addedCharacters[i] != null && charactersToEdit[i] != null && 
					!storyCharacters.addedCharacters[i].sheetData.Equals(charactersToEdit[i].sheetData))
				{
					hasMadeChanges = true;
					break;
				}

    		return hasMadeChanges;
		}

		/// <summary>
		/// Update the story characters backend entities to match the ones that the player has been able to edit
		/// </summary>
		private void UpdateCharacters(Action onAllUpdated)
		{
			view.ShowLoading();
			int charactersUpdatedCount = 0;
			// One update request goes out per non-null slot, using the id at the same index in
			// storyCharactersIds. Null slots count as done at once.
			for (int i = 0; i < charactersToEdit.Length; i++)
			{
				if (charactersToEdit[i] != null)
				{
					int storyId = storyEdition.storyId;
					int characterId = storyCharacters.storyCharactersIds[i];
					CharacterData characterData = charactersToEdit[i];
					
					StoryCharacterRequest storyCharacterRequest =
						SingletonMonoBehaviour<DatabaseTranslationManager>.Instance
							.GetStoryCharacterRequest(characterData, storyId);

					storySaver.UpdateStoryCharacter(
						characterId,
						storyCharacterRequest,
						storyId,
						() =>
						{
							charactersUpdatedCount++;
							// Completion is reached when the count equals CharacterSlotsCount. For
							// example, with 4 slots and one null, the null slot counts immediately
							// and the three successful saves bring the count to 4.
							if (charactersUpdatedCount == StoryData.CharacterSlotsCount)
							{
								view.HideLoading();
								onAllUpdated?.Invoke();
							}
						},
						() =>
						{
							// A failed save hides the loading indicator and shows an error. It
							// does not add to the count.
							view.HideLoading();
							view.ShowSaveCharactersError();
						});
				}
				else
				{
					charactersUpdatedCount++;
					if (charactersUpdatedCount == StoryData.CharacterSlotsCount)
					{
						view.HideLoading();
						onAllUpdated?.Invoke();
					}
				}
			}
		}

		/// <summary>
		/// Reset the sheet data of the incoming characters and pass them on as the outgoing story character data
		/// </summary>
		private void ResetOutput()
		{
			// There are three cases. A full set that is not preserved resets every sheet. A single
			// sheet resets only its slot. A preserved full set is left as is. The resets apply to
			// the incoming objects, not the clones.
			if (!storyCharacters.isEditingSingleSheet && !storyCharacters.shouldPreserveSheetsOnReturn)
			{
				for (int i = 0; i < storyCharacters.addedCharacters.Length; i++)
				{
					if (storyCharacters.addedCharacters[i] != null)
						storyCharacters.addedCharacters[i].sheetData.Reset();
				}
			}
			else if (storyCharacters.isEditingSingleSheet)
			{
				storyCharacters.addedCharacters[storyCharacters.nextSlotToAddIndex].sheetData.Reset();
			}

			StoryCharactersOutput = storyCharacters;
			// Clearing the partial characters means the next load starts from addedCharacters.
			StoryCharactersOutput.partiallyDefinedCharacters = null;
		}
		#endregion

		#region View Listener
		private void OnSelectCharacterSheet(int slotIndex)
		{
			// In single-sheet mode, switching sheets is ignored, so selectedSheetIndex keeps the
			// slot chosen in the constructor.
			if(storyCharacters.isEditingSingleSheet) return;

			selectedSheetIndex = slotIndex;
			view.SetCurrentCharacterSheetData(charactersToEdit[slotIndex], slotIndex);
		}

		private void OnContinue()
		{
			// The first non-null sheet that is not complete enough blocks continuing, and the view
			// jumps to it instead.
			int incompleteCharacterIndex = Array.FindIndex(charactersToEdit, character => character != null && (!character.sheetData.IsSufficientlyComplete()));

			if (incompleteCharacterIndex == -1)
			{
				var endMessage = storyCharacters.isEditingSingleSheet ? CharacterSheetsEndMessage.ContinuedFromSingleSheet : CharacterSheetsEndMessage.Continued;
				// The output is built from the clones before saving begins. The view is finalized
				// only after every slot has been saved.
				StoryCharactersOutput = new StoryCharacters()
				{
					addedCharacters = charactersToEdit,
					storyCharactersIds = storyCharacters.storyCharactersIds,
					phaseCharactersIdsPerStage = storyCharacters.phaseCharactersIdsPerStage
				};

				UpdateCharacters(() =>
				{
					view.Finalize(endMessage);
				});
			}
			else
			{
				OnSelectCharacterSheet(incompleteCharacterIndex);
			}
		}

		private void OnDownloadSheets()
		{
			// The edits are saved first, so the export covers the current sheets.
			UpdateCharacters(() =>
			{
				contentExporter.ExportCharacterSheets(storyEdition.storyId);
			});
		}

		private void OnReturn()
		{
			// Confirmation is also asked when the sheets are not preserved, because ResetOutput
			// will then clear them.
			if(HasMadeChanges() || !storyCharacters.shouldPreserveSheetsOnReturn)
				view.ShowLoseChangesConfirmation(OnConfirmReturn);
			else
				OnConfirmReturn();
		}

		private void OnConfirmReturn()
		{
			ResetOutput();
			view.Finalize(CharacterSheetsEndMessage.Returned);
		}

        private void OnCloseApplication()
        {
            // Only a single sheet being edited is deleted when the application closes, using the
            // id of the selected slot. No success or failure callbacks are passed.
            if(!storyCharacters.isEditingSingleSheet) return;

		    int characterId = storyCharacters.storyCharactersIds[selectedSheetIndex];
			storySaver.DeleteStoryCharacter(characterId, storyEdition.storyId, null, null);
        }
        #endregion
    }
}
