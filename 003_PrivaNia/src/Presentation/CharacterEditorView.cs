/*
 * Runs the character editor scene as a view. On initialize it builds content retrievers for each
 * body type and hands them, with the story edition and story characters data, to a new
 * CharacterEditorPresenter. After that it turns clicks and selections from the body type buttons,
 * the humanoid editor, the object menu and the return buttons into events that the presenter
 * consumes. The presenter calls back through the public methods to fill menus, update previews and
 * raise OnErrorThrown or OnConfirmationThrown with inspector-assigned data. Saving captures
 * preview sprites before the save event fires. On finalize, any story characters the presenter
 * produced are written back to the shared StoryCharactersData asset.
 */
using System;
using TMPro;
using PrivaNia.Common;
using PrivaNia.Audio;
using PrivaNia.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace PrivaNia.Presentation
{
	public class CharacterEditorView : View<CharacterEditorPresenter, CharacterEditorScreen, CharacterEditorEndMessage>, IThrowErrorView, IThrowConfirmationView
	{
		#region Inspector
		[Header("Body Type")]
		[SerializeField] private BodyTypeButton[] bodyTypeButtons = null;

		[Header("Humanoid Editor")]
		[SerializeField] private HumanoidCharacterEditor humanoidCharacterEditor = null;
		[SerializeField] private CharacterPreviewer humanoidPreviewer = null;
		[SerializeField] private SpriteCapturer spriteCapturer = null;
		[SerializeField] private Button randomHumanoidButton = null;
		[SerializeField] private Button saveHumanoidButton = null;

		[Header("Object Editor")]
		[SerializeField] private ItemSelectorMenu objectsMenu = null;
		[SerializeField] private CategoryButtonGroup objectCategoriesButtonsGroup = null;
		[SerializeField] private Image objectCharacterPreview = null;
		[SerializeField] private RectTransform objectCaptureRectTransform = null;
		[SerializeField] private TMP_Text objectNameText = null;
		[SerializeField] private Button randomObjectButton = null;
		[SerializeField] private Button saveObjectButton = null;

		[Header("Common")]
		[SerializeField] private Button[] returnButtons = null;

		[Header("New Items")]
		[SerializeField] private Button[] newItemButtons = null;

		[Header("Music")]
		[SerializeField] private string musicName = "amb_introflutes";

		[Header("Character Previews Capturing")]
		[SerializeField] private CaptureOptions fullCaptureOptions = default;
		[SerializeField] private CaptureOptions headCaptureOptions = default;

		[Header("Input & Output Data")]
		[SerializeField] private StoryEditionData storyEditionData = null;
		[SerializeField] private StoryCharactersData storyCharactersData = null;

		[Header("Error Data")]
		[SerializeField] private ErrorData getBodyPartsErrorData = null;
		[SerializeField] private ErrorData saveCharacterErrorData = null;
		[SerializeField] private ErrorData getObjectsErrorData = null;
		[SerializeField] private ErrorData deleteCharacterErrorData = null;

		[Header("Confirmation Data")]
		[SerializeField] private ConfirmationData changeBodyTypeConfirmation = null;
		[SerializeField] private ConfirmationData loseCharacterEditionConfirmation = null;

		[Header("Test Model")]
		[SerializeField] HumanoidFacesDictionary humanoidFacesDictionary = null;
		[SerializeField] HumanoidHeadsDictionary humanoidHeadsDictionary = null;
		[SerializeField] HumanoidBodiesDictionary humanoidBodiesDictionary = null;
		[SerializeField] CharacterExpressionItemDataList humanoidExpressions = null;


		[Header("Lists")]
		[SerializeField] private ElementItemsDataList objectItemsList = null;
		#endregion

		#region Events
		public event Action<CharacterEditorScreen> OnReturned;
		public event Action<BodyType> OnBodyTypeSelected;
		public event Action<ElementCategory> OnObjectCategoryChanged;
		public event Action<CharacterItemData, Color?> OnHumanoidItemUpdated;
		public event Action<Color> OnHumanoidSkinColorUpdated;
		public event Action OnRandomHumanoidCharacterSelected;
		public event Action OnRandomObjectCharacterSelected;
		public event Action<CharacterPreviews, CharacterEditorItemSetUp[]> OnHumanoidCharacterSaved;
		public event Action<ElementItemData> OnObjectCharacterUpdated;
		public event Action<CharacterPreviews> OnObjectCharacterSaved;
		public event Action OnNewItemInfoSelected;
		public event Action<ErrorData, string[]> OnErrorThrown;
		public event Action<ConfirmationData> OnConfirmationThrown;
		#endregion

		#region Lifecycle
		protected override void OnInitialize()
		{
			// Each humanoid part gets one retriever per body type, while expressions and objects
			// get one retriever each. The presenter is created only after all of them exist.
			var headRetrieversDictionary = new System.Collections.Generic.Dictionary<BodyType, ContentRetriever<CharacterHeadItemData, CharacterHeadContentData>>();
			var faceRetrieversDictionary = new System.Collections.Generic.Dictionary<BodyType, ContentRetriever<CharacterFaceItemData, CharacterFaceContentData>>();
			var bodyRetrieversDictionary = new System.Collections.Generic.Dictionary<BodyType, ContentRetriever<CharacterBodyItemData, CharacterBodyContentData>>();
			var expressionContentRetriever = new ContentRetriever<CharacterExpressionItemData, CharacterExpressionContentData>(humanoidExpressions);
			var objectRetriever = new ContentRetriever<ElementItemData, ElementContentData>(objectItemsList);
			// Every body type below COUNT is visited by casting the loop index.
			for (int bodyType = 0; bodyType < (int)BodyType.COUNT; bodyType++)
			{
                // Because Abstract is skipped, none of the three retriever dictionaries has an
                // Abstract key.
                if ((BodyType)bodyType == BodyType.Abstract)
                {
                    continue;
                }
				headRetrieversDictionary.Add((BodyType)bodyType, new ContentRetriever<CharacterHeadItemData, CharacterHeadContentData>(humanoidHeadsDictionary[(BodyType)bodyType]));
				faceRetrieversDictionary.Add((BodyType)bodyType, new ContentRetriever<CharacterFaceItemData, CharacterFaceContentData>(humanoidFacesDictionary[(BodyType)bodyType]));
				bodyRetrieversDictionary.Add((BodyType)bodyType, new ContentRetriever<CharacterBodyItemData, CharacterBodyContentData>(humanoidBodiesDictionary[(BodyType)bodyType]));
			}
			// The presenter gets the inner data objects of the two assets, not the assets
			// themselves.
			presenter = new CharacterEditorPresenter(this, headRetrieversDictionary, faceRetrieversDictionary, bodyRetrieversDictionary, expressionContentRetriever, objectRetriever, storyEditionData.data, storyCharactersData.data);
		}

		protected override void OnFinalize()
		{
			// A null output leaves the asset's previous data untouched. Otherwise the presenter's
			// output replaces it wholesale.
			if (presenter.StoryCharactersOutput != null)
				storyCharactersData.data = presenter.StoryCharactersOutput;
		}

		protected override void OnStart()
		{
			// The track does not take over the time of the music that played before it.
			BGMusicSceneManager.sceneInstance.PlayTrack(musicName, false);
			// Each Add call here has a matching Remove in OnDestruction with the same handlers, so
			// the two lists must be changed together.
			AddBodyTypeButtonsListeners();
			AddCharacterEditorsListeners();
			AddReturnButtonsListeners();
		}

        protected override void OnDestruction()
        {
			RemoveBodyTypeButtonsListeners();
			RemoveCharacterEditorsListeners();
			RemoveReturnButtonsListeners();
		}
		#endregion

		#region Listeners
		private void AddBodyTypeButtonsListeners()
		{
			for (int i = 0; i < bodyTypeButtons.Length; i++)
				bodyTypeButtons[i].OnBodyTypeSelected += OnSelectBodyType;
		}

		private void RemoveBodyTypeButtonsListeners()
		{
			for (int i = 0; i < bodyTypeButtons.Length; i++)
				bodyTypeButtons[i].OnBodyTypeSelected -= OnSelectBodyType;
		}

		private void AddCharacterEditorsListeners()
		{
			// The editor, menu and category group expose C# events, while the Unity buttons use
			// onClick listeners. Both kinds only forward to this view's events.
			humanoidCharacterEditor.OnUpdateSelectedItem += OnUpdateHumanoidItem;
			humanoidCharacterEditor.OnUpdateSkinColor += OnUpdateHumanoidSkinColor;
			objectsMenu.OnSelectionChanged += OnUpdateObjectCharacter;
			objectCategoriesButtonsGroup.OnSelectionChanged += OnChangeObjectCategory;
			randomHumanoidButton.onClick.AddListener(OnSelectRandomHumanoidCharacter);
			randomObjectButton.onClick.AddListener(OnSelectRandomObjectCharacter);
			saveHumanoidButton.onClick.AddListener(OnSaveHumanoidCharacter);
			saveObjectButton.onClick.AddListener(OnSaveObjectCharacter);

			// Every new item button routes to the same handler, so the presenter cannot tell which
			// one was pressed.
			for (int i = 0; i < newItemButtons.Length; i++)
				newItemButtons[i].onClick.AddListener(OnSelectNewItemInfo);
		}

		private void RemoveCharacterEditorsListeners()
		{
			humanoidCharacterEditor.OnUpdateSelectedItem -= OnUpdateHumanoidItem;
			humanoidCharacterEditor.OnUpdateSkinColor -= OnUpdateHumanoidSkinColor;
			objectsMenu.OnSelectionChanged -= OnUpdateObjectCharacter;
			objectCategoriesButtonsGroup.OnSelectionChanged -= OnChangeObjectCategory;
			randomHumanoidButton.onClick.RemoveListener(OnSelectRandomHumanoidCharacter);
			randomObjectButton.onClick.RemoveListener(OnSelectRandomObjectCharacter);
			saveHumanoidButton.onClick.RemoveListener(OnSaveHumanoidCharacter);
			saveObjectButton.onClick.RemoveListener(OnSaveObjectCharacter);
			for (int i = 0; i < newItemButtons.Length; i++)
				newItemButtons[i].onClick.RemoveListener(OnSelectNewItemInfo);
		}

		private void AddReturnButtonsListeners()
		{
			for (int i = 0; i < returnButtons.Length; i++)
				returnButtons[i].onClick.AddListener(OnReturn);
		}

		private void RemoveReturnButtonsListeners()
		{
			for (int i = 0; i < returnButtons.Length; i++)
				returnButtons[i].onClick.RemoveListener(OnReturn);
		}

		private void OnSaveHumanoidCharacter()
		{
			CharacterPreviews characterPreviews = new CharacterPreviews();
			// The layer is looked up by name at save time. Both captures are limited to this
			// layer.
			int characterLayer = LayerMask.NameToLayer("Character");

			// The capture rects are resized before either capture reads them.
			humanoidPreviewer.ResizeCaptureRectTransforms();

			// The head capture starts only inside the full-body capture's callback. The save event
			// fires only inside the head callback, after both sprites are set.
			spriteCapturer.CaptureSprite(humanoidPreviewer.FullCaptureRectTransform, characterLayer, (fullSprite) =>
			{
				characterPreviews.fullBodySprite = fullSprite;
				spriteCapturer.CaptureSprite(humanoidPreviewer.HeadCaptureRectTransform, characterLayer, (headSprite) =>
				{
					characterPreviews.thumbnailSprite = headSprite;
					// SetUpsPerCategory is read when the head capture completes, so it reflects
					// the editor state at that moment.
					OnHumanoidCharacterSaved?.Invoke(characterPreviews, humanoidCharacterEditor.SetUpsPerCategory);
				}, headCaptureOptions);
			}, fullCaptureOptions);
		}

		private void OnSaveObjectCharacter()
		{
			CharacterPreviews characterPreviews = new CharacterPreviews();
			// Objects use their own render layer, separate from the humanoid "Character" layer.
			int characterLayer = LayerMask.NameToLayer("Object Character Render");

			// The UI Image cannot be captured directly, so its sprite is copied onto a temporary
			// SpriteRenderer under the capture rect, destroyed once the capture is taken.
			GameObject rendererObject = new GameObject("Object Renderer", new[] { typeof(SpriteRenderer)});
			SpriteRenderer spriteRenderer = rendererObject.GetComponent<SpriteRenderer>();
			rendererObject.layer = characterLayer;
			// Parenting the renderer to the capture rect and zeroing its local position places it
			// inside the area that is captured.
			rendererObject.transform.parent = objectCaptureRectTransform;

			rendererObject.transform.localPosition = Vector3.zero;
			rendererObject.transform.localScale = Vector3.one * 100;
			spriteRenderer.sprite = objectCharacterPreview.sprite;
			spriteRenderer.sortingLayerName = "Overlay UI";

			spriteCapturer.CaptureSprite(objectCaptureRectTransform, characterLayer, (sprite) =>
			{
				// The temporary renderer is destroyed only after the capture returns its sprite.
				// That one sprite serves as both the full-body image and the thumbnail.
				Destroy(rendererObject);
				characterPreviews.fullBodySprite = sprite;
				characterPreviews.thumbnailSprite = sprite;
				OnObjectCharacterSaved?.Invoke(characterPreviews);
			});
		}

		private void OnSelectNewItemInfo()
		{
			OnNewItemInfoSelected?.Invoke();
		}

		private void OnSelectBodyType(BodyType bodyType)
		{
			OnBodyTypeSelected?.Invoke(bodyType);
		}

		private void OnChangeObjectCategory(int categoryIndex)
		{
			// The group index is cast straight to the enum, so the button order must match the
			// ElementCategory order: index 2 becomes the category whose value is 2.
			OnObjectCategoryChanged?.Invoke((ElementCategory)categoryIndex);
		}

		private void OnUpdateHumanoidItem(CharacterItemData itemData, Color? color = null)
		{
			OnHumanoidItemUpdated?.Invoke(itemData, color);
		}

		private void OnUpdateHumanoidSkinColor(Color skinColor)
		{
			OnHumanoidSkinColorUpdated?.Invoke(skinColor);
		}

		private void OnSelectRandomHumanoidCharacter()
		{
			OnRandomHumanoidCharacterSelected?.Invoke();
		}

		private void OnUpdateObjectCharacter(IMenuItemData itemData)
		{
			// The `as` cast turns any menu item that is not an ElementItemData into null, and that
			// null is forwarded.
			OnObjectCharacterUpdated?.Invoke(itemData as ElementItemData);
		}

		private void OnSelectRandomObjectCharacter()
		{
			OnRandomObjectCharacterSelected?.Invoke();
		}

		private void OnReturn()
		{
			// The current screen goes with the event, so the presenter knows which screen the
			// return was pressed from.
			OnReturned?.Invoke(currentScreenType);
		}
		#endregion

		#region Public Methods
		public void LoadAvailableHumanoidItems(System.Collections.Generic.Dictionary<HumanoidEditorCategory, System.Collections.Generic.List<CharacterItemData>> humanoidItems)
		{
			humanoidCharacterEditor.LoadAvailableItems(humanoidItems);
		}

		public void UpdateHumanoidPreview(ICharacterContent characterContent, BodyPart bodyPart, Color? color = null)
		{
			humanoidPreviewer.ChangeBodyPart(characterContent, bodyPart, color);
		}

		public void UpdateHumanoidSkinColor(Color skinColor)
		{
			humanoidPreviewer.ChangeSkinColor(skinColor);
		}

		public void RandomizeCharacter()
		{
			humanoidCharacterEditor.CreateRandomSetUp();
		}
		public void LoadAvailableObjects(System.Collections.Generic.List<ElementItemData> objectCharacters, int categoryIndex, int selectedIndex)
		{
			// The highlight moves without telling the group's listeners.
			objectCategoriesButtonsGroup.ChangeSelection(categoryIndex, false);
			// selectedIndex goes to the menu as the item to select when the list is loaded.
			objectsMenu.LoadItems(objectCharacters, selectedIndex);
		}

		public void SetUpHumanoidPreview(CharacterEditorItemSetUp[] setUps)
		{
			humanoidCharacterEditor.SetInitialCharacterSetUp(setUps);
		}

		public void ChangeObjectCharacterInPreview(string name, Sprite sprite, AudioClip sound)
		{
			objectCharacterPreview.sprite = sprite;
			objectNameText.text = name;
			PlayObjectCharacterSound(sound);
			// The name and sound update even when sprite is null. Only the image is hidden in that
			// case.
			objectCharacterPreview.gameObject.SetActive(sprite != null);
		}

		public void PlayObjectCharacterSound(AudioClip sound)
		{
			// The Unity object bool check skips both null and destroyed clips.
			if (sound)
				SingletonMonoBehaviour<AudioSourceSFX>.Instance.PlaySFXInGame(sound);
		}

		/// <summary>
		/// Both setters default to true, so calling without an argument re-enables the button.
		/// </summary>
		public void SetSaveHumanoidButtonInteractable(bool interactable = true) => saveHumanoidButton.interactable = interactable;
		public void SetSaveObjectButtonInteractable(bool interactable = true) => saveObjectButton.interactable = interactable;

		public void ShowBodyPartsError()
		{
			// The error events pass no extra arguments, so the string array is always null from
			// this view.
			OnErrorThrown?.Invoke(getBodyPartsErrorData, null);
        }

		public void ShowCharacterSaveError()
		{
			OnErrorThrown?.Invoke(saveCharacterErrorData, null);
		}

		public void ShowObjectsError()
		{
			OnErrorThrown?.Invoke(getObjectsErrorData, null);
		}

		public void ShowChangeBodyTypeConfirmation(Action onAccept)
		{
			// The accept action is stored on the shared ConfirmationData, so each call replaces
			// the previous one. The wrapper lets onAccept be null.
			changeBodyTypeConfirmation.acceptAction = () => { onAccept?.Invoke(); };
			OnConfirmationThrown?.Invoke(changeBodyTypeConfirmation);
		}

		public void ShowLoseChangesConfirmation(Action onAccept)
		{
			loseCharacterEditionConfirmation.acceptAction = () => { onAccept?.Invoke(); };
			OnConfirmationThrown?.Invoke(loseCharacterEditionConfirmation);
		}

		public void ShowRemoveCharacterError()
		{
			OnErrorThrown?.Invoke(deleteCharacterErrorData, null);
        }
		#endregion
	}
}
