// Stand-in for Unity's textures: Texture2D keeps its pixels in memory; nothing is drawn or uploaded.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
    }

    /// <summary>Base of textures: a size.</summary>
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    /// <summary>A texture whose pixels live in memory, row 0 at the bottom as in Unity.</summary>
    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>Coordinates outside the texture wrap round (Unity's default Repeat mode).</summary>
        public Color GetPixel(int x, int y)
        {
            if (pixels.Length == 0)
            {
                return default(Color);
            }
            return pixels[Wrap(y, height) * width + Wrap(x, width)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && x < width && y >= 0 && y < height)
            {
                pixels[y * width + x] = color;
            }
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, width, height, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
                }
            }
        }

        /// <summary>u, v in 0..1 over the texture, blended between the four nearest pixels.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * width - 0.5f;
            float fy = v * height - 0.5f;
            int x0 = (int)Math.Floor(fx);
            int y0 = (int)Math.Floor(fy);
            float tx = fx - x0;
            float ty = fy - y0;
            Color bottom = Mix(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color top = Mix(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Mix(bottom, top, ty);
        }

        /// <summary>As in Unity, the pixels after a resize are undefined: here they are cleared.</summary>
        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            return true;
        }

        /// <summary>Nothing renders, so what is read from the screen is black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Color black = Color.black;
            for (int j = 0; j < (int)source.height; j++)
            {
                for (int i = 0; i < (int)source.width; i++)
                {
                    SetPixel(destX + i, destY + j, black);
                }
            }
        }

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }

        /// <summary>
        /// Not a real JPEG: the JPEG start marker (FF D8), width and height as two big-endian
        /// 16-bit numbers, the RGB bytes row by row from the bottom, then the end marker (FF D9).
        /// </summary>
        public byte[] EncodeToJPG()
        {
            byte[] bytes = new byte[2 + 4 + pixels.Length * 3 + 2];
            bytes[0] = 0xFF;
            bytes[1] = 0xD8;
            bytes[2] = (byte)(width >> 8);
            bytes[3] = (byte)width;
            bytes[4] = (byte)(height >> 8);
            bytes[5] = (byte)height;
            int n = 6;
            foreach (Color c in pixels)
            {
                bytes[n++] = ToByte(c.r);
                bytes[n++] = ToByte(c.g);
                bytes[n++] = ToByte(c.b);
            }
            bytes[n++] = 0xFF;
            bytes[n] = 0xD9;
            return bytes;
        }

        private static int Wrap(int i, int size)
        {
            i %= size;
            return i < 0 ? i + size : i;
        }

        private static Color Mix(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        private static byte ToByte(float f)
        {
            return (byte)Math.Round(Mathf.Clamp01(f) * 255f);
        }
    }

    /// <summary>A render target handle; nothing renders into it.</summary>
    public struct RenderBuffer
    {
    }

    /// <summary>A render target texture that keeps its size; nothing renders into it.</summary>
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public RenderBuffer colorBuffer { get { return new RenderBuffer(); } }
        public RenderBuffer depthBuffer { get { return new RenderBuffer(); } }

        public void Release()
        {
        }
    }
}
