/*
 * Values are stored as a list of DataValue fields. Each Write takes the next slot from AppendField
 * and sets it, and each Read takes the field at ReadIndex, asks CanChangeKind whether it converts
 * to the wanted kind, then converts it. ParseSeparated fills the fields by splitting a string on
 * Separator, and ToString joins them back with the same character, so data can pass through plain
 * text between a writer and a reader. FieldCount marks the used prefix of Fields, and the
 * allocated slots past it are kept for reuse. ReadIndex only moves forward until Empty or
 * ParseSeparated sets it back to 0.
 */
namespace Serialization
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text;
    using Components;
    using Core2;
    using db;
    using Enumerators;

    /// <summary>
    /// Ordered list of DataValue fields, parsed from or joined with a single separator character.
    /// One forward ReadIndex consumes the fields.
    /// </summary>
    [DefaultMember("Item")]
    public class TextBuffer : AttributeWriter, AttributeReader, IEnumerable, IEnumerable<DataValue>
    {
        /// <summary>
        /// Every slot up to capacity holds an allocated DataValue, created by EnsureFieldCapacity.
        /// Appends and count changes reuse these objects rather than replacing them.
        /// </summary>
        protected DataValue[] Fields;
        /// <summary>
        /// Count of fields in use. Slots from here up to the array length are allocated but are not
        /// read, enumerated or printed.
        /// </summary>
        protected int FieldCount;                   //数据包大小;
        /// <summary>
        /// Index of the next field a Read takes. Once it equals FieldCount, every Read returns
        /// false with a default value.
        /// </summary>
        protected int ReadIndex;                    //当前读取位置;
        /// <summary>
        /// Both ParseSeparated and ToString use this character, so changing it between parsing and
        /// output changes how the text splits.
        /// </summary>
        protected char Separator;                   //用于拆填容器;

        /// <summary>
        /// Starts with one blank slot and FieldCount 0, so the first Write reuses that slot without
        /// growing the array.
        /// </summary>
        public TextBuffer()
        {
            this.Fields = new DataValue[0];
            this.Separator = ';';
            this.EnsureFieldCapacity(1);
        }

        /// <summary>
        /// Like the default constructor, but parsing and ToString use sp instead of ';'.
        /// </summary>
        public TextBuffer(char sp)
        {
            this.Fields = new DataValue[0];
            this.Separator = ';';
            this.Separator = sp;
            this.EnsureFieldCapacity(1);
        }

        /// <summary>
        /// Preallocates cap blank fields. A negative cap is ignored by EnsureFieldCapacity and
        /// leaves zero slots, and the first AppendField then grows the array to two.
        /// </summary>
        public TextBuffer(int cap)
        {
            this.Fields = new DataValue[0];
            this.Separator = ';';
            this.EnsureFieldCapacity(cap);
        }

        /// <summary>
        /// Fields are filled straight from data, split on ';'. With empty data no slot is
        /// allocated, and the first AppendField grows the array to two.
        /// </summary>
        public TextBuffer(String data)
        {
            this.Fields = new DataValue[0];
            this.Separator = ';';
            this.ParseSeparated(data);
        }

        /// <summary>
        /// The separator is set before ParseSeparated runs because the split uses it.
        /// </summary>
        public TextBuffer(String data, char sp)
        {
            this.Fields = new DataValue[0];
            this.Separator = ';';
            this.Separator = sp;
            this.ParseSeparated(data);
        }

        /// <summary>
        /// Returns the allocated slot count, which ChangeCount and AppendField keep at least as
        /// large as FieldCount.
        /// </summary>
        [SpecialName]
        public int GetCapacity()
        {
            if (this.Fields == null)
            {
                return 0;
            }
            return this.Fields.Length;
        }

        /// <summary>
        /// Capacity only grows, so a smaller size leaves the array unchanged.
        /// </summary>
        [SpecialName]
        public void SetCapacity(int bufferSize)
        {
            this.EnsureFieldCapacity(bufferSize);
        }

        [SpecialName]
        public int GetCount()
        {
            return this.FieldCount;
        }

        /// <summary>
        /// Goes through ChangeCount instead of assigning FieldCount, so negative values are ignored
        /// and the fields that cross the boundary are reset.
        /// </summary>
        [SpecialName]
        public void SetCount(int length)
        {
            this.ChangeCount(length);
        }

        /// <summary>
        /// Only the array checks the index, so any slot below the capacity is returned, even one
        /// past FieldCount.
        /// </summary>
        [SpecialName]
        public DataValue GetField(int index)
        {
            return this.Fields[index];
        }

        /// <summary>
        /// Stores the caller's own instance. A later Reset, CopyFrom or append that reuses this
        /// slot changes that object.
        /// </summary>
        [SpecialName]
        public void SetField(int index, DataValue value)
        {
            this.Fields[index] = value;
        }

        /// <summary>
        /// Joins the first FieldCount fields with Separator and adds no trailing separator. Fields
        /// whose text is a and b give "a;b" with ';'. A field with empty text leaves two separators
        /// side by side, and ParseSeparated drops that empty piece when the text is parsed again.
        /// </summary>
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < this.FieldCount; i++)
            {
                if (i != 0)
                {
                    stringBuilder.Append(this.Separator);
                }
                stringBuilder.Append(this.Fields[i].ToString());
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Enumerates only the first FieldCount fields and ignores ReadIndex.
        /// </summary>
        IEnumerator<DataValue> IEnumerable<DataValue>.GetEnumerator()
        {
            return new ArrayEnumerator<DataValue>(this.Fields, 0, this.FieldCount);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ArrayEnumerator<DataValue>(this.Fields, 0, this.FieldCount);
        }

        /// <summary>
        /// Disposes every slot up to capacity, not only up to FieldCount, and leaves null entries.
        /// AppendField, ChangeCount and the getters then hit null until the capacity grows past
        /// them.
        /// </summary>
        public void DisposeFields()
        {
            if (this.Fields != null)
            {
                int num = this.Fields.Length;
                for (int i = 0; i < num; i++)
                {
                    this.Fields[i].Dispose();
                    this.Fields[i] = null;
                }
            }
        }

        /// <summary>
        /// Resets every slot that crosses the new boundary, so grown fields start blank and dropped
        /// ones hold no old data. ReadIndex is not moved.
        /// </summary>
        public void ChangeCount(int newLenth)
        {
            if (newLenth < 0 || this.FieldCount == newLenth)
            {
                return;
            }
            // Capacity is ensured first, so every slot the loops below touch exists as an
            // allocated DataValue.
            this.EnsureFieldCapacity(newLenth);

            // For example, going from 2 to 5 resets slots 2, 3 and 4, and going from 5 to 2 resets
            // the same three slots.
            if (this.FieldCount < newLenth)
            {
                for (int i = this.FieldCount; i < newLenth; i++)
                {
                    this.Fields[i].Reset();
                }
            }
            else
            {
                for (int j = newLenth; j < this.FieldCount; j++)
                {
                    this.Fields[j].Reset();
                }
            }
            this.FieldCount = newLenth;
        }

        /// <summary>
        /// Capacity only grows. Array.Resize keeps the existing DataValue references, and a
        /// negative request is ignored.
        /// </summary>
        public void EnsureFieldCapacity(int newCapacity)
        {
            if (this.Fields != null && this.Fields.Length >= newCapacity || newCapacity < 0)
            {
                return;
            }

            // The old length is saved so only the new tail gets fresh objects and existing fields
            // keep their values.
            int oldLen = this.Fields != null ? this.Fields.Length : 0;

            Array.Resize<DataValue>(ref this.Fields, newCapacity);

            // New slots are filled because Array.Resize leaves reference slots null, and the other
            // methods call members on fields without null checks.
            for (; oldLen < newCapacity; ++oldLen)
            {
                this.Fields[oldLen] = new DataValue();
            }
        }

        /// <summary>
        /// A null source resets and drops every field. Otherwise the count is matched first, so
        /// every target slot exists before values are copied into it. ReadIndex is not changed.
        /// </summary>
        public TextBuffer CopyFrom(TextBuffer rhs)
        {
            int num = (rhs != null) ? rhs.GetCount() : 0;
            this.ChangeCount(num);
            if (rhs != null)
            {
                for (int i = 0; i < num; i++)
                {
                    // Copies into the existing DataValue objects, so the two buffers never share
                    // field instances.
                    this.Fields[i].CopyFrom(rhs.GetField(i));
                }
            }
            return this;
        }

        /// <summary>
        /// FieldCount drops without resetting the fields. Their old values remain until AppendField
        /// hands them out again and sets them.
        /// </summary>
        public void Empty()
        {
            this.FieldCount = 0;
            this.ReadIndex = 0;
        }

        /// <summary>
        /// The slot is returned without a reset, so each Write caller must set its own value. The
        /// slot may still hold data left by Empty.
        /// </summary>
        protected DataValue AppendField()
        {
            if (this.Fields == null || this.FieldCount + 1 > this.Fields.Length)
            {
                // Capacity doubles from the needed count. For example, 3 fields grow to a capacity
                // of 8.
                this.EnsureFieldCapacity((this.FieldCount + 1) * 2);
            }
            if (this.Fields == null)
            {
                throw new NullReferenceException("mData is null");
            }
            return this.Fields[this.FieldCount++];
        }

        /// <summary>
        /// Empty pieces are removed, so "a;;b" gives two fields. Throws on null data.
        /// </summary>
        public TextBuffer ParseSeparated(String data)
        {
            // Reading starts over at the first parsed field.
            this.ReadIndex = 0;
            string[] valves = data.Split(new char[] { this.Separator }, StringSplitOptions.RemoveEmptyEntries);
            // For example, "a;b;c" with ';' makes three fields holding the strings a, b and c, and
            // the old fields past the new count are reset.
            if (valves.Length > 0)
            {
                this.ChangeCount(valves.Length);
                int len = valves.Length;
                for(int i = 0;i<len;++i)
                {
                    this.Fields[i].SetString(valves[i]);
                }
            }
            else if (!String.IsNullOrEmpty(data))
            {
                // Reached when data is not empty but every piece is, as with ";;". The whole text,
                // separators included, becomes a single field.
                this.ChangeCount(1);
                this.Fields[0].SetString(data);
            }
            else
            {
                // The count is cleared without resetting the fields, as in Empty.
                this.FieldCount = 0;
            }
            return this;
        }

        public bool Read(out bool value)
        {
            if (this.ReadIndex >= this.FieldCount)
            {
                value = false;
                return false;
            }
            // ReadIndex advances before the kind check, so a field that fails conversion is still
            // consumed.
            DataValue p0 = this.Fields[this.ReadIndex++];
            if (!p0.CanChangeKind(ValueKind.Bool))
            {
                value = false;
                return false;
            }
            value = p0.AsBool();
            return true;
        }

        public bool Read(out sbyte value)
        {
            if (this.ReadIndex >= this.FieldCount)
            {
                value = 0;
                return false;
            }
            DataValue p0 = this.Fields[this.ReadIndex++];
            if (!p0.CanChangeKind(ValueKind.Int))
            {
                value = 0;
                return false;
            }
            // These narrowing casts are unchecked, so values out of range wrap instead of failing.
            value = (sbyte)p0.AsInt();
            return true;
        }

        public bool Read(out byte value)
        {
            if (this.ReadIndex >= this.FieldCount)
            {
                value = 0;
                return false;
            }
            DataValue p0 = this.Fields[this.ReadIndex++];
            if (!p0.CanChangeKind(ValueKind.Int))
            {
                value = 0;
                return false;
            }
            value = (byte)p0.AsInt();
            return true;
        }

        /// <summary>
        /// For example, a field holding 70000 reads as 4464 because the cast keeps the low 16 bits.
        /// </summary>
        public bool Read(out short value)
        {
            if (this.ReadIndex >= this.FieldCount)
            {
                value = 0;
                return false;
            }
            DataValue p0 = this.Fields[this.ReadIndex++];
            if (!p0.CanChangeKind(ValueKind.Int))
            {
                value = 0;
                return false;
            }
            value = (short)p0.AsInt();
            return true;
        }

        public bool Read(out ushort value)
        {
            if (this.ReadIndex >= this.FieldCount)
            {
                value = 0;
                return false;
            }
            DataValue p0 = this.Fields[this.ReadIndex++];
            if (!p0.CanChangeKind(ValueKind.Int))
            {
                value = 0;
                return false;
            }
            value = (ushort)p0.AsInt();
            return true;
        }

        public bool Read(out int value)
        {
            if (this.ReadIndex >= this.FieldCount)
            {
                value = 0;
                return false;
            }
            DataValue p0 = this.Fields[this.ReadIndex++];
            if (!p0.CanChangeKind(ValueKind.Int))
            {
                value = 0;
                return false;
            }
            value = p0.AsInt();
            return true;
        }

        /// <summary>
        /// A negative stored int wraps here, so -1 reads back as 4294967295.
        /// </summary>
        public bool Read(out uint value)
        {
            if (this.ReadIndex >= this.FieldCount)
            {
                value = 0;
                return false;
            }
            DataValue p0 = this.Fields[this.ReadIndex++];
            if (!p0.CanChangeKind(ValueKind.Int))
            {
                value = 0;
                return false;
            }
            value = (uint)p0.AsInt();
            return true;
        }

        public bool Read(out long value)
        {
            if (this.ReadIndex >= this.FieldCount)
            {
                value = 0;
                return false;
            }
            DataValue p0 = this.Fields[this.ReadIndex++];
            if (!p0.CanChangeKind(ValueKind.Int))
            {
                value = 0;
                return false;
            }
            // Values come through AsInt, so they hold only what an int can.
            value = (long)p0.AsInt();
            return true;
        }

        public bool Read(out ulong value)
        {
            if (this.ReadIndex >= this.FieldCount)
            {
                value = 0;
                return false;
            }
            DataValue p0 = this.Fields[this.ReadIndex++];
            if (!p0.CanChangeKind(ValueKind.Int))
            {
                value = 0;
                return false;
            }
            value = (ulong)p0.AsInt();
            return true;
        }

        /// <summary>
        /// Returns the first character of the field text and drops the rest. Write(char) stores a
        /// one-character string, so a write and this read give back the same char.
        /// </summary>
        public bool Read(out char value)
        {
            if (this.ReadIndex >= this.FieldCount)
            {
                value = '\0';
                return false;
            }
            DataValue p0 = this.Fields[this.ReadIndex++];
            if (!p0.CanChangeKind(ValueKind.String))
            {
                value = '\0';
                return false;
            }
            // Empty text is a successful read that returns '\0'.
            string valuestr = p0.ToString();
            if (String.IsNullOrEmpty(valuestr))
            {
                value = '\0';
                return true;
            }
            value = valuestr[0];
            return true;
        }

        /// <summary>
        /// The value comes from AsFloat, which also feeds the float overload without a cast, so a
        /// double read back has no more than float precision.
        /// </summary>
        public bool Read(out double value)
        {
            if (this.ReadIndex >= this.FieldCount)
            {
                value = 0.0D;
                return false;
            }
            DataValue p0 = this.Fields[this.ReadIndex++];
            if (!p0.CanChangeKind(ValueKind.Float))
            {
                value = 0.0D;
                return false;
            }
            value = p0.AsFloat();
            return true;
        }

        public bool Read(out float value)
        {
            if (this.ReadIndex >= this.FieldCount)
            {
                value = 0.0F;
                return false;
            }
            DataValue p0 = this.Fields[this.ReadIndex++];
            if (!p0.CanChangeKind(ValueKind.Float))
            {
                value = 0.0F;
                return false;
            }
            value = p0.AsFloat();
            return true;
        }

        /// <summary>
        /// The field text comes from DataValue.ToString, so any field that converts to String,
        /// numbers included, reads successfully here.
        /// </summary>
        public bool Read(out String value)
        {
            if (this.ReadIndex >= this.FieldCount)
            {
                value = String.Empty;
                return false;
            }
            DataValue p0 = this.Fields[this.ReadIndex++];
            if (!p0.CanChangeKind(ValueKind.String))
            {
                value = String.Empty;
                return false;
            }
            value = p0.ToString();
            return true;
        }

        public bool Read(out DateTime value)
        {
            if (this.ReadIndex >= this.FieldCount)
            {
                value = new DateTime();
                return false;
            }
            DataValue p0 = this.Fields[this.ReadIndex++];
            if (!p0.CanChangeKind(ValueKind.String))
            {
                value = default(DateTime);
                return false;
            }
            // Parsing is invariant and round-trip aware, matching the invariant format
            // Write(DateTime) uses. A parse failure still consumes the field.
            return DateTime.TryParse(p0.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value);
        }

        /// <summary>
        /// Success depends on Color2.TryParseHex accepting the text. Write(Color2) stores Color2's
        /// invariant ToString output, so a value round-trips only if those two formats agree.
        /// </summary>
        public bool Read(out Color2 value)
        {
            if (this.ReadIndex >= this.FieldCount)
            {
                value = Color2.Transparent;
                return false;
            }
            DataValue p0 = this.Fields[this.ReadIndex++];
            if (!p0.CanChangeKind(ValueKind.String))
            {
                value = Color2.Transparent;
                return false;
            }
            return Color2.TryParseHex(p0.ToString(), CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Distance.TryParseDecimal decides success. The field is consumed even when the parse
        /// fails, because ReadIndex advances before the check.
        /// </summary>
        public bool Read(out Distance value)
        {
            if (this.ReadIndex >= this.FieldCount)
            {
                value = default(Distance);
                return false;
            }
            DataValue p0 = this.Fields[this.ReadIndex++];
            if (!p0.CanChangeKind(ValueKind.String))
            {
                value = default(Distance);
                return false;
            }
            return Distance.TryParseDecimal(p0.ToString(), CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Each Write appends exactly one field and returns true, whatever the value.
        /// </summary>
        public bool Write(bool value)
        {
            this.AppendField().SetBool(value);
            return true;
        }

        public bool Write(byte value)
        {
            // Unlike the other integer writes, this stores text formatted with a string-table
            // pattern. Reading it back depends on the field converting to Int.
            this.AppendField().SetString(value.ToString(StringTable.Get(20814)));
            return true;
        }

        /// <summary>
        /// sbyte, short and ushort widen to int without loss. For example, ushort 65535 is stored
        /// as 65535.
        /// </summary>
        public bool Write(sbyte value)
        {
            this.AppendField().SetInt((int)value);
            return true;
        }

        public bool Write(short value)
        {
            this.AppendField().SetInt((int)value);
            return true;
        }

        public bool Write(ushort value)
        {
            this.AppendField().SetInt((int)value);
            return true;
        }

        public bool Write(int value)
        {
            this.AppendField().SetInt((int)value);
            return true;
        }

        public bool Write(uint value)
        {
            // uint, long and ulong are cut to int here. Values above int.MaxValue wrap, so they
            // cannot be written and read back intact.
            this.AppendField().SetInt((int)value);
            return true;
        }

        public bool Write(long value)
        {
            this.AppendField().SetInt((int)value);
            return true;
        }

        public bool Write(ulong value)
        {
            this.AppendField().SetInt((int)value);
            return true;
        }

        /// <summary>
        /// Concatenation with an empty string turns the char into a one-character string.
        /// </summary>
        public bool Write(char value)
        {
            this.AppendField().SetString("" + value);
            return true;
        }

        public bool Write(double value)
        {
            // Doubles are narrowed to float and lose precision.
            this.AppendField().SetFloat((float)value);
            return true;
        }

        public bool Write(float value)
        {
            this.AppendField().SetFloat((float)value);
            return true;
        }

        /// <summary>
        /// Field text is not escaped. A value containing the separator splits into extra fields
        /// when ToString output is parsed again.
        /// </summary>
        public bool Write(String value)
        {
            this.AppendField().SetString(value);
            return true;
        }

        /// <summary>
        /// The "o" format gives the round-trip form with its offset or Kind marker, which the
        /// RoundtripKind parse in Read(DateTime) restores.
        /// </summary>
        public bool Write(DateTime value)
        {
            this.AppendField().SetString(value.ToString("o", CultureInfo.InvariantCulture));
            return true;
        }

        public bool Write(Color2 value)
        {
            this.AppendField().SetString(value.ToString(CultureInfo.InvariantCulture));
            return true;
        }

        /// <summary>
        /// Stored as invariant text, which Read(Distance) parses back with TryParseDecimal.
        /// </summary>
        public bool Write(Distance value)
        {
            this.AppendField().SetString(value.ToString(CultureInfo.InvariantCulture));
            return true;
        }
    }
}
