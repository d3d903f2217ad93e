namespace Components
{
    using System;

    /// <summary>
    /// A value that prints itself as text and parses itself back from that text.
    /// </summary>
    public interface ITextParsable
    {
        string ToString(IFormatProvider provider);
        bool TryParse(string text, IFormatProvider provider);
    }
}
