/*
 * Runs the immersive editor for the stage being edited. The constructor clones the story's
 * characters, loads that stage's scenario, elements, music and text into the view, and subscribes
 * to local achievement unlocks. Most view actions call WriteChanges, which saves view transforms,
 * releases queued assets and fills the five output properties; the view is then finalized with a
 * message naming the chosen action. Returning after confirmation hands back the original inputs
 * instead. storyEdition.stageBeingEditedIndex indexes every per-stage array used here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrivaNia.Common;
using PrivaNia.DataHandling;
using DataSavingUtility = PrivaNia.DataHandling.DataSavingUtility;

namespace PrivaNia.Presentation {
	public class ImmersiveStagePresenter : Presenter<ImmersiveStageView> {

		#region Properties

		/// <summary>
		/// These outputs are null until WriteChanges or OnConfirmReturn sets them, which happens
		/// just before the view is finalized.
		/// </summary>
		public StoryEdition StoryEditionOutput { get; private set; }
		public StageScenarios StageScenariosOutput { get; private set; }
		public StoryCharacters StoryCharactersOutput { get; private set; }
		public StageElements StageElementsOutput { get; private set; }
		public StoryText StoryTextOutput { get; private set; }

		#endregion

		#region Private variables

		private readonly IStorySaver storySaver;

		private readonly StoryEdition storyEdition;
		private readonly StoryCharacters storyCharacters;
		private readonly StageScenarios stageScenarios;
		private readonly StageElements stageElements;
		private readonly StagesMusic stagesMusic;
		private readonly StoryText storyText;
		private readonly LocalAchievementsStatus localAchievementsStatus;

		/// <summary>
		/// A new array holding CharacterData.GetClone results. RemoveCharacter sets removed slots
		/// to null.
		/// </summary>
		private CharacterData[] addedCharacters;
		/// <summary>
		/// When the input list for this stage exists, this is the same list object, so CleanStage's
		/// Clear also empties stageElements.elementsPerStage for the stage.
		/// </summary>
		private List<StageElement> addedElementsForStage;
		/// <summary>
		/// Asset references of removed characters wait here until WriteChanges releases them.
		/// </summary>
		private RemovedAssetsReleaser removedAssetsReleaser;

		private bool isUiVisible = true;
		/// <summary>
		/// The latest story text typed for this stage. WriteStoryTextOutput writes it into the
		/// per-stage texts.
		/// </summary>
		private string storyInputForStage;

		#endregion

		#region Constructor

		public ImmersiveStagePresenter(ImmersiveStageView view, StoryEdition storyEdition,
		                               StoryCharacters storyCharacters, StageScenarios stageScenarios,
		                               StageElements stageElements, StagesMusic stagesMusic,
		                               StoryText storyText, LocalAchievementsStatus localAchievementsStatus)
			: base(view) {
			// The saver implementation is chosen for the running platform and handles character
			// deletion and objective saving.
			storySaver = DataSavingUtility.CreateStorySaverForPlatform();
			this.storyEdition = storyEdition;
			this.storyCharacters = storyCharacters;
			this.stageScenarios = stageScenarios;
			this.stagesMusic = stagesMusic;
			this.stageElements = stageElements;
			this.storyText = storyText;
			this.localAchievementsStatus = localAchievementsStatus;

			removedAssetsReleaser = new RemovedAssetsReleaser();

			// The value -1 stands for no edition data. activityId -1 makes the activity button
			// unavailable below.
			int currentStageIndex = -1;
			int activityId = -1;

			if (storyEdition != null) {
				currentStageIndex = storyEdition.stageBeingEditedIndex;
				activityId = storyEdition.linkedActivityId;
			}

			if (storyCharacters != null) {
				// Each character is cloned, so the view and later edits work on this array rather
				// than the input array.
				addedCharacters = Array.ConvertAll<CharacterData, CharacterData>(storyCharacters.addedCharacters, CharacterData.GetClone);
				view.LoadAddedCharacters(addedCharacters, currentStageIndex);
			}

			if (stageScenarios != null)
				view.LoadScenario(stageScenarios.scenariosPerStage[currentStageIndex].contentObject.content,
				                  stageScenarios.cameraPositionsPerStage[currentStageIndex]);

			if (stageElements != null) {
				// A missing list for the stage is replaced by an empty one. It only reaches the
				// input array when WriteStageElementsOutput stores it.
				addedElementsForStage = stageElements.elementsPerStage[currentStageIndex] != null
					? stageElements.elementsPerStage[currentStageIndex]
					: new List<StageElement>();
				view.LoadAddedObjects(addedElementsForStage);
			}

			// Music is loaded only when the stage's music slot has content.
			if (stagesMusic != null && stagesMusic.musicPerStage[currentStageIndex].contentObject.content != null)
				view.LoadStageMusic(stagesMusic.musicPerStage[currentStageIndex].contentObject.content.audioClip);

			LoadInputText();
			localAchievementsStatus.OnUnlocked += OnUnlockLocalAchievement;
			view.SetActivityButtonAvailable(activityId != -1);
			// Stage indexes 0 and 1 get the continue label, and index 2 gets the finish label.
			view.SetFinishButtonText(currentStageIndex < 2 ? "Continuar" : "Finalizar");
			SetInitialScreen();
		}

		protected override void OnDispose() {
			localAchievementsStatus.OnUnlocked -= OnUnlockLocalAchievement;
		}

		#endregion

		#region AddViewListeners

		/// <summary>
		/// Each subscription here has a matching removal in RemoveViewListeners.
		/// </summary>
		protected override void AddViewListeners() {
			view.OnReturned += OnReturn;
			view.OnVisibilityToggled += ToggleUiVisibility;
			view.OnHelpSelected += OnSelectHelp;
			view.OnChangeScenarioSelected += OnSelectChangeScenario;
			view.OnAddMusicSelected += OnSelectAddMusic;
			view.OnAddElementSelected += OnSelectAddElement;
			view.OnOpenCharactersSelected += OnSelectOpenCharacters;
			view.OnAddCharacterSelected += OnSelectAddCharacter;
			view.OnCharacterFaceSelected += OnSelectCharacterFace;
			view.OnEditCharacterSelected += OnSelectEditCharacter;
			view.OnRemoveCharacterSelected += OnSelectRemoveCharacter;
			view.OnCharacterVisibilityToggled += OnToggleCharacterVisibility;
			view.OnChangeExpressionSelected += OnSelectChangeExpression;
			view.OnExpressionSelected += OnSelectExpression;
			view.OnCleanStageSelected += OnSelectCleanStage;
			view.OnEditingFinished += OnFinishEditing;
			view.OnCharactersSheetsSelected += OnSelectShowCharactersSheets;
			view.OnShowActivitySelected += OnSelectShowActivity;
			view.OnShowAchievementsSelected += OnSelectShowAchievements;
			view.OnStoryTextInput += OnStoryTextInput;
		}

		#endregion

		#region RemoveViewListeners

		protected override void RemoveViewListeners() {
			view.OnReturned -= OnReturn;
			view.OnVisibilityToggled -= ToggleUiVisibility;
			view.OnHelpSelected -= OnSelectHelp;
			view.OnChangeScenarioSelected -= OnSelectChangeScenario;
			view.OnAddMusicSelected -= OnSelectAddMusic;
			view.OnAddElementSelected -= OnSelectAddElement;
			view.OnOpenCharactersSelected -= OnSelectOpenCharacters;
			view.OnAddCharacterSelected -= OnSelectAddCharacter;
			view.OnCharacterFaceSelected -= OnSelectCharacterFace;
			view.OnEditCharacterSelected -= OnSelectEditCharacter;
			view.OnRemoveCharacterSelected -= OnSelectRemoveCharacter;
			view.OnCharacterVisibilityToggled -= OnToggleCharacterVisibility;
			view.OnChangeExpressionSelected -= OnSelectChangeExpression;
			view.OnExpressionSelected -= OnSelectExpression;
			view.OnCleanStageSelected -= OnSelectCleanStage;
			view.OnEditingFinished -= OnFinishEditing;
			view.OnCharactersSheetsSelected -= OnSelectShowCharactersSheets;
			view.OnShowActivitySelected -= OnSelectShowActivity;
			view.OnShowAchievementsSelected -= OnSelectShowAchievements;
			view.OnStoryTextInput -= OnStoryTextInput;
		}

		#endregion

		#region SetInitialScreeen

		protected override void SetInitialScreen() {
			view.ShowScreen(ImmersiveStageScreen.ImmersiveStage);
		}

		#endregion

		#region LoadInputText

		/// <summary>
		/// Passes every stage's text to the view with the current and last completed stage indexes.
		/// It then routes the current text through OnStoryTextInput, so the finish buttons start
		/// enabled or disabled to match.
		/// </summary>
		private void LoadInputText() {
			if (storyText != null) {
				int stageIndex = storyEdition.stageBeingEditedIndex;
				int lastCompletedStage = storyEdition.lastCompletedStageIndex;
				string inputTextForStage = storyText.textsPerStage[stageIndex];
				view.LoadInputTexts(storyText.textsPerStage, stageIndex, lastCompletedStage);
				OnStoryTextInput(inputTextForStage);
			} else {
				OnStoryTextInput(string.Empty);
			}
		}

		#endregion

		#region Delegates de los botones

		#region Acciones de interfaz

		/// <summary>
		/// The view call is chosen from the old flag, and then the flag is flipped.
		/// </summary>
		private void ToggleUiVisibility() {
			if (isUiVisible)
				view.HideUI();
			else
				view.ShowUI();
			isUiVisible = !isUiVisible;
		}

		private void RemoveCharacter(int slotIndex) {
			// Slots outside the cloned array are ignored.
			bool isSlotIndexValid = slotIndex >= 0 && slotIndex < addedCharacters.Length;
			if (!isSlotIndexValid)
				return;

			int characterId = storyCharacters.storyCharactersIds[slotIndex];

			// Deletion completes through callbacks. On success, the clone's asset references are
			// queued for release and the view removes the character before the slot is cleared. On
			// failure, the view shows an error and the slot keeps its character.
			storySaver.DeleteStoryCharacter(characterId, storyEdition.storyId,
				() => {
					if (addedCharacters[slotIndex] != null) {
						if (addedCharacters[slotIndex].objectItemReference != null)
							removedAssetsReleaser.AddAssetToRemove(addedCharacters[slotIndex].objectItemReference);
						if (addedCharacters[slotIndex].objectReference != null)
							removedAssetsReleaser.AddAssetToRemove(addedCharacters[slotIndex].objectReference);
					}
					view.RemoveCharacterFromStage(addedCharacters[slotIndex], slotIndex);
					addedCharacters[slotIndex] = null;
				},
				() => view.ShowRemoveCharacterError()
			);
		}

		/// <summary>
		/// Characters are only hidden, not removed. Each element's content reference is queued and
		/// released one at a time before the view drops it, and then the shared list is cleared.
		/// </summary>
		private void CleanStage() {
			int currentStageIndex = storyEdition.stageBeingEditedIndex;
			view.HideAllCharacters();

			if (addedElementsForStage != null) {
				for (int i = 0; i < addedElementsForStage.Count; i++) {
					AddressableAssetsManager itemsManager = Singleton<AddressableAssetsManager>.Instance;
					itemsManager.AddReferenceToRemove(addedElementsForStage[i].ContentReference);
					itemsManager.ReleaseRemovedAssets();
					view.RemoveObjectFromStage(addedElementsForStage[i]);
				}
				addedElementsForStage.Clear();
			}
		}

		#endregion

		#region Acciones de Guardado

		/// <summary>
		/// Transforms are saved in the view first, so the outputs built afterwards include them.
		/// Queued character assets are released before any output is written.
		/// </summary>
		private void WriteChanges(float characterSpawnPositionX = 0f, float elementSpawnPositionX = 0f,
		                          int nextCharacterSlotIndex = -1, bool isSingleSheet = false,
		                          bool preserveSheetsOnReturn = false) {
			// Aviso a la vista que puede guardar sus transformaciones en memoria
			view.SaveAssetsTransformations(storyEdition.stageBeingEditedIndex);

			// Indico que los assets a eliminar pueden ser liberados
			removedAssetsReleaser.ReleaseRemovedAssets();

			// A partir de aca, al estar alimentando mi presenter para que me de los objetos a retornar al presenter anterior,
			// alimento esos 5 objetos que voy a retornar
			WriteStoryEditionOutput(storyEdition.stageBeingEditedIndex);
			WriteStoryCharactersOutput(nextCharacterSlotIndex, characterSpawnPositionX, isSingleSheet,
			                           preserveSheetsOnReturn);
			WriteStageScenariosOutput();
			WriteStageElementsOutput(elementSpawnPositionX);
			WriteStoryTextOutput();
		}

		private void WriteStoryEditionOutput(int newCurrentStageIndex) {
			StoryEditionOutput = new StoryEdition {
				storyId = storyEdition.storyId,
				linkedActivityId = storyEdition.linkedActivityId,
				stageBeingEditedIndex = newCurrentStageIndex,
				lastCompletedStageIndex = storyEdition.lastCompletedStageIndex,
				isNewStory = storyEdition.isNewStory,
				stagesIds = storyEdition.stagesIds,
				stageImagesIds = storyEdition.stageImagesIds
			};
		}

		private void WriteStoryCharactersOutput(int nextSlotIndex = -1, float positionX = 0f, bool isSingleSheet = false,
		                                        bool preserveSheetsOnReturn = false) {
			StoryCharactersOutput = new StoryCharacters {
				addedCharacters = addedCharacters,
				nextSlotToAddIndex = nextSlotIndex,
				isEditingSingleSheet = isSingleSheet,
				shouldPreserveSheetsOnReturn = preserveSheetsOnReturn,
				nextCharacterPositionX = positionX,
				storyCharactersIds = storyCharacters.storyCharactersIds,
				phaseCharactersIdsPerStage = storyCharacters.phaseCharactersIdsPerStage
			};
		}

		private void WriteStageElementsOutput(float positionX = 0f) {
			// The current stage's entry is replaced inside the input array itself, and the output
			// shares that array.
			List<StageElement>[] elementsPerStage = stageElements.elementsPerStage;

			elementsPerStage[storyEdition.stageBeingEditedIndex] = addedElementsForStage;

			StageElementsOutput = new StageElements {
				elementsPerStage = elementsPerStage,
				nextElementPositionX = positionX
			};
		}

		private void WriteStageScenariosOutput() {
			int currentStageIndex = storyEdition.stageBeingEditedIndex;

			StageScenariosOutput = new StageScenarios {
				scenariosPerStage = stageScenarios.scenariosPerStage,
				stageScreenshotsPerStage = stageScenarios.stageScreenshotsPerStage,
				cameraPositionsPerStage = stageScenarios.cameraPositionsPerStage
			};

			// The new output reuses the input arrays, so the screenshot and camera position also
			// overwrite the entries in stageScenarios.
			StageScenariosOutput.stageScreenshotsPerStage[currentStageIndex] = view.CaptureStage();
			StageScenariosOutput.cameraPositionsPerStage[currentStageIndex] = view.GetCameraPosition();
		}

		private void WriteStoryTextOutput() {
			int currentStageIndex = storyEdition.stageBeingEditedIndex;

			// The input text array is changed in place and shared with the output.
			string[] textsPerStage = storyText.textsPerStage;
			textsPerStage[currentStageIndex] = storyInputForStage;

			StoryTextOutput = new StoryText {
				textsPerStage = textsPerStage
			};
		}

		#endregion

		private void OnSelectHelp() {
			WriteChanges();
			view.Finalize(ImmersiveStageEndMessage.SelectedShowHelp);
		}

		private void OnSelectChangeScenario() {
			WriteChanges();
			view.Finalize(ImmersiveStageEndMessage.SelectedChangeScenario);
		}

		private void OnSelectAddMusic() {
			WriteChanges();
			view.Finalize(ImmersiveStageEndMessage.SelectedAddMusic);
		}

		private void OnSelectAddElement(float spawnPositionX) {
			WriteChanges(elementSpawnPositionX: spawnPositionX);
			view.Finalize(ImmersiveStageEndMessage.SelectedAddElement);
		}

		private void OnSelectOpenCharacters() {
			view.ShowCharactersPopup();
		}

		private void OnSelectAddCharacter(int slotIndex, float spawnPositionX) {
			// The first positional argument is the character spawn X, so the character output gets
			// both the slot and the position.
			WriteChanges(spawnPositionX, nextCharacterSlotIndex: slotIndex, isSingleSheet: true);
			view.Finalize(ImmersiveStageEndMessage.SelectedAddCharacter);
		}

		private void OnSelectCharacterFace(int slotIndex) {
			CharacterData character = storyCharacters.addedCharacters[slotIndex];
			view.FocusOnCharacter(character, true);
		}

		private void OnSelectEditCharacter(int slotIndex) {
			WriteChanges(nextCharacterSlotIndex: slotIndex);
			view.Finalize(ImmersiveStageEndMessage.SelectedEditCharacter);
		}

		private void OnSelectRemoveCharacter(int slotIndex) {
			view.ShowCharacterRemovalConfirmation(() => RemoveCharacter(slotIndex));
		}

		private void OnToggleCharacterVisibility(int slotIndex, bool isOn) {
			view.SetCharacterVisible(storyCharacters.addedCharacters[slotIndex], isOn);
		}

		private void OnSelectChangeExpression(int slotIndex) {
			view.FocusOnCharacter(addedCharacters[slotIndex], false);
		}

		private void OnSelectExpression(int slotIndex, int expressionIndex) {
			CharacterData character = addedCharacters[slotIndex];
			// The index is cast directly to the enum, and the expression is stored only for the
			// current stage on the cloned character.
			CharacterExpression expression = (CharacterExpression)expressionIndex;
			int stageIndex = storyEdition.stageBeingEditedIndex;

			character.Expressions[stageIndex] = expression;
			view.SetCharacterExpression(character, expression);
		}

		private void OnSelectCleanStage() {
			view.ShowStageCleanUpConfirmation(CleanStage);
		}

		private void OnSelectShowCharactersSheets() {
			// Shows every sheet and asks for the sheets to be kept on return.
			WriteChanges(isSingleSheet: false, preserveSheetsOnReturn: true);
			view.Finalize(ImmersiveStageEndMessage.SelectedShowCharactersSheets);
		}

		private void OnSelectShowActivity() {
			WriteChanges();
			view.Finalize(ImmersiveStageEndMessage.SelectedShowActivity);
		}

		private void OnSelectShowAchievements() {
			WriteChanges();
			view.Finalize(ImmersiveStageEndMessage.SelectedShowAchievements);
		}

		/// <summary>
		/// Empty or null text disables both finish actions, and any other text enables them.
		/// </summary>
		private void OnStoryTextInput(string text) {
			storyInputForStage = text;
			if (string.IsNullOrEmpty(text)) {
				view.DisableFinishButton();
				view.DisableStoryFinish();
			} else {
				view.EnableFinishButton();
				view.EnableStoryFinish();
			}
		}

		private void OnUnlockLocalAchievement(int index) {
			// Maps the achievement index to a story objective id. Nothing runs on success, and a
			// failure shows an error in the view.
			int objectiveId = DatabaseTranslationManager.Instance.GetStoryObjectiveId(index);
			storySaver.SaveStoryObjective(storyEdition.storyId, objectiveId, null,
						   () => {
							   view.ShowLocalAchievementError();
						   }
			);
		}

		private void OnFinishEditing() {
			WriteChanges();
			view.Finalize(ImmersiveStageEndMessage.Completed);
		}

		private void OnReturn() {
			view.ShowLoseChangesConfirmation(OnConfirmReturn);
		}

		private void OnConfirmReturn() {
			// The next stage is one past the last completed stage, capped at 2. For example, last
			// completed 0 gives 1, and last completed 2 stays 2.
			int nextStageIndex = Math.Min(storyEdition.lastCompletedStageIndex + 1, 2);
			// The original inputs are returned, so the cloned characters and the text typed in
			// this session are discarded.
			StoryCharactersOutput = storyCharacters;
			StageScenariosOutput = stageScenarios;
			StageElementsOutput = stageElements;
			StoryTextOutput = storyText;
			WriteStoryEditionOutput(nextStageIndex);

			// Resets the current stage's transformations on every remaining character in the
			// original character array.
			for (int i = 0; i < StoryCharactersOutput.addedCharacters.Length; i++) {
				if (StoryCharactersOutput.addedCharacters[i] != null)
					StoryCharactersOutput.addedCharacters[i].ResetTransformationsForStage(storyEdition.stageBeingEditedIndex);
			}

			view.Finalize(ImmersiveStageEndMessage.Returned);
		}

		#endregion
	}
}
