// Stand-in for Unity's Font (UnityEngine), written for this game's build; not Unity's code.
// A font is only a named asset; no text is drawn.
namespace UnityEngine
{
    public sealed class Font : Object
    {
    }
}
