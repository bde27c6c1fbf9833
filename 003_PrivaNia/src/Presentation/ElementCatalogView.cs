/*
 * Unity side of the element catalog. It turns button clicks, menu selections and category changes
 * into events for ElementCatalogPresenter. It also exposes the calls that presenter makes to load
 * lists, preview an element, play a sound, toggle the select button and raise an error.
 * OnInitialize builds the presenter with a new retriever over elementItemsList and the two data
 * assets. OnFinalize writes the presenter's output back only when the presenter has set one.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PrivaNia.Audio;
using PrivaNia.UI;

namespace PrivaNia.Presentation
{
    public class ElementCatalogView : View<ElementCatalogPresenter, ElementCatalogScreen, ElementCatalogEndMessage>, IThrowErrorView
    {
        #region events
        public event System.Action<ElementCategory> OnElementCategoryChanged;
        public event System.Action<ElementItemData> OnElementSelectionChanged;
        public event System.Action<ElementItemData> OnElementSelectionConfirmed;
        public event System.Action OnRandomElementSelected;
        public event System.Action OnReturned;
        public event System.Action OnNewItemInfoSelected;
        public event System.Action<ErrorData,string[]> OnErrorThrown;
        #endregion
        #region fields
        [Header("Element Catalog")]
        [SerializeField] private ItemSelectorMenu elementsMenu = null;
        [SerializeField] private CategoryButtonGroup elementCategoriesButtonsGroup = null;
        [SerializeField] private Image elementPreview = null;
        [SerializeField] private TMP_Text elementNameText = null;
        [SerializeField] private Button selectElementButton = null;
        [SerializeField] private Button randomElementButton = null;
        [SerializeField] private Button returnButton = null;
        [SerializeField] private Button newItemButton = null;

        [Header("Input & Output Data")]
        [SerializeField] private StoryEditionData storyEditionData = null;
        [SerializeField] private StageElementsData stageElementsData = null;

        [Header("Error Data")]
        [SerializeField] private ErrorData getElementsError = null;

        [Header("Lists")]
        [SerializeField] private ElementItemsDataList elementItemsList = null;
        #endregion

        #region Abstract Class Methods
        protected override void OnInitialize()
        {
            presenter = new ElementCatalogPresenter(this, new ContentRetriever<ElementItemData, ElementContentData>(elementItemsList), storyEditionData.data, stageElementsData.data);
        }

        protected override void OnFinalize()
        {
            // A null output leaves the stage elements asset as it was.
            if (presenter.StageElementsOutput != null) stageElementsData.data = presenter.StageElementsOutput;
        }

        protected override void OnStart()
        {
            selectElementButton.onClick.AddListener(OnConfirmElementSelection);
            randomElementButton.onClick.AddListener(OnSelectRandomElement);
            returnButton.onClick.AddListener(OnReturn);
            newItemButton.onClick.AddListener(OnSelectNewItemInfo);

            elementsMenu.OnSelectionChanged += OnSelectElement;
            elementCategoriesButtonsGroup.OnSelectionChanged += OnChangeElementCategory;
        }

        /// <summary>
        /// Mirrors OnStart, so that no handler outlives the view.
        /// </summary>
        protected override void OnDestruction()
        {
            selectElementButton.onClick.RemoveListener(OnConfirmElementSelection);
            randomElementButton.onClick.RemoveListener(OnSelectRandomElement);
            returnButton.onClick.RemoveListener(OnReturn);
            newItemButton.onClick.RemoveListener(OnSelectNewItemInfo);

            elementsMenu.OnSelectionChanged -= OnSelectElement;
            elementCategoriesButtonsGroup.OnSelectionChanged -= OnChangeElementCategory;
        }
        #endregion

        #region Lifecycle Methods
        void OnSelectElement(IMenuItemData itemData)
        {
            // The as cast gives null for an item that is not an ElementItemData.
            OnElementSelectionChanged?.Invoke(itemData as ElementItemData);
        }

        void OnSelectRandomElement()
        {
            OnRandomElementSelected?.Invoke();
        }

        void OnConfirmElementSelection()
        {
            // Confirms whatever item the menu currently holds.
            OnElementSelectionConfirmed?.Invoke(elementsMenu.CurrentSelection as ElementItemData);
        }

        void OnChangeElementCategory(int typeIndex)
        {
            // Casts the button index to the enum, so the group's button order must match the
            // ElementCategory order.
            OnElementCategoryChanged?.Invoke((ElementCategory)typeIndex);
        }

        void OnReturn()
        {
            OnReturned?.Invoke();
        }

        void OnSelectNewItemInfo()
        {
            OnNewItemInfoSelected?.Invoke();
        }
        #endregion

        #region View Methods
        public void LoadElements(System.Collections.Generic.List<ElementItemData> elementsData, ElementCategory elementCategory, int selectedIndex)
        {
            // Moves the category tab to match the list before loading, so random and restored
            // picks show the right category.
            elementCategoriesButtonsGroup.ChangeSelection((int)elementCategory, false);
            elementsMenu.LoadItems(elementsData, selectedIndex);
        }

        public void ChangeElementInPreview(string name, Sprite sprite, AudioClip sound)
        {
            elementPreview.sprite = sprite;
            elementNameText.text = name;
            PlayElementSound(sound);
            // The preview image is hidden when the content has no sprite.
            elementPreview.gameObject.SetActive(sprite != null);
        }

        /// <summary>
        /// Also called on confirmation, in addition to each preview change.
        /// </summary>
        public void PlayElementSound(AudioClip sound)
        {
            // The bool test also skips clips that are destroyed or missing.
            if (sound) Common.SingletonMonoBehaviour<AudioSourceSFX>.Instance.PlaySFXInGame(sound);
        }

        /// <summary>
        /// Called with no argument, it enables the button.
        /// </summary>
        public void SetSelectElementButtonInteractable(bool interactable = true) => selectElementButton.interactable = interactable;

        public void ShowElementsError()
        {
            OnErrorThrown?.Invoke(getElementsError, null);
        }
        #endregion
    }
}
