using UnityEngine;

namespace PrivaNia
{
    /// <summary>
    /// Rectangles around UI elements and world-space corners, in the space each caller needs.
    /// </summary>
    public static class CustomRectTransformUtility
    {
        /// <summary>
        /// The rectangle around world-space corners seen by a camera, in the local space of a
        /// canvas rendered by that camera.
        /// </summary>
        public static Rect GetScreenSpaceCameraRect(Vector3[] worldCorners, RectTransform canvasRectTransform, Camera camera)
        {
            Vector2[] canvasCorners = new Vector2[worldCorners.Length];
            for (int i = 0; i < worldCorners.Length; i++)
            {
                Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(camera, worldCorners[i]);
                RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRectTransform, screenPoint, camera, out canvasCorners[i]);
            }

            return GetBoundingRect(canvasCorners);
        }

        /// <summary>
        /// The rectangle around an element of a screen space overlay canvas, in screen pixels.
        /// </summary>
        public static Rect GetScreenSpaceOverlayRect(RectTransform rectTransform)
        {
            Vector3[] worldCorners = new Vector3[4];
            rectTransform.GetWorldCorners(worldCorners);

            Vector2[] screenCorners = new Vector2[4];
            for (int i = 0; i < worldCorners.Length; i++)
                screenCorners[i] = RectTransformUtility.WorldToScreenPoint(null, worldCorners[i]);

            return GetBoundingRect(screenCorners);
        }

        /// <summary>
        /// The rectangle around an element, in world space.
        /// </summary>
        public static Rect GetWorldRect(RectTransform rectTransform)
        {
            Vector3[] worldCorners = new Vector3[4];
            rectTransform.GetWorldCorners(worldCorners);

            Vector2[] corners = new Vector2[4];
            for (int i = 0; i < worldCorners.Length; i++)
                corners[i] = worldCorners[i];

            return GetBoundingRect(corners);
        }

        private static Rect GetBoundingRect(Vector2[] corners)
        {
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (Vector2 corner in corners)
            {
                minX = Mathf.Min(minX, corner.x);
                minY = Mathf.Min(minY, corner.y);
                maxX = Mathf.Max(maxX, corner.x);
                maxY = Mathf.Max(maxY, corner.y);
            }

            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }
    }
}
