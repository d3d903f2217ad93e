namespace Serialization
{
    using System;
    using Components;
    using Core2;

    /// <summary>
    /// Reads the values of one attribute in order; each Read returns false once no value is left
    /// or the next one does not parse.
    /// </summary>
    public interface AttributeReader
    {
        bool Read(out bool value);
        bool Read(out sbyte value);
        bool Read(out byte value);
        bool Read(out short value);
        bool Read(out ushort value);
        bool Read(out int value);
        bool Read(out uint value);
        bool Read(out long value);
        bool Read(out ulong value);
        bool Read(out char value);
        bool Read(out double value);
        bool Read(out float value);
        bool Read(out string value);
        bool Read(out DateTime value);
        bool Read(out Color2 value);
        bool Read(out Distance value);
    }

    /// <summary>
    /// Appends the values of one attribute in order.
    /// </summary>
    public interface AttributeWriter
    {
        bool Write(bool value);
        bool Write(byte value);
        bool Write(sbyte value);
        bool Write(short value);
        bool Write(ushort value);
        bool Write(int value);
        bool Write(uint value);
        bool Write(long value);
        bool Write(ulong value);
        bool Write(char value);
        bool Write(double value);
        bool Write(float value);
        bool Write(string value);
        bool Write(DateTime value);
        bool Write(Color2 value);
        bool Write(Distance value);
    }

    /// <summary>
    /// A value that writes itself into an attribute writer and reads itself back in the same
    /// order.
    /// </summary>
    public interface IPersistable
    {
        bool Serialize(AttributeWriter writer);
        bool Deserialize(AttributeReader reader);
    }
}
