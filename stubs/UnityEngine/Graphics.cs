// A stand-in for the Unity engine: textures, shaders, materials and GL. There is no renderer;
// GL and Material only count what would have been drawn, in counters a test can read.
using System;
using StbImageSharp;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5 }

    public enum RenderTextureFormat { ARGB32 = 0 }

    public class Texture : Object
    {
        internal int w, h;
        internal Texture() { }

        public int width { get { return w; } }
        public int height { get { return h; } }
    }

    public class Texture2D : Texture
    {
        internal Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            Resize(width, height);
        }

        internal void Resize(int width, int height)
        {
            w = Math.Max(0, width);
            h = Math.Max(0, height);
            pixels = new Color[w * h];
        }

        // Unity's default wrap mode is Repeat: coordinates outside the texture wrap around.
        private static int Wrap(int v, int size) { int m = v % size; return m < 0 ? m + size : m; }

        public Color GetPixel(int x, int y)
        {
            if (w == 0 || h == 0) return default(Color);
            return pixels[Wrap(y, h) * w + Wrap(x, w)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (w == 0 || h == 0) return;
            pixels[Wrap(y, h) * w + Wrap(x, w)] = color;
        }

        public Color GetPixelBilinear(float u, float v)
        {
            if (w == 0 || h == 0) return default(Color);
            float fx = u * w - 0.5f, fy = v * h - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color c00 = GetPixel(x0, y0), c10 = GetPixel(x0 + 1, y0);
            Color c01 = GetPixel(x0, y0 + 1), c11 = GetPixel(x0 + 1, y0 + 1);
            return Lerp(Lerp(c00, c10, tx), Lerp(c01, c11, tx), ty);
        }

        private static Color Lerp(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        /// <summary>Decodes a PNG or JPG (with StbImageSharp) into the pixels, bottom row first as in Unity; false for data it cannot decode.</summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try { image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            Resize(image.Width, image.Height);
            byte[] d = image.Data;
            for (int i = 0; i < w * h; i++)
                pixels[(h - 1 - i / w) * w + i % w] = new Color(d[4 * i] / 255f, d[4 * i + 1] / 255f, d[4 * i + 2] / 255f, d[4 * i + 3] / 255f);
            return true;
        }

        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        internal bool mipMap;
        internal int depth;
        internal bool released;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            w = width; h = height; this.depth = depth;
        }

        public bool useMipMap { set { mipMap = value; } }

        public void Release() { released = true; }

        /// <summary>The current render target; null means the screen.</summary>
        public static RenderTexture active { get; set; }
    }

    public class MovieTexture : Texture
    {
        internal float length;
        private bool playing;
        private double startedAt, pausedAt;

        internal MovieTexture(string name, float duration) { objName = name; length = duration; }

        public bool loop { get; set; }

        public float duration { get { return length; } }

        /// <summary>True after Play until Stop or Pause, or until the duration has run out (unless looping).</summary>
        public bool isPlaying
        {
            get { return playing && (loop || length <= 0 || Time.clock - startedAt < length); }
        }

        public void Play()
        {
            if (playing && isPlaying) return;
            // Resumes after Pause; starts over after Stop or after the movie ran out.
            startedAt = pausedAt > 0 ? Time.clock - pausedAt : Time.clock;
            pausedAt = 0;
            playing = true;
        }

        public void Stop() { playing = false; pausedAt = 0; }

        public void Pause()
        {
            if (!playing) return;
            pausedAt = Math.Max(Time.clock - startedAt, double.Epsilon);
            playing = false;
        }
    }

    public class Shader : Object
    {
        internal Shader(string name) { objName = name; }
    }

    public class Material : Object
    {
        internal readonly Shader shader;
        internal readonly System.Collections.Generic.Dictionary<string, Texture> textures =
            new System.Collections.Generic.Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            this.shader = shader;
            objName = shader != null ? shader.name : "";
        }

        public void SetPass(int pass) { GL.Passes++; }

        public void SetTexture(string name, Texture texture) { textures[name] = texture; }
    }

    public static class GL
    {
        public const int LINES = 1;
        public const int TRIANGLES = 4;
        public const int QUADS = 7;

        // Host-facing counters: there is no renderer, only these counts of what was drawn.
        /// <summary>Number of Begin/End batches ended.</summary>
        public static int DrawCalls { get; private set; }
        /// <summary>Number of Vertex3 calls.</summary>
        public static int Vertices { get; private set; }
        /// <summary>Number of Material.SetPass calls.</summary>
        public static int Passes { get; internal set; }
        /// <summary>Number of quads drawn: every fourth vertex of a QUADS batch.</summary>
        public static int Quads { get { return quadVertices / 4; } }

        public static void ResetCounters() { DrawCalls = 0; Vertices = 0; Passes = 0; quadVertices = 0; }

        private static int matrixDepth;
        private static bool inBatch;
        private static int batchMode, quadVertices;

        public static void InvalidateState() { }
        public static void PushMatrix() { matrixDepth++; }
        public static void PopMatrix() { if (matrixDepth > 0) matrixDepth--; }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void Begin(int mode) { inBatch = true; batchMode = mode; }
        public static void End() { if (inBatch) DrawCalls++; inBatch = false; }
        public static void Color(Color c) { }
        public static void MultiTexCoord2(int unit, float x, float y) { }
        public static void Vertex3(float x, float y, float z) { Vertices++; if (inBatch && batchMode == QUADS) quadVertices++; }
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
        public static void Viewport(Rect pixelRect) { }
    }
}
