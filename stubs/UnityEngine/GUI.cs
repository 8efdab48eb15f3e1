// Stand-in for Unity's GUI (UnityEngine), written for this game's build; not Unity's code.
// Immediate-mode controls that draw nothing but answer as Unity's would for this frame's event:
// a control is hit when Event.current is a MouseDown whose position, taken back through
// GUI.matrix, falls in the control's rect moved by the open groups, areas, windows and scroll
// views (and inside each of them). A hit control uses the event, so nothing else takes that
// click. A button or toggle hit so becomes the hot control and answers on the MouseUp over it
// that follows. A control is known by its place in the order of the controls that its script's
// OnGUI, or its window, draws. The player loop calls BeginOnGUI before each script's OnGUI and
// EndOnGUI after the last.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUI
    {
        public delegate void WindowFunction(int id);

        /// <summary>An open group: where its (0,0) lies and the rect it clips to, both in GUI space.</summary>
        private struct Clip
        {
            public Vector2 origin;
            public Rect rect;
        }

        private static readonly List<Clip> clips = new List<Clip>();
        private static GUISkin default_skin;
        private static GUISkin current_skin;
        private static Matrix4x4 gui_matrix = Matrix4x4.identity;
        private static string current_tooltip = "";
        private static string next_control_name = "";
        internal static string focused_control_name = "";
        private static Vector2 press_point = new Vector2(-1f, -1f);
        private static bool slider_dragging;
        private static Rect slider_rect;
        private static Matrix4x4 slider_matrix;
        private static object gui_owner;
        private static int window_id;
        private static int control_id;
        private static bool hot;
        private static int hot_button;
        private static object hot_owner;
        private static int hot_window;
        private static int hot_id;

        public static Color color { get; set; } = Color.white;
        /// <summary>Drawing draws nothing, so the background and content colours are not kept.</summary>
        public static Color backgroundColor { set { } }
        public static Color contentColor { set { } }
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static int depth { get; set; }

        /// <summary>The skin in use; null sets Unity's default skin back. Each OnGUI starts with the default.</summary>
        public static GUISkin skin
        {
            get
            {
                if (current_skin == null)
                {
                    current_skin = DefaultSkin;
                }
                return current_skin;
            }
            set { current_skin = value == null ? DefaultSkin : value; }
        }

        public static Matrix4x4 matrix
        {
            get { return gui_matrix; }
            set { gui_matrix = value; }
        }

        /// <summary>The tooltip of the control under the mouse, drawn so far in this OnGUI.</summary>
        public static string tooltip
        {
            get { return current_tooltip; }
        }

        internal static GUISkin DefaultSkin
        {
            get
            {
                if (default_skin == null)
                {
                    default_skin = new GUISkin();
                }
                return default_skin;
            }
        }

        // ---- the player loop's side ----

        /// <summary>Resets the GUI state as Unity does before each script's OnGUI.</summary>
        internal static void BeginOnGUI(object owner)
        {
            gui_owner = owner;
            window_id = -1;
            control_id = 0;
            gui_matrix = Matrix4x4.identity;
            color = Color.white;
            enabled = true;
            changed = false;
            depth = 0;
            current_skin = null;
            current_tooltip = "";
            next_control_name = "";
            clips.Clear();
            GUILayout.Reset();
            if (Input.GetMouseButtonDown(0))
            {
                press_point = Event.current.mousePosition;
            }
            if (!Input.GetMouseButton(0))
            {
                slider_dragging = false;
            }
        }

        /// <summary>After the frame's last OnGUI: the hot control's press ends once its button is up, drawn or not.</summary>
        internal static void EndOnGUI()
        {
            if (!Input.GetMouseButton(hot_button))
            {
                hot = false;
            }
        }

        // ---- groups and hit tests, shared with GUILayout ----

        internal static int ClipDepth
        {
            get { return clips.Count; }
        }

        /// <summary>Where (0,0) of the innermost open group lies in GUI space.</summary>
        internal static Vector2 GroupOrigin
        {
            get { return clips.Count == 0 ? Vector2.zero : clips[clips.Count - 1].origin; }
        }

        /// <summary>Opens a group at the rect (in the current group's coordinates), its content moved by -scroll.</summary>
        internal static void PushGroup(Rect position, Vector2 scroll)
        {
            Vector2 origin = GroupOrigin;
            Rect absolute = new Rect(position.x + origin.x, position.y + origin.y, position.width, position.height);
            Clip clip = new Clip();
            clip.rect = absolute;
            clip.origin = new Vector2(absolute.x - scroll.x, absolute.y - scroll.y);
            clips.Add(clip);
        }

        internal static void PopGroupsTo(int count)
        {
            while (clips.Count > count)
            {
                clips.RemoveAt(clips.Count - 1);
            }
        }

        private static Rect ToAbsolute(Rect position)
        {
            Vector2 origin = GroupOrigin;
            return new Rect(position.x + origin.x, position.y + origin.y, position.width, position.height);
        }

        /// <summary>A point of the screen's GUI space taken back through GUI.matrix.</summary>
        private static Vector2 Unmatrix(Vector2 point)
        {
            Vector3 p = gui_matrix.inverse.MultiplyPoint(new Vector3(point.x, point.y, 0f));
            return new Vector2(p.x, p.y);
        }

        private static bool PointIn(Rect position, Vector2 gui_point)
        {
            Vector2 p = Unmatrix(gui_point);
            if (!ToAbsolute(position).Contains(p))
            {
                return false;
            }
            foreach (Clip clip in clips)
            {
                if (!clip.rect.Contains(p))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Whether the mouse of this frame's event is over the rect.</summary>
        internal static bool MouseOver(Rect position)
        {
            return PointIn(position, Event.current.mousePosition);
        }

        /// <summary>True, and the event used, when this frame's press falls in the rect of an enabled control.</summary>
        private static bool TakePress(Rect position)
        {
            Event e = Event.current;
            if (!enabled || e.type != EventType.MouseDown || !MouseOver(position))
            {
                return false;
            }
            e.Use();
            return true;
        }

        /// <summary>
        /// A press in the rect makes the control hot; the release of that button that follows, as
        /// Unity's GUIUtility.hotControl, is used by the hot control and answers true when it falls in the rect.
        /// </summary>
        private static bool TakeClick(Rect position)
        {
            Event e = Event.current;
            if (TakePress(position))
            {
                hot = true;
                hot_button = e.button;
                hot_owner = gui_owner;
                hot_window = window_id;
                hot_id = control_id;
                return false;
            }
            if (!enabled || !hot || e.type != EventType.MouseUp || e.button != hot_button || hot_owner != gui_owner || hot_window != window_id || hot_id != control_id)
            {
                return false;
            }
            hot = false;
            e.Use();
            return MouseOver(position);
        }

        private static void NoteTooltip(Rect position, GUIContent content)
        {
            if (content != null && content.tooltip.Length > 0 && MouseOver(position))
            {
                current_tooltip = content.tooltip;
            }
        }

        /// <summary>Counts the control and hands it the name set by SetNextControlName.</summary>
        private static string NextControl()
        {
            control_id++;
            string name = next_control_name;
            next_control_name = "";
            return name;
        }

        // ---- Label, Box, DrawTexture: nothing to draw ----

        public static void Label(Rect position, string text)
        {
            Label(position, GUIContent.Temp(text), skin.label);
        }

        public static void Label(Rect position, Texture image)
        {
            Label(position, GUIContent.Temp(image), skin.label);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Label(position, GUIContent.Temp(text), style);
        }

        public static void Label(Rect position, Texture image, GUIStyle style)
        {
            Label(position, GUIContent.Temp(image), style);
        }

        public static void Label(Rect position, GUIContent content, GUIStyle style)
        {
            NextControl();
            NoteTooltip(position, content);
        }

        public static void Box(Rect position, Texture image)
        {
            Box(position, GUIContent.Temp(image), skin.box);
        }

        public static void Box(Rect position, string text, GUIStyle style)
        {
            Box(position, GUIContent.Temp(text), style);
        }

        public static void Box(Rect position, GUIContent content, GUIStyle style)
        {
            NextControl();
            NoteTooltip(position, content);
        }

        public static void DrawTexture(Rect position, Texture image)
        {
        }

        // ---- Button, RepeatButton ----

        public static bool Button(Rect position, string text)
        {
            return Button(position, GUIContent.Temp(text), skin.button);
        }

        public static bool Button(Rect position, GUIContent content)
        {
            return Button(position, content, skin.button);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return Button(position, GUIContent.Temp(text), style);
        }

        /// <summary>True on the release over the rect of a press there, when GUI.enabled is set.</summary>
        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            NextControl();
            NoteTooltip(position, content);
            return TakeClick(position);
        }

        public static bool RepeatButton(Rect position, Texture image, GUIStyle style)
        {
            return RepeatButton(position, GUIContent.Temp(image), style);
        }

        /// <summary>True on the click in the rect, and after it while the left button is held with the mouse still inside.</summary>
        public static bool RepeatButton(Rect position, GUIContent content, GUIStyle style)
        {
            NextControl();
            NoteTooltip(position, content);
            if (TakePress(position))
            {
                return true;
            }
            return enabled && Input.GetMouseButton(0) && MouseOver(position) && PointIn(position, press_point);
        }

        // ---- Toggle ----

        public static bool Toggle(Rect position, bool value, string text)
        {
            return Toggle(position, value, GUIContent.Temp(text), skin.toggle);
        }

        public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
        {
            return Toggle(position, value, GUIContent.Temp(text), style);
        }

        /// <summary>The value, flipped on the release over the rect of a press there.</summary>
        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style)
        {
            NextControl();
            NoteTooltip(position, content);
            if (TakeClick(position))
            {
                value = !value;
                changed = true;
            }
            return value;
        }

        // ---- HorizontalSlider ----

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            return HorizontalSlider(position, value, leftValue, rightValue, skin.horizontalSlider, skin.horizontalSliderThumb);
        }

        /// <summary>A click in the rect sets the value from the click's place along it; so does dragging while held.</summary>
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb)
        {
            NextControl();
            Rect absolute = ToAbsolute(position);
            float result = value;
            if (TakePress(position))
            {
                slider_dragging = true;
                slider_rect = absolute;
                slider_matrix = gui_matrix;
                result = SliderValue(absolute, leftValue, rightValue);
            }
            else if (enabled && slider_dragging && Input.GetMouseButton(0) && slider_rect == absolute && slider_matrix == gui_matrix)
            {
                result = SliderValue(absolute, leftValue, rightValue);
            }
            if (result != value)
            {
                changed = true;
            }
            return result;
        }

        private static float SliderValue(Rect absolute, float leftValue, float rightValue)
        {
            Vector2 p = Unmatrix(Event.current.mousePosition);
            float t = absolute.width > 0f ? Mathf.Clamp01((p.x - absolute.x) / absolute.width) : 0f;
            return leftValue + (rightValue - leftValue) * t;
        }

        // ---- TextField ----

        /// <summary>The text plus this frame's typed characters (Input.inputString), when the field has the focus
        /// or no named control has it; backspace removes a character, return is ignored.</summary>
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
        {
            string name = NextControl();
            string result = text ?? "";
            if (TakePress(position))
            {
                focused_control_name = name;
            }
            bool has_focus = focused_control_name.Length == 0 || focused_control_name == name;
            if (enabled && has_focus)
            {
                foreach (char c in Input.inputString)
                {
                    if (c == '\b')
                    {
                        if (result.Length > 0)
                        {
                            result = result.Substring(0, result.Length - 1);
                        }
                    }
                    else if (c != '\n' && c != '\r')
                    {
                        result += c;
                    }
                }
            }
            if (maxLength >= 0 && result.Length > maxLength)
            {
                result = result.Substring(0, maxLength);
            }
            if (result != (text ?? ""))
            {
                changed = true;
            }
            return result;
        }

        // ---- BeginGroup / EndGroup ----

        public static void BeginGroup(Rect position)
        {
            BeginGroup(position, GUIContent.none, GUIStyle.none);
        }

        public static void BeginGroup(Rect position, GUIContent content, GUIStyle style)
        {
            NextControl();
            NoteTooltip(position, content);
            PushGroup(position, Vector2.zero);
        }

        public static void EndGroup()
        {
            if (clips.Count == 0)
            {
                Debug.LogError("EndGroup: BeginGroup must be called first.");
                return;
            }
            PopGroupsTo(clips.Count - 1);
        }

        // ---- windows: the function is called at once, its content placed in the window's rect ----

        internal static void DoWindow(int id, Rect rect, WindowFunction func, GUIContent content, GUIStyle style)
        {
            NextControl();
            NoteTooltip(rect, content);
            int clip_depth = clips.Count;
            int layout_depth = GUILayout.Depth;
            int outer_window = window_id, outer_id = control_id;
            window_id = id;
            control_id = 0;
            PushGroup(rect, Vector2.zero);
            GUILayout.BeginWindowLayout(rect, style, clip_depth);
            try
            {
                if (func != null)
                {
                    func(id);
                }
            }
            finally
            {
                GUILayout.UnwindTo(layout_depth);
                PopGroupsTo(clip_depth);
                window_id = outer_window;
                control_id = outer_id;
            }
        }

        /// <summary>Only orders windows in Unity; nothing to record here.</summary>
        public static void FocusWindow(int windowID)
        {
        }

        public static void BringWindowToFront(int windowID)
        {
        }

        // ---- control names and keyboard focus ----

        public static void SetNextControlName(string name)
        {
            next_control_name = name ?? "";
        }

        public static void FocusControl(string name)
        {
            focused_control_name = name ?? "";
        }
    }
}
