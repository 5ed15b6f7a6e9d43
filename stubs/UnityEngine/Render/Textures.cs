// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, Sprite, Material, Font (Unity is not on this machine): pixels kept in memory, PNG through BigGustave; nothing renders.
using System;
using System.Collections.Generic;
using BigGustave;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException() { }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, BGRA32 = 14 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        int w, h;
        Color32[] px;
        public TextureFormat format { get; private set; }
        // Blank placeholder (Resources.Load of missing art).
        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.format = format; Resize(width, height); }
        public override int width => w;
        public override int height => h;

        public bool Resize(int width, int height)
        {
            w = Math.Max(1, width); h = Math.Max(1, height);
            px = new Color32[w * h];
            Array.Fill(px, new Color32(255, 255, 255, 255));
            return true;
        }

        // Unity's origin is the bottom-left pixel; coordinates outside repeat (the default wrap mode).
        int Index(int x, int y) => (int)Mathf.Repeat(y, h) * w + (int)Mathf.Repeat(x, w);
        public Color GetPixel(int x, int y) => px[Index(x, y)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && x < w && y >= 0 && y < h) px[y * w + x] = c; }
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        // Nothing is rendered, so the screen or render target reads back as opaque black.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
        }

        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            Png png;
            try { png = Png.Open(data, (IChunkVisitor)null); } catch (Exception) { return false; }
            format = png.HasAlphaChannel ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            Resize(png.Width, png.Height);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++) { var p = png.GetPixel(x, h - 1 - y); px[y * w + x] = new Color32(p.R, p.G, p.B, p.A); }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            bool alpha = format != TextureFormat.RGB24 && format != TextureFormat.RGB565;
            var bytes = new byte[w * h * 4]; // despite its name, FromBgra32Pixels reads R, G, B, A order
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    var c = px[(h - 1 - y) * w + x]; int i = (y * w + x) * 4;
                    bytes[i] = c.r; bytes[i + 1] = c.g; bytes[i + 2] = c.b; bytes[i + 3] = alpha ? c.a : (byte)255;
                }
            // Always written with an alpha channel: BigGustave 1.0.6 writes broken RGB-only files for odd widths.
            return PngBuilder.FromBgra32Pixels(bytes, w, h, true).Save();
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTexture() : this(256, 256, 24) { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    public class Sprite : Object
    {
        Texture2D tex;
        Rect? area;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        // A placeholder sprite (missing art) carries a blank texture.
        public Texture2D texture => tex ??= new Texture2D();
        public Rect rect => area ?? new Rect(0, 0, texture.width, texture.height);
        public Rect textureRect => rect;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { tex = texture, area = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
    }

    public class Material : Object
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        int owner;
        // Instantiate copies fields shallowly; a copy gets its own property table on first use.
        Dictionary<string, object> Props { get { if (owner != id) { props = new Dictionary<string, object>(props); owner = id; } return props; } }
        public Material() { owner = id; }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetTexture(string name, Texture value) => Props[name] = value;
        public Texture GetTexture(string name) => Props.TryGetValue(name, out var v) ? v as Texture : null;
    }

    public class Font : Object
    {
        public Font() { }
    }
}
