namespace Input
{
    /// <summary>
    /// The input module that ModuleHost drives: it is given the host, polled once per frame, and
    /// asked for text entry (App.Input.InputForwarder is the one for Unity).
    /// </summary>
    public interface InputComponentBase
    {
        void SetTarget(ModuleHost target);

        void Update(float deltaTime);

        bool ShouldOpenKeyboard(string text, KeyboardKind kind);

        bool IsCaptureActive();
    }

    /// <summary>
    /// The kind of on-screen keyboard asked for text entry.
    /// </summary>
    public enum KeyboardKind
    {
        Default, AsciiCapable, NumbersAndPunctuation, Url, NumberPad, PhonePad, NamePhonePad, EmailAddress,

        Normal = Default,
    }
}
