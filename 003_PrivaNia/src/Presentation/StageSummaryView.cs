/*
 * Drives the stage summary screen as the Unity half of a view and presenter pair. OnInitialize
 * gives six serialized data assets to a new StageSummaryPresenter, which then calls back into
 * LoadStagePreview, LoadCharacters and LoadStoryText to fill the screen. Button clicks only become
 * events for the presenter to handle, and errors and confirmations are raised as events for
 * whatever listens to this view. When the screen finalizes, the story edition and character
 * outputs set by the presenter replace the data in their assets, and an output left null keeps the
 * existing data.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using PrivaNia.UI;

namespace PrivaNia.Presentation {
    public class StageSummaryView : View<StageSummaryPresenter, StageSummaryScreen, StageSummaryEndMessage>, IThrowErrorView, IThrowConfirmationView {

        [Header("Story Summary")]

        [SerializeField]
        private Button continueButton = null;

        [SerializeField]
        private Button returnButton = null;

        [SerializeField]
        private Button helpButton = null;

        [SerializeField]
        private Image stagePreview = null;

        [SerializeField]
        private TMP_Text storyText = null;

        /// <summary>
        /// Pairs each character preview slot with the canvas group whose alpha marks that character
        /// as hidden. LoadCharacters indexes this array with the same index as the character array,
        /// so it needs at least as many entries. StoryData.CharacterSlotsCount is only the starting
        /// size; the serialized size set in the Inspector is the one used.
        /// </summary>
        [SerializeField]
        private CharacterSlotCanvasGroupPair[] characterSlots = new CharacterSlotCanvasGroupPair[StoryData.CharacterSlotsCount];

        [Header("Input & Output Data")]

        [SerializeField]
        private StoryEditionData storyEditionData = null;

        [SerializeField]
        private StoryCharactersData storyCharactersData = null;

        [SerializeField]
        private StageScenariosData stageScenariosData = null;

        [SerializeField]
        private StageElementsData stageElementsData = null;

        [SerializeField]
        private StagesMusicData stagesMusicData = null;

        [SerializeField]
        private StoryTextData storyTextData = null;

        [Header("Error Data")]

        [SerializeField]
        private ErrorData stageSaveErrorData = null;

        [Header("Confirmation Data")]

        [SerializeField]
        private ConfirmationData continueConfirmation = null;


        public event Action OnContinued;

        public event Action OnReturned;

        public event Action OnHelpSelected;

        public event Action<ErrorData, string[]> OnErrorThrown;

        public event Action<ConfirmationData> OnConfirmationThrown;


        protected override void OnInitialize() {
            presenter = new StageSummaryPresenter(
                this,
                storyEditionData.data,
                storyCharactersData.data,
                stageScenariosData.data,
                stageElementsData.data,
                stagesMusicData.data,
                storyTextData.data
            );
        }

        protected override void OnFinalize() {
            if (presenter.StoryEditionOutput != null) {
                storyEditionData.data = presenter.StoryEditionOutput;
            }

            if (presenter.StoryCharactersOutput != null) {
                storyCharactersData.data = presenter.StoryCharactersOutput;
            }
        }

        /// <summary>
        /// OnDestruction removes these listeners using the same method groups, so both lists must
        /// change together.
        /// </summary>
        protected override void OnStart() {
            continueButton.onClick.AddListener(OnContinue);
            returnButton.onClick.AddListener(OnReturn);
            helpButton.onClick.AddListener(OnSelectHelp);
        }

        protected override void OnDestruction() {
            continueButton.onClick.RemoveListener(OnContinue);
            returnButton.onClick.RemoveListener(OnReturn);
            helpButton.onClick.RemoveListener(OnSelectHelp);
        }

        private void OnContinue() {
            OnContinued?.Invoke();
        }

        private void OnReturn() {
            OnReturned?.Invoke();
        }

        private void OnSelectHelp() {
            OnHelpSelected?.Invoke();
        }

        public void LoadStagePreview(Sprite stageCapture) {
            stagePreview.sprite = stageCapture;
        }

        /// <summary>
        /// Fills slot i from character i. A null entry shows an empty preview at full opacity. A
        /// character flagged hidden for stageIndex is dimmed to half alpha: with IsHidden[2] true
        /// and stageIndex 2 the alpha is 0.5, while the same character on stage 0 with IsHidden[0]
        /// false stays at 1.
        /// </summary>
        public void LoadCharacters(CharacterData[] addedCharacters, int stageIndex) {
            for (int i = 0; i < addedCharacters.Length; i++) {
                if (addedCharacters[i] != null) {
                    string characterName = addedCharacters[i].sheetData.name;
                    BodyType bodyType = addedCharacters[i].bodyType;
                    Sprite thumbnail = addedCharacters[i].thumbnailSprite;
                    characterSlots[i].slot.SetCharacterPreview(characterName, bodyType, thumbnail, null);
                } else {
                    characterSlots[i].slot.SetPreviewEmpty();
                }

                bool isHidden = addedCharacters[i] != null && addedCharacters[i].IsHidden[stageIndex];
                characterSlots[i].canvasGroup.alpha = isHidden ? 0.5f : 1f;
            }
        }

        public void LoadStoryText(string storyInput) {
            storyText.text = storyInput;
        }

        public void ShowStageSaveError() {
            OnErrorThrown?.Invoke(stageSaveErrorData, null);
        }

        public void ShowContinueConfirmation(Action onAccept) {
            // The wrapper lets a null onAccept do nothing. The confirmation asset is shared, so
            // each call replaces any accept action assigned earlier.
            continueConfirmation.acceptAction = delegate { onAccept?.Invoke(); };
            OnConfirmationThrown?.Invoke(continueConfirmation);
        }

        [Serializable]
        private struct CharacterSlotCanvasGroupPair {
            public StoryCharacterElement slot;
            public CanvasGroup canvasGroup;
        }
    }
}
