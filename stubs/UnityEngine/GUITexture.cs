// Stand-in for Unity's GUITexture (UnityEngine), written for this game's build; not Unity's code.
// Keeps its texture, colour and placement; nothing is drawn.
namespace UnityEngine
{
    public sealed class GUITexture : GUIElement
    {
        public Texture texture;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;
        public RectOffset border = new RectOffset();

        internal override void AfterClone(Object original)
        {
            border = border.Copy();
        }
    }
}
