/*
 * Identifiers for keys and mouse buttons, numbered implicitly from None = 0, with alias names that
 * share the same values.
 */
namespace Input
{
    /// <summary>
    /// A key or mouse button, one for each Unity KeyCode that InputForwarder polls.
    /// </summary>
    public enum PointerEvent
    {
        /// <summary>
        /// Values follow declaration order, so inserting a member shifts every later value, and a
        /// stored number would then name a different key.
        /// </summary>
        None, Backspace, Tab, Clear, Return, Pause, Escape, Space, Exclaim, DoubleQuote, Hash, Dollar, Ampersand, Quote,
        LeftParen, RightParen, Asterisk, Plus, Comma, Minus, Period, Slash,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon, Semicolon, Less, EqualsSign, Greater, Question, At, LeftBracket, Backslash, RightBracket, Caret, Underscore, BackQuote,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        RightApple, LeftApple, LeftWindows, RightWindows, AltGr, Help, Print, SysReq, Break, Menu,
        Mouse0, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,

        // Other names the callers use for the same keys.
        BACK_SPACE = Backspace, KEY_DELETE = Delete, LEFT_ARROW = LeftArrow, RIGHT_ARROW = RightArrow,
        /// <summary>
        /// Each alias equals its target, so ToString may print either name, and one switch cannot
        /// have a case for both a name and its alias.
        /// </summary>
        HOME = Home, END = End, KeyB = B, MouseDown = Mouse0, MouseUp = Mouse1,
    }
}
