// Stand-in for Unity's GUIElement and GUIText (UnityEngine), written for this game's build; not
// Unity's code. A GUIText keeps its text and settings; nothing is drawn.
namespace UnityEngine
{
    public class GUIElement : Behaviour
    {
    }

    public sealed class GUIText : GUIElement
    {
        private string gui_text = "";

        public string text
        {
            get { return gui_text; }
            set { gui_text = value ?? ""; }
        }
    }
}
