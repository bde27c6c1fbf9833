using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

///<summary>
///
///The ItemSelectorMenu class inherits from ItemViewerMenu and is
///responsible for displaying items and allowing the user to select one of them.
///It adds specific functionality to handle item selection,
///such as highlighting the selected item and managing
///the state of the selection from the perspective of the user interface.
///
///The ItemSelectorMenu supports customization settings,
///such as ItemSelectionSettings, which can be configured in the inspector
///to define how items are highlighted when selected.
///
///</summary>
namespace PrivaNia {
    public class ItemSelectorMenu : ItemViewerMenu {

        [Header("Selector Settings")] 
        [SerializeField] private ItemSelectionSettings itemsSelectionSettings = new ();
        private SelectorItemButton currentlySelectedButton;
        private int currentlySelectedIndex;

        #region MonoBehaviour Functions

        private void Awake() {
            SetUp();
            SetUpPageButtons(currentPageItems.OfType<SelectorItemButton>().ToArray());
            SetUpPageButtons(followingPageItems.OfType<SelectorItemButton>().ToArray());
        }

        /// <summary>
        /// Maps a data index to a page. Example: 4 items per page and 3 pages, index 5 gives
        /// floor(lerp(0, 2, 5/8)) = 1. With a single page the divisor counts one page, so every
        /// index gives page 0.
        /// </summary>
        private IEnumerator SettingCurrentlySelected(int dataIndex, Action onFinish) {
            //Recalculate the needed page
            var pageIndex = Mathf.FloorToInt(Mathf.Lerp(0, totalPages - 1, dataIndex / (float)(pageItemsCount * Mathf.Max(totalPages - 1, 1))));
            MoveToPage(pageIndex);
            //When changing pages, we need to rebuild the layouts for allowing immediate change (instead of frame+1)
            LayoutRebuilder.ForceRebuildLayoutImmediate(currentPageContainer);
            LayoutRebuilder.ForceRebuildLayoutImmediate(followingPageContainer);
            // Waits a frame so the rebuilt page items are in place before a button is looked up by
            // ItemIndex.
            yield return new WaitForEndOfFrame();
            currentlySelectedIndex = dataIndex;
            if(currentlySelectedButton) {
                currentlySelectedButton.SetSelectionState(false);
                currentlySelectedButton = null;
            }
            // The selected button is only found if the index falls on the page now shown;
            // otherwise none stays marked, while the selection event still fires.
            var pageItems = currentPageItems.OfType<SelectorItemButton>().ToArray();
            var newSelectedButton = Array.Find(pageItems, pageItem => pageItem.ItemIndex == currentlySelectedIndex);
            if(newSelectedButton) {
                currentlySelectedButton = newSelectedButton;
                currentlySelectedButton.SetSelectionState(true);
            }
            OnChangeSelection(itemsData[currentlySelectedIndex]);
            onFinish?.Invoke();
        }

        private void SetUpPageButtons(SelectorItemButton[] pageItems) {
            for(var i = 0; i < pageItems.Length; i++) {
                pageItems[i].OnSelected += OnSelectNewItem;
                pageItems[i].SelectionSettings = itemsSelectionSettings;
                // Each button's placeholder is the parent it starts under in the page layout.
                pageItems[i].Placeholder = pageItems[i].transform.parent;
                
                pageItems[i].SetSelectionState(false);
            }
        }

        private void OnSelectNewItem(SelectorItemButton newButton) {
            currentlySelectedButton?.SetSelectionState(false);
            currentlySelectedButton = newButton;
            currentlySelectedIndex = newButton.ItemIndex;
            currentlySelectedButton.SetSelectionState(true);
            OnChangeSelection(itemsData[currentlySelectedIndex]);
        }


        #endregion

        #region Load Behaviour

        /// <summary>
        /// The index is cleared before loading, so page items rebuilt from a pool do not keep a
        /// stale selected state.
        /// </summary>
        protected override void OnLoadItems(int highlightedIndex) {
            //This unsets the currently selected index in case of object pooling
            currentlySelectedIndex = -1;
            base.OnLoadItems(highlightedIndex);
            //Call this method after LoadItems so data can be loaded.
            SetCurrentlySelected(highlightedIndex);
        }

        /// <summary>
        /// Selection state follows the data index, not the button. After a page change it is put
        /// back on whichever button now shows the selected item.
        /// </summary>
        protected override void LoadItemsInPage(MenuItem[] menuItems) {
            var pageElements = menuItems.OfType<SelectorItemButton>().ToArray();
            var pageData = itemsData.Skip(currentStartIndex).Take(pageItemsCount).ToArray();
            if(currentlySelectedButton) {
                currentlySelectedButton.SetSelectionState(false);
                currentlySelectedButton = null;
            }
            for(var i = 0; i < pageElements.Length; i++) {
                var itemExists = i < pageData.Length;
                pageElements[i].gameObject.SetActive(itemExists);
                if(!itemExists)
                    continue;
                //We need to check if the element has been loaded with selected state previously (comes from scrolling)
                var itemIndex = currentStartIndex + i;
                pageElements[i].ItemIndex = itemIndex;
                pageElements[i].SetMenuItemData(pageData[i]);
                if(currentlySelectedIndex != itemIndex) continue;
                currentlySelectedButton = pageElements[i];
                currentlySelectedButton.SetSelectionState(true);
            }
        }
        #endregion

        #region Public API

        public void SetCurrentlySelected(int dataIndex) {
            if(itemsData == null || dataIndex < 0 || dataIndex >= itemsData.Count)
                return;
            //We must detach and set active the object if it is deactivated since coroutines
            //cannot be started from inactive objects
            bool isActiveInHierarchy = gameObject.activeInHierarchy;
            bool originalActiveSelf = gameObject.activeSelf;
            Transform originalParent = transform.parent;
            Vector3 originalPosition = transform.position;
            if(!isActiveInHierarchy) {
                transform.SetParent(null);
                gameObject.SetActive(true);
            }
            //When activating, the new item will be centered regardless of the scrolling position
            StartCoroutine(SettingCurrentlySelected(dataIndex, () => {
                if(!isActiveInHierarchy) {
                    transform.SetParent(originalParent);
                    transform.position = originalPosition;
                    gameObject.SetActive(originalActiveSelf);
                }
            }));
        }

        /// <summary>
        /// An item not in the list gives IndexOf -1, which the int overload ignores.
        /// </summary>
        public void SetCurrentlySelected(IMenuItemData menuItemData) {
            if(itemsData == null) return;
            SetCurrentlySelected(itemsData.IndexOf(menuItemData));
        }

        #endregion
    }
}
