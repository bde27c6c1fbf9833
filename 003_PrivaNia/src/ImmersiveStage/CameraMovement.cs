/*
 * Moves the camera horizontally from the keyboard axis, horizontal scroll and mouse drag, or in a
 * fixed direction while a dragged character is held near a screen edge, then clamps it through
 * CameraAnchoring every frame. Regular movement and auto-scroll exclude each other: starting
 * auto-scroll disables regular movement, and only EnableCameraMovement turns it back on.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivaNia.ImmersiveStage
{
    public class CameraMovement : MonoBehaviour
    {
        [SerializeField] private CameraAnchoring cameraAnchoring = null;

        [SerializeField] private float cameraMovementSpeed = 0f;

        [SerializeField, Range(0f, 0.25f)] private float autoEdgeScrollTresholdPercentage = 0.1f;

        private Vector3 autoScrollAxis = Vector3.zero;

        private bool isDragging = false;
        private bool isAutoScrolling = false;

        private float lastMouseWorldPosX;

        private bool isRegularMovementEnabled;

        private void Start()
        {
            isRegularMovementEnabled = true;
        }

        private void Update()
        {
            if (isRegularMovementEnabled)
                ProcessRegularMovement();
            else if(isAutoScrolling)
                Displace(autoScrollAxis);

            // Anchoring runs every frame even without movement, so all three kinds of motion stay
            // within the limits and the mini-map stays in step.
            cameraAnchoring.AnchorCamera();
        }

        private void ProcessRegularMovement()
        {
            // Process Keyboard or Scroll movement
            float keyboardAxis = Input.GetAxis("Horizontal") + Input.mouseScrollDelta.x;

            // The sign picks the direction and the magnitude scales the speed, so an axis value of
            // 0.5 moves at half speed.
            if (keyboardAxis != 0)
            {
                Vector3 axis = keyboardAxis > 0 ? Vector3.right : Vector3.left;
                float inputIntensity = Mathf.Abs(keyboardAxis);

                Displace(axis, inputIntensity);
            }

            // Process Mouse Drag movement
            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                // A press over UI never starts a drag; this return comes after the keyboard step,
                // so key movement still applies that frame.
                if (EventSystem.current.IsPointerOverGameObject()) return;

                isDragging = true;
                lastMouseWorldPosX = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
            }
            else if (Input.GetKeyUp(KeyCode.Mouse0))
            {
                isDragging = false;
            }

            if (isDragging)
            {
                float currentMousePositionX = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
                // lastMouseWorldPosX stays fixed during a drag: moving the camera by the delta
                // brings the grabbed world point back under the cursor, so the delta drops to zero
                // once the cursor stops. Moving the cursor 1 world unit left moves the camera 1
                // unit right.
                float mouseDeltaX = lastMouseWorldPosX - currentMousePositionX;

                transform.position = new Vector3(transform.position.x + mouseDeltaX, transform.position.y, transform.position.z);
            }
        }

        private void Displace(Vector3 displacementAxis, float inputIntensity = 1f)
        {
            // Scaled by frame time: with speed 10 at 60 fps, one frame moves about 0.17 units.
            transform.position += displacementAxis * Time.deltaTime * cameraMovementSpeed * inputIntensity;
        }

        private void StartAutoScrollAlongAxis(Vector3 axis)
        {
            autoScrollAxis = axis;
            isAutoScrolling = true;

            DisableCameraMovement();
        }

        private void StopAutoScrolling()
        {
            autoScrollAxis = Vector3.zero;
            isAutoScrolling = false;
        }

        public void EnableCameraMovement()
        {
            isDragging = false;
            isRegularMovementEnabled = true;
            StopAutoScrolling();
        }

        public void DisableCameraMovement()
        {
            isDragging = false;
            isRegularMovementEnabled = false;
        }

        public bool IsEnabled() => isRegularMovementEnabled;

        /// <summary>
        /// Starts or stops edge scrolling while a character is dragged. Zones are a fraction of
        /// screen width: 1920 px at 0.1 gives x ≤ 192 and x ≥ 1728.
        /// </summary>
        public void DetermineAutoScroll(bool isCharacterDragged)
        {
            bool isInLeftAutoScrollZone = false;
            bool isInRightAutoScrollZone = false;

            if (isCharacterDragged)
            {
                float currentMousePositionX = Input.mousePosition.x;

                float autoScrollTresholdSize = Screen.width * autoEdgeScrollTresholdPercentage; 
                float autoScrollTresholdBoundaryLeft = autoScrollTresholdSize;
                float autoScrollTresholdBoundaryRight = Screen.width - autoScrollTresholdSize;

                isInLeftAutoScrollZone = currentMousePositionX <= autoScrollTresholdBoundaryLeft;
                isInRightAutoScrollZone = currentMousePositionX >= autoScrollTresholdBoundaryRight;
            }

            // Direction is fixed when scrolling starts, so moving straight into the other zone
            // keeps the old direction; leaving both zones stops scrolling but leaves regular
            // movement disabled.
            if (isInLeftAutoScrollZone)
            {
                if (!isAutoScrolling)
                    StartAutoScrollAlongAxis(Vector3.left);
            }
            else if (isInRightAutoScrollZone)
            {
                if (!isAutoScrolling)
                    StartAutoScrollAlongAxis(Vector3.right);
            }
            else
            {
                if (isAutoScrolling)
                    StopAutoScrolling();
            }
        }
    }
}
