// Stand-in for Unity's GUISkin (UnityEngine), written for this game's build; not Unity's code.
// A set of named styles. A new skin holds plain default styles, so every built-in style is
// non-null; the game's own styles go in customStyles and are found by name, ignoring case.
using System;

namespace UnityEngine
{
    [Serializable]
    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle box = new GUIStyle("box", 4, 4, 2, 2);
        public GUIStyle button = new GUIStyle("button", 6, 6, 2, 2);
        public GUIStyle toggle = new GUIStyle("toggle", 15, 0, 2, 2);
        public GUIStyle label = new GUIStyle("label", 3, 3, 2, 2);
        public GUIStyle textField = new GUIStyle("textfield", 3, 3, 2, 2);
        public GUIStyle textArea = new GUIStyle("textarea", 3, 3, 2, 2);
        public GUIStyle window = new GUIStyle("window", 8, 8, 18, 8);
        public GUIStyle horizontalSlider = new GUIStyle("horizontalslider", 0, 0, 0, 0);
        public GUIStyle horizontalSliderThumb = new GUIStyle("horizontalsliderthumb", 0, 0, 0, 0);
        public GUIStyle verticalSlider = new GUIStyle("verticalslider", 0, 0, 0, 0);
        public GUIStyle verticalSliderThumb = new GUIStyle("verticalsliderthumb", 0, 0, 0, 0);
        public GUIStyle horizontalScrollbar = new GUIStyle("horizontalscrollbar", 0, 0, 0, 0);
        public GUIStyle horizontalScrollbarThumb = new GUIStyle("horizontalscrollbarthumb", 0, 0, 0, 0);
        public GUIStyle horizontalScrollbarLeftButton = new GUIStyle("horizontalscrollbarleftbutton", 0, 0, 0, 0);
        public GUIStyle horizontalScrollbarRightButton = new GUIStyle("horizontalscrollbarrightbutton", 0, 0, 0, 0);
        public GUIStyle verticalScrollbar = new GUIStyle("verticalscrollbar", 0, 0, 0, 0);
        public GUIStyle verticalScrollbarThumb = new GUIStyle("verticalscrollbarthumb", 0, 0, 0, 0);
        public GUIStyle verticalScrollbarUpButton = new GUIStyle("verticalscrollbarupbutton", 0, 0, 0, 0);
        public GUIStyle verticalScrollbarDownButton = new GUIStyle("verticalscrollbardownbutton", 0, 0, 0, 0);
        public GUIStyle scrollView = new GUIStyle("scrollview", 0, 0, 0, 0);
        public GUIStyle[] customStyles = new GUIStyle[0];

        public GUISkin()
        {
            label.wordWrap = true;
            textArea.wordWrap = true;
            toggle.stretchWidth = false;
            horizontalSlider.fixedHeight = 12f;
            horizontalSliderThumb.fixedWidth = 10f;
            horizontalSliderThumb.fixedHeight = 12f;
            verticalSlider.fixedWidth = 12f;
            verticalSliderThumb.fixedWidth = 12f;
            verticalSliderThumb.fixedHeight = 10f;
            verticalScrollbar.fixedWidth = 15f;
            horizontalScrollbar.fixedHeight = 15f;
            // A new skin here is always named GameSkin, and that name shows in GetStyle's warning.
            // A skin newly created in Unity starts with an empty name.
            name = "GameSkin";
        }

        /// <summary>The style of that name (built-in key or custom style name), or null.</summary>
        public GUIStyle FindStyle(string styleName)
        {
            if (styleName == null)
            {
                return null;
            }
            switch (styleName.ToLowerInvariant())
            {
                case "box": return box;
                case "button": return button;
                case "toggle": return toggle;
                case "label": return label;
                case "textfield": return textField;
                case "textarea": return textArea;
                case "window": return window;
                case "horizontalslider": return horizontalSlider;
                case "horizontalsliderthumb": return horizontalSliderThumb;
                case "verticalslider": return verticalSlider;
                case "verticalsliderthumb": return verticalSliderThumb;
                case "horizontalscrollbar": return horizontalScrollbar;
                case "horizontalscrollbarthumb": return horizontalScrollbarThumb;
                case "horizontalscrollbarleftbutton": return horizontalScrollbarLeftButton;
                case "horizontalscrollbarrightbutton": return horizontalScrollbarRightButton;
                case "verticalscrollbar": return verticalScrollbar;
                case "verticalscrollbarthumb": return verticalScrollbarThumb;
                case "verticalscrollbarupbutton": return verticalScrollbarUpButton;
                case "verticalscrollbardownbutton": return verticalScrollbarDownButton;
                case "scrollview": return scrollView;
            }
            if (customStyles != null)
            {
                foreach (GUIStyle style in customStyles)
                {
                    if (style != null && string.Equals(style.name, styleName, StringComparison.OrdinalIgnoreCase))
                    {
                        return style;
                    }
                }
            }
            return null;
        }

        /// <summary>Like FindStyle, but a missing style is reported and answered with GUIStyle.none.</summary>
        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle style = FindStyle(styleName);
            if (style != null)
            {
                return style;
            }
            Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "' " + Event.current.type);
            return GUIStyle.none;
        }
    }
}
