/*
 * Eases this object toward a target point that is offsetPos away from a requested position. The
 * position can be given in world space or as a screen point converted through the main camera.
 * Each LateUpdate covers a deltaTime × lerpSpeed share of the remaining gap until it is within
 * 0.01 units.
 */
using UnityEngine;

namespace PrivaNia
{
    public class HelpCursor : MonoBehaviour
    {
        [SerializeField]
        Vector3 offsetPos = new Vector3(0, 0, 1);
        [SerializeField]
        float lerpSpeed = 2f;

        Vector3 targetPos = Vector3.zero;

        // Start is called before the first frame update
        void Start()
        {
            targetPos = transform.position + offsetPos;
        }

        // Finish all important calculations before moving the character
        void LateUpdate()
        {
            if (Vector3.Distance(transform.position, targetPos) > 0.01f)
            {
                transform.position = Vector3.LerpUnclamped(transform.position, targetPos, Time.deltaTime * lerpSpeed);
            }
        }

        public void MoveToPosition(Vector2 screenPos)
        {
            // The Vector2 becomes a Vector3 with z 0, which is the depth ScreenToWorldPoint uses.
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(screenPos);
            MoveToPosition(worldPos);
        }

        public void MoveToPosition(Vector3 worldPos)
        {
            targetPos = worldPos + offsetPos;
        }
    }
}
