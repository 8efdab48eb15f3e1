// Part of the stand-in for Unity (UnityEngine), written for this game's build; not Unity's code.
// Reads and writes the image and sound files the engine meets: a small PNG encoder and decoder
// (zlib through DeflateStream, with adler32 and crc32), the sizes written in the headers of other
// image formats, and the length of WAV and Ogg Vorbis sounds. Pixels run bottom row first, as
// Texture2D keeps them.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    internal static class ImageFile
    {
        private static readonly byte[] png_signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static uint[] crc_table;

        // ---- PNG writing ----

        /// <summary>An 8-bit RGBA PNG of the pixels (bottom row first).</summary>
        public static byte[] EncodePng(int width, int height, Color[] pixels, Color fill)
        {
            byte[] raw = new byte[height * (width * 4 + 1)];
            int at = 0;
            for (int row = height - 1; row >= 0; row--)
            {
                raw[at++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels == null ? fill : pixels[row * width + x];
                    raw[at++] = ToByte(c.r);
                    raw[at++] = ToByte(c.g);
                    raw[at++] = ToByte(c.b);
                    raw[at++] = ToByte(c.a);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(png_signature, 0, png_signature.Length);
            byte[] header = new byte[13];
            PutBigEndian(header, 0, (uint)width);
            PutBigEndian(header, 4, (uint)height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", ZlibCompress(raw));
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte ToByte(float f)
        {
            return (byte)Math.Round(Mathf.Clamp01(f) * 255f);
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] length = new byte[4];
            PutBigEndian(length, 0, (uint)data.Length);
            s.Write(length, 0, 4);
            byte[] type_and_data = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, type_and_data, 0);
            Buffer.BlockCopy(data, 0, type_and_data, 4, data.Length);
            s.Write(type_and_data, 0, type_and_data.Length);
            byte[] crc = new byte[4];
            PutBigEndian(crc, 0, Crc32(type_and_data));
            s.Write(crc, 0, 4);
        }

        private static byte[] ZlibCompress(byte[] data)
        {
            MemoryStream output = new MemoryStream();
            output.WriteByte(0x78);
            output.WriteByte(0x9C);
            using (DeflateStream deflate = new DeflateStream(output, CompressionMode.Compress, true))
            {
                deflate.Write(data, 0, data.Length);
            }
            byte[] adler = new byte[4];
            PutBigEndian(adler, 0, Adler32(data));
            output.Write(adler, 0, 4);
            return output.ToArray();
        }

        private static uint Adler32(byte[] data)
        {
            uint a = 1;
            uint b = 0;
            foreach (byte d in data)
            {
                a = (a + d) % 65521;
                b = (b + a) % 65521;
            }
            return (b << 16) | a;
        }

        private static uint Crc32(byte[] data)
        {
            if (crc_table == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                crc_table = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte d in data)
            {
                crc = crc_table[(crc ^ d) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFFu;
        }

        private static void PutBigEndian(byte[] buffer, int at, uint value)
        {
            buffer[at] = (byte)(value >> 24);
            buffer[at + 1] = (byte)(value >> 16);
            buffer[at + 2] = (byte)(value >> 8);
            buffer[at + 3] = (byte)value;
        }

        private static int BigEndian32(byte[] b, int at)
        {
            return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
        }

        private static int BigEndian16(byte[] b, int at)
        {
            return (b[at] << 8) | b[at + 1];
        }

        private static int LittleEndian16(byte[] b, int at)
        {
            return b[at] | (b[at + 1] << 8);
        }

        private static int LittleEndian32(byte[] b, int at)
        {
            return b[at] | (b[at + 1] << 8) | (b[at + 2] << 16) | (b[at + 3] << 24);
        }

        // ---- image reading ----

        public static bool IsPng(byte[] data)
        {
            if (data == null || data.Length < 24)
            {
                return false;
            }
            for (int i = 0; i < png_signature.Length; i++)
            {
                if (data[i] != png_signature[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>The width and height written in an image file's header (PNG, JPEG, TGA, PSD, DDS, BMP, GIF).</summary>
        public static bool ReadSize(byte[] d, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (d == null || d.Length < 26)
            {
                return false;
            }
            if (IsPng(d))
            {
                width = BigEndian32(d, 16);
                height = BigEndian32(d, 20);
            }
            else if (d[0] == 0xFF && d[1] == 0xD8)
            {
                return JpegSize(d, out width, out height);
            }
            else if (d[0] == '8' && d[1] == 'B' && d[2] == 'P' && d[3] == 'S')
            {
                height = BigEndian32(d, 14);
                width = BigEndian32(d, 18);
            }
            else if (d[0] == 'D' && d[1] == 'D' && d[2] == 'S' && d[3] == ' ')
            {
                height = LittleEndian32(d, 12);
                width = LittleEndian32(d, 16);
            }
            else if (d[0] == 'B' && d[1] == 'M')
            {
                width = LittleEndian32(d, 18);
                height = Math.Abs(LittleEndian32(d, 22));
            }
            else if (d[0] == 'G' && d[1] == 'I' && d[2] == 'F')
            {
                width = LittleEndian16(d, 6);
                height = LittleEndian16(d, 8);
            }
            else if (d[1] <= 1 && (d[2] == 1 || d[2] == 2 || d[2] == 3 || d[2] == 9 || d[2] == 10 || d[2] == 11))
            {
                width = LittleEndian16(d, 12);
                height = LittleEndian16(d, 14);
            }
            return width > 0 && height > 0 && width <= 16384 && height <= 16384;
        }

        private static bool JpegSize(byte[] d, out int width, out int height)
        {
            width = 0;
            height = 0;
            int at = 2;
            while (at + 9 < d.Length)
            {
                if (d[at] != 0xFF)
                {
                    return false;
                }
                byte marker = d[at + 1];
                if (marker == 0xFF)
                {
                    at++;
                    continue;
                }
                int length = BigEndian16(d, at + 2);
                bool start_of_frame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (start_of_frame)
                {
                    height = BigEndian16(d, at + 5);
                    width = BigEndian16(d, at + 7);
                    return width > 0 && height > 0;
                }
                at += 2 + length;
            }
            return false;
        }

        /// <summary>Decodes a non-interlaced PNG (any colour type, bit depth 1 to 16); pixels bottom row first.</summary>
        public static bool DecodePng(byte[] d, out int width, out int height, out Color[] pixels)
        {
            width = 0;
            height = 0;
            pixels = null;
            if (!IsPng(d))
            {
                return false;
            }
            try
            {
                int bit_depth = 8;
                int color_type = 6;
                int interlace = 0;
                byte[] palette = null;
                byte[] transparency = null;
                MemoryStream idat = new MemoryStream();
                int at = 8;
                while (at + 8 <= d.Length)
                {
                    int length = BigEndian32(d, at);
                    string type = Encoding.ASCII.GetString(d, at + 4, 4);
                    int data = at + 8;
                    if (type == "IHDR")
                    {
                        width = BigEndian32(d, data);
                        height = BigEndian32(d, data + 4);
                        bit_depth = d[data + 8];
                        color_type = d[data + 9];
                        interlace = d[data + 12];
                    }
                    else if (type == "PLTE")
                    {
                        palette = new byte[length];
                        Buffer.BlockCopy(d, data, palette, 0, length);
                    }
                    else if (type == "tRNS")
                    {
                        transparency = new byte[length];
                        Buffer.BlockCopy(d, data, transparency, 0, length);
                    }
                    else if (type == "IDAT")
                    {
                        idat.Write(d, data, length);
                    }
                    else if (type == "IEND")
                    {
                        break;
                    }
                    at = data + length + 4;
                }
                if (width <= 0 || height <= 0 || interlace != 0)
                {
                    return false;
                }
                int channels = color_type == 0 ? 1 : color_type == 2 ? 3 : color_type == 3 ? 1 : color_type == 4 ? 2 : 4;
                int bits_per_pixel = channels * bit_depth;
                int stride = (width * bits_per_pixel + 7) / 8;
                int bpp = Math.Max(1, bits_per_pixel / 8);
                byte[] raw = ZlibDecompress(idat.ToArray(), height * (stride + 1));
                byte[] previous = new byte[stride];
                byte[] line = new byte[stride];
                pixels = new Color[width * height];
                int max = (1 << bit_depth) - 1;
                float[] s = new float[channels];
                int[] v = new int[channels];
                for (int y = 0; y < height; y++)
                {
                    int filter = raw[y * (stride + 1)];
                    Buffer.BlockCopy(raw, y * (stride + 1) + 1, line, 0, stride);
                    Unfilter(filter, line, previous, bpp);
                    int row = height - 1 - y;
                    for (int x = 0; x < width; x++)
                    {
                        for (int c = 0; c < channels; c++)
                        {
                            v[c] = Sample(line, x * channels + c, bit_depth);
                            s[c] = v[c] / (float)max;
                        }
                        Color color;
                        switch (color_type)
                        {
                            case 0:
                                color = new Color(s[0], s[0], s[0], 1f);
                                if (transparency != null && transparency.Length >= 2 && v[0] == BigEndian16(transparency, 0))
                                {
                                    color.a = 0f;
                                }
                                break;
                            case 2:
                                color = new Color(s[0], s[1], s[2], 1f);
                                if (transparency != null && transparency.Length >= 6 && v[0] == BigEndian16(transparency, 0) && v[1] == BigEndian16(transparency, 2) && v[2] == BigEndian16(transparency, 4))
                                {
                                    color.a = 0f;
                                }
                                break;
                            case 3:
                                int i = v[0];
                                color = palette != null && i * 3 + 2 < palette.Length
                                    ? new Color(palette[i * 3] / 255f, palette[i * 3 + 1] / 255f, palette[i * 3 + 2] / 255f, 1f)
                                    : new Color(0f, 0f, 0f, 1f);
                                if (transparency != null && i < transparency.Length)
                                {
                                    color.a = transparency[i] / 255f;
                                }
                                break;
                            case 4:
                                color = new Color(s[0], s[0], s[0], s[1]);
                                break;
                            default:
                                color = new Color(s[0], s[1], s[2], s[3]);
                                break;
                        }
                        pixels[row * width + x] = color;
                    }
                    byte[] swap = previous;
                    previous = line;
                    line = swap;
                }
                return true;
            }
            catch (Exception)
            {
                pixels = null;
                return false;
            }
        }

        private static int Sample(byte[] line, int index, int bit_depth)
        {
            switch (bit_depth)
            {
                case 16:
                    return (line[index * 2] << 8) | line[index * 2 + 1];
                case 8:
                    return line[index];
                default:
                    int bit = index * bit_depth;
                    int shift = 8 - bit_depth - (bit % 8);
                    return (line[bit / 8] >> shift) & ((1 << bit_depth) - 1);
            }
        }

        private static void Unfilter(int filter, byte[] line, byte[] previous, int bpp)
        {
            for (int i = 0; i < line.Length; i++)
            {
                int left = i >= bpp ? line[i - bpp] : 0;
                int up = previous[i];
                int up_left = i >= bpp ? previous[i - bpp] : 0;
                int add;
                switch (filter)
                {
                    case 1:
                        add = left;
                        break;
                    case 2:
                        add = up;
                        break;
                    case 3:
                        add = (left + up) / 2;
                        break;
                    case 4:
                        int p = left + up - up_left;
                        int pa = Math.Abs(p - left);
                        int pb = Math.Abs(p - up);
                        int pc = Math.Abs(p - up_left);
                        add = pa <= pb && pa <= pc ? left : pb <= pc ? up : up_left;
                        break;
                    default:
                        add = 0;
                        break;
                }
                line[i] = (byte)(line[i] + add);
            }
        }

        private static byte[] ZlibDecompress(byte[] data, int expected)
        {
            byte[] result = new byte[expected];
            using (DeflateStream inflate = new DeflateStream(new MemoryStream(data, 2, data.Length - 2), CompressionMode.Decompress))
            {
                int read = 0;
                while (read < expected)
                {
                    int n = inflate.Read(result, read, expected - read);
                    if (n <= 0)
                    {
                        break;
                    }
                    read += n;
                }
            }
            return result;
        }

        // ---- sound reading ----

        /// <summary>The length in seconds of a WAV or Ogg Vorbis file, or 0 when it cannot be told.</summary>
        public static float SoundLength(byte[] d)
        {
            if (d == null || d.Length < 44)
            {
                return 0f;
            }
            try
            {
                if (d[0] == 'R' && d[1] == 'I' && d[2] == 'F' && d[3] == 'F')
                {
                    return WavLength(d);
                }
                if (d[0] == 'O' && d[1] == 'g' && d[2] == 'g' && d[3] == 'S')
                {
                    return OggLength(d);
                }
            }
            catch (Exception)
            {
            }
            return 0f;
        }

        private static float WavLength(byte[] d)
        {
            int at = 12;
            int byte_rate = 0;
            while (at + 8 <= d.Length)
            {
                string id = Encoding.ASCII.GetString(d, at, 4);
                int size = LittleEndian32(d, at + 4);
                if (id == "fmt ")
                {
                    byte_rate = LittleEndian32(d, at + 16);
                }
                else if (id == "data")
                {
                    int data_size = Math.Min(size, d.Length - at - 8);
                    return byte_rate > 0 ? data_size / (float)byte_rate : 0f;
                }
                at += 8 + size + (size & 1);
            }
            return 0f;
        }

        private static float OggLength(byte[] d)
        {
            int rate = 0;
            for (int i = 0; i + 16 < d.Length && i < 4096; i++)
            {
                if (d[i] == 1 && d[i + 1] == 'v' && d[i + 2] == 'o' && d[i + 3] == 'r' && d[i + 4] == 'b' && d[i + 5] == 'i' && d[i + 6] == 's')
                {
                    rate = LittleEndian32(d, i + 12);
                    break;
                }
            }
            if (rate <= 0)
            {
                return 0f;
            }
            for (int i = d.Length - 14; i >= 0; i--)
            {
                if (d[i] == 'O' && d[i + 1] == 'g' && d[i + 2] == 'g' && d[i + 3] == 'S')
                {
                    long granule = (uint)LittleEndian32(d, i + 6) | ((long)LittleEndian32(d, i + 10) << 32);
                    return granule > 0 ? granule / (float)rate : 0f;
                }
            }
            return 0f;
        }
    }
}
