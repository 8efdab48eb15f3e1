// Stand-in for Unity's Input, KeyCode, Event and EventType (UnityEngine), written for this game's
// build; not Unity's code. The player loop fills each frame's state from its caller's script.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Input
    {
        internal static Vector3 mouse_position;
        internal static string input_string = "";
        private static readonly bool[] buttons = new bool[3];
        private static readonly bool[] buttons_down = new bool[3];
        private static readonly bool[] buttons_up = new bool[3];
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keys_down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keys_up = new HashSet<KeyCode>();
        private static Vector3 last_mouse_position;
        private static Vector3 mouse_delta;

        public static Vector3 mousePosition
        {
            get { return mouse_position; }
        }

        public static string inputString
        {
            get { return input_string; }
        }

        public static bool GetMouseButton(int button)
        {
            return buttons[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return buttons_down[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return buttons_up[button];
        }

        public static bool GetKey(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys_down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return keys_up.Contains(key);
        }

        public static bool GetKeyDown(string name)
        {
            return GetKeyDown(KeyFromName(name));
        }

        public static bool GetKeyUp(string name)
        {
            return GetKeyUp(KeyFromName(name));
        }

        /// <summary>"a".."z" and the key names ("space", "escape", "return") as Unity takes them.</summary>
        private static KeyCode KeyFromName(string name)
        {
            if (name.Length == 1)
            {
                return (KeyCode)char.ToLowerInvariant(name[0]);
            }
            // Only the names of the KeyCode members below parse, with spaces removed and case
            // ignored, and a numeric string such as "32" also parses. Unity knows many more names,
            // such as "left shift", and does not take numbers.
            return (KeyCode)System.Enum.Parse(typeof(KeyCode), name.Replace(" ", ""), true);
        }

        /// <summary>"Mouse X" and "Mouse Y" answer this frame's mouse movement; other axes rest at 0.</summary>
        public static float GetAxis(string axisName)
        {
            if (axisName == "Mouse X")
            {
                return mouse_delta.x * 0.1f;
            }
            if (axisName == "Mouse Y")
            {
                return mouse_delta.y * 0.1f;
            }
            return 0f;
        }

        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                buttons_down[i] = false;
                buttons_up[i] = false;
            }
            keys_down.Clear();
            keys_up.Clear();
            input_string = "";
            last_mouse_position = mouse_position;
        }

        internal static void EndInput()
        {
            mouse_delta = mouse_position - last_mouse_position;
        }

        internal static void Press(int button, Vector3 position)
        {
            mouse_position = position;
            if (!buttons[button])
            {
                buttons[button] = true;
                buttons_down[button] = true;
            }
        }

        internal static void Release(int button, Vector3 position)
        {
            mouse_position = position;
            if (buttons[button])
            {
                buttons[button] = false;
                buttons_up[button] = true;
            }
        }

        internal static void KeyPress(KeyCode key)
        {
            if (keys.Add(key))
            {
                keys_down.Add(key);
            }
        }

        internal static void KeyRelease(KeyCode key)
        {
            if (keys.Remove(key))
            {
                keys_up.Add(key);
            }
        }

        internal static void Reset()
        {
            BeginFrame();
            for (int i = 0; i < 3; i++)
            {
                buttons[i] = false;
            }
            keys.Clear();
            mouse_position = Vector3.zero;
            mouse_delta = Vector3.zero;
        }
    }

    /// <summary>
    /// Only these keys exist here, with Unity's numbers, while Unity's KeyCode has many more.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        A = 97,
        O = 111,
        F12 = 293,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308
    }

    /// <summary>
    /// These are some of Unity's event types, with Unity's numbers.
    /// </summary>
    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        MouseDrag = 3,
        KeyDown = 4,
        KeyUp = 5,
        Repaint = 7,
        Layout = 8,
        Used = 12
    }

    /// <summary>The GUI event of this frame: a press, a release, a key, or a plain repaint.</summary>
    public sealed class Event
    {
        private static Event current_event = new Event();

        public EventType type = EventType.Repaint;
        public int button;
        public Vector2 mousePosition;

        public static Event current
        {
            get { return current_event; }
        }

        public void Use()
        {
            type = EventType.Used;
        }

        /// <summary>Mouse position in GUI space: pixels from the top left.</summary>
        internal static void BeginFrame()
        {
            Input.EndInput();
            // Only one event is built per frame, and it is MouseDown, MouseUp or Repaint. Unity
            // also sends Layout, drag and key events, and hands OnGUI several events in a frame.
            Event e = new Event();
            e.mousePosition = new Vector2(Input.mouse_position.x, Screen.height - Input.mouse_position.y);
            for (int b = 0; b < 3; b++)
            {
                if (Input.GetMouseButtonDown(b))
                {
                    e.type = EventType.MouseDown;
                    e.button = b;
                    break;
                }
                if (Input.GetMouseButtonUp(b))
                {
                    e.type = EventType.MouseUp;
                    e.button = b;
                }
            }
            current_event = e;
        }
    }
}
