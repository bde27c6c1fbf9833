/*
 * UI knob that stays over one limb joint on screen and, while pressed, drags that limb's IK target
 * with the pointer. Pressing it also tells the sprite selector that control started and makes this
 * knob's LimbControl the only active one. SetLimbs also hands the target to the rotation and UI
 * controls.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivaNia.ImmersiveStage
{
    public class IkKnob : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private Camera cam;
        public SpriteSelector spriteSelector;
        public Transform limbToPosition;
        public Transform limbToControl;
        public LimbRotationControl limbRotationControl;
        public LimbUIControl limbUIControl;
        public LimbsControlToggle limbsControlToggle;
        private bool dragging = false;
        private Vector3 offset;
        private LimbControl limbControl;

        private void Awake()
        {
            limbControl = GetComponent<LimbControl>();
        }

        void Start()
        {
            limbControl.Deactivate();
            cam = Camera.main;
        }

        void Update()
        {
            // The knob follows limbToPosition every frame, dragged or not, so it keeps up with the
            // joint as the IK moves it.
            transform.position = cam.WorldToScreenPoint(limbToPosition.position);
            if (dragging)
            {
                limbToControl.position = cam.ScreenToWorldPoint(Input.mousePosition) + offset;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // After the negation, offset is the limb position minus the press point, so the limb
            // keeps its distance from the pointer instead of jumping to it. Example: limb at (2,
            // 1) and press at (2.5, 1) give offset (-0.5, 0); moving the pointer to (3, 1) puts
            // the limb at (2.5, 1). The z difference is kept as well.
            offset = cam.ScreenToWorldPoint(eventData.position) - limbToControl.position;
            offset *= -1f;
            spriteSelector.StartedControlling();
            // All four controls, this one included, are deactivated first and then this one is
            // activated, so the order of these two calls matters.
            limbsControlToggle.DeactivateOthers();
            limbControl.Activate();
            dragging = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            dragging = false;
        }

        public void SetLimbs(Transform limbToPosition, Transform limbToControl)
        {
            this.limbToPosition = limbToPosition;
            this.limbToControl = limbToControl;
            limbRotationControl.LimbToControl = limbToControl;
            limbUIControl.LimbToControl = limbToControl;
        }
    }
}
