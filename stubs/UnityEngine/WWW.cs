// Stand-in for Unity's WWW (UnityEngine), written for this game's build; not Unity's code.
// A file:// address is read at once from disk (text, bytes, a texture, a silent clip); the
// stand-in has no network, so any other address finishes at once with an error.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        private readonly string address;
        private readonly byte[] data;
        private readonly string failure;

        public WWW(string url)
        {
            address = url;
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = Uri.UnescapeDataString(url.Substring("file://".Length));
                if (path.Length > 2 && path[0] == '/' && path[2] == ':')
                {
                    path = path.Substring(1);
                }
                try
                {
                    data = File.ReadAllBytes(path);
                }
                catch (Exception)
                {
                    failure = "Couldn't open file " + path;
                }
            }
            else
            {
                failure = "no network in the stand-in";
            }
        }

        public string url
        {
            get { return address; }
        }

        public bool isDone
        {
            get { return true; }
        }

        public float progress
        {
            get { return 1f; }
        }

        /// <summary>Null when the download worked, else what went wrong.</summary>
        public string error
        {
            get { return failure; }
        }

        public byte[] bytes
        {
            get { return data == null ? new byte[0] : (byte[])data.Clone(); }
        }

        public string text
        {
            get
            {
                if (data == null)
                {
                    return "";
                }
                using (StreamReader reader = new StreamReader(new MemoryStream(data), Encoding.UTF8, true))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>The image in the data (real pixels for a PNG), or a blank 8x8 texture.</summary>
        public Texture2D texture
        {
            get
            {
                if (data == null)
                {
                    return new Texture2D(8, 8);
                }
                return Texture2D.FromFile(FileName(), data);
            }
        }

        /// <summary>A silent clip as long as the sound in the data; null when the download failed.</summary>
        public AudioClip audioClip
        {
            get { return data == null ? null : AudioClip.FromFile(FileName(), data); }
        }

        public AudioClip oggVorbis
        {
            get { return audioClip; }
        }

        private string FileName()
        {
            string path = address ?? "";
            int cut = Math.Max(path.LastIndexOf('/'), path.LastIndexOf('\\'));
            return Path.GetFileNameWithoutExtension(path.Substring(cut + 1));
        }

        public void Dispose()
        {
        }
    }
}
