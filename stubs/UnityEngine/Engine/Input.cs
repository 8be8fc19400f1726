// Stand-in for Unity: the legacy Input manager, whose state the host sets, and Cursor.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Tab = 9,
        Escape = 27,
        R = 114,
        RightShift = 303,
        LeftShift = 304
    }

    public enum CursorMode
    {
        Auto
    }

    public static class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }

    // The host sets keys, buttons and the mouse between frames; a press or release reads as
    // down or up during the next frame only (the flags clear when the frame ends).
    public static class Input
    {
        private static readonly HashSet<KeyCode> sHeldKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> sKeysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> sKeysUp = new HashSet<KeyCode>();
        private static readonly HashSet<int> sHeldButtons = new HashSet<int>();
        private static readonly HashSet<int> sButtonsDown = new HashSet<int>();
        private static readonly HashSet<int> sButtonsUp = new HashSet<int>();

        static Input()
        {
            Host.FrameEnded += ClearFrameFlags;
        }

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) { return sHeldKeys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return sKeysDown.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return sButtonsDown.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return sButtonsUp.Contains(button); }

        // Stand-in only: the host's input for the coming frame.
        public static void SetMousePosition(Vector3 position)
        {
            mousePosition = position;
        }

        public static void SetKey(KeyCode key, bool held)
        {
            Change(sHeldKeys, sKeysDown, sKeysUp, key, held);
        }

        public static void SetMouseButton(int button, bool held)
        {
            Change(sHeldButtons, sButtonsDown, sButtonsUp, button, held);
        }

        internal static void ResetState()
        {
            sHeldKeys.Clear();
            sHeldButtons.Clear();
            ClearFrameFlags();
            mousePosition = Vector3.zero;
        }

        private static void Change<T>(HashSet<T> heldSet, HashSet<T> downSet, HashSet<T> upSet, T item, bool held)
        {
            if (held ? heldSet.Add(item) : heldSet.Remove(item))
            {
                (held ? downSet : upSet).Add(item);
            }
        }

        private static void ClearFrameFlags()
        {
            sKeysDown.Clear();
            sKeysUp.Clear();
            sButtonsDown.Clear();
            sButtonsUp.Clear();
        }
    }
}
