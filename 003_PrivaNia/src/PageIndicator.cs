/*
 * Shows which page of a paged view is current, either as a row of bullets or as current and total
 * page text. As a serializable field class it relies on its owner to call SetUpIndicator whenever
 * the page count changes and UpdateCurrentPage on each page change. UpdateCurrentPage depends on
 * the index stored by the previous call.
 */
using UnityEngine;
using TMPro;

namespace PrivaNia
{
    [System.Serializable]
    public class PageIndicator
    {
        [Header("UI References")]
        [SerializeField] private GameObject bulletsPanel = null;
        [SerializeField] private GameObject textPanel = null;
        [SerializeField] private BulletIcon[] pageBullets = null;

        [SerializeField] private TMP_Text currentPageText = null;
        [SerializeField] private TMP_Text totalPagesText = null;

        [Header("Settings")]
        [SerializeField] private PageIndicatorType preferedIndicatorType = PageIndicatorType.Bullet;
        [SerializeField] private bool hideIndicatorOnSinglePage = true;

        [System.Serializable]
        private struct BulletIcon
        {
            public GameObject icon;
            public GameObject fill;
        }

        private enum PageIndicatorType { Bullet, Text, None };
        private PageIndicatorType pageIndicatorTypeInUse;
        private int currentPageIndex;

        public void SetUpIndicator(int totalPages)
        {
            currentPageIndex = 0;
            bulletsPanel.SetActive(false);
            textPanel.SetActive(false);

            // Nothing is shown when the preferred type is None, or for a single page while
            // hideIndicatorOnSinglePage is on. In that case both panels stay hidden and later
            // updates do nothing.
            if (preferedIndicatorType != PageIndicatorType.None && (totalPages > 1 || !hideIndicatorOnSinglePage))
            {
                // Bullets fall back to text when there are too few of them: with 5 bullets and 7
                // pages, the text panel shows 1 and 7.
                if (preferedIndicatorType == PageIndicatorType.Bullet && pageBullets.Length >= totalPages)
                {
                    pageIndicatorTypeInUse = PageIndicatorType.Bullet;
                    bulletsPanel.SetActive(true);
                    for (int i = 0; i < pageBullets.Length; i++)
                    {
                        pageBullets[i].icon.SetActive(i < totalPages);
                        pageBullets[i].fill.SetActive(i == currentPageIndex);
                    }
                }
                else
                {
                    pageIndicatorTypeInUse = PageIndicatorType.Text;
                    textPanel.SetActive(true);
                    currentPageText.text = (currentPageIndex + 1).ToString();
                    totalPagesText.text = totalPages.ToString();
                }
            }
            else
                pageIndicatorTypeInUse = PageIndicatorType.None;
        }

        /// <summary>
        /// There is no range check here. newPageIndex must lie within the pages that were set up,
        /// and in bullet mode within pageBullets. The text shows the index plus one.
        /// </summary>
        public void UpdateCurrentPage(int newPageIndex)
        {
            switch (pageIndicatorTypeInUse)
            {
                case PageIndicatorType.Bullet:
                    pageBullets[currentPageIndex].fill.SetActive(false);
                    pageBullets[newPageIndex].fill.SetActive(true);
                    break;
                case PageIndicatorType.Text:
                    currentPageText.text = (newPageIndex + 1).ToString();
                    break;
                default: break;
            }

            currentPageIndex = newPageIndex;
        }
    }
}
