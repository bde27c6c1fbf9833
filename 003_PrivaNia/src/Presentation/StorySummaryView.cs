/*
 * Drives a Unity story summary screen. On initialize it builds a presenter from the current
 * contents of the data assets and clears the tutorial notification flag. On finalize it writes the
 * presenter's story edition output back into the edition asset. Button clicks and popup selections
 * are turned into events carrying stage indices, and public methods fill in stage previews, the
 * story name, character slots and the stage detail popup. Listeners added in OnStart are removed
 * in OnDestruction.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrivaNia.UI;
using PrivaNia.ImmersiveStage.Tutorial;

namespace PrivaNia.Presentation
{
    public class StorySummaryView : View<StorySummaryPresenter, StorySummaryScreen, StorySummaryEndMessage>
    {
        [Header("Story Summary")]
        [SerializeField] private Button continueButton = null;
        [SerializeField] private Button exitButton = null;
        [SerializeField] private TMP_Text storyNameText = null;
        /// <summary>
        /// SetStagesPreviews indexes this array and stageEditButtons for every index below
        /// StoryData.StagesCount, so the inspector arrays need at least that many entries.
        /// </summary>
        [SerializeField] private Image[] stagePreviews = new Image[StoryData.StagesCount];
        [SerializeField] private Button[] stageEditButtons = new Button[StoryData.StagesCount];
        /// <summary>
        /// LoadCharacters indexes slots by position in the array it is given, so there must be at
        /// least as many slots as characters passed.
        /// </summary>
        [SerializeField] private StoryCharacterElement[] characterSlots = new StoryCharacterElement[StoryData.CharacterSlotsCount];
        [SerializeField] private StorySummaryPopupsController storySummaryPopupsController = null;
        [SerializeField] private StageDetailsPopUp stageDetailsPopUp = null;
        
                
        [Header("Input & Output Data")]
        [SerializeField] private StoryEditionData storyEditionData = null;
        [SerializeField] private StoryNameEditionData storyNameEditionData = null;
        [SerializeField] private StageScenariosData stageScenariosData = null;
        [SerializeField] private StoryCharactersData storyCharactersData = null;
        [SerializeField] private StageElementsData stageElementsData = null;
        [SerializeField] private StagesMusicData stagesMusicData = null;
        [SerializeField] private StoryTextData storyTextData = null;
        [SerializeField] private TutorialStateData bigNotificationState = null;

        [Header("Other Data")]
        [SerializeField] private StagesInfoData stagesInfoData = null;

        public event Action OnContinued;
        public event Action OnExited;
        public event Action<int> OnEditPreviousStageSelected = null;
        public event Action<int> OnStoryDetailSelected = null;

        protected override void OnInitialize()
        {
            // The presenter receives each asset's data field as it is at initialize time.
            presenter = new StorySummaryPresenter(this,
                storyEditionData.data,
                storyNameEditionData.data,
                storyCharactersData.data,
                stageScenariosData.data,
                stageElementsData.data,
                stagesMusicData.data, 
                storyTextData.data);
                
            // Reset to false every time this view initializes.
            bigNotificationState.Completed = false;
        }

        protected override void OnFinalize()
        {
            // Storing the output in the shared asset makes edits made on this screen visible to
            // any later reader of storyEditionData.
            storyEditionData.data = presenter.StoryEditionOutput;
        }

        protected override void OnStart()
        {
            // Each subscription here is matched by a removal in OnDestruction; keep both lists in
            // step.
            storySummaryPopupsController.OnStageDetailsSelected += OnSelectStoryDetail;

            continueButton.onClick.AddListener(OnContinue);
            exitButton.onClick.AddListener(OnExit);

            AddEditButtonsListeners();
        }

        protected override void OnDestruction()
        {
            storySummaryPopupsController.OnStageDetailsSelected -= OnSelectStoryDetail;

            continueButton.onClick.RemoveListener(OnContinue);
            exitButton.onClick.RemoveListener(OnExit);
            RemoveEditButtonsListeners();
        }
        #region Listeners
        private void AddEditButtonsListeners()
        {
            for (int i = 0; i < stageEditButtons.Length; i++)
            {
                int stageIndex = i; //Avoid issue with function scope (calling function with different parameters but receiving the same value)
                // Each lambda captures its own stageIndex, so clicking button 2 raises
                // OnEditPreviousStageSelected with 2.
                stageEditButtons[i].onClick.AddListener(() => OnSelectEditPreviousStage(stageIndex));
            }
        }

        private void RemoveEditButtonsListeners()
        {
            for (int i = 0; i < stageEditButtons.Length; i++)
            {
                // The listeners are anonymous lambdas that cannot be passed to RemoveListener, so
                // clearing all runtime listeners on each button is how they are detached.
                stageEditButtons[i].onClick.RemoveAllListeners();
            }
        }

        private void OnContinue()
        {
            OnContinued?.Invoke();
        }

        private void OnExit()
        {
            OnExited?.Invoke();
        }

        private void OnSelectEditPreviousStage(int stageIndex) 
        {
           OnEditPreviousStageSelected?.Invoke(stageIndex);
        }

        /// <summary>
        /// Forwards the popup's stage index unchanged.
        /// </summary>
        private void OnSelectStoryDetail(int stageIndex) => OnStoryDetailSelected?.Invoke(stageIndex);
        #endregion
        public void InitializeStoryDetailsPopUp(int lastCompletedStageIndex)
        {
            // Hands the detail popup and the last completed stage index to the popups controller.
            storySummaryPopupsController.Initialize(stageDetailsPopUp, lastCompletedStageIndex);
        }

        public void SetStagesPreviews(Sprite[] stageCaptures, int stageBeingEditedIndex)
        {
            for (int i = 0; i < StoryData.StagesCount; i++)
            {
                // Stages before the one being edited count as completed. With
                // stageBeingEditedIndex 2, stages 0 and 1 get their captures and visible edit
                // buttons, later edit buttons are hidden, and later previews keep their current
                // sprite. stageCaptures needs an entry for every index below
                // stageBeingEditedIndex.
                bool isStageCompleted = i < stageBeingEditedIndex;
                
                if (isStageCompleted)
                {
                    stagePreviews[i].sprite = stageCaptures[i];
                }

                stageEditButtons[i].gameObject.SetActive(isStageCompleted);
            }
        }

        public void ShowStageDetails(int stageIndex, string story, Sprite preview)
        {
            // stageIndex must be a valid index into stageTitles.
            string stageDetailTitle = stagesInfoData.stageTitles[stageIndex];
            storySummaryPopupsController.ShowStageDetails(stageDetailTitle, story, preview);
        }

        public void SetStoryName(string storyName)
        {
            storyNameText.text = storyName;
        }

        public void LoadCharacters(CharacterData[] addedCharacters)
        {
            for (int i = 0; i < addedCharacters.Length; i++)
            {
                // A null entry clears its slot. For [A, null], slot 0 shows A and slot 1 is
                // emptied. Slots beyond the array's length are left untouched.
                if (addedCharacters[i] != null)
                {
                    string characterName = addedCharacters[i].sheetData.name;
                    BodyType bodyType = addedCharacters[i].bodyType;
                    Sprite thumbnail = addedCharacters[i].thumbnailSprite;
                    characterSlots[i].SetCharacterPreview(characterName, bodyType, thumbnail, null);
                }
                else
                {
                    characterSlots[i].SetPreviewEmpty();
                }
            }
        }
    }
}
