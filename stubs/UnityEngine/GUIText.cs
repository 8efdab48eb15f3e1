// Stand-in for Unity's GUIElement and GUIText (UnityEngine), written for this game's build; not
// Unity's code. Nothing is drawn, so the text given to a GUIText is not kept.
namespace UnityEngine
{
    public class GUIElement : Behaviour
    {
    }

    public sealed class GUIText : GUIElement
    {
        public string text
        {
            set { }
        }
    }
}
