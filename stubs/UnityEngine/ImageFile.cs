// Part of the stand-in for Unity (UnityEngine), written for this game's build; not Unity's code.
// Writes a PNG (zlib through DeflateStream, with adler32 and crc32) and reads the size written in a
// PNG's header. Pixels run bottom row first, as Texture2D keeps them.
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

        // ---- PNG reading ----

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

        /// <summary>The width and height written in a PNG file's header.</summary>
        public static bool ReadPngSize(byte[] d, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (!IsPng(d))
            {
                return false;
            }
            width = BigEndian32(d, 16);
            height = BigEndian32(d, 20);
            return width > 0 && height > 0 && width <= 16384 && height <= 16384;
        }
    }
}
