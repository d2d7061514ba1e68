// Stand-in for the Unity engine: textures hold pixels and encode them to real PNG/JPG bytes (StbImageWriteSharp).
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    /// <summary>A new texture (or a placeholder loaded from Resources) is opaque white.</summary>
    public class Texture2D : Texture
    {
        Color[] _pixels;
        public Texture2D() : this(1, 1) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; this.format = format;
            _pixels = new Color[width * height];
            for (int i = 0; i < _pixels.Length; i++) _pixels[i] = Color.white;
        }
        public TextureFormat format { get; }
        public bool isReadable => true;
        public Color GetPixel(int x, int y) => _pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        /// <summary>
        /// Returns the nearest pixel, clamped at the edges, in this stub; Unity blends the four
        /// surrounding pixels and follows wrapMode.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) => GetPixel((int)(u * width), (int)(v * height));
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = c; }
        public Color[] GetPixels() => (Color[])_pixels.Clone();
        public void SetPixels(Color[] colors) => colors.CopyTo(_pixels, 0);
        public Color32[] GetPixels32() { var r = new Color32[_pixels.Length]; for (int i = 0; i < r.Length; i++) r[i] = _pixels[i]; return r; }
        public void SetPixels32(Color32[] colors) { for (int i = 0; i < colors.Length; i++) _pixels[i] = colors[i]; }
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        public bool Resize(int w, int h) { width = w; height = h; _pixels = new Color[w * h]; return true; }
        public void Reinitialize(int w, int h) => Resize(w, h);
        /// <summary>There is no rendered frame: what is read is the cleared (opaque white) screen.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.white);
        }
        /// <summary>
        /// Always false in this stub, and the texture is left unchanged; Unity decodes PNG or JPG
        /// data and resizes the texture to fit it.
        /// </summary>
        public bool LoadImage(byte[] data) => false;

        byte[] Rgba()
        {
            var bytes = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = _pixels[y * width + x];
                    int o = ((height - 1 - y) * width + x) * 4; // Unity's rows go bottom-up, image rows top-down.
                    bytes[o] = c.r; bytes[o + 1] = c.g; bytes[o + 2] = c.b; bytes[o + 3] = c.a;
                }
            return bytes;
        }
        public byte[] EncodeToPNG()
        {
            using (var ms = new MemoryStream())
            {
                new ImageWriter().WritePng(Rgba(), width, height, ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }
        public byte[] EncodeToJPG(int quality = 75)
        {
            using (var ms = new MemoryStream())
            {
                new ImageWriter().WriteJpg(Rgba(), width, height, ColorComponents.RedGreenBlueAlpha, ms, quality);
                return ms.ToArray();
            }
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
        public void Release() { }
    }

    /// <summary>Reads a file:// URL (the app reads StreamingAssets through it).</summary>
    public class WWW : CustomYieldInstruction, System.IDisposable
    {
        public WWW(string url)
        {
            this.url = url;
            try { bytes = File.ReadAllBytes(new System.Uri(url).LocalPath); }
            catch (System.Exception e) when (e is IOException || e is System.UriFormatException || e is System.UnauthorizedAccessException) { error = e.Message; bytes = new byte[0]; }
        }
        public string url { get; }
        public byte[] bytes { get; }
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public string error { get; }
        public bool isDone => true;
        public override bool keepWaiting => false;
        public void Dispose() { }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex) => tex.EncodeToPNG();
        public static byte[] EncodeToJPG(this Texture2D tex, int quality = 75) => tex.EncodeToJPG(quality);
    }
}
