/*
 * Each LateUpdate sends the current screen-pixel mouse position, narrowed to a Vector2, through a
 * UnityEvent that can be wired up in the inspector.
 */
using UnityEngine;
using UnityEngine.Events;

namespace PrivaNia
{
    public class MousePosition : MonoBehaviour
    {

        public Vector2Event onMousePos = new Vector2Event();

        #region Methods

        private void LateUpdate()
        {
            // Notifies the mouse position
            onMousePos?.Invoke(Input.mousePosition);
        }
        #endregion
    }

    [System.Serializable]
    public class Vector2Event : UnityEvent<Vector2> { }
}
