using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PrivaNia
{
    /// <summary>
    /// Elements previewer can navigate displaying the previewed element on the
    /// center of the screen and other elements previews on its sides. The number of
    /// previews on each side is given by the previous and next preview elements set in the inspector.
    /// </summary>
	public class ElementPreviewerMenu : ItemsMenu {
        [Header("Previewer UI References")] [SerializeField]
        private RectTransform elementsContainer = null;
        [SerializeField] private PreviewElement mainPreviewElement = null;
        [SerializeField] private PreviewElement[] previousPreviewElements = null;
        [SerializeField] private PreviewElement[] nextPreviewElements = null;
        [Header("Previewer Settings")] [SerializeField] [Range(0f, 1f)]
        private float displacementDuration = 0.2f;
        [SerializeField] private bool changeElementsAlpha = true;
        private PreviewElement extraPreviousElement;
        private PreviewElement extraNextElement;
        private Coroutine elementsDisplacing;
        private Vector3 targetElementsContainerPosition;
        private float mainPreviewWidth;
        private float secondaryPreviewWidth;
        private float mainPreviewScaleFactor;
        private List<float> secondaryPreviewsScaleFactors;
        private int currentPreviewIndex;

        public float DisplacementDuration {
            get => displacementDuration;
            set => displacementDuration = value;
        }

        #region MonoBehaviour Functions

        /// <summary>
        /// Caches the inspector-set widths and scales once, because highlighting later animates the
        /// elements away from them and ResetElements needs the originals to go back to. Requires at
        /// least one previous preview element with a LayoutElement.
        /// </summary>
        private void Awake() {
            //We record the original size
            mainPreviewWidth = mainPreviewElement.GetComponent<LayoutElement>().preferredWidth;
            // Only the first previous element's width is read, so every secondary preview is
            // assumed to share one width.
            secondaryPreviewWidth = previousPreviewElements[0].GetComponent<LayoutElement>().preferredWidth;
            mainPreviewScaleFactor = mainPreviewElement.PreviewLocalScale.x;
            secondaryPreviewsScaleFactors = new List<float>(previousPreviewElements.Length);
            // Scale factors are taken from the previous side only and reused for the next side,
            // indexed from the element nearest the centre outwards.
            for(var i = 0; i < previousPreviewElements.Length; i++)
                secondaryPreviewsScaleFactors.Add(previousPreviewElements[i].PreviewLocalScale.x);
            //We create the extra elements for advanced positions
            extraPreviousElement = CreateExtraElement(previousPreviewElements);
            // Must run after mainPreviewWidth is set, because CreateExtraElement sizes the clone
            // with it.
            extraNextElement = CreateExtraElement(nextPreviewElements);
            //Before we can displace the elements container, we must fix its size as if
            //it contains the three main elements plus the expected number of secondary ones
            var containerWidth = mainPreviewWidth * 3 + secondaryPreviewWidth * (
                previousPreviewElements.Length + nextPreviewElements.Length);
            // Example: main width 200, secondary width 100, two previews per side gives 200*3 +
            // 100*4 = 1000.
            elementsContainer.sizeDelta = new Vector2(
                containerWidth, elementsContainer.sizeDelta.y
            );
        }

        #endregion
        #region Initialization

        /// <summary>
        /// Clones the first (innermost) secondary preview so the clone matches its look, then
        /// places it at the outer end of that side of the container.
        /// </summary>
        private PreviewElement CreateExtraElement(PreviewElement[] secondaryPreviews) {
            //We create an extra element and remove its functionality. This element won't be
            //enabled unless displacement happens (and therefore won't be a duplicate)
            var extraElement = Instantiate(
                secondaryPreviews[0].gameObject, elementsContainer
            ).GetComponent<PreviewElement>();
            // The extra element starts at main width, so that when it grows into the centre slot
            // during an incoming move the layout keeps its total width.
            extraElement.GetComponent<LayoutElement>().preferredWidth = mainPreviewWidth;
            extraElement.SetPreviewActive(false);
            //If the extra element belongs to previous previews, it will be the first sibling.
            //Otherwise it will be the last (as next preview elements)
            if(secondaryPreviews == previousPreviewElements)
                extraElement.transform.SetAsFirstSibling();
            else
                extraElement.transform.SetAsLastSibling();
            return extraElement;
        }

        #endregion
        #region Transition Behaviour

        /// <summary>
        /// Lerps the container from its current world position to the target over
        /// displacementDuration seconds, then snaps to the target so a final frame that falls short
        /// of t = 1 leaves no gap.
        /// </summary>
        private IEnumerator ElementsDisplacing(Vector3 targetPosition, Action onFinish) {
            var currentPosition = elementsContainer.position;
            var timer = 0f;
            // Stored in a field so the final snap uses the same target the loop was heading for.
            targetElementsContainerPosition = targetPosition;
            // With a duration of zero or less the loop never runs and the container jumps straight
            // to the target.
            while(timer < displacementDuration) {
                elementsContainer.position = Vector3.Lerp(
                    currentPosition, targetPosition, timer / displacementDuration
                );
                timer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            elementsContainer.transform.position = targetElementsContainerPosition;
            // Cleared before onFinish so StopDisplacing, if called from the callback, does not
            // stop a coroutine that has already finished.
            elementsDisplacing = null;
            onFinish?.Invoke();
        }

        private enum DisplacementType {
            Incoming,
            Outgoing,
            NoDisplacement
        }

        /// <summary>
        /// Sliding towards the first previous element moves the next side's first element into the
        /// centre slot when advancing; the reverse happens when going back.
        /// </summary>
        private void StartDisplacing(bool advance) {
            var targetPosition = advance ? previousPreviewElements[0].transform.position : nextPreviewElements[0].transform.position;
            elementsDisplacing = StartCoroutine(
                ElementsDisplacing(targetPosition, FinishDisplacement)
            );
        }

        /// <summary>
        /// FinishDisplacement is called by hand here because a stopped coroutine never reaches its
        /// own onFinish.
        /// </summary>
        private void StopDisplacing() {
            //If a transition was already happening, we stop it and we must fix the positions manually
            if(elementsDisplacing != null) {
                StopCoroutine(elementsDisplacing);
                FinishDisplacement();
                elementsDisplacing = null;
            }
        }

        /// <summary>
        /// A zero duration applies the resting sizes, scales and alphas at once, with the main
        /// element at full opacity.
        /// </summary>
        private void ResetElements() {
            mainPreviewElement.StartHighlighting(
                mainPreviewWidth, mainPreviewScaleFactor, 0f, 1f
            );
            SetSecondaryElementsHighlight(
                previousPreviewElements, secondaryPreviewsScaleFactors, 0f, DisplacementType.NoDisplacement
            );
            SetSecondaryElementsHighlight(
                nextPreviewElements, secondaryPreviewsScaleFactors, 0f, DisplacementType.NoDisplacement
            );
        }

        /// <summary>
        /// The container is put back at local zero while the data shifts by one slot, so a slide
        /// plus reload looks like a single continuous move.
        /// </summary>
        private void FinishDisplacement() {
            elementsContainer.transform.localPosition = Vector3.zero;
            //Load the previews after attaching the container again on its original position. This
            //allows middle/extra previews to load the correct position of their parents.
            ResetElements();
            LoadAllPreviews();
        }

        #endregion
        #region Highlight Behaviour

        /// <summary>
        /// Each of the secondary preview elements will change their size depending on the
        /// target displacement. Also, if changeElementsAlpha is set to true, they will
        /// change their opacity following a curve (Elements placed closer to the main element
        /// will have the highest opacity, elements placed on the edge of the previewer will be
        /// the most transparent element). The extra element is highlighted too when there is
        /// no displacement or the elements are incoming.
        /// </summary>
        /// <param name="previews"></param>
        /// <param name="scales"></param>
        /// <param name="duration"></param>
        /// <param name="displacement"></param>
        private void SetSecondaryElementsHighlight(PreviewElement[] previews, List<float> scales, float duration, DisplacementType displacement) {
            // The offset shifts each element one slot on the alpha curve: -1 for elements moving
            // towards the centre, +1 for those moving away.
            var offset = 0;
            if(displacement != DisplacementType.NoDisplacement)
                offset = displacement == DisplacementType.Incoming ? -1 : 1;
            for(var i = 0; i < previews.Length; i++) {
                // Example with three previews and no offset: alphas 2/3, 1/3 and 0 from inner to
                // outer. -1 is passed when alpha changes are disabled.
                var targetAlpha = changeElementsAlpha ? 1 - (i + 1 + offset) / (float)previews.Length : -1;
                //If we are changing highlight from opposite sides we need to use different size for the extra element
                var targetSize = displacement == DisplacementType.Incoming && i == 0 ? mainPreviewWidth : secondaryPreviewWidth;
                previews[i].StartHighlighting(targetSize, scales[i], duration, targetAlpha);
            }
            //Checking extra element (Only if not displacing or incoming displacing)
            if(displacement == DisplacementType.Incoming || displacement == DisplacementType.NoDisplacement) {
                // The extra element shrinks to secondary width as it enters from the edge; at rest
                // it keeps main width and stays at alpha 0.
                var extraElementSize = displacement == DisplacementType.Incoming ? secondaryPreviewWidth : mainPreviewWidth;
                if(previews == previousPreviewElements)
                    extraPreviousElement.StartHighlighting(extraElementSize, 1, duration, 0);
                else
                    extraNextElement.StartHighlighting(extraElementSize, 1, duration, 0);
            }
        }

        #endregion
        #region Load Behaviour

        /// <summary>
        /// Index 0 of the result is the slot next to the main preview. Slots with no data are null
        /// so that LoadPreviews hides them.
        /// </summary>
        private IMenuItemData[] GetSecondaryPreviewsData(int count, bool forward) {
            //If we move forward, we use preview elements with indices above the main preview index.
            //If we move backwards, we follow the inverted order
            var resultData = new IMenuItemData[count];
            for(var i = 0; i < count; i++) {
                var dataIndex = forward ? currentPreviewIndex + i + 1 : currentPreviewIndex - i - 1;
                //If the loop option is not set, we need to ensure a null value gets into unused previews
                if(!Loop) {
                    // Without looping, any index outside the data gives null instead of wrapping.
                    resultData[i] = dataIndex >= 0 && dataIndex < itemsData.Count ? itemsData[dataIndex] : null;
                    continue;
                }
                //If the loop option is set, we need to keep loading previews from beginning (or back)
                //We clamp at last preview as the edge for placing the resting previews (e.g. configured
                //preview elements = 3 and amount of data elements = 3 implies no circularity in loading
                if(itemsData.Count - (i + 1) <= 0)
                    dataIndex = -1;
                else if(dataIndex >= itemsData.Count)
                    dataIndex = dataIndex % itemsData.Count;
                else if(dataIndex < 0)
                    dataIndex = itemsData.Count - Mathf.Abs(dataIndex);
                // Example with 5 items, current index 0, going backwards: dataIndex -1 becomes 4
                // and -2 becomes 3.
                resultData[i] = dataIndex >= 0 ? itemsData[dataIndex] : null;
            }
            return resultData;
        }

        private void LoadPreviews(PreviewElement[] previewElements, IMenuItemData[] previewsData) {
            for(int i = 0; i < previewElements.Length; i++) {
                // A null array, as passed when there is no data, hides every element in the group.
                bool previewExists = previewsData != null && previewsData[i] != null;
                previewElements[i].SetPreviewActive(previewExists);
                if(previewExists)
                    previewElements[i].SetMenuItemData(previewsData[i]);
            }
        }

        private void LoadAllPreviews() {
            if(itemsData == null)
                return;
            var containsData = itemsData.Count > 0;
            IMenuItemData mainPreviewData = null;
            IMenuItemData[] previousPreviewsData = null, nextPreviewsData = null;
            if(containsData) {
                // Assumes currentPreviewIndex is within range whenever there is data.
                mainPreviewData = itemsData[currentPreviewIndex];
                previousPreviewsData = GetSecondaryPreviewsData(previousPreviewElements.Length, false);
                nextPreviewsData = GetSecondaryPreviewsData(nextPreviewElements.Length, true);
            }
            //If no data is loaded, the previews will be set non-active
            LoadPreviews(new PreviewElement[] {mainPreviewElement}, new[] {mainPreviewData});
            LoadPreviews(previousPreviewElements, previousPreviewsData);
            LoadPreviews(nextPreviewElements, nextPreviewsData);
            if(containsData)
                OnChangeSelection(itemsData[currentPreviewIndex]);
        }

        #endregion
        #region Events

        protected override bool IsInLastPosition() {
            return currentPreviewIndex == itemsData.Count - 1;
        }

        protected override bool IsInFirstPosition() {
            return currentPreviewIndex == 0;
        }

        /// <summary>
        /// Scale lists are shifted by one slot. Incoming elements take the scale of the slot nearer
        /// the centre, with the main scale for the innermost. Outgoing elements take the next scale
        /// outward, with the last scale repeated at the edge.
        /// </summary>
        protected override void MoveMenu(bool advance) {
            //A click may happen while menu is still displacing. In this case we need
            //to stop the transition and fix the settings before doing any changes
            StopDisplacing();
            PreviewElement[] moveInPreviews, moveOutPreviews;
            //For individual previews we need lists to offset all the sizes (flow instead of spotlight)
            var moveInScales = new List<float>(secondaryPreviewsScaleFactors);
            var moveOutScales = new List<float>(secondaryPreviewsScaleFactors);
            moveOutScales.RemoveAt(0);
            moveOutScales.Add(moveInScales[moveInScales.Count - 1]);
            moveInScales.Insert(0, mainPreviewScaleFactor);
            moveInScales.RemoveAt(moveInScales.Count - 1);
            if(advance) {
                // Wraps to the other end whether or not Loop is set. Blocking navigation at the
                // ends is left to the navigation buttons.
                currentPreviewIndex = !IsInLastPosition() ? currentPreviewIndex + 1 : 0;
                moveInPreviews = nextPreviewElements;
                moveOutPreviews = previousPreviewElements;
            } else {
                currentPreviewIndex = !IsInFirstPosition() ? currentPreviewIndex - 1 : itemsData.Count - 1;
                moveInPreviews = previousPreviewElements;
                moveOutPreviews = nextPreviewElements;
            }
            //All the elements must behave the same way as a transition, so we set the duration at the
            //end to avoid moving/scaling immediately
            var targetAlpha = changeElementsAlpha
                ? 1 - 1f / moveOutPreviews.Length : -1;
            // The main element shrinks to the first secondary slot's size and alpha over the same
            // duration as the slide, so it arrives as a secondary preview.
            mainPreviewElement.StartHighlighting(secondaryPreviewWidth, secondaryPreviewsScaleFactors[0], displacementDuration, targetAlpha);
            SetSecondaryElementsHighlight(moveInPreviews, moveInScales, displacementDuration, DisplacementType.Incoming);
            SetSecondaryElementsHighlight(moveOutPreviews, moveOutScales, displacementDuration, DisplacementType.Outgoing);
            //Elements displacement
            StartDisplacing(advance);
        }

        protected override void OnLoadItems(int highlightedIndex) {
            if (highlightedIndex >= 0)  {
                // An index past the end is clamped to the last item; an empty list keeps 0.
                currentPreviewIndex = Mathf.Max(0, Mathf.Min(highlightedIndex, itemsData.Count - 1));
            } else {
                currentPreviewIndex = 0;
            }
            SetNavigationButtonActive(
                nextButton, Loop || currentPreviewIndex < itemsData.Count - 1
            );
            SetNavigationButtonActive(
                previousButton, Loop || currentPreviewIndex > 0
            );
            ResetElements();
            LoadAllPreviews();
        }

        /// <summary>
        /// Returns null until both preview arrays are assigned.
        /// </summary>
        public override MenuItem[] GetMenuItems() {
            MenuItem[] menuItems = null;
            if(previousPreviewElements != null && nextPreviewElements != null)
                menuItems = previousPreviewElements.Concat(nextPreviewElements).Concat(
                    new MenuItem[] {mainPreviewElement}).ToArray();
            return menuItems;
        }

        #endregion

        #region Public API

        public void MoveSelection(bool forward = true) {
            if(forward)
                OnMoveForward();
            else
                OnMoveBackwards();
        }
        #endregion
    }
}
