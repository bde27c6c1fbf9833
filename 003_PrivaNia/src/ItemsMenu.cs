using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia
{
    /// <summary>
    /// Base class for a menu to choose from a list of items. Allows the list of items to be
    /// displayed in as many menu buttons as the implementing menu supports.
    /// </summary>
    public abstract class ItemsMenu : MonoBehaviour
    {
        protected List<IMenuItemData> itemsData;

        /// <summary>
        /// Subscribe to this event to receive corresponding callbacks when the user has selected a
        /// new menu item
        /// </summary>
        public event Action<IMenuItemData> OnSelectionChanged;

        /// <summary>
        /// Subscribe to this event to receive corresponding callbacks when the user has navigated
        /// through the menu items
        /// </summary>
        public event Action OnMenuNavigated;

        /// <summary>
        /// Holds the user's currently selected item
        /// </summary>
        public IMenuItemData CurrentSelection { get; private set; }

        /// <summary>
        /// Holds the current selection's index in the list of items contained in this menu
        /// </summary>
        public int CurrentSelectionIndex
        {
            // IndexOf gives -1 when no item matches CurrentSelection, including before any
            // selection is made, and the first match when an item appears more than once.
            get { return itemsData != null ? itemsData.IndexOf(CurrentSelection) : -1; }
        }

        /// <summary>
        /// Holds the number of items contained in this menu
        /// </summary>
        public int ItemsDataCount { get { return itemsData.Count; } }

        /// <summary>
        /// Flag which allows toggling the looping navigation option, which allows the user to go
        /// around and around the menu items. If not looping, the user will not be able to go
        /// further than the first and last menu items.
        /// </summary>
        public bool Loop { get { return loop; } set { loop = value; } }

        [Header("Base UI References")]
        [SerializeField]
        protected Button previousButton = null;

        [SerializeField]
        protected Button nextButton = null;

        [Header("Navigation Settings")]
        [SerializeField]
        private NavigationLimitType navigationLimitType = NavigationLimitType.GrayOut;

        [SerializeField]
        private bool loop = false;

        /// <summary>
        /// Flag which allows preventing navigation in the items menu through the use of the
        /// navigation buttons
        /// </summary>
        private bool isNavigationAvailable = true;

        private void Start()
        {
            SetUpNavigationButtons();
        }

        protected void SetUpNavigationButtons()
        {
            // With nothing loaded at Start, both buttons start off. Listeners are still attached
            // so the buttons work once enabled.
            if (itemsData == null)
            {
                SetNavigationButtonActive(nextButton, false);
                SetNavigationButtonActive(previousButton, false);
            }

            nextButton.onClick.AddListener(OnMoveForward);
            previousButton.onClick.AddListener(OnMoveBackwards);
        }

        /// <summary>
        /// Activate or deactivate a navigation button depending on the <see cref="navigationLimitType"/>
        /// configured.
        /// </summary>
        /// <param name="button">The navigation button that must be made active or inactive</param>
        /// <param name="activate">Whether to activate or deactivate the navigation button</param>
        protected void SetNavigationButtonActive(Button button, bool activate)
        {
            switch (navigationLimitType)
            {
                case NavigationLimitType.GrayOut:
                    button.interactable = activate;
                    break;
                case NavigationLimitType.Deactivate:
                    button.gameObject.SetActive(activate);
                    break;
                // Any other limit type leaves the button unchanged.
                default:
                    break;
            }
        }

        protected void OnMoveForward()
        {
            // First, check if the movement is allowed beyond the last item or this is the last
            // menu item page
            if (!loop && IsInLastPosition())
            {
                // At an end without looping, nothing moves and no navigation event is sent.
                return;
            }

            // The move happens before the second position check, so that check sees the new
            // position. For example, with three items, moving from index 1 to 2 disables "next" in
            // the same click.
            MoveMenu(true);

            // Disable or deactivate the "next" button in case we're going past the last item
            if (!loop && IsInLastPosition())
            {
                SetNavigationButtonActive(nextButton, false);
            }

            // Re-enable the "previous" button in case it was previously disabled / deactivated
            if (isNavigationAvailable && (!previousButton.interactable || !previousButton.gameObject.activeInHierarchy))
            {
                // Either limit type may have turned the button off, so both the interactable flag
                // and the active state are checked. When navigation has been made unavailable, the
                // button stays off.
                SetNavigationButtonActive(previousButton, true);
            }

            // Send callbacks
            OnMenuNavigated?.Invoke();
        }

        protected void OnMoveBackwards()
        {
            // First, check if the movement is allowed before / over the first item or this is the
            // first menu item page
            if (!loop && IsInFirstPosition())
            {
                return;
            }

            MoveMenu(false);

            // Disable or deactivate the "previous" button in case we're going past the first item
            if (!loop && IsInFirstPosition())
            {
                SetNavigationButtonActive(previousButton, false);
            }

            // Re-enable the "next" button in case it was previously disabled / deactivated
            if (isNavigationAvailable && (!nextButton.interactable || !nextButton.gameObject.activeInHierarchy))
            {
                // Mirrors the forward case: either limit type may have turned the button off, and
                // it stays off while navigation is unavailable.
                SetNavigationButtonActive(nextButton, true);
            }

            // Send callbacks
            OnMenuNavigated?.Invoke();
        }

        protected void OnChangeSelection(IMenuItemData newSelection)
        {
            // The selection is stored before the event fires, so listeners reading
            // CurrentSelection see the new value.
            CurrentSelection = newSelection;
            OnSelectionChanged?.Invoke(newSelection);
        }

        /// <summary>
        /// Loads a new list of items to be presented in this menu. The items must be either
        /// themes or characters.
        /// </summary>
        /// <param name="itemsData">List of items whose menu presentation was built by the
        ///                         character creation menu. If the format of the item is valid,
        ///                         then the item is presented in this menu.
        /// </param>
        /// <param name="highlightedIndex">The item in the list of items that should be highlighted
        ///                                when loaded</param>
        public void LoadItems<T>(List<T> itemsData, int highlightedIndex = -1)
            where T : IMenuItemData
        {
            if (itemsData == null)
            {
                // A null list leaves the previously loaded items and the selection untouched.
                Debug.LogWarning("The list of items provided is null", gameObject);
                return;
            }

            // ConvertAll builds a new list, so later changes to the caller's list do not reach
            // this menu.
            this.itemsData = itemsData.ConvertAll(item => (IMenuItemData) item);
            OnLoadItems(highlightedIndex);
        }

        /// <summary>
        /// Allows enabling or disabling the navigation through the menu items through the previous
        /// and next navigation buttons. This was created as a helper method to allow easy
        /// composition with ItemsMenu classes.
        /// </summary>
        /// <param name="makeAvailable">Allow navigation by calling this method with argument
        ///                             'true'. Call with false to disable navigation</param>
        public void SetNavigationAvailable(bool makeAvailable)
        {
            // The flag is set first so that later moves honour it and do not switch the opposite
            // button back on.
            isNavigationAvailable = makeAvailable;
            SetNavigationButtonActive(previousButton, makeAvailable);
            SetNavigationButtonActive(nextButton, makeAvailable);
        }

        /// <summary>
        /// Removes all navigation listeners which were subscribed to the <see cref="OnMenuNavigated"/>
        /// event.
        /// </summary>
        public void RemoveAllNavigationListeners() => OnMenuNavigated = null;

        /// <summary>
        /// Called both before and after MoveMenu, so it must reflect the position MoveMenu leaves
        /// behind.
        /// </summary>
        protected abstract bool IsInFirstPosition();
        protected abstract bool IsInLastPosition();
        protected abstract void OnLoadItems(int highlightedIndex);
        protected abstract void MoveMenu(bool advance);
        public abstract MenuItem[] GetMenuItems();
    }
}
