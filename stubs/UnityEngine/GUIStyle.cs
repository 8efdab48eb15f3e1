// Stand-in for Unity's GUIStyle, GUIStyleState, RectOffset and the text layout enums (UnityEngine),
// written for this game's build; not Unity's code. Nothing is drawn: a style keeps its settings
// and measures content with a plain fixed-pitch font model (see CalcSize), so that GUILayout can
// place controls deterministically.
using System;

namespace UnityEngine
{
    public enum ImagePosition
    {
        ImageLeft = 0,
        ImageAbove = 1,
        ImageOnly = 2,
        TextOnly = 3
    }

    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        public int horizontal
        {
            get { return left + right; }
        }

        public int vertical
        {
            get { return top + bottom; }
        }

        internal RectOffset Copy()
        {
            return new RectOffset(left, right, top, bottom);
        }

        public override string ToString()
        {
            return "RectOffset (l:" + left + " r:" + right + " t:" + top + " b:" + bottom + ")";
        }
    }

    [Serializable]
    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;

        internal GUIStyleState Copy()
        {
            GUIStyleState copy = new GUIStyleState();
            copy.background = background;
            copy.textColor = textColor;
            return copy;
        }
    }

    [Serializable]
    public class GUIStyle
    {
        /// <summary>Font size used when a style leaves fontSize at 0, as Unity's default font.</summary>
        internal const int default_font_size = 13;

        private static GUIStyle none_style;

        private string style_name = "";

        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState hover = new GUIStyleState();
        public GUIStyleState active = new GUIStyleState();
        public GUIStyleState onNormal = new GUIStyleState();
        public GUIStyleState onHover = new GUIStyleState();
        public GUIStyleState onActive = new GUIStyleState();
        public RectOffset border = new RectOffset();
        public RectOffset margin = new RectOffset();
        public RectOffset padding = new RectOffset();
        public RectOffset overflow = new RectOffset();
        public int fontSize;
        public bool wordWrap;
        public ImagePosition imagePosition = ImagePosition.ImageLeft;
        public Vector2 contentOffset;
        public float fixedWidth;
        public float fixedHeight;
        public bool stretchWidth = true;
        public bool stretchHeight;

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            if (other == null)
            {
                return;
            }
            style_name = other.style_name;
            normal = other.normal.Copy();
            hover = other.hover.Copy();
            active = other.active.Copy();
            onNormal = other.onNormal.Copy();
            onHover = other.onHover.Copy();
            onActive = other.onActive.Copy();
            border = other.border.Copy();
            margin = other.margin.Copy();
            padding = other.padding.Copy();
            overflow = other.overflow.Copy();
            fontSize = other.fontSize;
            wordWrap = other.wordWrap;
            imagePosition = other.imagePosition;
            contentOffset = other.contentOffset;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
            stretchWidth = other.stretchWidth;
            stretchHeight = other.stretchHeight;
        }

        internal GUIStyle(string name, int left, int right, int top, int bottom) : this()
        {
            style_name = name;
            padding = new RectOffset(left, right, top, bottom);
        }

        public static GUIStyle none
        {
            get
            {
                if (none_style == null)
                {
                    none_style = new GUIStyle();
                    none_style.name = "none";
                }
                return none_style;
            }
        }

        public string name
        {
            get { return style_name; }
            set { style_name = value ?? ""; }
        }

        /// <summary>The height of one line of text in this style.</summary>
        public float lineHeight
        {
            get { return EffectiveFontSize + 3; }
        }

        private int EffectiveFontSize
        {
            get { return fontSize > 0 ? fontSize : default_font_size; }
        }

        /// <summary>Width of one character: a fixed-pitch model, 7 pixels at the default size.</summary>
        private float CharWidth
        {
            get { return EffectiveFontSize * 7f / 13f; }
        }

        /// <summary>The size the content needs on one line per text line, padding included.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            // Sizes come from a fixed-pitch model: 7 pixels per character and a line height of
            // font size plus 3 at the default size 13. Unity instead measures the glyphs of the
            // style's font, so the stub gives equal widths to strings of equal length, where Unity
            // gives different ones.
            Vector2 size = ContentSize(content, -1f);
            if (fixedWidth > 0f)
            {
                size.x = fixedWidth;
            }
            if (fixedHeight > 0f)
            {
                size.y = fixedHeight;
            }
            return size;
        }

        /// <summary>The height the content needs at the given width, word-wrapped if wordWrap is set.</summary>
        public float CalcHeight(GUIContent content, float width)
        {
            if (fixedHeight > 0f)
            {
                return fixedHeight;
            }
            return ContentSize(content, wordWrap ? width : -1f).y;
        }

        /// <summary>Text and image size plus padding; wrap_width below 0 means no wrapping.</summary>
        private Vector2 ContentSize(GUIContent content, float wrap_width)
        {
            string text = content == null ? "" : content.text;
            Texture image = content == null ? null : content.image;
            float image_w = image == null ? 0f : image.width;
            float image_h = image == null ? 0f : image.height;
            bool show_text = imagePosition != ImagePosition.ImageOnly && (text.Length > 0 || image == null);
            bool show_image = imagePosition != ImagePosition.TextOnly && image != null;
            float text_w = 0f;
            float text_h = 0f;
            if (show_text)
            {
                float avail = -1f;
                if (wrap_width >= 0f)
                {
                    avail = wrap_width - padding.horizontal - (show_image && imagePosition == ImagePosition.ImageLeft ? image_w : 0f);
                }
                int lines = 0;
                int longest = 0;
                foreach (string line in text.Split('\n'))
                {
                    longest = Math.Max(longest, line.Length);
                    if (avail > 0f)
                    {
                        // Wrapping here cuts each line by character count. Unity word-wraps at
                        // word boundaries instead, so the stub can count fewer lines than Unity
                        // does for the same width.
                        int per_line = Math.Max(1, (int)(avail / CharWidth));
                        lines += Math.Max(1, (line.Length + per_line - 1) / per_line);
                        longest = Math.Min(longest, per_line);
                    }
                    else
                    {
                        lines++;
                    }
                }
                text_w = longest * CharWidth;
                text_h = lines * lineHeight;
            }
            float w;
            float h;
            if (!show_image)
            {
                w = text_w;
                h = text_h;
            }
            else if (!show_text)
            {
                w = image_w;
                h = image_h;
            }
            else if (imagePosition == ImagePosition.ImageAbove)
            {
                w = Mathf.Max(image_w, text_w);
                h = image_h + text_h;
            }
            else
            {
                w = image_w + text_w;
                h = Mathf.Max(image_h, text_h);
            }
            return new Vector2(w + padding.horizontal, h + padding.vertical);
        }

        /// <summary>The skin's style of that name, as Unity converts a style name to a style.</summary>
        public static implicit operator GUIStyle(string str)
        {
            return GUI.skin.GetStyle(str);
        }

        public override string ToString()
        {
            return "GUIStyle '" + style_name + "'";
        }
    }
}
