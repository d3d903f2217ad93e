// A stand-in for the Unity engine: Input, Time and Screen. They hold the values that the host
// program sets each frame; the game only reads them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None=0, Backspace=8, Tab=9, Clear=12, Return=13, Pause=19, Escape=27, Space=32,
        Exclaim=33, DoubleQuote=34, Hash=35, Dollar=36, Ampersand=38, Quote=39, LeftParen=40, RightParen=41, Asterisk=42, Plus=43, Comma=44, Minus=45, Period=46, Slash=47,
        Alpha0=48, Alpha1=49, Alpha2=50, Alpha3=51, Alpha4=52, Alpha5=53, Alpha6=54, Alpha7=55, Alpha8=56, Alpha9=57,
        Colon=58, Semicolon=59, Less=60, Equals=61, Greater=62, Question=63, At=64,
        LeftBracket=91, Backslash=92, RightBracket=93, Caret=94, Underscore=95, BackQuote=96,
        A=97, B=98, C=99, D=100, E=101, F=102, G=103, H=104, I=105, J=106, K=107, L=108, M=109, N=110, O=111, P=112, Q=113, R=114, S=115, T=116, U=117, V=118, W=119, X=120, Y=121, Z=122,
        Delete=127,
        Keypad0=256, Keypad1=257, Keypad2=258, Keypad3=259, Keypad4=260, Keypad5=261, Keypad6=262, Keypad7=263, Keypad8=264, Keypad9=265, KeypadPeriod=266, KeypadDivide=267, KeypadMultiply=268, KeypadMinus=269, KeypadPlus=270, KeypadEnter=271, KeypadEquals=272,
        UpArrow=273, DownArrow=274, RightArrow=275, LeftArrow=276, Insert=277, Home=278, End=279, PageUp=280, PageDown=281,
        F1=282, F2=283, F3=284, F4=285, F5=286, F6=287, F7=288, F8=289, F9=290, F10=291, F11=292, F12=293, F13=294, F14=295, F15=296,
        Numlock=300, CapsLock=301, ScrollLock=302, RightShift=303, LeftShift=304, RightControl=305, LeftControl=306, RightAlt=307, LeftAlt=308,
        RightApple=309, LeftApple=310, LeftWindows=311, RightWindows=312, AltGr=313,
        Help=315, Print=316, SysReq=317, Break=318, Menu=319,
        Mouse0=323, Mouse1=324, Mouse2=325, Mouse3=326, Mouse4=327, Mouse5=328, Mouse6=329,
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3,
        NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7,
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static Vector3 mouse;
        private static float scroll;

        public static Vector3 mousePosition { get { return mouse; } }

        /// <summary>The scroll value the host set this frame, whatever the axis name.</summary>
        public static float GetAxis(string axisName) { return scroll; }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }

        /// <summary>Text typed this frame. Host-facing setter.</summary>
        public static string inputString { get; set; } = "";

        // ---- Host-facing setters ----

        /// <summary>Starts a new frame: down/up flags, inputString and the scroll value last one frame.</summary>
        public static void BeginFrame()
        {
            down.Clear();
            up.Clear();
            inputString = "";
            scroll = 0f;
        }

        /// <summary>Sets the mouse position in Unity screen coordinates (origin bottom left).</summary>
        public static void SetMousePosition(float x, float y) { mouse = new Vector3(x, y, 0f); }

        /// <summary>Sets the value GetAxis returns this frame.</summary>
        public static void SetScroll(float value) { scroll = value; }

        /// <summary>Presses a key or mouse button (KeyCode.Mouse0..): down this frame, held until released.</summary>
        public static void PressKey(KeyCode key)
        {
            if (held.Add(key)) down.Add(key);
        }

        /// <summary>Releases a key or mouse button: up this frame.</summary>
        public static void ReleaseKey(KeyCode key)
        {
            if (held.Remove(key)) up.Add(key);
        }
    }

    public static class Time
    {
        private static float delta = 1f / 60f;

        /// <summary>Seconds the host has advanced so far (sum of the deltaTime values set).</summary>
        internal static double clock;

        /// <summary>Host-facing setter: setting it also advances the internal clock that playing sounds and movies use.</summary>
        public static float deltaTime
        {
            get { return delta; }
            set { delta = value; clock += value; }
        }

        /// <summary>Host-facing setter.</summary>
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public struct Resolution
    {
        /// <summary>Setter for the host, which builds the resolutions list.</summary>
        public int width { get; set; }
        /// <summary>Setter for the host, which builds the resolutions list.</summary>
        public int height { get; set; }
    }

    public static class Screen
    {
        private static Resolution[] modes =
        {
            new Resolution { width = 640, height = 480 },
            new Resolution { width = 800, height = 600 },
            new Resolution { width = 1024, height = 768 },
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1280, height = 800 },
            new Resolution { width = 1366, height = 768 },
            new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 },
        };

        public static bool showCursor { get; set; } = true;

        /// <summary>Host-facing setter.</summary>
        public static int width { get; set; } = 1024;
        /// <summary>Host-facing setter.</summary>
        public static int height { get; set; } = 768;
        /// <summary>Host-facing setter.</summary>
        public static bool fullScreen { get; set; }

        /// <summary>The full-screen modes. Host-facing setter; a copy is handed out, as Unity does.</summary>
        public static Resolution[] resolutions
        {
            get { return (Resolution[])modes.Clone(); }
            set { modes = value != null ? (Resolution[])value.Clone() : new Resolution[0]; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }
}
