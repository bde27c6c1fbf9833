// Stand-in for the engine's textures and cursor. There is no renderer: a Texture2D is a buffer of
// pixels that the code can read and write (row 0 at the bottom, as in Unity), encode to a real PNG
// and pack into an atlas; reading pixels from the screen or a render texture leaves them as they
// are, since nothing is drawn. A RenderTexture is a size. Cursor keeps what was last set so a host
// can read it. StbImageSharp decodes images and StbImageWriteSharp encodes them.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        internal Color32[] Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            Pixels = new Color32[width * height];
        }

        public void Apply() { }

        public bool Reinitialize(int newWidth, int newHeight)
        {
            width = newWidth;
            height = newHeight;
            Pixels = new Color32[newWidth * newHeight];
            return true;
        }

        /// <summary>Nothing is rendered, so there is nothing to read: the pixels stay as they are.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }

        /// <summary>The pixels as an RGBA PNG file, top row first.</summary>
        public byte[] EncodeToPNG()
        {
            var data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var c = Pixels[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 4;
                    data[i] = c.r;
                    data[i + 1] = c.g;
                    data[i + 2] = c.b;
                    data[i + 3] = c.a;
                }
            using var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        /// <summary>A texture decoded from PNG or JPG bytes; null if they are no image.</summary>
        internal static Texture2D Decode(byte[] bytes)
        {
            StbImageSharp.ImageResult image;
            try { image = StbImageSharp.ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return null; }
            if (image == null || image.Data == null) return null;
            var texture = new Texture2D(image.Width, image.Height);
            for (int y = 0; y < image.Height; y++)
                for (int x = 0; x < image.Width; x++)
                {
                    int i = (y * image.Width + x) * 4;
                    texture.Pixels[(image.Height - 1 - y) * image.Width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            return texture;
        }

        /// <summary>
        /// Copies the textures into this one, left to right in rows no wider than maximumAtlasSize,
        /// with padding pixels between them, and resizes it to what they take. Returns where each
        /// went, in 0 to 1 texture coordinates.
        /// </summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize = 2048, bool makeNoLongerReadable = false)
        {
            var places = new List<(int x, int y)>();
            int x = 0, y = 0, rowHeight = 0, usedWidth = 0;
            foreach (var t in textures)
            {
                if (x > 0 && x + t.width > maximumAtlasSize)
                {
                    x = 0;
                    y += rowHeight + padding;
                    rowHeight = 0;
                }
                places.Add((x, y));
                usedWidth = Math.Max(usedWidth, x + t.width);
                rowHeight = Math.Max(rowHeight, t.height);
                x += t.width + padding;
            }
            Reinitialize(Math.Max(1, usedWidth), Math.Max(1, y + rowHeight));
            var rects = new Rect[textures.Length];
            for (int i = 0; i < textures.Length; i++)
            {
                var t = textures[i];
                var (px, py) = places[i];
                for (int ty = 0; ty < t.height; ty++)
                    Array.Copy(t.Pixels, ty * t.width, Pixels, (py + ty) * width + px, t.width);
                rects[i] = new Rect((float)px / width, (float)py / height, (float)t.width / width, (float)t.height / height);
            }
            return rects;
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>Where ReadPixels would read from.</summary>
        public static RenderTexture active { get; set; }

        static RenderTexture()
        {
            Host.Resetting += () => active = null;
        }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public static class Cursor
    {
        public static Texture2D CurrentTexture { get; private set; }
        public static Vector2 CurrentHotspot { get; private set; }
        public static CursorMode CurrentMode { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            CurrentTexture = texture;
            CurrentHotspot = hotspot;
            CurrentMode = cursorMode;
        }
    }
}
