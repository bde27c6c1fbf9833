/*
 * Runs the character sheet editing screen: a sheet editor, one selector button per character, and
 * continue, download and return buttons. User actions become events for CharacterSheetsPresenter,
 * and the presenter calls back through LoadCharacters or LoadSingleCharacter and
 * SetCurrentCharacterSheetData. OnInitialize builds the presenter from the story edition and
 * characters data assets, and OnFinalize writes the presenter's characters output back into the
 * characters asset. Changes to sheet fields update the selector button states and enable the
 * continue and download buttons. Every action that leaves the current sheet calls SaveChanges on
 * the sheet before it raises its event.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PrivaNia.Audio;
using PrivaNia.UI;

namespace PrivaNia.Presentation
{
    public class CharacterSheetsView : View<CharacterSheetsPresenter, CharacterSheetsScreen, CharacterSheetsEndMessage>,
                                       IThrowErrorView, IThrowConfirmationView
    {
        #region events
        /// <summary>
        /// Carries the position of the clicked button in characterSelectorButtons. Array.IndexOf
        /// gives -1 if the button is not in the array.
        /// </summary>
        public event System.Action<int> OnCharacterSheetSelected;
        public event System.Action OnContinued;
        public event System.Action OnDownloadSelected;
        public event System.Action OnReturned;
        public event System.Action OnApplicationClosed;
        public event System.Action<ErrorData, string[]> OnErrorThrown;
        public event System.Action<ConfirmationData> OnConfirmationThrown;
        #endregion

        #region fields
        [Header("Character Sheet")]
        [SerializeField] private Button continueButton = null;
        [SerializeField] private TMP_Text continueButtonText = null;
        [SerializeField] private Button downloadButton = null;
        [SerializeField] private Button returnButton = null;
        [SerializeField] private CharacterSheet characterSheet = null;
        /// <summary>
        /// Button i stands for charactersData[i] in LoadCharacters, which reads one entry per
        /// button, so the characters array must be at least this long.
        /// </summary>
        [SerializeField] private CharacterSheetSelectorButton[] characterSelectorButtons = null;

        [Header("Input & Output Data")]
        [SerializeField] private StoryEditionData storyEditionData = null;
        [SerializeField] private StoryCharactersData storyCharactersData = null;

        [Header("Error Data")]
        [SerializeField] private ErrorData saveCharactersErrorData = null;

        [Header("Confirmation Data")]
        [SerializeField] private ConfirmationData loseChangesConfirmationData = null;

        [Header("Music")]
        [SerializeField] private string musicName = "amb_introperc";

        /// <summary>
        /// Set only in SetCurrentCharacterSheetData, so it stays null until the presenter loads a
        /// first character.
        /// </summary>
        private CharacterSheetSelectorButton currentlySelectedCharacterButton;
        #endregion

        #region Unity Methods
        /// <summary>
        /// Unity calls this when the application quits, so the presenter is told even if the screen
        /// never finalizes.
        /// </summary>
        void OnApplicationQuit() => OnApplicationClosed?.Invoke();
        #endregion

        #region Abstract Class Methods
        protected override void OnInitialize()
        {
            presenter = new CharacterSheetsPresenter(this, storyEditionData.data, storyCharactersData.data);
        }

        protected override void OnFinalize()
        {
            // Replaces the asset's data with whatever the presenter produced, so the next screen
            // reads the edited characters.
            storyCharactersData.data = presenter.StoryCharactersOutput;
        }

        protected override void OnStart()
        {
            characterSheet.OnFieldChanged += OnSheetValueChange;
            characterSheet.OnNameUpdated += OnSheetNameChange;
            continueButton.onClick.AddListener(OnContinue);
            downloadButton.onClick.AddListener(OnDownloadSheet);
            returnButton.onClick.AddListener(OnReturn);

            AddCharacterSelectorListeners();

            // Starts the configured background track through the scene's music manager as soon as
            // the screen starts.
            BGMusicSceneManager.sceneInstance.PlayTrack(musicName, false);
        }

        protected override void OnDestruction()
        {
            characterSheet.OnFieldChanged -= OnSheetValueChange;
            characterSheet.OnNameUpdated -= OnSheetNameChange;
            continueButton.onClick.RemoveListener(OnContinue);
            downloadButton.onClick.RemoveListener(OnDownloadSheet);
            returnButton.onClick.RemoveListener(OnReturn);

            // Mirrors OnStart so that no handler outlives the view.
            RemoveCharacterSelectorListeners();
        }
        #endregion

        #region State Methods
        void AddCharacterSelectorListeners()
        {
            for (int i = 0; i < characterSelectorButtons.Length; i++)
            {
                characterSelectorButtons[i].OnSelected += OnSelectCharacterSheet;
            }
        }

        void RemoveCharacterSelectorListeners()
        {
            for (int i = 0; i < characterSelectorButtons.Length; i++)
            {
                characterSelectorButtons[i].OnSelected -= OnSelectCharacterSheet;
            }
        }

        /// <summary>
        /// Example: with three buttons where two are finished and the third is the currently
        /// selected one with a sufficiently complete sheet, the result is true. If the unfinished
        /// button is not the selected one, the result is false.
        /// </summary>
        bool AreAllCharactersReady()
        {
            var pendingCharacters = System.Array.FindAll(characterSelectorButtons, button => !button.IsFinished);
            // Only the one sheet being edited may still be unfinished, and then only if it is
            // sufficiently complete; another character's pending sheet is never ready.
            return pendingCharacters.Length == 0 ||
                   (pendingCharacters.Length == 1 && pendingCharacters[0] == currentlySelectedCharacterButton && characterSheet.IsSufficientlyComplete());
        }

        /// <summary>
        /// A null sheet leaves the button as it was. Completeness takes priority over selection, so
        /// a complete sheet shows as finished even while it is selected.
        /// </summary>
        void SetSelectorButtonState(CharacterSheetSelectorButton button, CharacterSheetData sheetData, bool isSelected)
        {
            if (sheetData == null) return;
            if (sheetData.IsSufficientlyComplete()) button.SetAsFinished();
            else if (isSelected) button.SetAsInProgress();
            else button.SetAsPending();
        }
        #endregion

        #region UpdateUI Methods
        /// <summary>
        /// Continue needs only the selected character to be finished. The label chooses between two
        /// texts by the flag, which callers pass as the all-characters-ready result.
        /// </summary>
        void UpdateContinueButtonState(bool shouldContinueProceedWithStory)
        {
            bool isSelectedCharacterReady = currentlySelectedCharacterButton != null && currentlySelectedCharacterButton.IsFinished;
            continueButton.interactable = isSelectedCharacterReady;
            continueButtonText.text = shouldContinueProceedWithStory? "Continuar con mi historia" : "Continuar con próximo personaje";
        }

        void UpdateDownloadButtonState(bool hasAllCharactersReady)
        {
            downloadButton.interactable = hasAllCharactersReady;
        }
        #endregion

        #region LifeCycle Methods
        /// <summary>
        /// Acts only when the sheet is now complete or was already marked finished. A finished
        /// sheet that loses a required field drops back to in progress, while an unfinished sheet
        /// that stays incomplete leaves the buttons untouched.
        /// </summary>
        void OnSheetValueChange(bool isComplete)
        {
            // The button is a Unity object, so this test also treats a destroyed button as absent.
            if (!currentlySelectedCharacterButton) return;

            if (isComplete || currentlySelectedCharacterButton.IsFinished)
            {
                if (isComplete) currentlySelectedCharacterButton.SetAsFinished();
                else currentlySelectedCharacterButton.SetAsInProgress();

                bool hasAllCharactersReady = AreAllCharactersReady();

                UpdateDownloadButtonState(hasAllCharactersReady);
                UpdateContinueButtonState(hasAllCharactersReady);
            }
        }

        void OnSheetNameChange(string newName)
        {
            currentlySelectedCharacterButton.UpdateCharacterName(newName);
        }

        void OnSelectCharacterSheet(CharacterSheetSelectorButton button)
        {
            // The outgoing button is restated from its edited data as not selected, and its
            // changes are saved, before the presenter is asked to switch sheets.
            int index = System.Array.IndexOf(characterSelectorButtons, button);
            SetSelectorButtonState(currentlySelectedCharacterButton, characterSheet.EditingSheetData, false);
            characterSheet.SaveChanges();
            OnCharacterSheetSelected?.Invoke(index);
        }

        void OnContinue()
        {
            characterSheet.SaveChanges();
            OnContinued?.Invoke();
        }

        void OnDownloadSheet()
        {
            characterSheet.SaveChanges();
            OnDownloadSelected?.Invoke();
        }

        void OnReturn()
        {
            characterSheet.SaveChanges();
            OnReturned?.Invoke();
        }
        #endregion

        #region UpdateData Methods
        /// <summary>
        /// A null character entry gives its button null sheet data and icon, so its state is left
        /// alone. Every button is shown, and then the character at firstCharacterIndex becomes the
        /// edited one.
        /// </summary>
        public void LoadCharacters(CharacterData[] charactersData, int firstCharacterIndex)
        {
            for (int i = 0; i < characterSelectorButtons.Length; i++)
            {
                var sheetData = charactersData[i] != null ? charactersData[i].sheetData : null;
                var icon = charactersData[i] != null ? charactersData[i].thumbnailSprite : null;
                characterSelectorButtons[i].SetCharacterData(sheetData, icon);
                characterSelectorButtons[i].gameObject.SetActive(true);
                SetSelectorButtonState(characterSelectorButtons[i], sheetData, i == firstCharacterIndex);
            }
            SetCurrentCharacterSheetData(charactersData[firstCharacterIndex], firstCharacterIndex);
        }

        /// <summary>
        /// Used when all characters were already created in the listed ccreated story
        /// </summary>
        public void LoadSingleCharacter(CharacterData characterData, int characterDataIndex)
        {
            for (int i = 0; i < characterSelectorButtons.Length; i++)
            {
                bool isTheCharacterBeingLoaded = i == characterDataIndex;

                // Only the loaded character's button gets data and stays visible.
                if (isTheCharacterBeingLoaded)
                {
                    characterSelectorButtons[i].SetCharacterData(characterData.sheetData, characterData.thumbnailSprite);
                    SetSelectorButtonState(characterSelectorButtons[i], characterData.sheetData, isTheCharacterBeingLoaded);
                }
                else
                {
                    // The hidden buttons count as finished, so AreAllCharactersReady sees at most
                    // the loaded character as pending.
                    characterSelectorButtons[i].SetAsFinished();
                }

                characterSelectorButtons[i].gameObject.SetActive(isTheCharacterBeingLoaded);
            }
            
            SetCurrentCharacterSheetData(characterData, characterDataIndex);
        }

        public void SetCurrentCharacterSheetData(CharacterData characterData, int buttonIndex)
        {
            // Readiness is measured before currentlySelectedCharacterButton changes, so the
            // single-pending exception is checked against the previously selected button.
            bool hasAllCharactersReady = AreAllCharactersReady();

            currentlySelectedCharacterButton = characterSelectorButtons[buttonIndex];
            characterSheet.SetCharacterData(characterData.sheetData, characterData.fullBodySprite);
            // The state comes from the sheet's editing copy after SetCharacterData, with the
            // button marked as selected.
            SetSelectorButtonState(currentlySelectedCharacterButton, characterSheet.EditingSheetData, true);

            UpdateDownloadButtonState(hasAllCharactersReady);
            UpdateContinueButtonState(hasAllCharactersReady);
        }

        public void ShowSaveCharactersError()
        {
            OnErrorThrown?.Invoke(saveCharactersErrorData, null);
        }

        public void ShowLoseChangesConfirmation(System.Action onAccept)
        {
            // Overwrites the accept action on the shared confirmation asset on each call. A null
            // onAccept turns into a no-op.
            loseChangesConfirmationData.acceptAction = () => { onAccept?.Invoke(); };
            OnConfirmationThrown?.Invoke(loseChangesConfirmationData);
        }
        #endregion
    }
}
