// Stand-in for the engine's Texture, Texture2D and ImageConversion: a real 8-bit RGBA pixel buffer
// in the engine's row order (index = y * width + x, y = 0 the bottom row). PNG/JPG go through
// StbImageSharp / StbImageWriteSharp, whose first row is the top row.
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4 }
    public enum FilterMode { Point, Bilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    public class Texture2D : Texture
    {
        // A placeholder stands in for art that the missing scenes held; the game's art that is read
        // pixel by pixel is flag art, so a placeholder has a flag's size.
        const int PlaceholderWidth = 36, PlaceholderHeight = 24;

        internal Color32[] pixels;

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        Texture2D() : this(PlaceholderWidth, PlaceholderHeight) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException($"Texture2D: size {width}x{height} is out of range");
            this.width = width;
            this.height = height;
            format = textureFormat;
            pixels = new Color32[width * height];
        }

        // Coordinates outside the texture are clamped or repeated by the wrap mode, as in the engine.
        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                x = Math.Clamp(x, 0, width - 1);
                y = Math.Clamp(y, 0, height - 1);
            }
            else
            {
                x = ((x % width) + width) % width;
                y = ((y % height) + height) % height;
            }
            return y * width + x;
        }

        void CheckBlock(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > width || y + h > height)
                throw new ArgumentException($"Texture2D: rectangle ({x}, {y}, {w}, {h}) is out of bounds of {width}x{height}");
        }

        public Color GetPixel(int x, int y) => pixels[Index(x, y)];
        public void SetPixel(int x, int y, Color color) => pixels[Index(x, y)] = color;

        public Color[] GetPixels() => GetPixels(0, 0, width, height);
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = pixels[(y + j) * width + x + i];
            return result;
        }

        public void SetPixels(Color[] colors) => SetPixels(0, 0, width, height, colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight)
                throw new ArgumentException($"Texture2D.SetPixels: {colors?.Length ?? 0} colours for a {blockWidth}x{blockHeight} block");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
        }

        /// <summary>Nothing is uploaded anywhere; the pixels are already the texture's.</summary>
        public void Apply() { }

        // Rows as an image file stores them: top row first, `components` bytes a pixel.
        internal byte[] ToFileRows(int components)
        {
            var data = new byte[width * height * components];
            for (int y = 0; y < height; y++)
            {
                int row = (height - 1 - y) * width * components;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    int o = row + x * components;
                    data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b;
                    if (components == 4) data[o + 3] = c.a;
                }
            }
            return data;
        }

        internal void FromFileRows(int w, int h, byte[] data)
        {
            width = w;
            height = h;
            format = TextureFormat.RGBA32;
            pixels = new Color32[w * h];
            for (int y = 0; y < h; y++)
            {
                int row = (h - 1 - y) * w * 4;
                for (int x = 0; x < w; x++)
                {
                    int o = row + x * 4;
                    pixels[y * w + x] = new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]);
                }
            }
        }
    }

    public static class ImageConversion
    {
        /// <summary>Replaces the texture's size and pixels with the PNG or JPG image; false if the bytes are no image.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            tex.FromFileRows(image.Width, image.Height, image.Data);
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            using var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(tex.ToFileRows(4), tex.width, tex.height,
                StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        public static byte[] EncodeToJPG(this Texture2D tex, int quality = 75)
        {
            using var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WriteJpg(tex.ToFileRows(3), tex.width, tex.height,
                StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, quality);
            return stream.ToArray();
        }
    }
}
