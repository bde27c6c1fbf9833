/*
 * Rotates the controlled limb around its own position to follow the pointer during a rotation
 * gesture from the linked LimbRotationControl. Awake wires the gesture: on start, the limb's
 * current z angle is stored as the offset and the sprite selector is notified; each dragged frame
 * calls Rotate; on end, the offset goes back to zero. OnDestroy removes the event subscriptions.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    public class LimbUIControl : MonoBehaviour
    {
        [SerializeField] private Transform limbToControl = null;
        [SerializeField] private LimbRotationControl rotationControl = null;
        [SerializeField] private SpriteSelector spriteSelector = null;

        private float offsetRotation;

        public Transform LimbToControl { set => limbToControl = value; }

        private void Awake()
        {
            rotationControl.SubscribeToPointerDrag(Rotate);
            offsetRotation = 0f;
            rotationControl.OnRotateStart += SetOffsetRotation;
            rotationControl.OnRotateStart += spriteSelector.StartedControlling;
            rotationControl.OnRotateEnd += ResetOffsetRotation;
        }

        private void OnDestroy()
        {
            rotationControl.OnRotateStart -= SetOffsetRotation;
            rotationControl.OnRotateStart -= spriteSelector.StartedControlling;
            rotationControl.OnRotateEnd -= ResetOffsetRotation;
        }

        private void Rotate(Vector3 startRotPos)
        {
            ApplyRotation(startRotPos, offsetRotation);
        }

        private void SetOffsetRotation()
        {
            offsetRotation = limbToControl.transform.eulerAngles.z;
        }

        private void ResetOffsetRotation()
        {
            offsetRotation = 0f;
        }

        /// <summary>
        /// The signed angle from the press point to the current pointer, both measured around the
        /// limb's world position, is added to the angle stored at press. Because the press point
        /// stays fixed, the angle is the total turn since the press and nothing adds up between
        /// frames. Example: a limb at 30 degrees and a pointer swept 45 degrees counter-clockwise
        /// give 75.
        /// </summary>
        public void ApplyRotation(Vector3 startRotPos, float offset)
        {
            float angle = Vector2.SignedAngle(
            (Vector2)Camera.main.ScreenToWorldPoint(startRotPos) - (Vector2)limbToControl.transform.position,
            (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition) - (Vector2)limbToControl.transform.position);
            limbToControl.transform.eulerAngles = new Vector3(0f, 0f, offset + angle);
        }
    }
}
