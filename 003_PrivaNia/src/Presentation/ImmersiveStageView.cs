/*
 * Drives a Unity stage editor screen. On initialize it builds a presenter, which receives this
 * view, and a help events trigger from the `data` of serialized data assets. Button, toggle, popup
 * and slider input is turned into plain C# events, and public methods let callers spawn the
 * scenario, characters, objects and music, show or hide the UI, move the camera and capture the
 * stage. Listeners added in `OnStart` are removed pairwise in `OnDestruction`. On finalize,
 * non-null presenter outputs are written back into the data assets and ambient sound stops.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using PrivaNia.ImmersiveStage;
using PrivaNia.ImmersiveStage.Scenarios;
using PrivaNia.UI;
using PrivaNia.Audio;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// Errors and confirmations required by `IThrowErrorView` and `IThrowConfirmationView` are not
    /// drawn here. They are raised through `OnErrorThrown` and `OnConfirmationThrown` carrying
    /// their data assets, and whoever subscribes displays them.
    /// </summary>
    public class ImmersiveStageView : View<ImmersiveStagePresenter, ImmersiveStageScreen, ImmersiveStageEndMessage>, IThrowErrorView, IThrowConfirmationView
    {
        #region UI

        [Header("Left Menu")]
        [SerializeField]
        private Toggle leftButton = null;
        [SerializeField]
        private GameObject leftMenu = null;
        [SerializeField]
        private Button returnButton = null;
        [SerializeField]
        private Button changeScenarioButton = null;
        [SerializeField]
        private Button addMusicButton = null;
        [SerializeField]
        private Button addElementsButton = null;
        [SerializeField]
        private Button addCharactersButton = null;
        [SerializeField]
        private Button cleanStageButton = null;
        [SerializeField]
        private AddCharacterPopUp addCharacterPopUp = null;

        [Header("Right Menu")]
        [SerializeField]
        private Toggle rightButton = null;
        [SerializeField]
        private GameObject rightMenu = null;
        [SerializeField]
        private Button closeRightMenuAndStoryPopup = null;
        [SerializeField]
        private Button characterSheetsButton = null;
        [SerializeField]
        private Button activityButton = null;
        [SerializeField]
        private Button achievementsButton = null;
        [SerializeField]
        private MyStoryPopupView myStoryPopupView = null;

        [Header("Visibility")]
        [SerializeField]
        private Sprite visibleIcon = null;
        [SerializeField]
        private Sprite notVisibleIcon = null;
        [SerializeField]
        private Button visibilityButton = null;
        [SerializeField]
        private Image visibilityButtonIcon = null;
        [SerializeField]
        private TMP_Text visibilityButtonText = null;

        [Header("Other controls")]
        [SerializeField]
        private GameObject storyNavigationView = null;
        [SerializeField]
        private Button finishButton = null;
        [SerializeField]
        private TMP_Text finishButtonText = null;
        [SerializeField]
        private Button helpButton = null;
        [SerializeField]
        private GameObject miniMap = null;
        [SerializeField]
        private WordPopupController wordPopupController = null;
        [SerializeField]
        private MinimapControls minimapControls = null;

        #endregion

        #region Asset Handling

        [Header("Asset Handling")]
        [SerializeField]
        private ScenarioSpawner scenarioSpawner = null;
        [SerializeField]
        private CameraAnchoring cameraAnchoring = null;
        [SerializeField]
        private CameraFocusing cameraFocusing = null;
        [SerializeField]
        private SpriteSelector spriteSelector = null;
        /// <summary>
        /// `LoadScenario` overwrites `ForegroundSprites` on this selector each time a scenario is
        /// spawned, so readers of this property see the current scenario's sprites.
        /// </summary>
        public SpriteSelector SpriteSelector => spriteSelector;
        [SerializeField]
        private AssetSpawner assetSpawner = null;
        [SerializeField]
        private StageScreenCapture stageCapturer = null;

        #endregion

        #region Input & Output Data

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
        [SerializeField]
        private FoundWordsData foundWordsData = null;
        [SerializeField]
        private LocalAchievementsStatusData localAchievementsStatusData = null;

        #endregion

        #region Confirmation Data

        [Header("Confirmations")]
        [SerializeField]
        private ConfirmationData loseChangesConfirmation = null;
        [SerializeField]
        private ConfirmationData removeCharacterConfirmation = null;
        [SerializeField]
        private ConfirmationData cleanStageConfirmation = null;

        #endregion

        #region Error Data

        [Header("Error Data")]
        [SerializeField]
        private ErrorData deleteCharacterError = null;
        [SerializeField]
        private ErrorData unlockLocalAchievementError = null;

        #endregion

        #region Other Data

        [Header("Other Data")]
        [SerializeField]
        private MyStoryPopUpData myStoryPopUpData = null;

        #endregion

        /// <summary>
        /// Created in `OnInitialize` and disposed in `OnDestruction`. `Update` checks it for null
        /// because Unity can tick a frame before initialization has run.
        /// </summary>
        private ImmersiveStageHelpEventsTrigger immersiveStageHelpEventsTrigger = null;

        public event Action OnReturned;
        public event Action OnVisibilityToggled;
        public event Action OnHelpSelected;
        public event Action<bool> OnLeftMenuToggled;
        public event Action OnChangeScenarioSelected;
        public event Action OnAddMusicSelected;
        /// <summary>
        /// The float is the camera's current x position, sampled when the button is clicked.
        /// </summary>
        public event Action<float> OnAddElementSelected;
        public event Action OnOpenCharactersSelected;
        /// <summary>
        /// Carries the popup slot index and the camera's x position at the moment of selection.
        /// </summary>
        public event Action<int, float> OnAddCharacterSelected;
        public event Action<int> OnCharacterFaceSelected;
        public event Action<int> OnEditCharacterSelected;
        public event Action<int> OnRemoveCharacterSelected;
        public event Action<int, bool> OnCharacterVisibilityToggled;
        public event Action<int> OnChangeExpressionSelected;
        public event Action<int, int> OnExpressionSelected;
        public event Action OnCleanStageSelected;
        public event Action OnEditingFinished;
        public event Action<bool> OnRightMenuToggled;
        public event Action OnCharactersSheetsSelected;
        public event Action OnShowActivitySelected;
        public event Action OnShowAchievementsSelected;
        public event Action<string> OnStoryTextInput;
        public event Action OnStoryFinishEnabled;
        public event Action OnStoryFinishDisabled;
        public event Action<float> OnMinimapSliderChangeEvent;
        public event Action<ErrorData, string[]> OnErrorThrown;
        public event Action<ConfirmationData> OnConfirmationThrown;

        /// <summary>
        /// The presenter gets the music and achievements data, but the help trigger does not.
        /// Neither receives `foundWordsData`, which this view feeds directly from word popups.
        /// </summary>
        protected override void OnInitialize()
        {
            presenter = new ImmersiveStagePresenter(this, storyEditionData.data, storyCharactersData.data, stageScenariosData.data,
                                                            stageElementsData.data, stagesMusicData.data, storyTextData.data, localAchievementsStatusData.data);
            immersiveStageHelpEventsTrigger = new ImmersiveStageHelpEventsTrigger(this, storyEditionData.data, storyCharactersData.data,
                                                                stageScenariosData.data, stageElementsData.data);
        }

        /// <summary>
        /// A null output means "leave the asset as it was", so only outputs the presenter produced
        /// replace the stored data. Music data and achievement status are never written back here.
        /// </summary>
        protected override void OnFinalize()
        {
            if (presenter.StoryEditionOutput != null)
                storyEditionData.data = presenter.StoryEditionOutput;
            if (presenter.StoryCharactersOutput != null)
                storyCharactersData.data = presenter.StoryCharactersOutput;
            if (presenter.StageScenariosOutput != null)
                stageScenariosData.data = presenter.StageScenariosOutput;
            if (presenter.StageElementsOutput != null)
                stageElementsData.data = presenter.StageElementsOutput;
            if (presenter.StoryTextOutput != null)
                storyTextData.data = presenter.StoryTextOutput;
            
            // Stops the ambient sound that `LoadStageMusic` starts with a crossfade.
            AmbientSoundSceneManager.sceneInstance.StopAmbientSound(true);
        }

        /// <summary>
        /// Order matters: the right menu listener is added before `CloseRightMenuAndStoryPopup`
        /// runs. If the toggle starts on, setting `isOn` to false fires `onValueChanged`, and
        /// `OnRightMenuToggled(false)` is raised during start.
        /// </summary>
        protected override void OnStart()
        {
            returnButton.onClick.AddListener(OnReturn);
            visibilityButton.onClick.AddListener(() => OnVisibilityToggled?.Invoke());
            helpButton.onClick.AddListener(() => OnHelpSelected?.Invoke());
            finishButton.onClick.AddListener(OnFinishEditing);
            // Each found word goes both to the story popup's visible list and to the persisted
            // found-words data that `LoadScenario` consults later.
            wordPopupController.OnWordPopup += myStoryPopupView.AddWordToList;
            wordPopupController.OnWordPopup += foundWordsData.AddWord;
            // `GetSlider` is called again on removal, so it must return the same slider instance
            // for the listener to be detached.
            minimapControls.GetSlider().onValueChanged.AddListener(OnMinimapSliderChange);
            AddLeftMenuButtonsListeners();
            AddCharactersPopUpListeners();
            AddRightMenuButtonsListeners();
            closeRightMenuAndStoryPopup.onClick.AddListener(CloseRightMenuAndStoryPopup);
            closeRightMenuAndStoryPopup.gameObject.SetActive(false);
            leftMenu.SetActive(false);
            rightMenu.SetActive(false);
            addCharacterPopUp.Hide();
            CloseRightMenuAndStoryPopup();
            // The capturer stays inactive except for the brief window inside `CaptureStage`.
            stageCapturer.gameObject.SetActive(false);
            // Background music is stopped on entry; stage sound comes from the ambient sound
            // manager instead.
            BGMusicSceneManager.sceneInstance.StopTrack();
        }

        void Update()
        {
            // `wasInitialized` comes from the base view. The trigger receives the frame time and
            // whether the story popup is currently open.
            if (wasInitialized && immersiveStageHelpEventsTrigger != null)
                immersiveStageHelpEventsTrigger.Update(Time.deltaTime, myStoryPopupView.gameObject.activeSelf);
        }

        /// <summary>
        /// Mirrors the start wiring. The visibility, help and close buttons use
        /// `RemoveAllListeners` because their listeners are lambdas or must be cleared wholesale,
        /// and a lambda cannot be removed by reference.
        /// </summary>
        protected override void OnDestruction()
        {
            immersiveStageHelpEventsTrigger.Dispose();
            returnButton.onClick.RemoveListener(OnReturn);
            visibilityButton.onClick.RemoveAllListeners();
            helpButton.onClick.RemoveAllListeners();
            finishButton.onClick.RemoveListener(OnFinishEditing);
            wordPopupController.OnWordPopup -= myStoryPopupView.AddWordToList;
            wordPopupController.OnWordPopup -= foundWordsData.AddWord;
            minimapControls.GetSlider().onValueChanged.RemoveListener(OnMinimapSliderChange);
            RemoveLeftMenuButtonsListeners();
            RemoveCharactersPopUpListeners();
            RemoveRightMenuButtonsListeners();
            closeRightMenuAndStoryPopup.onClick.RemoveAllListeners();
        }

        #region Left Menu Handling

        /// <summary>
        /// Every handler added here is a named method so `RemoveLeftMenuButtonsListeners` can
        /// detach exactly these delegates.
        /// </summary>
        private void AddLeftMenuButtonsListeners()
        {
            leftButton.onValueChanged.AddListener(OnToggleLeftMenu);
            changeScenarioButton.onClick.AddListener(OnSelectChangeScenario);
            addMusicButton.onClick.AddListener(OnSelectAddMusic);
            addElementsButton.onClick.AddListener(OnSelectAddElement);
            addCharactersButton.onClick.AddListener(OnSelectOpenCharacters);
            cleanStageButton.onClick.AddListener(OnSelectCleanStage);
        }

        private void RemoveLeftMenuButtonsListeners()
        {
            leftButton.onValueChanged.RemoveListener(OnToggleLeftMenu);
            changeScenarioButton.onClick.RemoveListener(OnSelectChangeScenario);
            addMusicButton.onClick.RemoveListener(OnSelectAddMusic);
            addElementsButton.onClick.RemoveListener(OnSelectAddElement);
            addCharactersButton.onClick.RemoveListener(OnSelectOpenCharacters);
            cleanStageButton.onClick.RemoveListener(OnSelectCleanStage);
        }

        #endregion

        #region Characters Pop Up Handling

        /// <summary>
        /// The popup reports slot indices. The handlers below forward them unchanged, except
        /// add-character, which also attaches the camera x position.
        /// </summary>
        private void AddCharactersPopUpListeners()
        {
            addCharacterPopUp.OnAddCharacterSelected += OnSelectAddCharacter;
            addCharacterPopUp.OnCharacterFaceSelected += OnSelectCharacterFace;
            addCharacterPopUp.OnEditCharacterSelected += OnSelectEditCharacter;
            addCharacterPopUp.OnRemoveCharacterSelected += OnSelectRemoveCharacter;
            addCharacterPopUp.OnToggleCharacterVisibilitySelected += OnToggleCharacterVisibility;
            addCharacterPopUp.OnChangeExpressionSelected += OnSelectChangeExpression;
            addCharacterPopUp.OnExpressionSelected += OnSelectExpression;
        }

        private void RemoveCharactersPopUpListeners()
        {
            addCharacterPopUp.OnAddCharacterSelected -= OnSelectAddCharacter;
            addCharacterPopUp.OnCharacterFaceSelected -= OnSelectCharacterFace;
            addCharacterPopUp.OnEditCharacterSelected -= OnSelectEditCharacter;
            addCharacterPopUp.OnRemoveCharacterSelected -= OnSelectRemoveCharacter;
            addCharacterPopUp.OnToggleCharacterVisibilitySelected -= OnToggleCharacterVisibility;
            addCharacterPopUp.OnChangeExpressionSelected -= OnSelectChangeExpression;
            addCharacterPopUp.OnExpressionSelected -= OnSelectExpression;
        }

        #endregion

        #region Right Menu Handling

        /// <summary>
        /// Subscribes to the story popup's text updates as well as the right-menu buttons; the text
        /// is forwarded through `OnStoryTextInput`.
        /// </summary>
        private void AddRightMenuButtonsListeners()
        {
            rightButton.onValueChanged.AddListener(OnToggleRightMenu);
            myStoryPopupView.OnStoryTextUpdated += OnUpdateStoryText;
            characterSheetsButton.onClick.AddListener(OnSelectShowCharactersSheets);
            activityButton.onClick.AddListener(OnSelectShowActivity);
            achievementsButton.onClick.AddListener(OnSelectShowAchievements);
        }

        private void RemoveRightMenuButtonsListeners()
        {
            rightButton.onValueChanged.RemoveListener(OnToggleRightMenu);
            myStoryPopupView.OnStoryTextUpdated -= OnUpdateStoryText;
            characterSheetsButton.onClick.RemoveListener(OnSelectShowCharactersSheets);
            activityButton.onClick.RemoveListener(OnSelectShowActivity);
            achievementsButton.onClick.RemoveListener(OnSelectShowAchievements);
        }

        /// <summary>
        /// Setting `rightButton.isOn` fires the toggle listener when the value changes, so
        /// `OnRightMenuToggled(true)` is raised as well. The close button is not activated here;
        /// only `ShowUI` does that.
        /// </summary>
        public void ShowRightMenuAndStoryPopup()
        {
            rightButton.isOn = true;
            rightMenu.SetActive(true);
            myStoryPopupView.gameObject.SetActive(true);
        }

        /// <summary>
        /// Like the show method, changing `isOn` to false raises `OnRightMenuToggled(false)`
        /// through the toggle listener when it was on. Calling it while already closed raises
        /// nothing.
        /// </summary>
        public void CloseRightMenuAndStoryPopup()
        {
            rightButton.isOn = false;
            rightMenu.SetActive(false);
            myStoryPopupView.gameObject.SetActive(false);
        }

        #endregion

        private void OnMinimapSliderChange(float value)
        {
            OnMinimapSliderChangeEvent?.Invoke(value);
        }

        private void OnReturn()
        {
            OnReturned?.Invoke();
        }

        private void OnToggleLeftMenu(bool isOn)
        {
            OnLeftMenuToggled?.Invoke(isOn);
        }

        private void OnSelectChangeScenario()
        {
            OnChangeScenarioSelected?.Invoke();
        }

        private void OnSelectAddMusic()
        {
            OnAddMusicSelected?.Invoke();
        }

        /// <summary>
        /// The camera's horizontal position is sent along with the request, so the handler can tell
        /// which part of the stage is in view.
        /// </summary>
        private void OnSelectAddElement()
        {
            OnAddElementSelected?.Invoke(viewCamera.transform.position.x);
        }

        private void OnSelectOpenCharacters()
        {
            OnOpenCharactersSelected?.Invoke();
        }

        private void OnSelectAddCharacter(int slotIndex)
        {
            OnAddCharacterSelected?.Invoke(slotIndex, viewCamera.transform.position.x);
        }

        private void OnSelectCharacterFace(int slotIndex)
        {
            OnCharacterFaceSelected?.Invoke(slotIndex);
        }

        private void OnSelectEditCharacter(int slotIndex)
        {
            OnEditCharacterSelected?.Invoke(slotIndex);
        }

        private void OnSelectRemoveCharacter(int slotIndex)
        {
            OnRemoveCharacterSelected?.Invoke(slotIndex);
        }

        private void OnToggleCharacterVisibility(int slotIndex, bool isOn)
        {
            OnCharacterVisibilityToggled?.Invoke(slotIndex, isOn);
        }

        private void OnSelectChangeExpression(int slotIndex)
        {
            OnChangeExpressionSelected?.Invoke(slotIndex);
        }

        private void OnSelectExpression(int slotIndex, int expressionIndex)
        {
            OnExpressionSelected?.Invoke(slotIndex, expressionIndex);
        }

        private void OnSelectCleanStage()
        {
            OnCleanStageSelected?.Invoke();
        }

        private void OnToggleRightMenu(bool isOn)
        {
            OnRightMenuToggled?.Invoke(isOn);
        }

        private void OnSelectShowCharactersSheets()
        {
            OnCharactersSheetsSelected?.Invoke();
        }

        private void OnSelectShowActivity()
        {
            OnShowActivitySelected?.Invoke();
        }

        private void OnSelectShowAchievements()
        {
            OnShowAchievementsSelected?.Invoke();
        }

        private void OnUpdateStoryText(string text)
        {
            OnStoryTextInput?.Invoke(text);
        }

        private void OnFinishEditing()
        {
            OnEditingFinished?.Invoke();
        }

        /// <summary>
        /// The array is indexed by slot, and null entries are empty slots. The popup receives the
        /// whole array, but only non-null entries spawn: [A, null, B] spawns A and B for
        /// `stageIndex`.
        /// </summary>
        public void LoadAddedCharacters(CharacterData[] charactersData, int stageIndex)
        {
            addCharacterPopUp.SetCharactersData(charactersData, stageIndex);
            for (int i = 0; i < charactersData.Length; i++)
            {
                if (charactersData[i] != null)
                    assetSpawner.SpawnCharacter(charactersData[i], stageIndex);
            }
        }

        /// <summary>
        /// Spawns the scenario and hands its foreground sprites and camera anchors to the selector
        /// and anchoring components. `stagePlaceholderTexts` must have an entry for the stage being
        /// edited, or the lookup fails.
        /// </summary>
        public void LoadScenario(ScenarioContentData scenarioContentData, Vector3? cameraPosition)
        {
            Scenario scenario = scenarioSpawner.SpawnScenario(scenarioContentData);
            spriteSelector.ForegroundSprites = scenario.ForegroundSprites;
            cameraAnchoring.SetAnchors(scenario.LeftAnchors, scenario.RightAnchors);
            myStoryPopupView.SetStoryPlaceholderText(myStoryPopUpData.stagePlaceholderTexts[storyEditionData.data.stageBeingEditedIndex].text,
                storyEditionData.data.stageBeingEditedIndex);
            // Word positions are collected from the scenario's word parent so found words can be
            // filtered out before popups are armed.
            List<WordPopupPosition> wordPositions = new List<WordPopupPosition>(scenario.WordPositionsParent.GetComponentsInChildren<WordPopupPosition>());
            // Iterates backwards so `RemoveAt` never shifts an index still to be visited. For [w0,
            // w1, w2] with w1 already found: w2 is kept, w1 is listed and removed, w0 is kept,
            // leaving [w0, w2].
            for (int i = wordPositions.Count - 1; i >= 0; i--)
            {
                string word = wordPositions[i].GetWord();
                if (foundWordsData.CheckWordExists(word))
                {
                    myStoryPopupView.AddWordToList(word);
                    wordPositions.RemoveAt(i);
                }
            }
            // Only words not yet found can pop up again; found ones were already added to the
            // story popup's list above.
            wordPopupController.SetWordPositions(wordPositions);
            // A null position keeps the camera where it is, such as the initial position set up by
            // the scene.
            if (cameraPosition.HasValue)
                viewCamera.transform.position = cameraPosition.Value;
        }

        /// <summary>
        /// A null list is treated as "no objects"; otherwise each element is spawned in list order.
        /// </summary>
        public void LoadAddedObjects(List<StageElement> objectsAdded)
        {
            if (objectsAdded == null) return;
            for (int i = 0; i < objectsAdded.Count; i++)
            {
                assetSpawner.SpawnObject(objectsAdded[i]);
            }
        }

        /// <summary>
        /// Crossfades to the given clip on the scene's ambient sound manager rather than cutting
        /// over.
        /// </summary>
        public void LoadStageMusic(AudioClip scenarioMusicClip)
        {
            AmbientSoundSceneManager.sceneInstance.PlayAmbientSoundWithCrossFade(scenarioMusicClip);
        }

        /// <summary>
        /// Passes both the edited stage index and the last completed stage index, so the popup can
        /// decide which fields to populate and which are reachable.
        /// </summary>
        public void LoadInputTexts(string[] inputTexts, int stageBeingEditedIndex, int lastCompletedStageIndex)
        {
            myStoryPopupView.SetUpTextsFields(inputTexts, stageBeingEditedIndex, lastCompletedStageIndex);
        }

        /// <summary>
        /// Only the label changes; clicking still raises `OnEditingFinished`.
        /// </summary>
        public void SetFinishButtonText(string text)
        {
            finishButtonText.text = text;
        }

        /// <summary>
        /// The visibility button then shows the icon and label for the "show" action. Toggle `isOn`
        /// states are left untouched, so `ShowUI` can restore whichever menus were open.
        /// </summary>
        public void HideUI()
        {
            visibilityButtonIcon.sprite = visibleIcon;
            visibilityButtonText.text = "Mostrar";
            returnButton.gameObject.SetActive(false);
            leftButton.gameObject.SetActive(false);
            leftMenu.SetActive(false);
            rightButton.gameObject.SetActive(false);
            rightMenu.SetActive(false);
            myStoryPopupView.gameObject.SetActive(false);
            closeRightMenuAndStoryPopup.gameObject.SetActive(false);
            storyNavigationView.SetActive(false);
            finishButton.gameObject.SetActive(false);
            helpButton.gameObject.SetActive(false);
            miniMap.SetActive(false);
        }

        /// <summary>
        /// Menus come back only if their toggle is still on. A right menu closed earlier stays
        /// closed, and the close button is activated only alongside it.
        /// </summary>
        public void ShowUI()
        {
            visibilityButtonIcon.sprite = notVisibleIcon;
            visibilityButtonText.text = "Ocultar";
            returnButton.gameObject.SetActive(true);
            leftButton.gameObject.SetActive(true);
            if (leftButton.isOn)
            {
                leftMenu.SetActive(true);
            }
            rightButton.gameObject.SetActive(true);
            if (rightButton.isOn)
            {
                myStoryPopupView.gameObject.SetActive(true);
                closeRightMenuAndStoryPopup.gameObject.SetActive(true);
                rightMenu.SetActive(true);
            }
            storyNavigationView.SetActive(true);
            finishButton.gameObject.SetActive(true);
            helpButton.gameObject.SetActive(true);
            miniMap.SetActive(true);
        }

        /// <summary>
        /// Toggles interactability only; the button stays visible unless `HideUI` deactivates it.
        /// </summary>
        public void EnableFinishButton()
        {
            finishButton.interactable = true;
        }

        public void DisableFinishButton()
        {
            finishButton.interactable = false;
        }

        /// <summary>
        /// Delegates to the spawner, which records the current transforms of the assets for
        /// `stageIndex`.
        /// </summary>
        public void SaveAssetsTransformations(int stageIndex)
        {
            assetSpawner.SaveStageAssetsTransformations(stageIndex);
        }

        /// <summary>
        /// Clears the popup slot before removing the spawned character, keeping the slot list and
        /// the stage in step.
        /// </summary>
        public void RemoveCharacterFromStage(CharacterData characterData, int slotIndex)
        {
            addCharacterPopUp.RemoveCharacterFromSlot(slotIndex);
            assetSpawner.RemoveStageCharacter(characterData);
        }

        public void RemoveObjectFromStage(StageElement stageElement)
        {
            assetSpawner.RemoveStageObject(stageElement);
        }

        public void SetCharacterVisible(CharacterData characterData, bool isVisible)
        {
            assetSpawner.SetCharacterVisible(characterData, isVisible);
        }

        public void SetCharacterExpression(CharacterData characterData, CharacterExpression characterExpression)
        {
            assetSpawner.SetCharacterExpression(characterData, characterExpression);
        }

        public void HideAllCharacters()
        {
            addCharacterPopUp.HideAllCharacters();
        }

        /// <summary>
        /// The capturer is active only around `Capture`, so the capture must complete
        /// synchronously. If no texture was produced, null is returned. Otherwise the sprite covers
        /// the whole texture with a centred pivot, so a 1920x1080 capture gives rect (0, 0, 1920,
        /// 1080).
        /// </summary>
        public Sprite CaptureStage()
        {
            Sprite screenCaptured = null;
            stageCapturer.gameObject.SetActive(true);
            stageCapturer.Capture();
            stageCapturer.gameObject.SetActive(false);
            if (stageCapturer.StageScreen != null)
            {
                Texture2D texture = stageCapturer.StageScreen;
                Rect rect = new Rect(0, 0, texture.width, texture.height);
                Vector2 pivot = new Vector2(0.5f, 0.5f);
                screenCaptured = Sprite.Create(texture, rect, pivot);
            }
            return screenCaptured;
        }

        /// <summary>
        /// Callers can store this value and pass it back to `LoadScenario` to restore the view.
        /// </summary>
        public Vector3 GetCameraPosition()
        {
            return viewCamera.transform.position;
        }

        /// <summary>
        /// The confirmation asset is shared, so each call overwrites its accept action and the
        /// latest caller wins. The wrapping lambda makes a null `onAccept` harmless.
        /// </summary>
        public void ShowLoseChangesConfirmation(Action onAccept)
        {
            loseChangesConfirmation.acceptAction = () => onAccept?.Invoke();
            OnConfirmationThrown?.Invoke(loseChangesConfirmation);
        }

        /// <summary>
        /// Same pattern as the lose-changes confirmation, using the character removal asset.
        /// </summary>
        public void ShowCharacterRemovalConfirmation(Action onAccept)
        {
            removeCharacterConfirmation.acceptAction = () => onAccept?.Invoke();
            OnConfirmationThrown?.Invoke(removeCharacterConfirmation);
        }

        /// <summary>
        /// Same pattern, with the clean-stage confirmation asset.
        /// </summary>
        public void ShowStageCleanUpConfirmation(Action onAccept)
        {
            cleanStageConfirmation.acceptAction = () => onAccept?.Invoke();
            OnConfirmationThrown?.Invoke(cleanStageConfirmation);
        }

        /// <summary>
        /// Raised for other listeners; this view changes no controls itself.
        /// </summary>
        public void EnableStoryFinish()
        {
            OnStoryFinishEnabled?.Invoke();
        }

        public void DisableStoryFinish()
        {
            OnStoryFinishDisabled?.Invoke();
        }

        /// <summary>
        /// Shows the character popup; its slots reflect whatever `LoadAddedCharacters` last set.
        /// </summary>
        public void ShowCharactersPopup()
        {
            addCharacterPopUp.Show();
        }

        /// <summary>
        /// Nothing happens if the character's sprite object is inactive in the hierarchy. The
        /// target x is clamped to the anchoring's initial camera range: x = 12 with range [0, 10]
        /// focuses at 10.
        /// </summary>
        public void FocusOnCharacter(CharacterData characterData, bool selectForTransformation)
        {
            SpriteTransformer spriteTransformer = assetSpawner.GetSpriteTransformer(characterData);
            if (spriteTransformer.gameObject.activeInHierarchy)
            {
                float minCameraPosition = cameraAnchoring.MinInitialCameraPosition;
                float maxCameraPosition = cameraAnchoring.MaxInitialCameraPosition;
                float focusCameraPosition = Mathf.Clamp(spriteTransformer.transform.position.x, minCameraPosition, maxCameraPosition);
                // The popup closes immediately, but selection waits for the focusing callback, so
                // the transformer is selected only after the camera arrives.
                if (selectForTransformation)
                    addCharacterPopUp.Hide();
                cameraFocusing.StartFocusing(focusCameraPosition, () =>
                {
                    if (selectForTransformation)
                        spriteSelector.SelectSpriteTransformer(spriteTransformer);
                });
            }
        }

        /// <summary>
        /// Hides the button entirely rather than leaving it visible and non-interactive.
        /// </summary>
        public void SetActivityButtonAvailable(bool isAvailable)
        {
            activityButton.gameObject.SetActive(isAvailable);
        }

        /// <summary>
        /// Raises the delete-character error with no format arguments.
        /// </summary>
        public void ShowRemoveCharacterError()
        {
            OnErrorThrown?.Invoke(deleteCharacterError, null);
        }

        public void ShowLocalAchievementError()
        {
            // Raised with a null argument array, like the removal error.
            OnErrorThrown?.Invoke(unlockLocalAchievementError, null);
        }
    }
}
