// Stand-in for Unity's Input (touches, the mouse simulated from the first touch as on Android,
// keys) and for the IMGUI button: both are fed by the player through Host.SetInput/ClickGui.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public float deltaTime;
        public TouchPhase phase;
        // deltaPosition and deltaTime are filled in by the engine from the previous frame's touch.
        public Touch(int fingerId, Vector2 position, TouchPhase phase)
        {
            this.fingerId = fingerId; this.position = position; this.phase = phase;
            deltaPosition = Vector2.zero; deltaTime = 0;
        }
    }

    public static class Input
    {
        static Touch[] next = new Touch[0], cur = new Touch[0];
        static Vector3 nextMouse, mouse;
        static bool nextDown, down, wasDown;
        static KeyCode[] nextKeys = new KeyCode[0];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), prevKeys = new HashSet<KeyCode>();

        internal static void Set(Touch[] touches, Vector3 mousePos, bool mouseDown, KeyCode[] keysDown)
        {
            next = touches == null ? new Touch[0] : (Touch[])touches.Clone();
            nextMouse = mousePos; nextDown = mouseDown; nextKeys = keysDown ?? new KeyCode[0];
        }

        // Input set by the player applies to one frame; a frame without it has nothing pressed.
        internal static void BeginFrame()
        {
            var prev = cur;
            cur = next;
            for (int i = 0; i < cur.Length; i++)
            {
                cur[i].deltaTime = Time.deltaTime;
                if (cur[i].phase != TouchPhase.Began)
                    foreach (var p in prev) if (p.fingerId == cur[i].fingerId) cur[i].deltaPosition = cur[i].position - p.position;
            }
            wasDown = down;
            mouse = nextMouse; down = nextDown;
            if (cur.Length > 0)
            {
                mouse = cur[0].position;
                down |= cur[0].phase != TouchPhase.Ended && cur[0].phase != TouchPhase.Canceled;
            }
            nextMouse = mouse;
            prevKeys.Clear(); prevKeys.UnionWith(keys);
            keys.Clear(); keys.UnionWith(nextKeys);
            next = new Touch[0]; nextDown = false; nextKeys = new KeyCode[0];
        }

        public static int touchCount => cur.Length;
        public static Touch[] touches => (Touch[])cur.Clone();
        public static Touch GetTouch(int i) => cur[i];
        public static Vector3 mousePosition => mouse;
        public static bool GetMouseButton(int b) => b == 0 && down;
        public static bool GetMouseButtonDown(int b) => b == 0 && down && !wasDown;
        public static bool GetMouseButtonUp(int b) => b == 0 && !down && wasDown;
        public static bool GetKey(KeyCode k) => keys.Contains(k);
        public static bool GetKeyDown(KeyCode k) => keys.Contains(k) && !prevKeys.Contains(k);
    }

    public static class GUI
    {
        internal static readonly List<string> pending = new List<string>();
        static readonly List<string> clicks = new List<string>();
        internal static void BeginFrame() { clicks.Clear(); clicks.AddRange(pending); pending.Clear(); }
        // True in the frame in which the player clicked a button of this text.
        public static bool Button(Rect r, string text) => clicks.Contains(text);
    }
}
