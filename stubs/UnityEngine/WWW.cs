// Stand-in for Unity's WWW (UnityEngine), written for this game's build; not Unity's code.
// A file:// address is read at once from disk and gives a silent clip named after the file; the
// stand-in has no network, so any other address finishes at once with no clip.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        private readonly string address;
        private readonly byte[] data;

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
                }
            }
        }

        public bool isDone
        {
            get { return true; }
        }

        /// <summary>A silent clip named after the file; null when the download failed.</summary>
        public AudioClip audioClip
        {
            get { return data == null ? null : new AudioClip(FileName()); }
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
