// Stand-in for Unity's Texture, Texture2D (real PNG/JPEG decode and encode with StbImageSharp/StbImageWriteSharp),
// RenderTexture (a blank pixel buffer: nothing renders), Sprite and ImageConversion.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each texture's pixels in a Color32 array with row 0 at the bottom. Texture2D reads and
    /// writes that array directly, and its PNG and JPEG paths flip rows between it and the top-down
    /// order of the image codecs.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
        /// <summary>
        /// Always true here, even after LoadImage with markNonReadable, which this stub ignores; in
        /// Unity a texture made non-readable reports false.
        /// </summary>
        public virtual bool isReadable => true;
        internal Color32[] px = new Color32[0];   // row 0 is the bottom row, as in Unity
        internal Color32 Pixel(int x, int y) => px.Length == 0 ? default : px[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        internal override Object CloneAsset() { var t = (Texture)MemberwiseClone(); t.px = (Color32[])px.Clone(); return t; }
    }

    public sealed class Texture2D : Texture
    {
        static Texture2D black, white;
        public TextureFormat format { get; private set; }
        /// <summary>
        /// Fixed at 1 in this stub; Unity counts the real mip levels, so a texture made with a mip
        /// chain reports more than one.
        /// </summary>
        public int mipmapCount => 1;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            format = textureFormat;
            Init(width, height);
            var c = new Color32(205, 205, 205, 205);   // Unity's fresh-texture grey
            for (int i = 0; i < px.Length; i++) px[i] = c;
        }
        void Init(int w, int h) { width = Math.Max(0, w); height = Math.Max(0, h); px = new Color32[width * height]; }

        public static Texture2D blackTexture => black ??= Solid(new Color32(0, 0, 0, 255), "Black");
        public static Texture2D whiteTexture => white ??= Solid(new Color32(255, 255, 255, 255), "White");
        static Texture2D Solid(Color32 c, string n)
        {
            var t = new Texture2D(4, 4) { name = n };
            for (int i = 0; i < t.px.Length; i++) t.px[i] = c;
            return t;
        }
        internal static void ResetStatics() { black = white = null; }

        /// Decodes PNG/JPEG (and the other formats stb reads) and resizes the texture to the image.
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            if (data == null || data.Length == 0) return false;
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null || img.Data == null) return false;
            Init(img.Width, img.Height);
            for (int y = 0; y < height; y++)
            {
                int src = (height - 1 - y) * width * 4, dst = y * width;
                for (int x = 0; x < width; x++, src += 4)
                    px[dst + x] = new Color32(img.Data[src], img.Data[src + 1], img.Data[src + 2], img.Data[src + 3]);
            }
            if (img.SourceComp == StbImageSharp.ColorComponents.RedGreenBlue || img.SourceComp == StbImageSharp.ColorComponents.Grey)
                format = TextureFormat.RGB24;
            else if (format == TextureFormat.RGB24) format = TextureFormat.RGBA32;
            return true;
        }

        byte[] Raw(bool alpha)
        {
            int n = alpha ? 4 : 3;
            var d = new byte[width * height * n];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var c = px[(height - 1 - y) * width + x]; int o = (y * width + x) * n;
                    d[o] = c.r; d[o + 1] = c.g; d[o + 2] = c.b; if (alpha) d[o + 3] = c.a;
                }
            return d;
        }
        bool HasAlpha => format != TextureFormat.RGB24 && format != TextureFormat.RGB565 && format != TextureFormat.DXT1;
        public byte[] EncodeToPNG()
        {
            if (width == 0 || height == 0) return new byte[0];
            using (var ms = new MemoryStream())
            {
                bool a = HasAlpha;
                new StbImageWriteSharp.ImageWriter().WritePng(Raw(a), width, height, a ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, ms);
                return ms.ToArray();
            }
        }
        public byte[] EncodeToJPG(int quality = 75)
        {
            if (width == 0 || height == 0) return new byte[0];
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(Raw(false), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, ms, Mathf.Clamp(quality, 1, 100));
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Out-of-range coordinates are always clamped here, while Unity clamps or repeats them
        /// according to wrapMode.
        /// </summary>
        public Color GetPixel(int x, int y) => Pixel(x, y);
        public Color GetPixelBilinear(float u, float v)
        {
            if (px.Length == 0) return default;
            float fx = u * width - 0.5f, fy = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(fx), y0 = Mathf.FloorToInt(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Wrap(x0, y0), b = Wrap(x0 + 1, y0), c = Wrap(x0, y0 + 1), d = Wrap(x0 + 1, y0 + 1);
            return Color.Lerp(Color.Lerp(a, b, tx), Color.Lerp(c, d, tx), ty);
        }
        Color Wrap(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Repeat) { x = ((x % width) + width) % width; y = ((y % height) + height) % height; }
            return Pixel(x, y);
        }
        public Color[] GetPixels() => GetPixels(0, 0, width, height);
        public Color[] GetPixels(int miplevel) => GetPixels();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel = 0)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = Pixel(x + i, y + j);
            return r;
        }
        public Color32[] GetPixels32(int miplevel = 0) => (Color32[])px.Clone();
        /// <summary>
        /// Out-of-range coordinates are dropped here, while Unity clamps or repeats them according
        /// to wrapMode.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) px[y * width + x] = color; }
        public void SetPixels(Color[] colors) => SetPixels(0, 0, width, height, colors);
        public void SetPixels(Color[] colors, int miplevel) => SetPixels(colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel = 0)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public void SetPixels32(Color32[] colors, int miplevel = 0)
        {
            if (colors == null || colors.Length < px.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, px, px.Length);
        }
        /// <summary>
        /// Empty, because pixel calls already write into the array; Unity needs Apply to send pixel
        /// changes to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
        public bool Resize(int w, int h) { Init(w, h); return true; }
        public bool Resize(int w, int h, TextureFormat f, bool hasMipMap) { format = f; Init(w, h); return true; }
        public bool Reinitialize(int w, int h) => Resize(w, h);
        /// Copies from RenderTexture.active (blank, as nothing renders) into this texture.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var src = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                    SetPixel(destX + i, destY + j, src != null ? src.Pixel((int)source.x + i, (int)source.y + j) : default(Color32));
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        RenderTexture() : this(256, 256, 24) { }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height; this.depth = depth; this.format = format;
            px = new Color32[width * height];
        }
        /// <summary>
        /// Create and IsCreated always give true and Release does nothing; in Unity IsCreated is
        /// false until the texture is actually created.
        /// </summary>
        public bool Create() => true;
        public void Release() { }
        public bool IsCreated() => true;
        /// <summary>
        /// Always a new texture; Unity reuses pooled temporaries, and ReleaseTemporary, empty here,
        /// returns them to the pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) => new RenderTexture(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            if (texture == null) { Debug.LogError("Sprite.Create: texture is null"); return null; }
            // pivot is normalized (0..1) in the call; Unity reports it in pixels.
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture.name };
        }
        internal static Sprite Blank(Texture2D t) => Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable) => tex.LoadImage(data, markNonReadable);
        public static bool LoadImage(this Texture2D tex, byte[] data) => tex.LoadImage(data, false);
        public static byte[] EncodeToPNG(this Texture2D tex) => tex.EncodeToPNG();
        public static byte[] EncodeToJPG(this Texture2D tex, int quality) => tex.EncodeToJPG(quality);
        public static byte[] EncodeToJPG(this Texture2D tex) => tex.EncodeToJPG();
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat { None = 0, R8G8B8_UNorm = 7, R8G8B8A8_UNorm = 8, R8G8B8A8_SRGB = 4 }
}
