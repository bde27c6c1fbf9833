/*
 * Each frame copies target's x and/or y world coordinate onto this object, as the two flags
 * select. Unselected axes and z keep this object's own values.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage.Tutorial
{
    public class TutorialMaskHolePositionerRelativeToBalloon : MonoBehaviour
    {
        [SerializeField] private Transform target;
        [SerializeField] bool moveInXAxis;
        [SerializeField] bool moveInYAxis;

        private void Update()
        {
            float x = moveInXAxis ? target.position.x : transform.position.x;
            float y = moveInYAxis ? target.position.y : transform.position.y;

            transform.position = new Vector3(x, y, transform.position.z);
        }
    }
}
