// Stand-in for UnityEngine.Input and KeyCode. There are no devices: the host presses and releases
// keys (mouse buttons are keys too, Mouse0 and up), moves the mouse and turns its wheel. As in Unity,
// what happened between two frames is seen during the whole next frame: a key pressed before frame
// N reads GetKeyDown during frame N only, and GetKey until it is released.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Space = 32,
        A = 97,
        D = 100,
        Escape = 27,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        Keypad5 = 261,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323,
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressedSinceFrame = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> releasedSinceFrame = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> downThisFrame = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> upThisFrame = new HashSet<KeyCode>();
        private static Vector2 scrollSinceFrame;

        static Input()
        {
            Host.InputUpdating += NextFrame;
            Host.Resetting += () =>
            {
                held.Clear();
                pressedSinceFrame.Clear();
                releasedSinceFrame.Clear();
                downThisFrame.Clear();
                upThisFrame.Clear();
                scrollSinceFrame = Vector2.zero;
                mouseScrollDelta = Vector2.zero;
                mousePosition = Vector3.zero;
            };
        }

        /// <summary>The host's part: the key goes down; GetKeyDown is true in the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            if (held.Add(key)) pressedSinceFrame.Add(key);
        }

        /// <summary>The host's part: the key goes up; GetKeyUp is true in the next frame.</summary>
        public static void ReleaseKey(KeyCode key)
        {
            if (held.Remove(key)) releasedSinceFrame.Add(key);
        }

        /// <summary>The host's part: a press and release between two frames; the next frame sees both.</summary>
        public static void TapKey(KeyCode key)
        {
            PressKey(key);
            ReleaseKey(key);
        }

        /// <summary>The host's part: turns the mouse wheel; mouseScrollDelta shows it during the next frame.</summary>
        public static void Scroll(Vector2 delta) => scrollSinceFrame += delta;

        private static void NextFrame()
        {
            downThisFrame.Clear();
            upThisFrame.Clear();
            downThisFrame.UnionWith(pressedSinceFrame);
            upThisFrame.UnionWith(releasedSinceFrame);
            pressedSinceFrame.Clear();
            releasedSinceFrame.Clear();
            mouseScrollDelta = scrollSinceFrame;
            scrollSinceFrame = Vector2.zero;
        }

        /// <summary>In pixels from the bottom left of the screen; set by the host.</summary>
        public static Vector3 mousePosition { get; set; }

        public static Vector2 mouseScrollDelta { get; private set; }

        public static bool GetKey(KeyCode key) => held.Contains(key) && !pressedSinceFrame.Contains(key) || upThisFrame.Contains(key) && downThisFrame.Contains(key);

        public static bool GetKeyDown(KeyCode key) => downThisFrame.Contains(key);

        public static bool GetKeyUp(KeyCode key) => upThisFrame.Contains(key);

        /// <summary>Horizontal follows the arrow keys (and A/D) at once, without smoothing.</summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return Direction(KeyCode.RightArrow, KeyCode.D) - Direction(KeyCode.LeftArrow, KeyCode.A);
                default: throw new System.ArgumentException($"Input Axis {axisName} is not setup.");
            }
        }

        private static float Direction(KeyCode arrow, KeyCode letter) => GetKey(arrow) || GetKey(letter) ? 1f : 0f;
    }
}
