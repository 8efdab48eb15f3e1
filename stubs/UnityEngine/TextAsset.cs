// Stand-in for Unity's TextAsset (UnityEngine), written for this game's build; not Unity's code.
// The raw bytes of a text or binary file under Resources; `text` decodes them (UTF-8 unless a
// byte order mark says otherwise).
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class TextAsset : Object
    {
        private readonly byte[] data;

        internal TextAsset(string name, byte[] data)
        {
            this.name = name;
            this.data = data ?? new byte[0];
        }

        public byte[] bytes
        {
            get { return (byte[])data.Clone(); }
        }

        public string text
        {
            get
            {
                using (StreamReader reader = new StreamReader(new MemoryStream(data), Encoding.UTF8, true))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
