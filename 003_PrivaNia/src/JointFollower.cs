/*
 * Each LateUpdate, in edit mode as well, snaps this object onto a joint. It takes the joint's
 * rotation turned a quarter turn about z, and the joint's position plus an offset along this
 * object's own axes.
 */
using UnityEngine;

namespace PrivaNia
{
    [ExecuteInEditMode]
    public class JointFollower : MonoBehaviour
    {
        [SerializeField] private Transform joint = null;
        [SerializeField] private Vector2 offset = default;
        public Transform Joint { get { return joint; } set { joint = value; } }
        public Vector2 Offset { get { return offset; } set { offset = value; } }

        private void LateUpdate()
        {
            UpdateFollower();
        }

        private void UpdateFollower()
        {
            if (!joint)
                return;

            // A positive x scale gives a -90 degree turn and a negative (mirrored) one gives +90.
            // The offset is scaled by lossyScale too, so it mirrors as well.
            float facingSign = transform.lossyScale.x >= 0 ? -1 : 1;
            Vector3 offsetX = transform.right * offset.x * transform.lossyScale.x;
            Vector3 offsetY = transform.up * offset.y * transform.lossyScale.y;
            transform.rotation = joint.rotation * Quaternion.AngleAxis(90 * facingSign, Vector3.forward);
            transform.position = joint.position + offsetX + offsetY;
        }
    }
}
