// Stand-in for Unity's GUILayout, GUILayoutOption and GUILayoutUtility (UnityEngine), written for
// this game's build; not Unity's code. A simple one-pass layout so that a scripted click can hit a
// GUILayout control, with plain and deterministic rules:
// - BeginArea(rect) (and a window's rect) starts a vertical group at the rect, inside the style's
//   padding; without any area the screen is the group.
// - Controls stack downwards in a vertical group and rightwards in a horizontal one, with no gaps.
// - Width: GUILayout.Width, else the style's fixedWidth, else in a vertical group the width left in
//   the group (when known and the style stretches), else the content's measured width
//   (GUIStyle.CalcSize). Height: GUILayout.Height, else fixedHeight, else the height left when the
//   style stretches it, else the measured height (GUIStyle.CalcHeight; one line of
//   a default-skin control is 20 pixels). Min/Max options clamp the result.
// - FlexibleSpace takes no room.
// - A horizontal or vertical group takes the room of its content (plus padding) unless sized by
//   options; in a vertical parent of known width it spans the width left.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        /// <summary>
        /// Only these five kinds exist in this stub, whereas Unity's GUILayoutOption also covers
        /// MaxWidth, ExpandWidth and ExpandHeight, and this GUILayout offers no factory for them,
        /// so widths only ever get a minimum.
        /// </summary>
        internal enum Kind
        {
            Width,
            Height,
            MinWidth,
            MinHeight,
            MaxHeight
        }

        internal readonly Kind kind;
        internal readonly float value;

        internal GUILayoutOption(Kind kind, float value)
        {
            this.kind = kind;
            this.value = value;
        }
    }

    /// <summary>One open layout group: a vertical or horizontal run of controls.</summary>
    internal sealed class LayoutGroup
    {
        public enum Kind
        {
            Screen,
            Group,
            Area,
            ScrollView,
            Window
        }

        public Kind kind;
        public bool horizontal;
        public float x;
        public float y;
        public float width = -1f;
        public float height = -1f;
        public RectOffset padding = new RectOffset();
        public float cursor_x;
        public float cursor_y;
        public float extent_w;
        public float extent_h;
        public int clip_depth;
        public LayoutSizes sizes = LayoutSizes.From(null);
        public Rect view_rect;

        public float InnerX
        {
            get { return x + padding.left; }
        }

        public float InnerY
        {
            get { return y + padding.top; }
        }

        public void Start()
        {
            cursor_x = InnerX;
            cursor_y = InnerY;
        }

        /// <summary>The width left from the cursor to the inner right edge, or -1 when not known.</summary>
        public float WidthLeft
        {
            get { return width < 0f ? -1f : Mathf.Max(0f, x + width - padding.right - cursor_x); }
        }

        /// <summary>The height left from the cursor to the inner bottom edge, or -1 when not known.</summary>
        public float HeightLeft
        {
            get { return height < 0f ? -1f : Mathf.Max(0f, y + height - padding.bottom - cursor_y); }
        }

        public Rect Place(float w, float h)
        {
            Rect r = new Rect(cursor_x, cursor_y, w, h);
            if (horizontal)
            {
                cursor_x += w;
            }
            else
            {
                cursor_y += h;
            }
            extent_w = Mathf.Max(extent_w, r.xMax - InnerX);
            extent_h = Mathf.Max(extent_h, r.yMax - InnerY);
            return r;
        }

        public void Advance(float pixels)
        {
            if (horizontal)
            {
                cursor_x += pixels;
                extent_w = Mathf.Max(extent_w, cursor_x - InnerX);
            }
            else
            {
                cursor_y += pixels;
                extent_h = Mathf.Max(extent_h, cursor_y - InnerY);
            }
        }
    }

    /// <summary>The sizes asked by a list of GUILayoutOptions; -1 where not given.</summary>
    internal struct LayoutSizes
    {
        public float width;
        public float height;
        public float min_width;
        public float min_height;
        public float max_height;

        public static LayoutSizes From(GUILayoutOption[] options)
        {
            LayoutSizes s = new LayoutSizes();
            s.width = -1f;
            s.height = -1f;
            s.min_width = -1f;
            s.min_height = -1f;
            s.max_height = -1f;
            if (options == null)
            {
                return s;
            }
            foreach (GUILayoutOption o in options)
            {
                if (o == null)
                {
                    continue;
                }
                switch (o.kind)
                {
                    case GUILayoutOption.Kind.Width: s.width = o.value; break;
                    case GUILayoutOption.Kind.Height: s.height = o.value; break;
                    case GUILayoutOption.Kind.MinWidth: s.min_width = o.value; break;
                    case GUILayoutOption.Kind.MinHeight: s.min_height = o.value; break;
                    case GUILayoutOption.Kind.MaxHeight: s.max_height = o.value; break;
                }
            }
            return s;
        }

        public float ClampWidth(float w)
        {
            if (min_width >= 0f && w < min_width)
            {
                w = min_width;
            }
            return w;
        }

        public float ClampHeight(float h)
        {
            if (max_height >= 0f && h > max_height)
            {
                h = max_height;
            }
            if (min_height >= 0f && h < min_height)
            {
                h = min_height;
            }
            return h;
        }
    }

    public class GUILayout
    {
        private static readonly List<LayoutGroup> groups = new List<LayoutGroup>();
        internal static Rect last_rect = new Rect(0f, 0f, 1f, 1f);

        // ---- the engine's side ----

        internal static void Reset()
        {
            groups.Clear();
            last_rect = new Rect(0f, 0f, 1f, 1f);
        }

        internal static int Depth
        {
            get { return groups.Count; }
        }

        internal static void UnwindTo(int depth)
        {
            while (groups.Count > depth)
            {
                groups.RemoveAt(groups.Count - 1);
            }
        }

        /// <summary>The innermost group; the whole screen when no area is open.</summary>
        private static LayoutGroup Current
        {
            get
            {
                if (groups.Count == 0)
                {
                    LayoutGroup screen = new LayoutGroup();
                    screen.kind = LayoutGroup.Kind.Screen;
                    screen.width = Screen.width;
                    screen.height = Screen.height;
                    screen.clip_depth = GUI.ClipDepth;
                    screen.Start();
                    groups.Add(screen);
                }
                return groups[groups.Count - 1];
            }
        }

        internal static void BeginWindowLayout(Rect rect, GUIStyle style, int clip_depth)
        {
            LayoutGroup g = new LayoutGroup();
            g.kind = LayoutGroup.Kind.Window;
            g.width = rect.width;
            g.height = rect.height;
            g.padding = style == null ? new RectOffset() : style.padding;
            g.clip_depth = clip_depth;
            g.Start();
            groups.Add(g);
        }

        /// <summary>Closes groups down to and including the innermost one of the kind.</summary>
        private static LayoutGroup EndGroupOf(LayoutGroup.Kind kind, string caller)
        {
            for (int i = groups.Count - 1; i >= 0; i--)
            {
                if (groups[i].kind == kind)
                {
                    LayoutGroup g = groups[i];
                    UnwindTo(i);
                    return g;
                }
            }
            Debug.LogError(caller + ": no matching Begin call.");
            return null;
        }

        /// <summary>The rect of a control with this content, style and options, placed in the current group.</summary>
        private static Rect ControlRect(GUIContent content, GUIStyle style, GUILayoutOption[] options)
        {
            LayoutGroup g = Current;
            LayoutSizes s = LayoutSizes.From(options);
            if (style == null)
            {
                style = GUIStyle.none;
            }
            float w;
            if (s.width >= 0f)
            {
                w = s.width;
            }
            else if (style.fixedWidth > 0f)
            {
                w = style.fixedWidth;
            }
            else
            {
                // In a horizontal group a stretching control takes only its measured width here,
                // whereas Unity shares the row's spare width among its stretching controls.
                bool stretch = style.stretchWidth && !g.horizontal;
                float left = g.WidthLeft;
                w = stretch && left >= 0f ? left : style.CalcSize(content).x;
            }
            w = s.ClampWidth(w);
            float h;
            if (s.height >= 0f)
            {
                h = s.height;
            }
            else if (style.fixedHeight > 0f)
            {
                h = style.fixedHeight;
            }
            else
            {
                bool stretch = style.stretchHeight;
                float left = g.horizontal ? (g.height < 0f ? -1f : Mathf.Max(0f, g.height - g.padding.vertical)) : g.HeightLeft;
                h = stretch && left >= 0f ? left : style.CalcHeight(content, w);
            }
            h = s.ClampHeight(h);
            last_rect = g.Place(w, h);
            return last_rect;
        }

        // ---- options ----

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption(GUILayoutOption.Kind.Width, width);
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption(GUILayoutOption.Kind.Height, height);
        }

        public static GUILayoutOption MinWidth(float minWidth)
        {
            return new GUILayoutOption(GUILayoutOption.Kind.MinWidth, minWidth);
        }

        public static GUILayoutOption MinHeight(float minHeight)
        {
            return new GUILayoutOption(GUILayoutOption.Kind.MinHeight, minHeight);
        }

        public static GUILayoutOption MaxHeight(float maxHeight)
        {
            return new GUILayoutOption(GUILayoutOption.Kind.MaxHeight, maxHeight);
        }

        // ---- Label, Box ----

        public static void Label(Texture image, params GUILayoutOption[] options)
        {
            Label(GUIContent.Temp(image), GUI.skin.label, options);
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            Label(GUIContent.Temp(text), GUI.skin.label, options);
        }

        public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options)
        {
            Label(GUIContent.Temp(image), style, options);
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            Label(GUIContent.Temp(text), style, options);
        }

        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Label(ControlRect(content, style, options), content, style);
        }

        public static void Box(string text, params GUILayoutOption[] options)
        {
            Box(GUIContent.Temp(text), GUI.skin.box, options);
        }

        public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Box(ControlRect(content, style, options), content, style);
        }

        // ---- Button, RepeatButton ----

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return Button(GUIContent.Temp(text), GUI.skin.button, options);
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return Button(GUIContent.Temp(text), style, options);
        }

        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUI.Button(ControlRect(content, style, options), content, style);
        }

        public static bool RepeatButton(string text, params GUILayoutOption[] options)
        {
            return RepeatButton(GUIContent.Temp(text), GUI.skin.button, options);
        }

        public static bool RepeatButton(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUI.RepeatButton(ControlRect(content, style, options), content, style);
        }

        // ---- Toggle, TextField ----

        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return Toggle(value, GUIContent.Temp(text), style, options);
        }

        public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUI.Toggle(ControlRect(content, style, options), value, content, style);
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            return TextField(text, -1, GUI.skin.textField, options);
        }

        public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options)
        {
            Rect r = ControlRect(GUIContent.Temp(text), style, options);
            return GUI.TextField(r, text, maxLength, style);
        }

        // ---- spacing ----

        /// <summary>Takes no room: this one-pass layout does not share out leftover space.</summary>
        public static void FlexibleSpace()
        {
            Current.Advance(0f);
        }

        // ---- horizontal and vertical groups ----

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
            BeginGroup(true, GUIContent.none, GUIStyle.none, options);
        }

        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options)
        {
            BeginGroup(true, GUIContent.none, style, options);
        }

        public static void EndHorizontal()
        {
            EndGroup("EndHorizontal");
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
            BeginGroup(false, GUIContent.none, GUIStyle.none, options);
        }

        public static void EndVertical()
        {
            EndGroup("EndVertical");
        }

        private static void BeginGroup(bool horizontal, GUIContent content, GUIStyle style, GUILayoutOption[] options)
        {
            LayoutGroup parent = Current;
            if (style == null)
            {
                style = GUIStyle.none;
            }
            LayoutGroup g = new LayoutGroup();
            g.kind = LayoutGroup.Kind.Group;
            g.horizontal = horizontal;
            g.x = parent.cursor_x;
            g.y = parent.cursor_y;
            g.padding = style.padding;
            g.clip_depth = GUI.ClipDepth;
            g.sizes = LayoutSizes.From(options);
            if (g.sizes.width >= 0f)
            {
                g.width = g.sizes.ClampWidth(g.sizes.width);
            }
            else if (style.fixedWidth > 0f)
            {
                g.width = g.sizes.ClampWidth(style.fixedWidth);
            }
            else if (!parent.horizontal && parent.WidthLeft >= 0f)
            {
                g.width = g.sizes.ClampWidth(parent.WidthLeft);
            }
            if (g.sizes.height >= 0f)
            {
                g.height = g.sizes.ClampHeight(g.sizes.height);
            }
            else if (style.fixedHeight > 0f)
            {
                g.height = g.sizes.ClampHeight(style.fixedHeight);
            }
            g.Start();
            groups.Add(g);
        }

        private static void EndGroup(string caller)
        {
            if (groups.Count == 0 || groups[groups.Count - 1].kind != LayoutGroup.Kind.Group)
            {
                Debug.LogError(caller + ": no matching BeginHorizontal or BeginVertical.");
                return;
            }
            LayoutGroup g = groups[groups.Count - 1];
            groups.RemoveAt(groups.Count - 1);
            float w = g.width >= 0f ? g.width : g.sizes.ClampWidth(g.extent_w + g.padding.horizontal);
            float h = g.height >= 0f ? g.height : g.sizes.ClampHeight(g.extent_h + g.padding.vertical);
            last_rect = Current.Place(w, h);
        }

        // ---- areas ----

        public static void BeginArea(Rect screenRect)
        {
            BeginArea(screenRect, GUIContent.none, GUIStyle.none);
        }

        public static void BeginArea(Rect screenRect, string text, GUIStyle style)
        {
            BeginArea(screenRect, GUIContent.Temp(text), style);
        }

        /// <summary>A group at the rect (in the current group's coordinates) in which layout starts afresh.</summary>
        public static void BeginArea(Rect screenRect, GUIContent content, GUIStyle style)
        {
            LayoutGroup g = new LayoutGroup();
            g.kind = LayoutGroup.Kind.Area;
            g.width = screenRect.width;
            g.height = screenRect.height;
            g.padding = style == null ? new RectOffset() : style.padding;
            g.clip_depth = GUI.ClipDepth;
            GUI.PushGroup(screenRect, Vector2.zero);
            g.Start();
            groups.Add(g);
        }

        public static void EndArea()
        {
            LayoutGroup g = EndGroupOf(LayoutGroup.Kind.Area, "EndArea");
            if (g != null)
            {
                GUI.PopGroupsTo(g.clip_depth);
            }
        }

        // ---- scroll views: the view takes the room left; its content is moved by the scroll position ----

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return BeginScrollView(scrollPosition, false, false, GUI.skin.horizontalScrollbar, GUI.skin.verticalScrollbar, GUI.skin.scrollView, options);
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
        {
            return BeginScrollView(scrollPosition, alwaysShowHorizontal, alwaysShowVertical, GUI.skin.horizontalScrollbar, GUI.skin.verticalScrollbar, GUI.skin.scrollView, options);
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, GUIStyle background, params GUILayoutOption[] options)
        {
            LayoutGroup parent = Current;
            LayoutSizes s = LayoutSizes.From(options);
            // The view takes this whole size here, whereas Unity keeps room for visible
            // scrollbars; the alwaysShow flags and both scrollbar styles are ignored.
            float w = s.width >= 0f ? s.width : (parent.WidthLeft >= 0f ? parent.WidthLeft : 100f);
            float h = s.height >= 0f ? s.height : (parent.HeightLeft >= 0f ? parent.HeightLeft : 100f);
            Rect view = parent.Place(s.ClampWidth(w), s.ClampHeight(h));
            last_rect = view;
            LayoutGroup g = new LayoutGroup();
            g.kind = LayoutGroup.Kind.ScrollView;
            g.width = view.width;
            g.padding = background == null ? new RectOffset() : background.padding;
            g.clip_depth = GUI.ClipDepth;
            g.view_rect = view;
            GUI.PushGroup(view, scrollPosition);
            g.Start();
            groups.Add(g);
            // The position comes back exactly as given, whereas Unity's comes back moved by any
            // scrollbar drag or mouse wheel in this event.
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            LayoutGroup g = EndGroupOf(LayoutGroup.Kind.ScrollView, "EndScrollView");
            if (g != null)
            {
                GUI.PopGroupsTo(g.clip_depth);
                last_rect = g.view_rect;
            }
        }

        // ---- windows: sized by the options, content laid out inside the style's padding ----

        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            return Window(id, screenRect, func, GUIContent.Temp(text), GUI.skin.window, options);
        }

        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return Window(id, screenRect, func, GUIContent.Temp(text), style, options);
        }

        /// <summary>Calls func(id) at once with its content placed in the window; returns the window's rect.</summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            if (style == null)
            {
                style = GUIStyle.none;
            }
            LayoutSizes s = LayoutSizes.From(options);
            Rect r = screenRect;
            if (s.width >= 0f)
            {
                r.width = s.width;
            }
            else if (style.fixedWidth > 0f)
            {
                r.width = style.fixedWidth;
            }
            if (s.height >= 0f)
            {
                r.height = s.height;
            }
            else if (style.fixedHeight > 0f)
            {
                r.height = style.fixedHeight;
            }
            r.width = s.ClampWidth(r.width);
            r.height = s.ClampHeight(r.height);
            GUI.DoWindow(id, r, func, content, style);
            // The rect is the given one with only the options and fixed sizes applied, whereas
            // Unity's GUILayout.Window sizes the window to fit the controls its function lays out.
            return r;
        }
    }

    public class GUILayoutUtility
    {
        /// <summary>The rect of the last GUILayout control or group, in the current group's coordinates.</summary>
        public static Rect GetLastRect()
        {
            return GUILayout.last_rect;
        }
    }
}
