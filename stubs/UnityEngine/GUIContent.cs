// Stand-in for Unity's GUIContent (UnityEngine), written for this game's build; not Unity's code.
// What a control shows: a text, an image and a tooltip.
namespace UnityEngine
{
    public class GUIContent
    {
        private string content_text = "";
        private string content_tooltip = "";

        public Texture image;

        public GUIContent(string text)
        {
            this.text = text;
        }

        public GUIContent(Texture image)
        {
            this.image = image;
        }

        public GUIContent(string text, Texture image)
        {
            this.text = text;
            this.image = image;
        }

        public GUIContent(string text, string tooltip)
        {
            this.text = text;
            this.tooltip = tooltip;
        }

        /// <summary>
        /// Each read gives a new empty content here, whereas Unity's none is one shared static
        /// instance.
        /// </summary>
        public static GUIContent none
        {
            get { return new GUIContent(""); }
        }

        public string text
        {
            get { return content_text; }
            set { content_text = value ?? ""; }
        }

        public string tooltip
        {
            get { return content_tooltip; }
            set { content_tooltip = value ?? ""; }
        }

        internal static GUIContent Temp(string text)
        {
            return new GUIContent(text);
        }

        internal static GUIContent Temp(Texture image)
        {
            return new GUIContent(image);
        }
    }
}
