/*
 * Shows a configured cursor texture while the pointer is over this object, and restores the system
 * default on exit and at start. Unity's event system calls the enter and exit handlers, and both
 * paths read the same serialized asset.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Fentetor.MouseCursor
{
    public class MouseCursorChanger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private MouseCursorData cursor;

        void Start()
        {
            // -------------------------------------
            // Make the default windows cursor apply
            // -------------------------------------
            this.DisableCustomCursor();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            EnableCustomCursor();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            DisableCustomCursor();
        }

        private void EnableCustomCursor()
        {
            Cursor.SetCursor(cursor.texture, cursor.hotSpot, cursor.mode);
        }

        /// <summary>
        /// A null texture restores the default cursor, but the mode is still read from the asset,
        /// so the asset must be assigned even for the reset.
        /// </summary>
        private void DisableCustomCursor()
        {
            // -----------------------
            // Reset to default cursor
            // -----------------------
            Cursor.SetCursor(null, Vector2.zero, cursor.mode);
        }
    }
}
