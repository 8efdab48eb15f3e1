// Stand-in for Unity's Texture and Texture2D (UnityEngine), written for this game's build; not
// Unity's code. A texture has a real size and real pixels (kept bottom row first, as Unity's
// GetPixels gives them); one read from an art file takes only a PNG's size, and it and a texture no
// art file stands behind are blank opaque white ones.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        DXT1 = 10,
        DXT5 = 12
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public class Texture : Object
    {
        internal int texture_width;
        internal int texture_height;
        private TextureWrapMode wrap_mode = TextureWrapMode.Repeat;

        public virtual int width
        {
            get { return texture_width; }
        }

        public virtual int height
        {
            get { return texture_height; }
        }

        public TextureWrapMode wrapMode
        {
            get { return wrap_mode; }
            set { wrap_mode = value; }
        }
    }

    public sealed class Texture2D : Texture
    {
        /// <summary>The colour of every pixel not yet written: a blank texture is opaque white.</summary>
        internal static readonly Color blank = new Color(1f, 1f, 1f, 1f);

        private Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            texture_width = Math.Max(1, width);
            texture_height = Math.Max(1, height);
        }

        /// <summary>A texture read from an art file: blank, at the size in its header for a PNG.</summary>
        internal static Texture2D FromFile(string name, byte[] data)
        {
            Texture2D texture = new Texture2D(64, 64);
            texture.name = name;
            texture.LoadImage(data);
            return texture;
        }

        public Color GetPixel(int x, int y)
        {
            if (pixels == null)
            {
                return blank;
            }
            if (wrapMode == TextureWrapMode.Clamp)
            {
                x = Mathf.Clamp(x, 0, width - 1);
                y = Mathf.Clamp(y, 0, height - 1);
            }
            else
            {
                x = ((x % width) + width) % width;
                y = ((y % height) + height) % height;
            }
            return pixels[y * width + x];
        }

        public Color[] GetPixels()
        {
            Color[] copy = new Color[width * height];
            if (pixels == null)
            {
                for (int i = 0; i < copy.Length; i++)
                {
                    copy[i] = blank;
                }
            }
            else
            {
                Array.Copy(pixels, copy, copy.Length);
            }
            return copy;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != width * height)
            {
                Debug.LogError("SetPixels: the array has " + (colors == null ? 0 : colors.Length) + " colours, the texture " + (width * height) + " pixels.");
                return;
            }
            pixels = (Color[])colors.Clone();
        }

        public void Apply()
        {
        }

        public void Compress(bool highQuality)
        {
        }

        /// <summary>Copies a block of the screen, which the stand-in leaves a blank black frame.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            EnsurePixels();
            int w = (int)source.width;
            int h = (int)source.height;
            for (int y = Math.Max(0, destY); y < Math.Min(height, destY + h); y++)
            {
                for (int x = Math.Max(0, destX); x < Math.Min(width, destX + w); x++)
                {
                    pixels[y * width + x] = Screen.blank_frame;
                }
            }
        }

        /// <summary>Takes the size of a PNG and blanks this texture; false (texture unchanged) for other data.</summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ImageFile.ReadPngSize(data, out w, out h))
            {
                return false;
            }
            texture_width = w;
            texture_height = h;
            pixels = null;
            return true;
        }

        /// <summary>
        /// Packs the textures into this one, shelf by shelf, growing it to the smallest power-of-two
        /// size that holds them (scaled down when they do not fit the maximum), and answers each
        /// texture's place as a rectangle in UV space.
        /// </summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
        {
            int count = textures.Length;
            Rect[] result = new Rect[count];
            for (float scale = 1f; scale > 1f / 4096f; scale *= 0.5f)
            {
                int[] w = new int[count];
                int[] h = new int[count];
                for (int i = 0; i < count; i++)
                {
                    w[i] = textures[i] == null ? 0 : Math.Max(1, (int)(textures[i].width * scale));
                    h[i] = textures[i] == null ? 0 : Math.Max(1, (int)(textures[i].height * scale));
                }
                int best_w = 0;
                int best_h = 0;
                int[] best_x = null;
                int[] best_y = null;
                for (int atlas_w = 1; atlas_w <= maximumAtlasSize; atlas_w *= 2)
                {
                    int[] x, y;
                    int used = Shelve(w, h, padding, atlas_w, out x, out y);
                    if (used < 0)
                    {
                        continue;
                    }
                    int atlas_h = 1;
                    while (atlas_h < used)
                    {
                        atlas_h *= 2;
                    }
                    if (atlas_h <= maximumAtlasSize && (best_x == null || atlas_w * atlas_h < best_w * best_h))
                    {
                        best_w = atlas_w;
                        best_h = atlas_h;
                        best_x = x;
                        best_y = y;
                    }
                }
                if (best_x == null)
                {
                    continue;
                }
                texture_width = best_w;
                texture_height = best_h;
                pixels = new Color[best_w * best_h];
                for (int i = 0; i < count; i++)
                {
                    if (textures[i] == null)
                    {
                        continue;
                    }
                    Blit(textures[i], best_x[i], best_y[i], w[i], h[i]);
                    result[i] = new Rect(best_x[i] / (float)best_w, best_y[i] / (float)best_h, w[i] / (float)best_w, h[i] / (float)best_h);
                }
                return result;
            }
            return result;
        }

        /// <summary>Places the boxes in rows across the given width, tallest first; answers the height used, or -1.</summary>
        private static int Shelve(int[] w, int[] h, int padding, int atlas_w, out int[] x, out int[] y)
        {
            int count = w.Length;
            x = new int[count];
            y = new int[count];
            List<int> order = new List<int>();
            for (int i = 0; i < count; i++)
            {
                if (w[i] > atlas_w)
                {
                    return -1;
                }
                order.Add(i);
            }
            order.Sort((a, b) => h[b] != h[a] ? h[b].CompareTo(h[a]) : a.CompareTo(b));
            int shelf_y = 0;
            int shelf_h = 0;
            int cursor = 0;
            foreach (int i in order)
            {
                if (cursor > 0 && cursor + w[i] > atlas_w)
                {
                    shelf_y += shelf_h + padding;
                    shelf_h = 0;
                    cursor = 0;
                }
                x[i] = cursor;
                y[i] = shelf_y;
                cursor += w[i] + padding;
                shelf_h = Math.Max(shelf_h, h[i]);
            }
            return shelf_y + shelf_h;
        }

        private void Blit(Texture2D source, int at_x, int at_y, int w, int h)
        {
            for (int y = 0; y < h; y++)
            {
                int sy = (int)((y + 0.5f) * source.height / h);
                for (int x = 0; x < w; x++)
                {
                    int sx = (int)((x + 0.5f) * source.width / w);
                    pixels[(at_y + y) * width + at_x + x] = source.pixels == null ? blank : source.pixels[sy * source.width + sx];
                }
            }
        }

        private void EnsurePixels()
        {
            if (pixels == null || pixels.Length != width * height)
            {
                pixels = GetPixels();
            }
        }

        internal override void AfterClone(Object original)
        {
            if (pixels != null)
            {
                pixels = (Color[])pixels.Clone();
            }
        }
    }
}
