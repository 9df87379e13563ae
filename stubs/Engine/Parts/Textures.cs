// Stand-in for Unity's Texture, Texture2D and Sprite: a texture keeps RGBA pixels (stored top row first, as in PNG;
// Unity's pixel coordinates start at the bottom row) and encodes/decodes plain PNG.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        internal byte[] rgba;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            rgba = new byte[width * height * 4];
        }

        // Row y counted from the bottom, as in Unity, to the byte offset of its first pixel.
        int Row(int y) { return (height - 1 - y) * width * 4; }

        // Rows from the bottom, left to right, as Unity orders them.
        public void SetPixels(Color[] colors)
        {
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = colors[y * width + x];
                    int o = Row(y) + x * 4;
                    rgba[o] = ToByte(c.r); rgba[o + 1] = ToByte(c.g); rgba[o + 2] = ToByte(c.b); rgba[o + 3] = ToByte(c.a);
                }
        }

        // Bilinear sample at normalized u, v (v = 0 at the bottom), clamped at the edges.
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * width - 0.5f, fy = v * height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            var ch = new float[4];
            for (int k = 0; k < 4; k++)
            {
                float a = Lerp(At(x0, y0, k), At(x0 + 1, y0, k), tx), b = Lerp(At(x0, y0 + 1, k), At(x0 + 1, y0 + 1, k), tx);
                ch[k] = Lerp(a, b, ty) / 255f;
            }
            return new Color(ch[0], ch[1], ch[2], ch[3]);
        }

        // Nothing is rendered here, so the screen reads as opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = Math.Max(0, destY); y < Math.Min(height, destY + (int)source.height); y++)
                for (int x = Math.Max(0, destX); x < Math.Min(width, destX + (int)source.width); x++)
                {
                    int o = Row(y) + x * 4;
                    rgba[o] = rgba[o + 1] = rgba[o + 2] = 0; rgba[o + 3] = 255;
                }
        }

        // Uploads to the GPU in Unity; pixels are already current here.
        public void Apply() { }

        float At(int x, int y, int k)
        {
            x = Math.Min(Math.Max(x, 0), width - 1);
            y = Math.Min(Math.Max(y, 0), height - 1);
            return rgba[Row(y) + x * 4 + k];
        }

        static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

        static byte ToByte(float f) { return (byte)Math.Round(Math.Min(Math.Max(f, 0f), 1f) * 255f); }

        // 8-bit RGBA PNG, filter 0, inside zlib "stored" (uncompressed) deflate blocks.
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                raw.Write(rgba, y * width * 4, width * 4);
            }
            byte[] data = raw.ToArray();
            // Stored blocks leave the data uncompressed, so the file is larger than the compressed
            // PNG Unity writes.
            var z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x01);
            int pos = 0;
            do
            {
                int n = Math.Min(65535, data.Length - pos);
                z.WriteByte((byte)(pos + n == data.Length ? 1 : 0));
                z.WriteByte((byte)n); z.WriteByte((byte)(n >> 8));
                z.WriteByte((byte)~n); z.WriteByte((byte)(~n >> 8));
                z.Write(data, pos, n);
                pos += n;
            } while (pos < data.Length);
            uint a = 1, b = 0;
            foreach (byte d in data) { a = (a + d) % 65521; b = (b + a) % 65521; }
            WriteBE(z, (b << 16) | a);

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new MemoryStream();
            WriteBE(ihdr, (uint)width); WriteBE(ihdr, (uint)height);
            ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", ihdr.ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // Texture from file bytes: 8-bit RGB/RGBA PNGs are decoded; other PNGs and JPEGs give a blank texture of their
        // size; anything else gives a blank 8x8, as Unity shows for undecodable data.
        internal static Texture2D FromBytes(byte[] bytes)
        {
            try
            {
                if (bytes.Length > 24 && bytes[0] == 137 && bytes[1] == 80 && bytes[2] == 78 && bytes[3] == 71) return DecodePng(bytes);
                // JPEG pixels are not decoded: only the size is read from the first start-of-frame
                // marker, while Unity's LoadImage decodes the image itself.
                if (bytes.Length > 4 && bytes[0] == 0xFF && bytes[1] == 0xD8)
                {
                    int p = 2;
                    while (p + 9 < bytes.Length && bytes[p] == 0xFF)
                    {
                        int m = bytes[p + 1], len = (bytes[p + 2] << 8) | bytes[p + 3];
                        if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                            return new Texture2D((bytes[p + 7] << 8) | bytes[p + 8], (bytes[p + 5] << 8) | bytes[p + 6]);
                        p += 2 + len;
                    }
                }
            }
            catch (Exception) { }
            return new Texture2D(8, 8);
        }

        static Texture2D DecodePng(byte[] f)
        {
            int w = (int)ReadBE(f, 16), h = (int)ReadBE(f, 20);
            int depth = f[24], type = f[25], interlace = f[28];
            var tex = new Texture2D(w, h);
            int ch = type == 6 ? 4 : type == 2 ? 3 : 0;
            // Grey, palette, 16-bit and interlaced PNGs stay blank (all bytes zero) here, while
            // Unity decodes those too.
            if (depth != 8 || ch == 0 || interlace != 0) return tex;

            var idat = new MemoryStream();
            for (int p = 8; p + 8 <= f.Length;)
            {
                int len = (int)ReadBE(f, p);
                string kind = System.Text.Encoding.ASCII.GetString(f, p + 4, 4);
                if (kind == "IDAT") idat.Write(f, p + 8, len);
                p += 12 + len;
            }
            idat.Position = 2;
            var raw = new MemoryStream();
            using (var inflate = new DeflateStream(idat, CompressionMode.Decompress)) inflate.CopyTo(raw);
            byte[] r = raw.ToArray();

            int stride = w * ch;
            var prev = new byte[stride];
            var cur = new byte[stride];
            for (int y = 0; y < h; y++)
            {
                int filter = r[y * (stride + 1)];
                Buffer.BlockCopy(r, y * (stride + 1) + 1, cur, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int left = i >= ch ? cur[i - ch] : 0, up = prev[i], ul = i >= ch ? prev[i - ch] : 0;
                    int pred = filter == 1 ? left : filter == 2 ? up : filter == 3 ? (left + up) / 2 : filter == 4 ? Paeth(left, up, ul) : 0;
                    cur[i] = (byte)(cur[i] + pred);
                }
                for (int x = 0; x < w; x++)
                {
                    int o = (y * w + x) * 4;
                    tex.rgba[o] = cur[x * ch]; tex.rgba[o + 1] = cur[x * ch + 1]; tex.rgba[o + 2] = cur[x * ch + 2];
                    tex.rgba[o + 3] = ch == 4 ? cur[x * ch + 3] : (byte)255;
                }
                var t = prev; prev = cur; cur = t;
            }
            return tex;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        static uint ReadBE(byte[] b, int o) { return (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]); }

        static void WriteBE(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }

        static void Chunk(Stream s, string kind, byte[] data)
        {
            byte[] k = System.Text.Encoding.ASCII.GetBytes(kind);
            WriteBE(s, (uint)data.Length);
            s.Write(k, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte[] part in new[] { k, data })
                foreach (byte d in part)
                {
                    crc ^= d;
                    for (int i = 0; i < 8; i++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            WriteBE(s, ~crc);
        }
    }

    public class Sprite : Object
    {
        // Named "" like a sprite made at run time; the texture is not drawn.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The texture, rect and pivot arguments are not kept, whereas a Unity sprite exposes
            // them through its texture, rect and pivot properties.
            return new Sprite { name = "" };
        }
    }
}
