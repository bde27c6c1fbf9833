/*
 * A menu item that can be highlighted by animating its layout width, its icon scale and,
 * optionally, its CanvasGroup alpha toward stored targets; it can also show or hide a preview
 * panel. StartHighlighting stores the targets and runs the Highlighting coroutine. For a duration
 * of zero or less it applies the targets at once instead. A new call cuts a running highlight
 * short.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia
{
    [RequireComponent(typeof(LayoutElement))]
    public class PreviewElement : MenuItem
    {
        [Header("UI References")]
        [SerializeField] private GameObject previewPanel = null;
        [SerializeField] private CanvasGroup canvasGroup = null;

        /// <summary>
        /// Reads the icon's live scale, so during an animation it returns the interpolated value.
        /// </summary>
        public Vector3 PreviewLocalScale{ get { return itemIcon.transform.localScale; } }

        private Coroutine highlighting;
        private LayoutElement layoutElement;

        private Vector3 targetPreviewScale;
        private float targetWidth;
        /// <summary>
        /// A negative value, the default -1, leaves the alpha unchanged.
        /// </summary>
        private float targetAlpha;

        private void Awake()
        {
            layoutElement = GetComponent<LayoutElement>();
        }

        /// <summary>
        /// Animates from the current values, which for a highlight started mid-animation are the
        /// targets of the one it stopped.
        /// </summary>
        private IEnumerator Highlighting(float duration)
        {
            Vector3 currentPreviewScale = itemIcon.transform.localScale;
            // The start width is the rect's actual width, but the animation drives
            // LayoutElement.preferredWidth rather than the size itself.
            float currentWidth = (transform as RectTransform).sizeDelta.x;
            float currentAlpha = canvasGroup ? canvasGroup.alpha : 1f;

            float timer = 0f;
            while (timer < duration)
            {
                float t = timer / duration;

                layoutElement.preferredWidth = Mathf.Lerp(currentWidth, targetWidth, t);
                itemIcon.transform.localScale = Vector3.Slerp(currentPreviewScale, targetPreviewScale, t);

                if (canvasGroup && targetAlpha >= 0f)
                    canvasGroup.alpha = Mathf.Lerp(currentAlpha, targetAlpha, t);

                timer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            // t never reaches 1 inside the loop, so the exact targets are applied here.
            SetTargetHighlightValues();
            highlighting = null;
        }

        private void StopHighlighting()
        {
            if (highlighting != null)
            {
                StopCoroutine(highlighting);
                SetTargetHighlightValues();
                highlighting = null;
            }
        }
        
        /// <summary>
        /// This is the shared end step for a finished, interrupted or zero-length highlight.
        /// </summary>
        private void SetTargetHighlightValues()
        {
            layoutElement.preferredWidth = targetWidth;
            itemIcon.transform.localScale = targetPreviewScale;

            if (canvasGroup && targetAlpha >= 0f) canvasGroup.alpha = targetAlpha;
        }

        public void SetPreviewActive(bool activate)
        {
            previewPanel.SetActive(activate);
        }

        /// <summary>
        /// An interrupted highlight is stopped before the new targets are stored, so it snaps to its
        /// own targets and the new highlight animates from there.
        /// </summary>
        public void StartHighlighting(float targetWidth, float targetScaleFactor, float duration, float targetAlpha = -1f)
        {
            StopHighlighting();

            this.targetWidth = targetWidth;
            this.targetPreviewScale= Vector3.one * targetScaleFactor;
            this.targetAlpha = targetAlpha;

            if (duration > 0) highlighting = StartCoroutine(Highlighting(duration));
            else SetTargetHighlightValues();
        }
    }
}
