/*
 * Each frame fits this UI rectangle over the screen-space footprint of the first Collider2D under
 * target. The footprint is projected with the main camera and converted from pixels to canvas
 * units through the root canvas scale.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage.Tutorial
{
    public class TutorialMaskHoleResizerCol : MonoBehaviour
    {
        [SerializeField] private Transform target;

        private Collider2D targetCollider = null;
        private RectTransform rectTransform = null;
        private Camera cam = null;
        RectTransform canvasRectTransform;

        private void Awake()
        {
            cam = Camera.main;
            rectTransform = transform as RectTransform;
            var canvases = GetComponentsInParent<Canvas>(); //Select the last canvas as the "group root" canvas, get its RectTransform
            Canvas lastCanvas = canvases[canvases.Length - 1];
            canvasRectTransform = lastCanvas.GetComponent<RectTransform>();
        }

        private void Update()
        {
            //Spriteless colliders need to be children to the character
            targetCollider = target.GetComponentInChildren<Collider2D>();
            // The collider is looked up again every frame, so the hole follows whichever collider
            // the target holds now and stays still while there is none.
            if (rectTransform && targetCollider)
            {
                rectTransform.position = RectTransformUtility.WorldToScreenPoint(cam, targetCollider.transform.position);
                var min = RectTransformUtility.WorldToScreenPoint(cam, targetCollider.bounds.min);
                var max = RectTransformUtility.WorldToScreenPoint(cam, targetCollider.bounds.max);
                var size = max - min;
                // Dividing by the canvas scale turns pixels into canvas units, so a 300×150 pixel
                // span at scale 1.5 gives 200×100.
                if (canvasRectTransform.localScale.x > 0)
                    rectTransform.sizeDelta = size / canvasRectTransform.localScale.x;
            }
        }
    }
}
