/*
 * Holds one cursor's texture, hotspot and mode as an editor-created asset for Cursor.SetCursor.
 */
using UnityEngine;

namespace Fentetor.MouseCursor
{
    [CreateAssetMenu(fileName = "Mouse Cursor Data", menuName = "ScriptableObjects/Mouse Cursor Data")]
    public class MouseCursorData : ScriptableObject
    {
        public Texture2D texture;
        public Vector2 hotSpot;
        public CursorMode mode;
    }
}
