/*
 * Each LateUpdate copies a target transform's rotation onto this object. It does so only while the
 * target's right axis lies strictly between MinAngle and MaxAngle degrees from the parent
 * CharacterBody's down axis, measured around that body's forward axis. Outside that range, the
 * last copied rotation stays.
 */
using UnityEngine;

namespace PrivaNia
{
    public class BoneFollowRotation : MonoBehaviour
    {
        public Transform TargetTransform { get { return targetTransform; } set { targetTransform = value; } }
        public float MinAngle { get { return minAngle; } set { minAngle = value; } }
        public float MaxAngle { get { return maxAngle; } set { maxAngle = value; } }

        Transform originTransformReference = null;

        [SerializeField]
        Transform targetTransform = null;
        [SerializeField]
        float minAngle = 0f;
        [SerializeField]
        float maxAngle = 90f;

        float angle = 0f;

        // Start is called before the first frame update
        void Start()
        {
            // Needs a CharacterBody on this object or on a parent; without one, this line throws.
            originTransformReference = GetComponentInParent<CharacterBody>().transform;
        }

        void LateUpdate()
        {
            angle = Vector3.SignedAngle(-originTransformReference.up, targetTransform.right, originTransformReference.forward);
            if (minAngle < angle && angle < maxAngle)
                transform.rotation = targetTransform.rotation;
        }
    }
}
