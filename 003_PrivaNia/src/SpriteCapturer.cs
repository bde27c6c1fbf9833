using System;
using UnityEngine;

namespace PrivaNia
{
    /// <summary>
    /// The camera stays disabled and is enabled for one render per capture; OnPostRender reads that
    /// frame and disables it again.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class SpriteCapturer : MonoBehaviour
    {
        #region Variables

        private Camera captureCamera = null;
        private Texture2D captureTexture = null;

        private Rect targetRect;
        private Vector2 targetPivot;

        private Action<Sprite> onSpriteCaptured = null;

        #endregion

        #region MonoBehaviour Callbacks

        private void Awake()
        {
            // Get the camera component
            captureCamera = GetComponent<Camera>();

        }

        /// <summary>
        /// Depth one below the main camera makes it render first, so the main camera's output is
        /// drawn over it.
        /// </summary>
        private void Start()
        {
            // Disable the camera
            captureCamera.enabled = false;

            // Set the depth one unit behind the main camera
            captureCamera.depth = Camera.main.depth - 1f;
        }

        /// <summary>
        /// Runs only while the camera is enabled, which CaptureSprite sets after preparing
        /// targetRect, captureTexture and the callback.
        /// </summary>
        private void OnPostRender()
        {
            Sprite capturedSprite = null;

            // Read the pixels in the target rect
            captureTexture.ReadPixels(targetRect, 0, 0);
            // Apply uploads the read pixels so the sprite shows them and not a blank texture.
            captureTexture.Apply();

            // Create the sprite
            capturedSprite = Sprite.Create(captureTexture, new Rect(0, 0, targetRect.width, targetRect.height), targetPivot);

            // Disable the camera
            captureCamera.enabled = false;

            // Notify the sprite was captured
            onSpriteCaptured?.Invoke(capturedSprite);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Capture the area of the rect transform, rendered from the given layer, as a sprite
        /// </summary>
        public void CaptureSprite(RectTransform rectTransform, int layer, Action<Sprite> onSpriteCaptured, CaptureOptions? captureOptions = null)
        {
            // If something is already capturing
            if (captureCamera.enabled)
            {
                // An enabled camera marks a capture in progress; the new request is dropped and
                // its callback never runs.
                Debug.Log("Cannot capture another sprite now because a previous capture is in progress.", gameObject);
                return;
            }

            // Getting the canvas component
            Canvas targetCanvas = rectTransform.GetComponentInParent<Canvas>();

            // Ensure the provided rect transform belongs to a canvas
            if (targetCanvas != null)
            {
                // Get the screen space rect of the target
                targetRect = CustomRectTransformUtility.GetScreenSpaceOverlayRect(rectTransform);

                // Border offsets
                int xBorderOffset;
                int yBorderOffset;

                // Apply the options if there are
                if (captureOptions != null)
                {
                    // Cache the canvas scale factor
                    float scaleFactor = targetCanvas.scaleFactor;

                    // Padding is in canvas units and is scaled to screen pixels; example: padding
                    // 10 at scale factor 2 adds 20 pixels.
                    float paddingLeft = captureOptions.Value.paddingLeft * scaleFactor;
                    float paddingRight = captureOptions.Value.paddingRight * scaleFactor;
                    float paddingTop = captureOptions.Value.paddingTop * scaleFactor;
                    float paddingBottom = captureOptions.Value.paddingBottom * scaleFactor;

                    // Calculate the border offsets
                    xBorderOffset = Mathf.CeilToInt(paddingLeft + paddingRight);
                    // Example: top 2.5 and bottom 2.5 at scale 1 give a yBorderOffset of 5.
                    yBorderOffset = Mathf.CeilToInt(paddingTop + paddingBottom);

                    // Move the area origin by the left and bottom padding
                    targetRect.position = new Vector2(targetRect.position.x - paddingLeft, targetRect.position.y - paddingBottom);

                    // Update the pivot
                    targetPivot = captureOptions.Value.pivot;
                }
                else
                {
                    // Border's won't be resized
                    xBorderOffset = 0;
                    yBorderOffset = 0;

                    // Set the default pivot
                    targetPivot = new Vector2(0.5f, 0.5f);
                }

                // Round up the values to avoid any clipped pixels and apply the padding
                targetRect.width = Mathf.Ceil(targetRect.width) + xBorderOffset;
                // Example: width 100.2 with an x offset of 4 becomes 105 pixels.
                targetRect.height = Mathf.Ceil(targetRect.height) + yBorderOffset;

                // Create the texture
                captureTexture = new Texture2D((int)targetRect.width, (int)targetRect.height, TextureFormat.RGBA32, false);

                // Stored only here, so a later capture replaces the previous callback.
                this.onSpriteCaptured = onSpriteCaptured;

                // Set the camera layer to render
                captureCamera.cullingMask = 1 << layer;

                // Enable the camera
                captureCamera.enabled = true;
            }
            else
            {
                // Without a parent canvas the callback is never invoked.
                Debug.Log("Cannot capture sprites from an object that is not inside a canvas.", gameObject);
            }
        }
        #endregion
    }
}
