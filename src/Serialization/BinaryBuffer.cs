/*
 * Holds serialized values in a growable byte array and reads them back in the order they were
 * written. Writes append at Length and grow the array by about half each time it fills. Reads
 * consume from ReadPosition and return false when too few bytes remain. Short, int, long, float
 * and double are split into bytes through the shared scratch union; ushort, uint and ulong use a
 * 7-bit varint; strings are a varint byte count followed by UTF-8. Nothing in the bytes marks a
 * type, so Read calls must repeat the Write calls' sequence and types exactly.
 */
namespace Serialization
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text;
    using Components;
    using Core2;
    using Enumerators;

    /// <summary>
    /// Besides writing and reading, the buffer can be enumerated as bytes, and the Stream methods
    /// move its whole content in or out in one call.
    /// </summary>
    [DefaultMember("Item")]
    public class BinaryBuffer : AttributeWriter, AttributeReader, IEnumerable, IEnumerable<byte>
    {
        /// <summary>
        /// Backing array. Its size is the capacity, which can exceed Length; bytes past Length are
        /// spare room, not content.
        /// </summary>
        protected byte[] Bytes;
        /// <summary>
        /// Count of valid bytes from index 0. Writes append here, and reads fail once ReadPosition
        /// reaches it.
        /// </summary>
        protected int Length;
        /// <summary>
        /// Shared union that splits multi-byte values into Byte0..Byte7 for writing and joins them
        /// on reading. Writes and reads use the same field order, so a round trip returns the same
        /// value.
        /// </summary>
        protected ValueUnion scratch;
        /// <summary>
        /// Index of the next byte to read. Writes never move it, so a buffer can be filled and then
        /// read from the start.
        /// </summary>
        protected int ReadPosition;
        /// <summary>
        /// A default UTF8Encoding writes no byte order mark and decodes invalid bytes to the
        /// replacement character instead of throwing.
        /// </summary>
        private static readonly UTF8Encoding s_utf8Encoding;

        static BinaryBuffer()
        {
            s_utf8Encoding = new UTF8Encoding();
        }

        /// <summary>
        /// Starts with capacity 1, so the first append needs no resize.
        /// </summary>
        public BinaryBuffer()
        {
            this.Bytes = new byte[0];
            this.scratch = new ValueUnion();
            this.EnsureCapacity(1);
        }

        /// <summary>
        /// A negative cap is ignored by EnsureCapacity, which leaves an empty array.
        /// </summary>
        public BinaryBuffer(int cap)
        {
            this.Bytes = new byte[0];
            this.scratch = new ValueUnion();
            this.EnsureCapacity(cap);
        }

        /// <summary>
        /// Adopts the caller's array as backing storage without copying it. Length and ReadPosition
        /// start at zero, so the array counts as capacity, not content, and reads fail until Length
        /// is raised.
        /// </summary>
        public BinaryBuffer(byte[] data)
        {
            this.Bytes = new byte[0];
            this.scratch = new ValueUnion();
            this.Bytes = data;
        }

        /// <summary>
        /// Reports the array size, not the count of written bytes; GetLength gives that.
        /// </summary>
        [SpecialName]
        public int GetCapacity()
        {
            if (this.Bytes == null)
            {
                return 0;
            }
            return this.Bytes.Length;
        }

        [SpecialName]
        public void SetCapacity(int bufferSize)
        {
            this.EnsureCapacity(bufferSize);
        }

        [SpecialName]
        public int GetLength()
        {
            return this.Length;
        }

        /// <summary>
        /// Goes through ChangeLength, so a negative value or the current length does nothing.
        /// </summary>
        [SpecialName]
        public void SetLength(int length)
        {
            this.ChangeLength(length);
        }

        [SpecialName]
        public byte[] GetBuffer()
        {
            return this.Bytes;
        }

        /// <summary>
        /// Indexes the backing array directly, so any index below capacity works, even past Length;
        /// an index at or beyond capacity throws IndexOutOfRangeException.
        /// </summary>
        [SpecialName]
        public byte GetByteAt(int index)
        {
            return this.Bytes[index];
        }

        [SpecialName]
        public void SetByteAt(int index, byte value)
        {
            this.Bytes[index] = value;
        }

        public override string ToString()
        {
            return string.Format("Lenth={0:4} |", this.Length);
        }

        /// <summary>
        /// Enumerates only the first Length bytes, independent of ReadPosition.
        /// </summary>
        IEnumerator<byte> IEnumerable<byte>.GetEnumerator()
        {
            return new ArrayEnumerator<byte>(this.Bytes, 0, this.Length);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ArrayEnumerator<byte>(this.Bytes, 0, this.Length);
        }

        /// <summary>
        /// Capacity grows as needed but never shrinks. ReadPosition is not adjusted, even when the
        /// length drops below it.
        /// </summary>
        public void ChangeLength(int newLenth)
        {
            if (newLenth < 0 || this.Length == newLenth)
            {
                return;
            }
            this.EnsureCapacity(newLenth);
            // Bytes between the old and new length are zeroed in both directions. For example,
            // going from 5 to 8 clears indexes 5, 6 and 7, and going from 8 to 5 clears the same
            // three.
            if (this.Length < newLenth)
            {
                for (int i = this.Length; i < newLenth; i++)
                {
                    this.Bytes[i] = 0;
                }
            }
            else
            {
                for (int j = newLenth; j < this.Length; j++)
                {
                    this.Bytes[j] = 0;
                }
            }
            this.Length = newLenth;
        }

        /// <summary>
        /// Resizes to exactly the requested size and never shrinks; a negative request is ignored.
        /// Array.Resize keeps the existing bytes and creates the array if it is null.
        /// </summary>
        public void EnsureCapacity(int newCapacity)
        {
            if (this.Bytes != null && this.Bytes.Length >= newCapacity || newCapacity < 0)
            {
                return;
            }
            Array.Resize<byte>(ref this.Bytes, newCapacity);
        }

        public BinaryBuffer CopyFrom(BinaryBuffer rhs)
        {
            // A null source empties this buffer.
            int num = (rhs != null) ? rhs.GetLength() : 0;
            this.ChangeLength(num);
            if (rhs != null)
            {
                // Copies only the source's valid bytes. This buffer's ReadPosition is kept, and
                // the method returns this buffer so calls can be chained.
                Array.Copy(rhs.Bytes, this.Bytes, num);
            }
            return this;
        }

        /// <summary>
        /// Keeps the array and its old bytes; later writes overwrite them from index 0.
        /// </summary>
        public void Empty()
        {
            this.Length = 0;
            this.ReadPosition = 0;
        }

        protected void AppendByte(byte value)
        {
            if (this.Bytes == null || this.Length + 1 > this.Bytes.Length)
            {
                // Grows to Length + Length/2 + 2. Starting from capacity 1, the steps are 3, 6,
                // 11, so appends cost amortized constant time.
                this.EnsureCapacity(this.Length + (this.Length >> 1) + 2);
            }
            if (this.Bytes == null)
            {
                throw new NullReferenceException("mData is null");
            }
            this.Bytes[this.Length++] = value;
        }

        /// <summary>
        /// Returns false for a null or unreadable stream or a non-positive count, and leaves the
        /// buffer untouched in that case.
        /// </summary>
        public bool ReadFromStream(Stream stream, int numBytes)
        {
            if (stream == null || numBytes <= 0 || !stream.CanRead)
            {
                return false;
            }
            this.EnsureCapacity(numBytes);
            // Makes a single Stream.Read call, which may deliver fewer than numBytes. Length
            // becomes the count actually read, and the method still returns true when that count
            // is 0.
            this.Length = stream.Read(this.Bytes, 0, numBytes);
            this.ReadPosition = 0;
            return true;
        }

        /// <summary>
        /// Writes the first Length bytes whatever ReadPosition is, and returns false for an empty
        /// buffer.
        /// </summary>
        public bool WriteToStream(Stream stream)
        {
            if (stream == null || this.Length <= 0 || !stream.CanWrite)
            {
                return false;
            }
            stream.Write(this.Bytes, 0, this.Length);
            return true;
        }

        /// <summary>
        /// One byte per bool; any non-zero byte reads as true.
        /// </summary>
        public bool Read(out bool value)
        {
            if (this.ReadPosition >= this.Length)
            {
                value = false;
                return false;
            }
            this.scratch.Byte0 = this.Bytes[this.ReadPosition++];
            value = this.scratch.ByteValue != 0;
            return true;
        }

        public bool Read(out sbyte value)
        {
            if (this.ReadPosition >= this.Length)
            {
                value = 0;
                return false;
            }
            this.scratch.Byte0 = this.Bytes[this.ReadPosition++];
            value = this.scratch.SByteView;
            return true;
        }

        public bool Read(out byte value)
        {
            if (this.ReadPosition >= this.Length)
            {
                value = 0;
                return false;
            }
            value = this.Bytes[this.ReadPosition++];
            return true;
        }

        public bool Read(out short value)
        {
            // Fails unless two bytes remain. On failure, the fixed-width multi-byte reads move
            // ReadPosition to Length, so the partial bytes count as consumed. The single-byte and
            // varint reads leave ReadPosition where it was.
            if (this.ReadPosition + 1 >= this.Length)
            {
                value = 0;
                this.ReadPosition = this.Length;
                return false;
            }
            this.scratch.Byte0 = this.Bytes[this.ReadPosition++];
            this.scratch.Byte1 = this.Bytes[this.ReadPosition++];
            value = this.scratch.Int16Value;
            return true;
        }

        public bool Read(out ushort value)
        {
            ulong num;
            if (!this.ReadVarint(out num))
            {
                value = 0;
                return false;
            }
            // The cast keeps only the low 16 bits, so a larger varint read here is truncated
            // without an error.
            value = (ushort)num;
            return true;
        }

        public bool Read(out int value)
        {
            if (this.ReadPosition + 3 >= this.Length)
            {
                value = 0;
                this.ReadPosition = this.Length;
                return false;
            }
            this.scratch.Byte0 = this.Bytes[this.ReadPosition++];
            this.scratch.Byte1 = this.Bytes[this.ReadPosition++];
            this.scratch.Byte2 = this.Bytes[this.ReadPosition++];
            this.scratch.Byte3 = this.Bytes[this.ReadPosition++];
            value = this.scratch.Int32Value;
            return true;
        }

        public bool Read(out uint value)
        {
            ulong num;
            if (!this.ReadVarint(out num))
            {
                value = 0;
                return false;
            }
            value = (uint)num;
            return true;
        }

        public bool Read(out long value)
        {
            if (this.ReadPosition + 7 >= this.Length)
            {
                value = 0L;
                this.ReadPosition = this.Length;
                return false;
            }
            this.scratch.Byte0 = this.Bytes[this.ReadPosition++];
            this.scratch.Byte1 = this.Bytes[this.ReadPosition++];
            this.scratch.Byte2 = this.Bytes[this.ReadPosition++];
            this.scratch.Byte3 = this.Bytes[this.ReadPosition++];
            this.scratch.Byte4 = this.Bytes[this.ReadPosition++];
            this.scratch.Byte5 = this.Bytes[this.ReadPosition++];
            this.scratch.Byte6 = this.Bytes[this.ReadPosition++];
            this.scratch.Byte7 = this.Bytes[this.ReadPosition++];
            value = this.scratch.Int64Value;
            return true;
        }

        public bool Read(out ulong value)
        {
            return this.ReadVarint(out value);
        }

        public bool ReadVarint(out ulong value)
        {
            if (this.ReadPosition >= this.Length)
            {
                value = 0L;
                return false;
            }
            // numBytes counts the bytes of this varint. A byte with the 0x80 bit set means another
            // byte follows, and running past Length before a byte without that bit fails, leaving
            // ReadPosition unchanged.
            int numBytes = 0;
            // The loop stops after at most 10 bytes, enough groups for all 64 bits of a ulong
            // written with WriteVarint.
            while ((this.Bytes[this.ReadPosition + numBytes++] & 0x80) != 0 && numBytes < 10)
            {
                if (this.ReadPosition + numBytes >= this.Length)
                {
                    value = 0L;
                    return false;
                }
            }
            value = 0L;
            // Byte i contributes its low 7 bits shifted by 7*i, lowest group first. For example,
            // bytes AC 02 give 0x2C | (2 << 7) = 44 + 256 = 300.
            for (int i = 0; i < numBytes; i++)
            {
                ulong num2 = ((ulong)this.Bytes[this.ReadPosition + i]) & 0x7fL;
                num2 = num2 << (0x7 * i);
                value |= num2;
            }
            this.ReadPosition += numBytes;
            return true;
        }

        public bool Read(out char value)
        {
            if (this.ReadPosition >= this.Length)
            {
                value = '\0';
                this.ReadPosition = this.Length;
                return false;
            }

            byte b;
            // A lead byte below 0x80 is a one-byte ASCII character.
            b = this.Bytes[ReadPosition];
            if ((b & 0x80) == 0)
            {
                value = s_utf8Encoding.GetChars(Bytes, ReadPosition, 1)[0];
                this.ReadPosition += 1;
                return true;
            }
            // Tries lengths i = 2, 3, 4 and on, matching the lead byte's prefix of ones: 110xxxxx
            // for two bytes, 1110xxxx for three, 11110xxx for four. Each step shifts mask and
            // pattern right and sets the top bit again.
            int i = 2;
            byte mask = 0xE0;
            byte pattern = 0xC0;
            for (; i <= 8; ++i)
            {
                // The bytes for length i must be present before the pattern is tested. If they are
                // not, the read fails and moves to the end.
                if (this.ReadPosition + i - 1 >= this.Length)
                {
                    value = '\0';
                    this.ReadPosition = this.Length;
                    return false;
                }
                if ((b & mask) == pattern)
                {
                    value = s_utf8Encoding.GetChars(Bytes, ReadPosition, i)[0];
                    this.ReadPosition += i;
                    return true;
                }
                mask = (byte)((mask >> 1) | 0x80);
                pattern = (byte)((pattern >> 1) | 0x80);
            }
            // A lead byte that matches no pattern, such as a continuation byte 10xxxxxx, fails
            // without moving ReadPosition.
            value = '\0';
            return false;

        }

        public bool Read(out double value)
        {
            if (this.ReadPosition + 7 >= this.Length)
            {
                value = 0.0;
                this.ReadPosition = this.Length;
                return false;
            }
            this.scratch.Byte0 = this.Bytes[this.ReadPosition++];
            this.scratch.Byte1 = this.Bytes[this.ReadPosition++];
            this.scratch.Byte2 = this.Bytes[this.ReadPosition++];
            this.scratch.Byte3 = this.Bytes[this.ReadPosition++];
            this.scratch.Byte4 = this.Bytes[this.ReadPosition++];
            this.scratch.Byte5 = this.Bytes[this.ReadPosition++];
            this.scratch.Byte6 = this.Bytes[this.ReadPosition++];
            this.scratch.Byte7 = this.Bytes[this.ReadPosition++];
            value = this.scratch.DoubleValue;
            return true;
        }

        public bool Read(out float value)
        {
            if (this.ReadPosition + 3 >= this.Length)
            {
                value = 0f;
                this.ReadPosition = this.Length;
                return false;
            }
            this.scratch.Byte0 = this.Bytes[this.ReadPosition++];
            this.scratch.Byte1 = this.Bytes[this.ReadPosition++];
            this.scratch.Byte2 = this.Bytes[this.ReadPosition++];
            this.scratch.Byte3 = this.Bytes[this.ReadPosition++];
            value = this.scratch.SingleValue;
            return true;
        }

        public bool Read(out string value)
        {
            ulong num;
            // The varint byte count is consumed even when the check that follows fails.
            if (!this.Read(out num))
            {
                value = string.Empty;
                return false;
            }
            // The count must fit in the remaining bytes, or the read fails and moves to the end. A
            // zero count yields an empty string.
            if (num > (ulong)(this.Length - this.ReadPosition))
            {
                value = string.Empty;
                this.ReadPosition = this.Length;
                return false;
            }
            value = s_utf8Encoding.GetString(this.Bytes, this.ReadPosition, (int)num);
            this.ReadPosition += (int)num;
            return true;
        }

        /// <summary>
        /// Expects the 8-byte form written by Write(DateTime). FromBinary restores both the ticks
        /// and the Kind that ToBinary packed.
        /// </summary>
        public bool Read(out DateTime value)
        {
            long num;
            if (!this.Read(out num))
            {
                value = new DateTime();
                return false;
            }
            value = DateTime.FromBinary(num);
            return true;
        }

        /// <summary>
        /// The color is stored as a uint, so it travels as a varint, and a failed read yields
        /// Transparent.
        /// </summary>
        public bool Read(out Color2 value)
        {
            uint num;
            if (!this.Read(out num))
            {
                value = Color2.Transparent;
                return false;
            }
            value = Color2.FromPacked(num);
            return true;
        }

        public bool Read(out Distance value)
        {
            long num;
            if (!this.Read(out num))
            {
                value = default(Distance);
                return false;
            }
            value = Distance.FromRaw(num);
            return true;
        }

        public bool Write(bool value)
        {
            this.AppendByte(value ? ((byte)1) : ((byte)0));
            return true;
        }

        public bool Write(byte value)
        {
            this.AppendByte(value);
            return true;
        }

        public bool Write(sbyte value)
        {
            this.scratch.SByteView = value;
            this.AppendByte(this.scratch.Byte0);
            return true;
        }

        public bool Write(short value)
        {
            this.scratch.Int16Value = value;
            this.AppendByte(this.scratch.Byte0);
            this.AppendByte(this.scratch.Byte1);
            return true;
        }

        public bool Write(ushort value)
        {
            return this.WriteVarint(value);
        }

        public bool Write(int value)
        {
            this.scratch.Int32Value = value;
            this.AppendByte(this.scratch.Byte0);
            this.AppendByte(this.scratch.Byte1);
            this.AppendByte(this.scratch.Byte2);
            this.AppendByte(this.scratch.Byte3);
            return true;
        }

        public bool Write(uint value)
        {
            return this.WriteVarint(value);
        }

        public bool Write(long value)
        {
            this.scratch.Int64Value = value;
            this.AppendByte(this.scratch.Byte0);
            this.AppendByte(this.scratch.Byte1);
            this.AppendByte(this.scratch.Byte2);
            this.AppendByte(this.scratch.Byte3);
            this.AppendByte(this.scratch.Byte4);
            this.AppendByte(this.scratch.Byte5);
            this.AppendByte(this.scratch.Byte6);
            this.AppendByte(this.scratch.Byte7);
            return true;
        }

        public bool Write(ulong value)
        {
            return this.WriteVarint(value);
        }

        /// <summary>
        /// Emits 7 bits per byte, lowest first, setting 0x80 on every byte except the last. For
        /// example, 300 becomes 0xAC (44 | 0x80) and then 0x02. The largest ulong takes 10 bytes.
        /// </summary>
        public bool WriteVarint(ulong value)
        {
            // Zero needs its own case because the loop below would write nothing for it.
            if (value == 0L)
            {
                this.AppendByte(0);
            }
            else
            {
                while (value != 0L)
                {
                    if (value > 0x7fL)
                    {
                        this.AppendByte((byte)((value & 0x7f) | 0x80L));
                    }
                    else
                    {
                        this.AppendByte((byte)(value & 0x7f));
                    }
                    value = value >> 0x7;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the character's UTF-8 bytes, one to three for a single char, which is the form
        /// Read(out char) decodes from the lead byte.
        /// </summary>
        public bool Write(char value)
        {
            this.scratch.CharValue = value;
            var bytes = s_utf8Encoding.GetBytes(new char[] { value });
            var length = bytes.Length;
            for (var i = 0; i < length; ++i)
            {
                this.AppendByte(bytes[i]);
            }

            return true;
        }

        public bool Write(double value)
        {
            this.scratch.DoubleValue = value;
            this.AppendByte(this.scratch.Byte0);
            this.AppendByte(this.scratch.Byte1);
            this.AppendByte(this.scratch.Byte2);
            this.AppendByte(this.scratch.Byte3);
            this.AppendByte(this.scratch.Byte4);
            this.AppendByte(this.scratch.Byte5);
            this.AppendByte(this.scratch.Byte6);
            this.AppendByte(this.scratch.Byte7);
            return true;
        }

        public bool Write(float value)
        {
            this.scratch.SingleValue = value;
            this.AppendByte(this.scratch.Byte0);
            this.AppendByte(this.scratch.Byte1);
            this.AppendByte(this.scratch.Byte2);
            this.AppendByte(this.scratch.Byte3);
            return true;
        }

        /// <summary>
        /// The prefix is the UTF-8 byte count, not the char count. For example, "é" writes 0x02,
        /// then 0xC3 and 0xA9.
        /// </summary>
        public bool Write(string value)
        {
            byte[] utf8 = s_utf8Encoding.GetBytes(value);
            int byteLen = utf8.Length;
            this.Write((ulong)byteLen);
            for (int i = 0; i < byteLen; i++)
            {
                this.AppendByte(utf8[i]);
            }

            return true;
        }

        /// <summary>
        /// ToBinary packs the ticks and Kind into one long, which is written as 8 fixed bytes.
        /// </summary>
        public bool Write(DateTime value)
        {
            this.Write(value.ToBinary());
            return true;
        }

        public bool Write(Color2 value)
        {
            this.Write(value.ToPacked());
            return true;
        }

        public bool Write(Distance value)
        {
            // The raw long goes out as 8 fixed bytes, matching Read(out Distance).
            this.Write(value.GetRawValue());
            return true;
        }
    }
}
