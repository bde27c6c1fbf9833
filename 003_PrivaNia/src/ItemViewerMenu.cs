using System.Linq;
using UnityEngine;
using UnityEngine.UI;

///<summary>
///
///The ItemViewerMenu class inherits from ItemsMenu and is responsible for displaying
///items in a navigable way. It manages the state of pages, allowing users to
///move between them and view the items they contain.
///The menu supports configurations on the number of items to display per page and
///can optionally hide or show navigation controls based on the total number of pages.
///For example, it can disable the navigation if there is only one page.
///
///</summary>
namespace PrivaNia {
    public class ItemViewerMenu : ItemsMenu {

        [Header("Selector UI References")] 
        [SerializeField] protected RectTransform currentPageContainer = null;
        protected RectTransform followingPageContainer;
        [Header("Helpers")]
        [SerializeField] private PageTransitioner pageTransitioner = null;
        [SerializeField] private PageIndicator pageIndicator = null;
        
        [Header("Viewer Settings")]
        [SerializeField] private bool hideNavigationOnSinglePage = true; //variable for checking if there is a single page
        
        private Coroutine pagesDisplacing;
        private int currentPageIndex;
        protected MenuItem[] currentPageItems;
        protected MenuItem[] followingPageItems;
        protected int currentStartIndex;
        protected int pageItemsCount;
        protected int totalPages;

        public RectTransform CurrentPageContainer => currentPageContainer;
        public RectTransform FollowingPageContainer => followingPageContainer;

        #region MonoBehaviour Functions

        private void Awake() {
            SetUp();
        }
        #endregion

        #region Initialization

        /// <summary>
        /// The clone is the second page used in transitions, and it starts inactive. It is cloned
        /// before any items are loaded, so both pages have the same item slots.
        /// </summary>
        private void CreateFollowingPage() {
            //Instead of using a template and create it at runtime, we can prepare
            //a prefab containing just one page. Let's do that!
            var followingPageObject = Instantiate(currentPageContainer.gameObject, currentPageContainer.parent);
            followingPageContainer = followingPageObject.transform as RectTransform;
            followingPageObject.SetActive(false);
        }

        #endregion

        #region Transition Behaviour/Checks

        /// <summary>
        /// After a transition the page that slid in becomes the current one. The old current page
        /// is reused for the next move.
        /// </summary>
        private void SwapPages() {
            var tempContainer = currentPageContainer;
            var tempItems = currentPageItems;
            currentPageContainer = followingPageContainer;
            followingPageContainer = tempContainer;
            
            currentPageItems = followingPageItems;
            followingPageItems = tempItems;
        }

        private void MoveIndicesForward() {
            if(!IsInLastPosition()) {
                currentPageIndex ++;
                // Page index and start index move together, so currentStartIndex always equals
                // currentPageIndex * pageItemsCount.
                currentStartIndex += pageItemsCount;
            } else {
                currentPageIndex = 0;
                currentStartIndex = 0;
            }
        }

        private void MoveIndicesBackwards() {
            if(!IsInFirstPosition()) {
                currentPageIndex --;
                currentStartIndex -= pageItemsCount;
            } else {
                currentPageIndex = totalPages - 1;
                currentStartIndex = currentPageIndex * pageItemsCount;
            }
        }

        private void DetermineNavigationAvailability() {
            // The buttons are hidden only when there is one page and hiding is enabled. Otherwise
            // they stay visible and are just disabled at the ends when not looping.
            var navigationAvailable = totalPages > 1 || !hideNavigationOnSinglePage;
            nextButton.gameObject.SetActive(navigationAvailable);
            previousButton.gameObject.SetActive(navigationAvailable);
            if(navigationAvailable) {
                SetNavigationButtonActive(previousButton, Loop || currentPageIndex > 0);
                SetNavigationButtonActive(nextButton, Loop || currentPageIndex < totalPages - 1);
            }
        }
        #endregion
        #region Displacement Behaviour

        private void StartDisplacing(bool advance) {
            var originalPageTransform = currentPageContainer.transform as RectTransform;
            var newPageTransform = followingPageContainer.transform as RectTransform;
            pagesDisplacing = StartCoroutine(
                pageTransitioner.StartDisplacing(
                    originalPageTransform, newPageTransform, advance, 
                    () => {
                        pagesDisplacing = null;
                        SwapPages();   
                    } 
                )
            );
        }

        /// <summary>
        /// ForceStop lets the transitioner settle both pages and run the completion callback, so
        /// SwapPages runs in this case too.
        /// </summary>
        private void StopDisplacing() {
            //We consider two possible cases for stopping displacement early (e.g. clicking when
            //animation has not finished yet
            if(pagesDisplacing != null) {
                StopCoroutine(pagesDisplacing);
                pageTransitioner.ForceStop();
                pagesDisplacing = null;
            }
        }
        #endregion
        #region Events

        protected override bool IsInLastPosition() 
        {
            return currentPageIndex == totalPages - 1;
        }

        protected override bool IsInFirstPosition() 
        {
            return currentPageIndex == 0;
        }

        protected override void OnLoadItems(int highlightedIndex) {
            // Example: 10 items with 4 per page gives 3 pages. No items gives 0 pages.
            totalPages = Mathf.CeilToInt(itemsData.Count / (float)pageItemsCount);
            currentPageIndex = 0;
            currentStartIndex = 0;
            pageIndicator.SetUpIndicator(totalPages);
            LoadItemsInPage(currentPageItems);
            DetermineNavigationAvailability();
        }

        /// <summary>
        /// Indices move before StopDisplacing, so a transition that is cut short is settled against
        /// the new page index.
        /// </summary>
        protected override void MoveMenu(bool advance) {
            //Move page updates all page elements. We need to indented.
            if(advance)
                MoveIndicesForward();
            else
                MoveIndicesBackwards();
            //A click may happen while menu is still displacing. In this case we need
            //to stop the transition and fix the settings before doing any changes
            StopDisplacing();
            //Update page indicator
            pageIndicator.UpdateCurrentPage(currentPageIndex);
            //Before starting the displacement, we fill the new page with updated data
            LoadItemsInPage(followingPageItems);
            //On this point, navigation buttons are already updated. Can start displacing
            StartDisplacing(advance);
        }

        protected void SetUp() {
            CreateFollowingPage();
            currentPageItems = currentPageContainer.GetComponentsInChildren<MenuItem>(true);
            followingPageItems = followingPageContainer.GetComponentsInChildren<MenuItem>(true);
            // The page size is the number of MenuItems under the page template, inactive ones
            // included.
            pageItemsCount = currentPageItems.Length;
        }

        protected virtual void LoadItemsInPage(MenuItem[] items) {
            var itemsInPage = itemsData.Skip(currentStartIndex).Take(pageItemsCount).ToArray();
            for(var i = 0; i < items.Length; i++) {
                var itemExists = i < itemsInPage.Length;
                items[i].gameObject.SetActive(itemExists);
                if(itemExists)
                    items[i].SetMenuItemData(itemsInPage[i]);
            }
        }

        public override MenuItem[] GetMenuItems() {
            MenuItem[] menuItems = null;
            if(currentPageItems != null && followingPageItems != null)
                menuItems = currentPageItems.Concat(followingPageItems).ToArray();
            return menuItems;
        }

        /// <summary>
        /// Jumps without a transition by reloading the current page in place. Out-of-range pages
        /// are ignored.
        /// </summary>
        public void MoveToPage(int pageIndex) {
            if(pageIndex < 0 || pageIndex > totalPages - 1)
                return;
            currentPageIndex = pageIndex;
            currentStartIndex = currentPageIndex * pageItemsCount;
            pageIndicator.UpdateCurrentPage(currentPageIndex);
            LoadItemsInPage(currentPageItems);
            DetermineNavigationAvailability();
        }

        public void GetCurrentPageDisplayRange(out int startIndex, out int count) {
            startIndex = currentStartIndex;
            // Example: 10 items, 4 per page, start 8 gives a count of 2.
            count = Mathf.Min(ItemsDataCount - startIndex, pageItemsCount);
        }
        #endregion
    }
}
