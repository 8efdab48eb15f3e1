// Stand-in for Unity's AudioClip (UnityEngine), written for this game's build; not Unity's code.
// A clip is silent: it has a name and a length of one second, whether or not a sound file stands
// behind it.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip(string name)
        {
            this.name = name;
        }

        public float length
        {
            get { return 1f; }
        }
    }
}
