// Stand-in for Unity's Resources (UnityEngine), written for this game's build; not Unity's code.
// Load first asks the player loop for an object a test or the example registered under the path
// (PlayerLoop.AddResource), then looks in the "Resources" folder beside the engine for a file of
// that name (any extension; folder and file names matched without regard to case, as on Windows):
// text files become TextAssets, images Texture2Ds, sounds silent AudioClips. Art is not shipped,
// so a texture or clip asked for by type that has no file is answered with a blank stand-in, and
// so is an untyped ask that the project's asset names mark as art (a "tx_" texture, an "mt_"
// material, a sound under "_sounds/"); any other missing asset (a prefab such as
// "_common_pf/PF_GAME") is null, as Unity gives. The same path gives the same object each time.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public sealed class Resources
    {
        private static readonly string[] text_extensions = { ".txt", ".xml", ".bytes", ".csv", ".json", ".htm", ".html", ".yaml" };
        private static readonly string[] image_extensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif", ".tif", ".tiff", ".dds", ".exr", ".iff", ".pict" };
        private static readonly string[] audio_extensions = { ".wav", ".ogg", ".mp3", ".aif", ".aiff", ".mod", ".it", ".s3m", ".xm" };
        private static readonly string[] font_extensions = { ".ttf", ".otf", ".fontsettings" };

        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        private static string resources_folder;

        /// <summary>NOT PART OF UNITY: the folder Load reads; by default "Resources" beside the engine.</summary>
        public static string folder
        {
            get
            {
                if (resources_folder == null)
                {
                    string beside_app = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
                    string beside_dll = Path.Combine(Path.GetDirectoryName(typeof(Resources).Assembly.Location) ?? "", "Resources");
                    return Directory.Exists(beside_app) || !Directory.Exists(beside_dll) ? beside_app : beside_dll;
                }
                return resources_folder;
            }
            set
            {
                resources_folder = value;
                loaded.Clear();
            }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            if (path == null)
            {
                return null;
            }
            Object registered = PlayerLoop.FindResource(path);
            if (registered != null && type.IsInstanceOfType(registered))
            {
                return registered;
            }
            string file = FindFile(path, type);
            string key = (file ?? "missing:" + path.ToLowerInvariant()) + "|" + type.FullName;
            Object asset;
            if (loaded.TryGetValue(key, out asset) && asset != null)
            {
                return asset;
            }
            asset = file != null ? Read(file, type) : StandIn(path, type);
            if (asset != null)
            {
                loaded[key] = asset;
            }
            return asset;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }

        /// <summary>The file for the path that can give the asked type, or null.</summary>
        private static string FindFile(string path, Type type)
        {
            string[] parts = path.Replace('\\', '/').Trim('/').Split('/');
            string dir = folder;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                dir = Match(Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0], parts[i]);
                if (dir == null)
                {
                    return null;
                }
            }
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string last = parts[parts.Length - 1];
            List<string> candidates = new List<string>();
            foreach (string f in Directory.GetFiles(dir))
            {
                if (string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase) && !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                {
                    candidates.Add(f);
                }
            }
            candidates.Sort((a, b) =>
            {
                bool a_exact = Path.GetFileNameWithoutExtension(a) == last;
                bool b_exact = Path.GetFileNameWithoutExtension(b) == last;
                return a_exact != b_exact ? (a_exact ? -1 : 1) : string.CompareOrdinal(a, b);
            });
            foreach (string[] kind in new[] { text_extensions, image_extensions, audio_extensions, new[] { ".mat" }, font_extensions })
            {
                foreach (string f in candidates)
                {
                    if (Array.IndexOf(kind, Path.GetExtension(f).ToLowerInvariant()) >= 0 && type.IsAssignableFrom(KindType(kind)))
                    {
                        return f;
                    }
                }
            }
            return null;
        }

        private static Type KindType(string[] kind)
        {
            if (kind == text_extensions)
            {
                return typeof(TextAsset);
            }
            if (kind == image_extensions)
            {
                return typeof(Texture2D);
            }
            if (kind == audio_extensions)
            {
                return typeof(AudioClip);
            }
            if (kind == font_extensions)
            {
                return typeof(Font);
            }
            return typeof(Material);
        }

        private static string Match(string[] entries, string name)
        {
            string loose = null;
            foreach (string e in entries)
            {
                string n = Path.GetFileName(e);
                if (n == name)
                {
                    return e;
                }
                if (loose == null && string.Equals(n, name, StringComparison.OrdinalIgnoreCase))
                {
                    loose = e;
                }
            }
            return loose;
        }

        private static Object Read(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            string extension = Path.GetExtension(file).ToLowerInvariant();
            byte[] data;
            try
            {
                data = File.ReadAllBytes(file);
            }
            catch (Exception e)
            {
                Debug.LogError("Resources.Load could not read " + file + ": " + e.Message);
                return null;
            }
            if (Array.IndexOf(text_extensions, extension) >= 0)
            {
                return new TextAsset(name, data);
            }
            if (Array.IndexOf(image_extensions, extension) >= 0)
            {
                return Texture2D.FromFile(name, data);
            }
            if (Array.IndexOf(audio_extensions, extension) >= 0)
            {
                return new AudioClip(name);
            }
            if (Array.IndexOf(font_extensions, extension) >= 0)
            {
                Font font = new Font();
                font.name = name;
                return font;
            }
            Material material = Material.CreateDefault();
            material.name = name;
            return material;
        }

        /// <summary>The blank texture, material or silent clip for art that is not shipped; null for anything else.</summary>
        private static Object StandIn(string path, Type type)
        {
            string name = Path.GetFileName(path.Replace('\\', '/').TrimEnd('/').Replace('/', Path.DirectorySeparatorChar));
            if (type == typeof(Object))
            {
                type = name.StartsWith("tx_") ? typeof(Texture2D) : name.StartsWith("mt_") ? typeof(Material) : path.StartsWith("_sounds/") ? typeof(AudioClip) : type;
            }
            if (type == typeof(Material))
            {
                Material material = Material.CreateDefault();
                material.name = name;
                return material;
            }
            if (type != typeof(Object) && type.IsAssignableFrom(typeof(Texture2D)))
            {
                Texture2D texture = new Texture2D(64, 64);
                texture.name = name;
                return texture;
            }
            if (type == typeof(AudioClip))
            {
                return new AudioClip(name);
            }
            return null;
        }
    }
}
