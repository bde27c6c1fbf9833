/*
 * Drives a category-based character editor made of a category button group, an item selector and a
 * color selector placed into two panels, each shown per category according to
 * EditorCategorySettings. A manager must call LoadAvailableItems and then
 * SetInitialCharacterSetUp; until items are loaded, the change handlers only log and return. Each
 * selection is written into SetUpsPerCategory, indexed by the category's enum value, and is then
 * raised as OnUpdateSelectedItem or OnUpdateSkinColor. Item thumbnails on both selector pages are
 * recolored with the chosen skin and hair colors through ReplaceSpriteColors components cached per
 * page container.
 */
using UnityEngine;

namespace PrivaNia.UI
{
    public class HumanoidCharacterEditor : MonoBehaviour
    {
        [Header("Editor Placements")]
        [SerializeField]
        private RectTransform mainEditorPanel = null;
        [SerializeField]
        private RectTransform secondaryEditorPanel = null;

        [Header("Custom Components")]
        [SerializeField]
        private CategoryButtonGroup categoryButtonGroup = null;
        [SerializeField]
        private ItemSelectorMenu itemSelectorMenu = null;
        [SerializeField]
        private ColorSelector colorSelector = null;

        [Header("Settings")]
        [SerializeField]
        private EditorCategorySettings[] categoriesSettings = null;
        [SerializeField]
        private ExpressionsProbabilities expressionsProbabilities = new ExpressionsProbabilities();

        /// <summary>
        /// Set by LoadAvailableItems; null means nothing is loaded yet, and the change handlers
        /// check for that before acting.
        /// </summary>
        private System.Collections.Generic.Dictionary<HumanoidEditorCategory, System.Collections.Generic.List<CharacterItemData>> availableCategoryItems;

        /// <summary>
        /// Keyed by the selector's two page containers and filled once in Start with the color
        /// replacers found under each.
        /// </summary>
        private System.Collections.Generic.Dictionary<RectTransform, ReplaceSpriteColors[]> itemsColorReplacers
                                        = new System.Collections.Generic.Dictionary<RectTransform, ReplaceSpriteColors[]>();

        /// <summary>
        /// This is the category shown in the editor; SetInitialCharacterSetUp sets it to COUNT so
        /// that no real category counts as visible while the saved set-up is applied.
        /// </summary>
        private HumanoidEditorCategory currentCategory;

        public event System.Action<CharacterItemData, Color?> OnUpdateSelectedItem;
        public event System.Action<Color> OnUpdateSkinColor;

        /// <summary>
        /// Holds one entry per category, indexed by the category's enum value, with the chosen item
        /// id and an optional color.
        /// </summary>
        public CharacterEditorItemSetUp[] SetUpsPerCategory { get; private set; }

        private void OnValidate()
        {
            // Keeps the settings array at exactly one entry per category; Resize pads with default
            // entries or drops extras when the size differs.
            System.Array.Resize(ref categoriesSettings, (int)HumanoidEditorCategory.COUNT); //We want 4 categories, and 1 for the facial expressions
            expressionsProbabilities.MakeValid();
        }

        // Initialization code, after items are loaded
        private void Start()
        {
            // The page containers are read here, so ItemSelectorMenu must have them ready by
            // Start; the replacer lists are captured only once.
            RectTransform firstPageContainer = itemSelectorMenu.CurrentPageContainer;
            RectTransform secondPageContainer = itemSelectorMenu.FollowingPageContainer;

            itemsColorReplacers.Add(firstPageContainer, firstPageContainer.GetComponentsInChildren<ReplaceSpriteColors>());
            itemsColorReplacers.Add(secondPageContainer, secondPageContainer.GetComponentsInChildren<ReplaceSpriteColors>());

            categoryButtonGroup.OnSelectionChanged += OnChangeCategory;
            itemSelectorMenu.OnSelectionChanged += OnChangeItemSelection;
            colorSelector.OnColorSelected += OnChangeColor;
        }

        private void OnDestroy()
        {
            categoryButtonGroup.OnSelectionChanged -= OnChangeCategory;
            itemSelectorMenu.OnSelectionChanged -= OnChangeItemSelection;
            colorSelector.OnColorSelected -= OnChangeColor;
        }

        private ReplaceSpriteColors[] GetCorrespondingColorReplacers(RectTransform targetContainer)
        {
            ReplaceSpriteColors[] replacers = null;

            // Returns null for any container other than the two registered in Start.
            if (itemsColorReplacers.ContainsKey(targetContainer))
                replacers = itemsColorReplacers[targetContainer];

            return replacers;
        }

        //We must implement these kind of overrides to be able to register to their parent's event
        private void OnChangeItemSelection(IMenuItemData itemData)
        {
            // Widget events carry no category, so these one-argument forms forward to the
            // two-argument handlers with the category currently shown.
            OnChangeItemSelection(itemData as CharacterItemData, currentCategory);
        }

        private void OnChangeColor(Color color)
        {
            OnChangeColor(color, currentCategory);
        }

        private void LoadCurrentSetUps()
        {
            // For the body, we need to know in advance because each body type has to load different data for the Head & Torso categories
            var bodyItems = availableCategoryItems[HumanoidEditorCategory.Body];
            // The body is applied before any other category, and it is skipped when the body list
            // is missing or empty.
            if (bodyItems != null && bodyItems.Count > 0)
            {
                // By default we select the first item of the category
                var bodyItem = bodyItems.Find(b => b.id == SetUpsPerCategory[(int)HumanoidEditorCategory.Body].itemId);

                // If the saved id matches no item, the first item is used instead.
                if (bodyItem == null)
                    bodyItem = bodyItems[0];

                OnChangeItemSelection(bodyItem, HumanoidEditorCategory.Body);
            }

            //The body has already been loaded
            for (int i = 0; i < categoriesSettings.Length; i++)
            {
                if (i == (int)HumanoidEditorCategory.Body)
                    continue;

                // Only categories with an item selector restore an item, using the same rule as
                // the body: the saved id, or else the first item.
                if (categoriesSettings[i].hasMainSelector)
                {
                    var items = availableCategoryItems[(HumanoidEditorCategory)i];

                    if (items != null && items.Count > 0)
                    {
                        // By default we select the first item of the category
                        CharacterItemData item = items.Find(item => item.id == SetUpsPerCategory[i].itemId);

                        if (item == null)
                            item = items[0];

                        OnChangeItemSelection(item, (HumanoidEditorCategory)i);
                    }
                }

                // Each category with a palette ends up with a color: when none was saved, the
                // first palette color is stored, and the color is then applied through
                // OnChangeColor. Because currentCategory is COUNT here, OnChangeColor skips
                // recoloring the thumbnails.
                if (categoriesSettings[i].standardColors != null)
                {
                    // If no color has been specified yet for this category
                    if (SetUpsPerCategory[i].itemColor == null)
                        SetUpsPerCategory[i].itemColor = categoriesSettings[i].standardColors.colors[0];

                    OnChangeColor(SetUpsPerCategory[i].itemColor.Value, (HumanoidEditorCategory)i);
                }
            }
        }

        private void ResetCategorySelected()
        {
            // After the button group is updated, the editor for index 0 is built by calling
            // OnChangeCategory directly.
            int index = 0;
            categoryButtonGroup.ChangeSelection(index, false);
            OnChangeCategory(index);
        }

        private void SetUpCategoryEditor(EditorCategorySettings categorySettings)
        {
            // Before items are loaded, the widgets keep whatever state they had.
            if (availableCategoryItems == null)
            {
                Debug.Log("Cannot set up the category because no items have been loaded yet.", gameObject);
                return;
            }

            //Enable/Disable components for each category
            itemSelectorMenu.gameObject.SetActive(categorySettings.hasMainSelector);
            colorSelector.gameObject.SetActive(categorySettings.standardColors != null);

            if (categorySettings.hasMainSelector)
                SetUpItemSelector();

            if (categorySettings.standardColors != null)
                SetUpColorSelector(categorySettings.hasMainSelector);
        }

        private void SetUpItemSelector()
        {
            // With worldPositionStays set to false, the menu takes on the panel's layout instead
            // of keeping its world placement.
            itemSelectorMenu.transform.SetParent(mainEditorPanel, false);

            var categoryItems = availableCategoryItems[currentCategory];

            // By default we select the category item
            var targetItemIndex = categoryItems.FindIndex(item => item.id == SetUpsPerCategory[(int)currentCategory].itemId);

            // Is the category item colorizable?
            bool isCategoryColorizable = categoriesSettings[(int)currentCategory].canBeTinted;

            // This runs before LoadItems and before SetItemsColorizable subscribes its navigation
            // handler for the new item list.
            itemSelectorMenu.RemoveAllNavigationListeners();
            itemSelectorMenu.LoadItems(categoryItems, targetItemIndex);

            if (isCategoryColorizable)
                SetItemsColorizable(categoryItems);
            else
                SetItemsNonColorizable(categoryItems);
        }

        private void SetUpColorSelector(bool alsoHasMainSelector)
        {
            RectTransform editorPanel = alsoHasMainSelector ? secondaryEditorPanel : mainEditorPanel;

            colorSelector.transform.SetParent(editorPanel, false);
            colorSelector.StandardColors = categoriesSettings[(int)currentCategory].standardColors.colors;
            // Reads itemColor.Value, which LoadCurrentSetUps fills for each category that has
            // standard colors.
            colorSelector.SetSelectedColor(SetUpsPerCategory[(int)currentCategory].itemColor.Value);
        }

        private void SetItemsColorizable(System.Collections.Generic.List<CharacterItemData> items)
        {
            // We want to colorize the items on next/previous pages aswell (not only the current ones)
            itemSelectorMenu.OnMenuNavigated += () => ColorizeItems(items, itemSelectorMenu.FollowingPageContainer);

            ColorizeItems(items, itemSelectorMenu.CurrentPageContainer);
        }

        private void SetItemsNonColorizable(System.Collections.Generic.List<CharacterItemData> items)
        {
            //We want to avoid wasting memory when it's not being colorized anymore
            foreach (var replacers in itemsColorReplacers)
            {
                for (int i = 0; i < replacers.Value.Length; i++)
                    replacers.Value[i].ResetCachedMaterials();
            }
        }

        private void ColorizeItems(System.Collections.Generic.List<CharacterItemData> items, RectTransform targetContainer)
        {
            //In case the category has standard colors to use
            Color skinColor = SetUpsPerCategory[(int)HumanoidEditorCategory.Skin].itemColor.Value;
            Color hairColor = SetUpsPerCategory[(int)HumanoidEditorCategory.Head].itemColor.Value;

            ReplaceSpriteColors[] correspondingColorReplacers = GetCorrespondingColorReplacers(targetContainer);

            itemSelectorMenu.GetCurrentPageDisplayRange(out int firstItemIndex, out int itemsOnScreen);

            // The loop runs as many times as the smaller of the replacer count and the items on
            // screen; for example, with firstItemIndex 8, 4 items on screen and 6 replacers, items
            // 8 to 11 go to replacers 0 to 3.
            for (int i = 0, itemIndex = firstItemIndex; i < correspondingColorReplacers.Length && itemIndex < firstItemIndex + itemsOnScreen; i++, itemIndex++)
            {
                Sprite itemMask;

                // Only head and body items supply a mask; items of other categories are recolored
                // with a null mask.
                switch (currentCategory)
                {
                    case HumanoidEditorCategory.Head:
                        var headItemData = items[itemIndex] as CharacterHeadItemData;
                        itemMask = headItemData.mask;
                        break;
                    case HumanoidEditorCategory.Body:
                        var bodyItemData = items[itemIndex] as CharacterBodyItemData;
                        itemMask = bodyItemData.mask;
                        break;
                    default:
                        itemMask = null;
                        break;
                }

                // The replacer in each slot is reset before its mask and colors are set, because
                // the item index it shows changes with the page range.
                correspondingColorReplacers[i].ResetCachedMaterials();
                correspondingColorReplacers[i].SetMask(itemMask);
                correspondingColorReplacers[i].ReplaceColors(skinColor, hairColor);
            }
        }

        //Listeners, to be called from buttons
        private void OnChangeCategory(int categoryIndex)
        {
            // The index serves both as the enum value and as the position in the settings array,
            // so the button order must match the category enum.
            currentCategory = (HumanoidEditorCategory)categoryIndex;
            SetUpCategoryEditor(categoriesSettings[categoryIndex]);
        }

        private void OnChangeItemSelection(CharacterItemData characterItemData, HumanoidEditorCategory category)
        {
            if (availableCategoryItems == null)
            {
                Debug.Log("Cannot change the item for the category because no items have been loaded yet.", gameObject);
                return;
            }

            // Only the item id is recorded; the stored color for the category is left as it is.
            SetUpsPerCategory[(int)category].itemId = characterItemData.id;
            OnUpdateSelectedItem?.Invoke(characterItemData, null); //In case it doesn't have a color configured

        }

        private void OnChangeColor(Color color, HumanoidEditorCategory category)
        {
            if (availableCategoryItems == null)
            {
                Debug.Log("Cannot change the color for the category because no items have been loaded yet.", gameObject);
                return;
            }

            // The color is stored before anything is raised, so ColorizeItems and the listeners
            // read the new value.
            SetUpsPerCategory[(int)category].itemColor = color;

            // Categories with an item selector resend their current item together with the color;
            // a category without one is treated as skin color and raised on OnUpdateSkinColor.
            if (categoriesSettings[(int)category].hasMainSelector)
            {
                var items = availableCategoryItems[category];
                // Find returns null if the saved id is not in the list, and that null is passed on
                // with the color.
                CharacterItemData currentItem = items.Find(item => item.id == SetUpsPerCategory[(int)category].itemId);

                // Refresh the colorization only if the category is visible
                // Otherwise, we colorize again when changing the current category being displayed
                if (category == currentCategory)
                    ColorizeItems(items, itemSelectorMenu.CurrentPageContainer);

                OnUpdateSelectedItem?.Invoke(currentItem, color);
            }
            else
            {
                OnUpdateSkinColor?.Invoke(color);
            }
        }

        //Methods for the Character Editor Manager to Call
        public void LoadAvailableItems(System.Collections.Generic.Dictionary<HumanoidEditorCategory, System.Collections.Generic.List<CharacterItemData>> categoryItems)
        {
            // The dictionary must have one entry per configured category; on a mismatch the call
            // is ignored and any items loaded earlier stay in place.
            if (categoryItems.Count != categoriesSettings.Length)
            {
                Debug.LogWarning("There is a missmatch between the length of the categories and the items per category provided.", gameObject);
                return;
            }

            availableCategoryItems = categoryItems;
        }

        public void SetInitialCharacterSetUp(CharacterEditorItemSetUp[] setUpsPerCategory)
        {
            if (availableCategoryItems == null)
            {
                Debug.Log("Cannot set initial set up because no items have been loaded yet.", gameObject);
                return;
            }

            // The array is kept by reference, so changes made by this editor are visible to the
            // caller that passed it in.
            SetUpsPerCategory = setUpsPerCategory;

            // COUNT matches no real category, so no category counts as visible while the saved
            // set-up is applied; ResetCategorySelected then picks the first category.
            currentCategory = HumanoidEditorCategory.COUNT;

            LoadCurrentSetUps();
            ResetCategorySelected();
        }

        public void CreateRandomSetUp()
        {
            // Each category gets a random item and a random color where it has them; unlike the
            // loaded set-up, the body is not handled first.
            for (int i = 0; i < categoriesSettings.Length; i++)
            {
                var currentCategoryItems = availableCategoryItems[(HumanoidEditorCategory)i];
                Color[] availableColors = categoriesSettings[i].standardColors == null ? null : categoriesSettings[i].standardColors.colors;
                bool categoryIsCurrentlySelected = i == (int)currentCategory;

                //Check if the category has a main selector
                if (categoriesSettings[i].hasMainSelector && currentCategoryItems != null && currentCategoryItems.Count > 0)
                {
                    CharacterItemData randomItem;
                    if ((HumanoidEditorCategory)i == HumanoidEditorCategory.Expression)
                    {
                        //we get the expression based on the global percentages. The order of the expressions is the same as the list, so we can just use it as the index to get the expression from the list
                        CharacterExpression randomExpression = expressionsProbabilities.GetRandomBasedOnProbabilities();
                        // Relies on the expression items being in the same order as the
                        // CharacterExpression values; an enum value past the end of the list
                        // throws.
                        randomItem = currentCategoryItems[(int)randomExpression];
                    }
                    else
                    {
                        // Random.Range with ints excludes the upper bound, so any index from 0 to
                        // Count - 1 can be picked.
                        randomItem = currentCategoryItems[Random.Range(0, currentCategoryItems.Count)];
                    }

                    // For the category on screen, the choice is given to the visible widget; other
                    // categories call the handlers directly.
                    if (categoryIsCurrentlySelected)
                        itemSelectorMenu.SetCurrentlySelected(randomItem);
                    else
                        OnChangeItemSelection(randomItem, (HumanoidEditorCategory)i);
                }

                // Check if the category has colors to sort from
                if (categoriesSettings[i].standardColors != null && availableColors != null && availableColors.Length > 0)
                {
                    // An empty palette is skipped by the length check above.
                    Color randomColor = availableColors[Random.Range(0, availableColors.Length)];

                    if (categoryIsCurrentlySelected)
                        colorSelector.SetSelectedColor(randomColor);
                    else
                        OnChangeColor(randomColor, (HumanoidEditorCategory)i);
                }
            }
        }
    }
}
