// A stand-in host playing Unity's part: it loads the game's Kernel (a MonoBehaviour in the Game
// assembly), calls its messages as the Unity player would, and feeds it time, screen and input
// values through the UnityEngine stand-in. There is no window, renderer or sound.
//
// Usage: UnityPlayer [--data DIR] [--persistent DIR] [--resources DIR] [--frames N]
//                    [--input FILE] [--dt SECONDS] [--width W] [--height H]
// Input file lines (frames count from 0; '#' lines and blank lines are ignored):
//   FRAME click X Y [BUTTON]   mouse button down this frame, up the next (BUTTON 0..6, default 0)
//   FRAME down X Y [BUTTON]    mouse button down (held until an up)
//   FRAME up X Y [BUTTON]      mouse button up
//   FRAME move X Y             mouse position (Unity screen coordinates: origin bottom left)
//   FRAME scroll VALUE         scroll-wheel value for that frame (what Input.GetAxis returns)
//   FRAME key KEYCODE          a KeyCode name: down this frame, up the next
//   FRAME text STRING          Input.inputString for that frame (\n, \b, \t, \\ are unescaped)
//   FRAME quit                 calls Application.Quit()
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityPlayer
{
    internal static class Host
    {
        private const BindingFlags MessageFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly HashSet<string> reported = new HashSet<string>();
        private static int exceptions;

        private static int Main(string[] args)
        {
            string cwd = Directory.GetCurrentDirectory();
            string data = Path.Combine(cwd, "data"), persistent = Path.Combine(cwd, "persistent"), resources = null, inputFile = null;
            int frames = 600, width = 1024, height = 768;
            float dt = 1f / 60f;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string a = args[i];
                    string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException("missing value after " + a);
                    switch (a)
                    {
                        case "--data": data = Next(); break;
                        case "--persistent": persistent = Next(); break;
                        case "--resources": resources = Next(); break;
                        case "--input": inputFile = Next(); break;
                        case "--frames": frames = int.Parse(Next(), CultureInfo.InvariantCulture); break;
                        case "--dt": dt = float.Parse(Next(), CultureInfo.InvariantCulture); break;
                        case "--width": width = int.Parse(Next(), CultureInfo.InvariantCulture); break;
                        case "--height": height = int.Parse(Next(), CultureInfo.InvariantCulture); break;
                        case "-h": case "--help":
                            Console.WriteLine("usage: UnityPlayer [--data DIR] [--persistent DIR] [--resources DIR] [--frames N] [--input FILE] [--dt SECONDS] [--width W] [--height H]");
                            return 0;
                        default: throw new ArgumentException("unknown argument " + a);
                    }
                }
                if (frames < 0 || dt <= 0 || width <= 0 || height <= 0) throw new ArgumentException("--frames, --dt, --width and --height must be positive");
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException)
            {
                Console.Error.WriteLine("UnityPlayer: " + e.Message);
                return 2;
            }

            data = Path.GetFullPath(data);
            persistent = Path.GetFullPath(persistent);
            resources = Path.GetFullPath(resources ?? Path.Combine(data, "Resources"));
            Directory.CreateDirectory(persistent);

            Dictionary<int, List<(int phase, Action act)>> schedule;
            try { schedule = inputFile == null ? new Dictionary<int, List<(int phase, Action act)>>() : ReadInput(inputFile); }
            catch (Exception e) when (e is IOException || e is FormatException || e is UnauthorizedAccessException)
            {
                Console.Error.WriteLine("UnityPlayer: " + e.Message);
                return 2;
            }

            UnityEngine.Application.dataPath = data;
            UnityEngine.Application.persistentDataPath = persistent;
            UnityEngine.Resources.Root = resources;
            UnityEngine.Screen.width = width;
            UnityEngine.Screen.height = height;

            Type kernelType = FindKernel();
            if (kernelType == null || !typeof(UnityEngine.MonoBehaviour).IsAssignableFrom(kernelType))
            {
                Console.WriteLine("No Kernel type is built in the Game assembly.");
                return 1;
            }

            Console.WriteLine($"UnityPlayer: start Kernel, up to {frames} frames of {dt.ToString(CultureInfo.InvariantCulture)} s, screen {width}x{height}, data {data}, persistent {persistent}, resources {resources}");

            var gameObject = new UnityEngine.GameObject("Kernel");
            var kernel = (UnityEngine.MonoBehaviour)typeof(UnityEngine.GameObject).GetMethod("AddComponent")
                .MakeGenericMethod(kernelType).Invoke(gameObject, null);

            UnityEngine.Time.fixedDeltaTime = dt;
            Send(kernel, "Awake");
            // Start follows Awake at once here; Unity also sends OnEnable between Awake and Start,
            // and LateUpdate after each frame's Update, and this host sends neither.
            Send(kernel, "Start");

            int ran = 0;
            bool quitAsked = false;
            for (int frame = 0; frame < frames; frame++)
            {
                UnityEngine.Input.BeginFrame();
                // Releases left over from the previous frame's clicks and keys come first, then this frame's lines.
                if (schedule.TryGetValue(frame, out var due))
                    foreach (var step in due.OrderBy(s => s.phase)) step.act();
                // Each frame runs FixedUpdate exactly once, with fixedDeltaTime equal to dt. Unity
                // instead runs FixedUpdate zero or more times per frame, by its own fixed step.
                // Time.deltaTime is also always this fixed dt, not measured frame time as in
                // Unity.
                UnityEngine.Time.fixedDeltaTime = dt;
                UnityEngine.Time.deltaTime = dt;

                // Unity's order within a frame: FixedUpdate, Update, then OnGUI for the repaint.
                Send(kernel, "FixedUpdate");
                Send(kernel, "Update");
                // OnGUI is sent once per frame, as a Repaint event only. Unity also sends a Layout
                // event and one call per input event, so GUI code that reacts to mouse or key
                // events never sees them here.
                UnityEngine.Event.current.type = UnityEngine.EventType.Repaint;
                Send(kernel, "OnGUI");
                ran++;

                if (UnityEngine.Application.QuitRequested) { quitAsked = true; break; }
            }

            // Out of frames counts as the player being closed: a quit that the game may still cancel.
            if (!quitAsked) UnityEngine.Application.Quit();
            Send(kernel, "OnApplicationQuit");
            bool cancelled = !UnityEngine.Application.QuitRequested;
            // The game cancelled the quit, yet the host stops anyway; in a Unity standalone
            // player, Application.CancelQuit keeps the player running.
            if (cancelled) Console.WriteLine("UnityPlayer: the game cancelled quitting (Application.CancelQuit); exiting anyway");

            Console.WriteLine($"UnityPlayer: end after {ran} frames; quit asked by {(quitAsked ? "the game or input" : "nobody (frame limit)")}"
                + $"{(cancelled ? ", cancelled" : "")}; drew {UnityEngine.GL.Quads} quad(s) in {UnityEngine.GL.DrawCalls} batch(es); {exceptions} exception(s)");
            return exceptions > 0 ? 3 : 0;
        }

        private static Type FindKernel()
        {
            try
            {
                Type t = Type.GetType("Kernel, Game", false);
                if (t != null) return t;
                return Assembly.Load("Game").GetType("Kernel", false);
            }
            catch (Exception e) when (e is FileNotFoundException || e is FileLoadException || e is BadImageFormatException || e is ReflectionTypeLoadException)
            {
                return null;
            }
        }

        /// <summary>Calls a message method (any access, declared on the type or a base) if the behaviour has one.</summary>
        private static void Send(object target, string message, params object[] args)
        {
            MethodInfo method = null;
            for (Type t = target.GetType(); t != null && method == null; t = t.BaseType)
                foreach (var m in t.GetMethods(MessageFlags | BindingFlags.DeclaredOnly))
                    if (m.Name == message && m.GetParameters().Length == args.Length) { method = m; break; }
            if (method == null) return;
            try
            {
                method.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                // Unity logs an exception thrown by a message and goes on with the next call.
                exceptions++;
                Exception inner = e.InnerException ?? e;
                string key = message + "|" + inner.GetType().FullName + "|" + inner.Message;
                // Every exception is counted, but one that repeats the same message, type and text
                // is printed only the first time; Unity logs each occurrence.
                if (reported.Add(key))
                    Console.WriteLine($"UnityPlayer: exception in {message}: {inner}");
            }
        }

        private static Dictionary<int, List<(int phase, Action act)>> ReadInput(string file)
        {
            var schedule = new Dictionary<int, List<(int phase, Action act)>>();
            void At(int frame, Action a, int phase = 1)
            {
                if (!schedule.TryGetValue(frame, out var list)) schedule[frame] = list = new List<(int phase, Action act)>();
                list.Add((phase, a));
            }
            string[] lines = File.ReadAllLines(file);
            for (int n = 0; n < lines.Length; n++)
            {
                string line = lines[n].Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string where = $"{file}:{n + 1}: ";
                string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length < 2 || !int.TryParse(w[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int frame) || frame < 0)
                    throw new FormatException(where + "expected FRAME COMMAND ...");
                string cmd = w[1].ToLowerInvariant();
                float F(int i) => i < w.Length && float.TryParse(w[i], NumberStyles.Float, CultureInfo.InvariantCulture, out float v)
                    ? v : throw new FormatException(where + "expected a number as argument " + (i - 1));
                UnityEngine.KeyCode Button()
                {
                    int b = w.Length > 4 ? (int)F(4) : 0;
                    if (b < 0 || b > 6) throw new FormatException(where + "mouse button must be 0..6");
                    return UnityEngine.KeyCode.Mouse0 + b;
                }
                switch (cmd)
                {
                    case "click":
                    case "down":
                    case "up":
                    case "move":
                    {
                        float x = F(2), y = F(3);
                        UnityEngine.KeyCode b = cmd == "move" ? UnityEngine.KeyCode.None : Button();
                        At(frame, () => UnityEngine.Input.SetMousePosition(x, y));
                        if (cmd == "click" || cmd == "down") At(frame, () => UnityEngine.Input.PressKey(b));
                        if (cmd == "up") At(frame, () => UnityEngine.Input.ReleaseKey(b));
                        if (cmd == "click") At(frame + 1, () => UnityEngine.Input.ReleaseKey(b), 0);
                        break;
                    }
                    case "scroll":
                    {
                        float v = F(2);
                        At(frame, () => UnityEngine.Input.SetScroll(v));
                        break;
                    }
                    case "key":
                    {
                        if (w.Length < 3 || !Enum.TryParse(w[2], true, out UnityEngine.KeyCode k) || int.TryParse(w[2], out _))
                            throw new FormatException(where + "expected a KeyCode name");
                        At(frame, () => UnityEngine.Input.PressKey(k));
                        At(frame + 1, () => UnityEngine.Input.ReleaseKey(k), 0);
                        break;
                    }
                    case "text":
                    {
                        int start = line.IndexOf(w[1], w[0].Length, StringComparison.Ordinal) + w[1].Length;
                        string text = Unescape(start < line.Length ? line.Substring(start + 1) : "");
                        At(frame, () => UnityEngine.Input.inputString += text);
                        break;
                    }
                    case "quit":
                        At(frame, UnityEngine.Application.Quit);
                        break;
                    default:
                        throw new FormatException(where + "unknown command " + w[1]);
                }
            }
            return schedule;
        }

        private static string Unescape(string s)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 'n' ? '\n' : c == 'b' ? '\b' : c == 't' ? '\t' : c);
            }
            return sb.ToString();
        }
    }
}
