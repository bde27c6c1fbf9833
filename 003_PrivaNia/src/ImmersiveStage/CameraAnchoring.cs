/*
 * Keeps the camera's x between two limits taken from anchor sprites and mirrors the position on a
 * mini-map slider. SetAnchors stores the candidate anchors and records the initial limits;
 * AnchorCamera then clamps on each call. Each limit places the camera's edge on the outer edge of
 * the chosen anchor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.ImmersiveStage
{
    public class CameraAnchoring : MonoBehaviour
    {
        [SerializeField]
        private Slider miniMap = null;

        private SpriteRenderer[] rightAnchors;
        private SpriteRenderer[] leftAnchors;

        private float leftAnchorPpu;
        private float rightAnchorPpu;

        private float cameraHalfWidth;

        private SpriteRenderer leftAnchor;
        private SpriteRenderer rightAnchor;

        public float MinInitialCameraPosition { get; private set; }

        public float MaxInitialCameraPosition { get; private set; }

        /// <summary>
        /// Half the visible world width of an orthographic camera: orthographicSize 5 on a
        /// 1920×1080 screen gives 5 × 1920 / 1080 ≈ 8.89. Until Start runs this is 0.
        /// </summary>
        private void Start()
        {
            // Calculate the horizontal camera boundaries
            cameraHalfWidth = Camera.main.orthographicSize * Screen.width / Screen.height;
        }

        public void AnchorCamera()
        {
            if (leftAnchors == null || rightAnchors == null) return;

            leftAnchor = GetLeftAnchor();
            rightAnchor = GetRightAnchor();

            // Sprite width in world units is rect.width / pixelsPerUnit. A left anchor at x = -10,
            // 400 px wide at 100 ppu, has its outer edge at -12; adding 8.89 keeps the camera
            // centre at or above -3.11.
            float leftLimit = leftAnchor.transform.position.x - (leftAnchor.sprite.rect.width / leftAnchorPpu / 2) + cameraHalfWidth;
            float rightLimit = rightAnchor.transform.position.x + (rightAnchor.sprite.rect.width / rightAnchorPpu / 2) - cameraHalfWidth;

            // Apply position restrictions
            if (transform.position.x < leftLimit)
                transform.position = new Vector3(leftLimit, transform.position.y, transform.position.z);
            if (transform.position.x > rightLimit)
                transform.position = new Vector3(rightLimit, transform.position.y, transform.position.z);

            //Force slider value to remain consistent with camera position.
            float sliderValue = Mathf.InverseLerp(leftLimit, rightLimit, transform.position.x);
            miniMap.value = sliderValue;
        }

        public float GetCameraMinPos()
        {
            leftAnchor = GetLeftAnchor();
            float leftLimit = leftAnchor.transform.position.x - (leftAnchor.sprite.rect.width / leftAnchorPpu / 2) + cameraHalfWidth;
            return leftLimit;
        }

        public float GetCameraMaxPos()
        {
            rightAnchor = GetRightAnchor();
            float rightLimit = rightAnchor.transform.position.x + (rightAnchor.sprite.rect.width / rightAnchorPpu / 2) - cameraHalfWidth;
            return rightLimit;
        }

        /// <summary>
        /// Picks the left anchor furthest right, so the tightest left boundary wins, and caches its
        /// pixelsPerUnit, which the limit formulas read afterwards.
        /// </summary>
        private SpriteRenderer GetLeftAnchor()
        {
            SpriteRenderer leftAnchor = null;

            if (leftAnchors != null)
            {
                leftAnchor = leftAnchors[0];

                for (int i = 1; i < leftAnchors.Length; i++)
                {
                    if (leftAnchors[i].transform.position.x > leftAnchor.transform.position.x)
                        leftAnchor = leftAnchors[i];
                }

                leftAnchorPpu = leftAnchor.sprite.pixelsPerUnit;
            }

            return leftAnchor;
        }

        /// <summary>
        /// Mirror of GetLeftAnchor: the right anchor with the smallest x wins.
        /// </summary>
        private SpriteRenderer GetRightAnchor()
        {
            SpriteRenderer rightAnchor = null;

            if (rightAnchors != null)
            {
                rightAnchor = rightAnchors[0];

                for (int i = 1; i < rightAnchors.Length; i++)
                {
                    if (rightAnchors[i].transform.position.x < rightAnchor.transform.position.x)
                        rightAnchor = rightAnchors[i];
                }

                rightAnchorPpu = rightAnchor.sprite.pixelsPerUnit;
            }


            return rightAnchor;
        }

        public void SetAnchors(SpriteRenderer[] leftAnchors, SpriteRenderer[] rightAnchors)
        {
            this.leftAnchors = leftAnchors;
            this.rightAnchors = rightAnchors;

            MinInitialCameraPosition = GetCameraMinPos();
            MaxInitialCameraPosition = GetCameraMaxPos();
        }
    }
}
