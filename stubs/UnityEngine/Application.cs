// A stand-in for the Unity engine: Application and Resources. The host program sets the folders;
// Resources reads plain files under Resources.Root.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2,
        OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
    }

    public enum SystemLanguage
    {
        Chinese = 6, Czech = 7, Dutch = 9, English = 10, French = 14, German = 15,
        Italian = 21, Japanese = 22, Polish = 27, Russian = 30, Spanish = 34,
    }

    public static class Application
    {
        /// <summary>Host-facing setter.</summary>
        public static string dataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "data");
        /// <summary>Host-facing setter.</summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
        /// <summary>Host-facing setter.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        /// <summary>Host-facing setter.</summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        /// <summary>For the host: true once Quit was called and not cancelled since.</summary>
        public static bool QuitRequested { get; private set; }

        /// <summary>
        /// Quit only sets QuitRequested for the host to act on and the program keeps running,
        /// unlike a Unity player, which shuts down.
        /// </summary>
        public static void Quit() { QuitRequested = true; }

        public static void CancelQuit() { QuitRequested = false; }
    }

    public static class Resources
    {
        /// <summary>Host-facing setter: the folder that plays the part of the game's Resources folders.</summary>
        public static string Root { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "data", "Resources");

        private static readonly string[] TextureExts = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif", ".tif", ".tiff", ".exr" };
        private static readonly string[] AudioExts = { ".wav", ".ogg", ".mp3", ".aif", ".aiff", ".mod", ".it", ".s3m", ".xm" };
        private static readonly string[] MovieExts = { ".ogv", ".mov", ".mp4", ".avi", ".mpg", ".mpeg", ".asf", ".wmv" };

        private static bool Has(string[] exts, string ext) { return Array.IndexOf(exts, ext) >= 0; }

        /// <summary>The asset type Unity would import a file as; files of no other known kind count as TextAssets.</summary>
        private static Type KindOf(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (Has(TextureExts, ext)) return typeof(Texture2D);
            if (Has(AudioExts, ext)) return typeof(AudioClip);
            if (Has(MovieExts, ext)) return typeof(MovieTexture);
            if (ext == ".shader") return typeof(Shader);
            return typeof(TextAsset);
        }

        private static bool Fits(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".meta") return false;
            return type == null || type.IsAssignableFrom(KindOf(file));
        }

        private static Object Make(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            Type kind = KindOf(file);
            byte[] data = File.ReadAllBytes(file);
            if (kind == typeof(Texture2D))
            {
                var tex = new Texture2D(0, 0, TextureFormat.ARGB32, false);
                tex.LoadImage(data);
                tex.objName = name;
                return tex;
            }
            if (kind == typeof(AudioClip)) return new AudioClip(name, MediaLength.Of(data));
            if (kind == typeof(MovieTexture))
            {
                int mw = 0, mh = 0;
                float seconds = data.Length >= 4 && data[0] == 'O' && data[1] == 'g' && data[2] == 'g' && data[3] == 'S' ? MediaLength.Ogg(data, out mw, out mh) : 0f;
                var movie = new MovieTexture(name, seconds);
                movie.w = mw; movie.h = mh;
                return movie;
            }
            if (kind == typeof(Shader)) return new Shader(name);
            return new TextAsset(name, data);
        }

        private static string[] Split(string path)
        {
            return (path ?? "").Replace('\\', '/').Trim('/').Split('/', StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>The directory under Root named by the parts, matched case-insensitively when no exact match exists.</summary>
        private static string FindDir(string[] parts, int count)
        {
            string dir = Root;
            if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir)) return null;
            for (int i = 0; i < count; i++)
            {
                string next = Path.Combine(dir, parts[i]);
                if (!Directory.Exists(next))
                {
                    next = null;
                    foreach (string d in Directory.GetDirectories(dir))
                        if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) { next = d; break; }
                    if (next == null) return null;
                }
                dir = next;
            }
            return dir;
        }

        private static string FindFile(string path, Type type)
        {
            string[] parts = Split(path);
            if (parts.Length == 0) return null;
            string dir = FindDir(parts, parts.Length - 1);
            if (dir == null) return null;
            string wanted = parts[parts.Length - 1];
            string[] files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (StringComparison cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
                foreach (string f in files)
                    if (string.Equals(Path.GetFileNameWithoutExtension(f), wanted, cmp) && Fits(f, type)) return f;
            return null;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = FindFile(path, systemTypeInstance);
            // Each call reads the file again and builds a new object, whereas Unity hands back the
            // same loaded asset when the same path is loaded more than once.
            return file == null ? null : Make(file);
        }

        /// <summary>All assets of the type in the folder at path (and its subfolders), or the file at path.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var found = new List<Object>();
            string[] parts = Split(path);
            string dir = FindDir(parts, parts.Length);
            if (dir != null)
            {
                string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string f in files)
                    if (Fits(f, systemTypeInstance)) found.Add(Make(f));
            }
            else
            {
                string file = FindFile(path, systemTypeInstance);
                if (file != null) found.Add(Make(file));
            }
            return found.ToArray();
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload != null) assetToUnload.destroyed = true;
        }

        /// <summary>
        /// Does nothing in this stub and returns nothing, unlike Unity, which frees assets that
        /// nothing references any more and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }
}
