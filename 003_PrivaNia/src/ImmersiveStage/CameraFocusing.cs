/*
 * Slides the camera horizontally to a requested x at a fixed step per frame and runs an optional
 * callback on arrival. Starting a new focus stops the running one, whose callback then never runs.
 */
using System.Collections;
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    [RequireComponent(typeof(Camera))]
    public class CameraFocusing : MonoBehaviour
    {
        [SerializeField, Range(0.1f, 2f)] private float maxDistanceDeltaForFocus = 0.25f;


        private Coroutine focusing;

        private Vector3 targetPosition;


        private IEnumerator Focusing(System.Action onFinish = null)
        {
            // Steps maxDistanceDeltaForFocus per frame regardless of frame time, then snaps once
            // within about 0.32 units (squared 0.1). From x 0 to 2 at 0.25, seven steps reach
            // 1.75, then it snaps to 2.
            while ((transform.position - targetPosition).sqrMagnitude > 0.1f)
            {
                transform.position = Vector3.MoveTowards(transform.position, targetPosition, maxDistanceDeltaForFocus);
                yield return new WaitForEndOfFrame();
            }

            transform.position = targetPosition;

            onFinish?.Invoke();

            focusing = null;
        }


        private void StopFocusing()
        {
            if (focusing != null)
            {
                StopCoroutine(focusing);
                focusing = null;
            }
        }

        public void StartFocusing(float horizontalPosition, System.Action onFinish = null)
        {
            StopFocusing();

            targetPosition = new Vector3(horizontalPosition, transform.position.y, transform.position.z);

            focusing = StartCoroutine(Focusing(onFinish));
        }
    }
}
