// Stand-in for the Unity engine: Input (mouse, touches, keys, axes) fed by the host, with Touch, TouchPhase and KeyCode.
//
// Host setters: Input.SetMousePosition(Vector3), Input.SetMouseButton(int button, bool down), Input.SetMouseScroll(float),
// Input.SetKey(KeyCode, bool down), Input.SetTouches(params Touch[]).
// "Down"/"Up" states hold for the next frame only; after each frame, Began/Moved touches become Stationary and
// Ended/Canceled ones are dropped, scroll and mouse deltas return to zero.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Input state as the host set it for the current frame.</summary>
    public static class Input
    {
        static Vector3 mouse, lastMouse;
        static readonly bool[] buttons = new bool[3], lastButtons = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
        static Touch[] touchList = new Touch[0];
        static float scroll;

        public static bool simulateMouseWithTouches { get; set; }
        public static Vector3 mousePosition => mouse;
        public static int touchCount => touchList.Length;
        public static Touch[] touches => (Touch[])touchList.Clone();

        public static void SetMousePosition(Vector3 position)
        {
            mouse = position;
        }

        public static void SetMouseButton(int button, bool down)
        {
            buttons[button] = down;
        }

        public static void SetMouseScroll(float delta)
        {
            scroll = delta;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                keys.Add(key);
            }
            else
            {
                keys.Remove(key);
            }
        }

        public static void SetTouches(params Touch[] current)
        {
            touchList = current;
        }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchList.Length)
            {
                throw new System.ArgumentException("Index out of bounds.");
            }
            return touchList[index];
        }

        public static bool GetMouseButton(int button) => buttons[button];
        public static bool GetMouseButtonDown(int button) => buttons[button] && !lastButtons[button];
        public static bool GetMouseButtonUp(int button) => !buttons[button] && lastButtons[button];
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !lastKeys.Contains(key);

        /// <summary>Mouse X/Y: the mouse movement since last frame times 0.1; Mouse ScrollWheel: the scroll delta times 0.1.</summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X":
                    return (mouse.x - lastMouse.x) * 0.1f;
                case "Mouse Y":
                    return (mouse.y - lastMouse.y) * 0.1f;
                case "Mouse ScrollWheel":
                    return scroll * 0.1f;
                default:
                    return 0f;
            }
        }

        internal static void EndFrame()
        {
            lastMouse = mouse;
            buttons.CopyTo(lastButtons, 0);
            lastKeys.Clear();
            lastKeys.UnionWith(keys);
            scroll = 0f;
            var next = new List<Touch>();
            foreach (Touch t in touchList)
            {
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    continue;
                }
                Touch n = t;
                n.phase = TouchPhase.Stationary;
                n.deltaPosition = Vector2.zero;
                next.Add(n);
            }
            touchList = next.ToArray();
        }

        internal static void Reset()
        {
            mouse = lastMouse = Vector3.zero;
            System.Array.Clear(buttons, 0, 3);
            System.Array.Clear(lastButtons, 0, 3);
            keys.Clear();
            lastKeys.Clear();
            touchList = new Touch[0];
            scroll = 0f;
            simulateMouseWithTouches = true;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32
    }
}
