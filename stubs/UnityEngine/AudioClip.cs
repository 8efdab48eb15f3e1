// Stand-in for Unity's AudioClip (UnityEngine), written for this game's build; not Unity's code.
// A clip is silent: it has a name and a length (read from a WAV or Ogg Vorbis file when there is
// one, else 0).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private readonly float clip_length;

        internal AudioClip(string name, float length)
        {
            this.name = name;
            clip_length = length;
        }

        /// <summary>A silent clip named after the file, as long as the sound in its bytes.</summary>
        internal static AudioClip FromFile(string name, byte[] data)
        {
            return new AudioClip(name, ImageFile.SoundLength(data));
        }

        public float length
        {
            get { return clip_length; }
        }
    }
}
