// Stand-in for Unity's Light (UnityEngine), written for this game's build; not Unity's code.
// A light keeps its colour and intensity; nothing is lit.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
        public float intensity = 0.5f;
    }
}
