/*
 * Slides the current page out sideways by its own world width while the following page slides in
 * from the opposite side by its width, ending where the current page started. StartDisplacing is a
 * coroutine that the owning MonoBehaviour must run. It stores both pages and the callback,
 * computes the four positions, and lerps each frame. At the end it snaps to the end positions,
 * hides the outgoing page and calls back. ForceStop performs that same ending immediately.
 */
using System.Collections;
using System;
using UnityEngine;

namespace PrivaNia
{
    [System.Serializable]
    public class PageTransitioner
    {
        [Header("Settings")]
        [SerializeField, Range(0.1f, 1f)] private float displacePageDuration = 0.2f;
        [SerializeField] private bool invertDisplacementDirection = false;

        private RectTransform currentPage;
        private RectTransform followingPage;
        private Action onEndDisplacement;

        private Vector3 currentPageOrigin;
        private Vector3 currentPageDestination;

        private Vector3 followingPageOrigin;
        private Vector3 followingPageDestination;

        private void SetPageDisplacementPositions(Vector3 currentPagePos, Vector3 currentPageDelta, Vector3 followingPageDelta, bool advance)
        {
            currentPageOrigin = currentPagePos;
            followingPageDestination = currentPagePos;

            // Advancing, or going back with the direction inverted, moves the current page toward
            // negative x and brings the following page in from positive x. With the current page
            // at x = 0 and both pages 800 wide, the current page goes to -800 while the following
            // page moves from 800 to 0.
            if ((advance && !invertDisplacementDirection) || (!advance && invertDisplacementDirection))
            {
                currentPageDestination = currentPagePos - currentPageDelta;
                followingPageOrigin = currentPagePos + followingPageDelta;
            }
            else
            {
                currentPageDestination = currentPagePos + currentPageDelta;
                followingPageOrigin = currentPagePos - followingPageDelta;
            }
        }

        private void StartDisplacement()
        {
            // The incoming page is placed off to the side before it is activated, so it doesn't
            // appear at its previous position.
            followingPage.position = followingPageOrigin;
            followingPage.gameObject.SetActive(true);
        }

        private void EndDisplacement()
        {
            currentPage.position = currentPageDestination;
            followingPage.position = followingPageDestination;

            currentPage.gameObject.SetActive(false);

            onEndDisplacement?.Invoke();
        }
        
        private void ResetValues()
        {
            currentPage = null;
            followingPage = null;
            onEndDisplacement = null;

            currentPageOrigin = Vector3.zero;
            currentPageDestination = Vector3.zero;

            followingPageDestination = Vector3.zero;
            followingPageDestination = Vector3.zero;
        }

        public IEnumerator StartDisplacing(RectTransform currentPage, RectTransform followingPage, bool advance, Action onEndDisplacement = null)
        {
            this.currentPage = currentPage;
            this.followingPage = followingPage;
            this.onEndDisplacement = onEndDisplacement;

            Rect currentPageWorldRect = CustomRectTransformUtility.GetWorldRect(currentPage);
            Rect followingPageWorldRect = CustomRectTransformUtility.GetWorldRect(followingPage);

            Vector3 currentPageDelta = new Vector3(currentPageWorldRect.width, 0, 0);
            Vector3 followingPageDelta = new Vector3(followingPageWorldRect.width, 0, 0);

            SetPageDisplacementPositions(currentPage.position, currentPageDelta, followingPageDelta, advance);
            StartDisplacement();

            float timer = 0f;
            // lerpValue stays below 1 inside the loop, so EndDisplacement is what puts both pages
            // exactly on their destinations.
            while (timer < displacePageDuration)
            {
                float lerpValue = timer / displacePageDuration;

                currentPage.position = Vector3.Lerp(currentPageOrigin, currentPageDestination, lerpValue);
                followingPage.position = Vector3.Lerp(followingPageOrigin, followingPageDestination, lerpValue);

                timer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            EndDisplacement();
            ResetValues();
        }

        public void ForceStop()
        {
            EndDisplacement();
            ResetValues();
        }
    }
}
