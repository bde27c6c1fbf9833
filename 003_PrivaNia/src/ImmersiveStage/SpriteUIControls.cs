/*
 * Drives a screen overlay of handles for one SpriteTransformer at a time: corner handles resize
 * it, a drag area moves it, and two more controls flip and rotate it. Awake finds each handle's
 * RectTransform and wires the handlers, skipping resize or move wiring when their flags are set.
 * Pointer-down on the corner, rotation and flip controls also notifies the SpriteSelector. Each
 * drag handler forwards to the target and then re-places the handles at once, and Update re-places
 * them every frame while a target is set. Start hides the overlay, and EnableControls shows it for
 * a target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.ImmersiveStage
{
    public class SpriteUIControls : MonoBehaviour
    {
        /// <summary>
        /// Raised after every drag step that moved the target; it only fires when movement is
        /// enabled.
        /// </summary>
        public event System.Action OnMoved;
        /// <summary>
        /// Forwarded from the move control's end-of-drag event, which is only subscribed when
        /// movement is enabled.
        /// </summary>
        public event System.Action OnMovementStopped;
        
        /// <summary>
        /// Read only in Awake; changing either flag later does not rewire the controls.
        /// </summary>
        [SerializeField]
        private bool disableMovement = false;
        
        [SerializeField]
        private bool disableScaling = false;
        
        [SerializeField]
        private SpriteResizeControl topRightControl = null;
        
        [SerializeField]
        private SpriteResizeControl topLeftControl = null;
        
        [SerializeField]
        private SpriteResizeControl bottomRightControl = null;
        
        [SerializeField]
        private SpriteResizeControl bottomLeftControl = null;
        
        [SerializeField]
        private SpriteFlipControl flipControl = null;
        
        /// <summary>
        /// Screen-space offset from the top-right corner; when the control is pushed below the box,
        /// its y and z are negated.
        /// </summary>
        [SerializeField]
        private Vector3 flipControlOffset = Vector3.zero;
        
        [SerializeField]
        private SpriteRotationControl rotationControl = null;
        
        [SerializeField]
        private Vector3 rotationControlOffset = Vector3.zero;
        
        [SerializeField]
        private SpriteMoveControl moveControl = null;
        
        [SerializeField]
        private Image selectionOutline = null;

        [SerializeField]
        private SpriteSelector spriteSelector = null;

        /// <summary>
        /// Every handler uses this target without a null check, so the controls need a target
        /// before they are used.
        /// </summary>
        private SpriteTransformer spriteToControl = null;

        private RectTransform topRightRectTransform = null;
        private RectTransform topLeftRectTransform = null;
        private RectTransform bottomRightRectTransform = null;
        private RectTransform bottomLeftRectTransform = null;
        private RectTransform rotationControlRectTransform = null;
        private RectTransform flipControlRectTransform = null;

        /// <summary>
        /// The target's z angle when a rotation drag began; ApplyRotation aims for this angle plus
        /// the drag sweep.
        /// </summary>
        private float offsetRotation;
        /// <summary>
        /// Target position minus the grab point, so the spot under the cursor stays under it while
        /// dragging.
        /// </summary>
        private Vector3 offsetMovement;
        /// <summary>
        /// Box centre captured at rotation start and held for the whole drag, because the box
        /// changes as the object turns.
        /// </summary>
        private Vector3 rotationPivot;

        private void Awake()
        {
            topRightRectTransform = topRightControl.gameObject.GetComponent<RectTransform>();
            topLeftRectTransform = topLeftControl.gameObject.GetComponent<RectTransform>();
            bottomRightRectTransform = bottomRightControl.gameObject.GetComponent<RectTransform>();
            bottomLeftRectTransform = bottomLeftControl.gameObject.GetComponent<RectTransform>();
            rotationControlRectTransform = rotationControl.gameObject.GetComponent<RectTransform>();
            flipControlRectTransform = flipControl.gameObject.GetComponent<RectTransform>();

            if (!disableScaling)
            {
                topRightControl.SubscribeToPointerDrag(ResizeTopRight);
                topLeftControl.SubscribeToPointerDrag(ResizeTopLeft);
                bottomRightControl.SubscribeToPointerDrag(ResizeBottomRight);
                bottomLeftControl.SubscribeToPointerDrag(ResizeBottomLeft);
            }

            if (!disableMovement)
            {
                moveControl.SubscribeToPointerDrag(Move);
                moveControl.OnMoveEnd += OnStopMoving;
            }

            flipControl.SubscribeToPointerClick(Flip);
            rotationControl.SubscribeToPointerDrag(Rotate);

            // The move control does not notify the selector on pointer down; only these six
            // controls do.
            topRightControl.SubscribeToPointerDown(spriteSelector.StartedControlling);
            topLeftControl.SubscribeToPointerDown(spriteSelector.StartedControlling);
            bottomRightControl.SubscribeToPointerDown(spriteSelector.StartedControlling);
            bottomLeftControl.SubscribeToPointerDown(spriteSelector.StartedControlling);
            rotationControl.SubscribeToPointerDown(spriteSelector.StartedControlling);
            flipControl.SubscribeToPointerDown(spriteSelector.StartedControlling);

            offsetRotation = 0;
            // Rotation start captures both the angle and the pivot; rotation end clears only the
            // angle, so the pivot keeps its last value.
            rotationControl.OnRotateStart += SetOffsetRotation;
            rotationControl.OnRotateStart += SetRotationPivot;
            rotationControl.OnRotateEnd += ResetOffsetRotation;

            offsetMovement = Vector3.zero;
            moveControl.OnMoveStart += SetOffsetMovement;
            moveControl.OnMoveEnd += ResetOffsetMovement;
        }

        private void Start()
        {
            // Start runs once, so from here the overlay stays hidden until EnableControls
            // activates it.
            DisableControls();
        }

        private void Update()
        {
            // Keeps the handles on the target when it changes between drags.
            if(spriteToControl != null) SetControlPositions();
        }

        private void OnDestroy()
        {
            // Detaches the offset and pivot handlers added in Awake.
            rotationControl.OnRotateStart -= SetOffsetRotation;
            rotationControl.OnRotateEnd -= ResetOffsetRotation;
            rotationControl.OnRotateStart -= SetRotationPivot;
            moveControl.OnMoveStart -= SetOffsetMovement;
            moveControl.OnMoveEnd -= ResetOffsetMovement;
        }

        private void SetOffsetRotation()
        {
            offsetRotation = spriteToControl.transform.eulerAngles.z;
        }

        private void SetRotationPivot()
        {
            rotationPivot = spriteToControl.GetCenterWorldPos();
        }

        private void ResetOffsetRotation()
        {
            offsetRotation = 0;
        }
        
        private void SetOffsetMovement()
        {
            offsetMovement = Camera.main.ScreenToWorldPoint(Input.mousePosition) - spriteToControl.transform.position;
            // Subtracting twice the value negates it, which gives position minus cursor. Example:
            // a target at (1,1) grabbed at (3,2) gives (-2,-1), and dragging the cursor to (4,2)
            // moves the target to (2,1).
            offsetMovement -= offsetMovement * 2;
        }

        private void ResetOffsetMovement()
        {
            offsetMovement = Vector3.zero;
        }

        /// <summary>
        /// The target is set before activation so Update has one from its first run.
        /// </summary>
        public void EnableControls(SpriteTransformer spriteToControl)
        {
            this.spriteToControl = spriteToControl;
            gameObject.SetActive(true);
        }

        public void DisableControls()
        {
            if (this.spriteToControl != null)
            {
                spriteToControl = null;
            }

            gameObject.SetActive(false);
        }

        private void ResizeTopRight(Vector3 mouseWorldPosition)
        {
            // The frame is the box size in world units, taken from where SetControlPositions last
            // placed the top-right and bottom-left handles; Resize needs it to turn the cursor
            // distance into a scale.
            Vector3 topRightWorldPos = Camera.main.ScreenToWorldPoint(topRightRectTransform.transform.position);
            Vector3 bottomLeftWorldPos = Camera.main.ScreenToWorldPoint(bottomLeftRectTransform.transform.position);
            var frameSize = topRightWorldPos - bottomLeftWorldPos;

            spriteToControl.Resize(mouseWorldPosition, SpriteControlPosition.TopRight, frameSize.x, frameSize.y);
            SetControlPositions(); //update bounds
        }

        private void ResizeTopLeft(Vector3 mouseWorldPosition)
        {
            // Same as ResizeTopRight except for the corner passed, which picks the edge Resize
            // measures from.
            Vector3 topRightWorldPos = Camera.main.ScreenToWorldPoint(topRightRectTransform.transform.position);
            Vector3 bottomLeftWorldPos = Camera.main.ScreenToWorldPoint(bottomLeftRectTransform.transform.position);
            var frameSize = topRightWorldPos - bottomLeftWorldPos;

            spriteToControl.Resize(mouseWorldPosition, SpriteControlPosition.TopLeft, frameSize.x, frameSize.y);
            SetControlPositions(); //update bounds
        }

        private void ResizeBottomRight(Vector3 mouseWorldPosition)
        {
            Vector3 topRightWorldPos = Camera.main.ScreenToWorldPoint(topRightRectTransform.transform.position);
            Vector3 bottomLeftWorldPos = Camera.main.ScreenToWorldPoint(bottomLeftRectTransform.transform.position);
            var frameSize = topRightWorldPos - bottomLeftWorldPos;

            spriteToControl.Resize(mouseWorldPosition, SpriteControlPosition.BottomRight, frameSize.x, frameSize.y);
            SetControlPositions(); //update bounds
        }

        private void ResizeBottomLeft(Vector3 mouseWorldPosition)
        {
            Vector3 topRightWorldPos = Camera.main.ScreenToWorldPoint(topRightRectTransform.transform.position);
            Vector3 bottomLeftWorldPos = Camera.main.ScreenToWorldPoint(bottomLeftRectTransform.transform.position);
            var frameSize = topRightWorldPos - bottomLeftWorldPos;

            spriteToControl.Resize(mouseWorldPosition, SpriteControlPosition.BottomLeft, frameSize.x, frameSize.y);
            SetControlPositions(); //update bounds
        }

        private void Flip()
        {
            spriteToControl.Flip();
        }

        private void Rotate(Vector3 startRotPos)
        {
            // rotationPivot and offsetRotation were set by OnRotateStart for this drag;
            // startRotPos is the screen point where the drag began.
            spriteToControl.ApplyRotation(rotationPivot, startRotPos, offsetRotation);
            SetControlPositions();
        }

        private void ResetRotation()
        {
            spriteToControl.ResetRotation();
            SetControlPositions(); //update bounds
        }
        
        private void Move(Vector3 mouseWorldPosition)
        {
            // Adding the offset turns the cursor into the pivot position that keeps the grab point
            // under the cursor; Move may still clamp it to the camera view.
            spriteToControl.Move(mouseWorldPosition + offsetMovement);
            SetControlPositions(); //update bounds
            OnMoved?.Invoke();
        }

        private void OnStopMoving()
        {
            OnMovementStopped?.Invoke();
        }

        /// <summary>
        /// Projects the target's world box corners to screen points for the four handles and the
        /// outline centre, then puts the rotation control at the top-left corner and the flip
        /// control at the top-right corner, each plus its offset.
        /// </summary>
        private void SetControlPositions()
        {
            topRightRectTransform.position = Camera.main.WorldToScreenPoint(spriteToControl.GetTopRightVertexWorldPos());
            topLeftRectTransform.position = Camera.main.WorldToScreenPoint(spriteToControl.GetTopLeftVertexWorldPos());
            bottomRightRectTransform.position = Camera.main.WorldToScreenPoint(spriteToControl.GetBottomRightVertexWorldPos());
            bottomLeftRectTransform.position = Camera.main.WorldToScreenPoint(spriteToControl.GetBottomLeftVertexWorldPos());

            selectionOutline.rectTransform.position = Camera.main.WorldToScreenPoint(spriteToControl.GetCenterWorldPos());

            // If the control would pass the top of the screen, it moves to the bottom corner on
            // the same side; subtracting (-ox, oy, oz) adds x but negates y and z. Example: a
            // top-left y of 1050 plus a control height of 64 on a 1080 screen is 1114, which is
            // over 1080, so the control goes below.
            if (Camera.main.WorldToScreenPoint(spriteToControl.GetTopLeftVertexWorldPos()).y + rotationControlRectTransform.sizeDelta.y > Screen.height)
            {
                rotationControlRectTransform.position = new Vector3(
                   Camera.main.WorldToScreenPoint(spriteToControl.GetTopLeftVertexWorldPos()).x,
                   Camera.main.WorldToScreenPoint(spriteToControl.GetBottomLeftVertexWorldPos()).y,
                   rotationControlRectTransform.position.z) - new Vector3(-rotationControlOffset.x, rotationControlOffset.y, rotationControlOffset.z);
            }
            else
            {
                rotationControlRectTransform.position = new Vector3(
                   Camera.main.WorldToScreenPoint(spriteToControl.GetTopLeftVertexWorldPos()).x,
                   Camera.main.WorldToScreenPoint(spriteToControl.GetTopLeftVertexWorldPos()).y,
                   rotationControlRectTransform.position.z) + rotationControlOffset;
            }

            // Same rule for the flip control on the right side.
            if (Camera.main.WorldToScreenPoint(spriteToControl.GetTopRightVertexWorldPos()).y + flipControlRectTransform.sizeDelta.y > Screen.height)
            {
                flipControlRectTransform.position = new Vector3(
                   Camera.main.WorldToScreenPoint(spriteToControl.GetTopRightVertexWorldPos()).x,
                   Camera.main.WorldToScreenPoint(spriteToControl.GetBottomRightVertexWorldPos()).y,
                   flipControlRectTransform.position.z) - new Vector3(-flipControlOffset.x, flipControlOffset.y, flipControlOffset.z);
            }
            else
            {
                flipControlRectTransform.position = new Vector3(
                   Camera.main.WorldToScreenPoint(spriteToControl.GetTopRightVertexWorldPos()).x,
                   Camera.main.WorldToScreenPoint(spriteToControl.GetTopRightVertexWorldPos()).y,
                   flipControlRectTransform.position.z) + flipControlOffset;
            }
 
            // Size comes from the handle positions just set, so the outline matches the box the
            // handles mark.
            var width = topRightRectTransform.position.x - topLeftRectTransform.position.x;
            var height = topRightRectTransform.position.y - bottomRightRectTransform.position.y;

            selectionOutline.rectTransform.sizeDelta = new Vector2(width, height);
        }

        public void SetSpriteToControl(SpriteTransformer newSpriteToControl)
        {
            // Switches the target without changing whether the overlay is active, and re-places
            // the handles now instead of waiting for Update.
            spriteToControl = newSpriteToControl;
            SetControlPositions();
        }
    }
}
