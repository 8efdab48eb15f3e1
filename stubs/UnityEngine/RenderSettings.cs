// Stand-in for Unity's RenderSettings and QualitySettings (UnityEngine), written for this game's
// build; not Unity's code. The values are kept; nothing is drawn with them.
namespace UnityEngine
{
    public sealed class RenderSettings : Object
    {
        public static bool fog;
        public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogDensity = 0.01f;
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public sealed class QualitySettings : Object
    {
        public static int maxQueuedFrames = 2;
    }
}
