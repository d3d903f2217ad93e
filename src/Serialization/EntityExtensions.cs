/*
 * Converts typed values to and from lists of string items and uses that conversion for entity
 * attributes. DelimitedRecord is both the writer and the reader: each Write appends one item,
 * ToString joins the items with the separator, Parse splits text back into items, and each Read
 * consumes the next item through a shared read cursor. ReaderExtensions and WriterExtensions sit
 * on the AttributeReader and AttributeWriter interfaces to read single values and to fill or emit
 * whole collections. ValueUnion overlays primitive fields on the same eight bytes for bit-level
 * conversion, and EntityLink stores a target name as its "href" attribute and later resolves it to
 * a scene entity.
 */
using System;
using System.Collections.Generic;
using Enumerators;
using Serialization;
using Components;
using Containers;
using Core2;

namespace Serialization
{
    /// <summary>
    /// Everything that reads/writes values is here:
    /// </summary>
    public static class ReaderExtensions
    {
        /// <summary>
        /// Each single-value reader declares a local, lets the reader's matching Read overload fill
        /// it and returns it, discarding the success flag; when nothing is left or parsing fails
        /// the caller gets whatever the reader put in the out value, such as false or 0 with
        /// DelimitedRecord.
        /// </summary>
        public static bool ReadBool(this AttributeReader reader)
        {
            Boolean value;
            reader.Read(out value);
            return value;
        }

        public static byte ReadByte(this AttributeReader reader)
        {
            Byte value;
            reader.Read(out value);
            return value;
        }

        public static SByte ReadSByte(this AttributeReader reader)
        {
            SByte value;
            reader.Read(out value);
            return value;
        }

        /// <summary>
        /// Unlike the methods above, this and the following integer readers take the reader without
        /// "this", so they are called as ReaderExtensions.ReadInt16(reader) rather than on the
        /// reader.
        /// </summary>
        public static Int16 ReadInt16(AttributeReader reader)
        {
            Int16 value;
            reader.Read(out value);
            return value;
        }

        public static UInt16 ReadUInt16(AttributeReader reader)
        {
            UInt16 value;
            reader.Read(out value);
            return value;
        }

        public static Int32 ReadInt32(AttributeReader reader)
        {
            Int32 value;
            reader.Read(out value);
            return value;
        }

        public static UInt32 ReadUInt32(AttributeReader reader)
        {
            UInt32 value;
            reader.Read(out value);
            return value;
        }

        public static Int64 ReadInt64(AttributeReader reader)
        {
            Int64 value;
            reader.Read(out value);
            return value;
        }

        public static UInt64 ReadUInt64(AttributeReader reader)
        {
            UInt64 value;
            reader.Read(out value);
            return value;
        }

        public static Char ReadChar(this AttributeReader reader)
        {
            Char value;
            reader.Read(out value);
            return value;
        }

        public static Single ReadSingle(this AttributeReader reader)
        {
            Single value;
            reader.Read(out value);
            return value;
        }

        public static Double ReadDouble(this AttributeReader reader)
        {
            Double value;
            reader.Read(out value);
            return value;
        }

        /// <summary>
        /// With DelimitedRecord, an exhausted reader yields string.Empty here, not null; EntityLink
        /// calls this method when it reads its "href" attribute.
        /// </summary>
        public static String ReadString(this AttributeReader reader)
        {
            String value;
            reader.Read(out value);
            return value;
        }

        /// <summary>
        /// Consumes every remaining string item until Read returns false and joins them with the
        /// given separator, e.g. items "a", "b", "c" with ',' give "a,b,c". The separator is added
        /// only when the builder already holds text, so a leading empty item leaves no separator:
        /// "", "b" gives "b".
        /// </summary>
        public static String ReadJoined(this AttributeReader reader, Char separator)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            String s;
            while (reader.Read(out s))
            {
                if (builder.Length > 0)
                    builder.Append(separator);
                builder.Append(s);
            }
            return builder.ToString();
        }

        public static DateTime ReadDateTime(this AttributeReader reader)
        {
            DateTime value;
            reader.Read(out value);
            return value;
        }

        /// <summary>
        /// Reads one Color2 from the reader; like the integer readers it is a plain static method,
        /// not an extension.
        /// </summary>
        public static Color2 ReadAkvValue(AttributeReader reader)
        {
            Color2 value;
            reader.Read(out value);
            return value;
        }

        /// <summary>
        /// Reads one Distance through the reader's Read(out Distance), which DelimitedRecord
        /// implements with Distance.TryParseDecimal.
        /// </summary>
        public static Distance ReadParsableRecord(this AttributeReader reader)
        {
            Distance value;
            reader.Read(out value);
            return value;
        }

        /// <summary>
        /// Routes a generic collection to the typed overload whose element type equals TItem
        /// exactly; because the types match, the "as" cast yields the same collection object.
        /// Inside this method the typed overloads win overload resolution, since a non-generic
        /// method is preferred over a generic one with equal fit. Any TItem not listed ends in an
        /// exception rather than a false return.
        /// </summary>
        public static Boolean ReadCollection<TItem>(this AttributeReader reader, ICollection<TItem> theCollection)
        {
            var itemType = typeof(TItem);
            if (itemType == typeof(bool))
                return ReadCollection(reader, theCollection as ICollection<bool>);
            else
            if (itemType == typeof(byte))
                return ReadCollection(reader, theCollection as ICollection<byte>);
            else
            if (itemType == typeof(sbyte))
                return ReadCollection(reader, theCollection as ICollection<sbyte>);
            else
            if (itemType == typeof(short))
                return ReadCollection(reader, theCollection as ICollection<short>);
            else
            if (itemType == typeof(ushort))
                return ReadCollection(reader, theCollection as ICollection<ushort>);
            else
            if (itemType == typeof(int))
                return ReadCollection(reader, theCollection as ICollection<int>);
            else
            if (itemType == typeof(uint))
                return ReadCollection(reader, theCollection as ICollection<uint>);
            else
            if (itemType == typeof(long))
                return ReadCollection(reader, theCollection as ICollection<long>);
            else
            if (itemType == typeof(ulong))
                return ReadCollection(reader, theCollection as ICollection<ulong>);
            else
            if (itemType == typeof(char))
                return ReadCollection(reader, theCollection as ICollection<char>);
            else
            if (itemType == typeof(float))
                return ReadCollection(reader, theCollection as ICollection<float>);
            else
            if (itemType == typeof(double))
                return ReadCollection(reader, theCollection as ICollection<double>);
            else
            if (itemType == typeof(string))
                return ReadCollection(reader, theCollection as ICollection<string>);
            else
            if (itemType == typeof(DateTime))
                return ReadCollection(reader, theCollection as ICollection<DateTime>);
            else
            if (itemType == typeof(Color2))
                return ReadCollection(reader, theCollection as ICollection<Color2>);
            // Reached only when no branch matched; the message names the element type, e.g. "No
            // /Read support for ICollection<System.Guid>".
            throw new Exception("No /Read support for ICollection<" + itemType.ToString() + ">");
        }

        /// <summary>
        /// Replaces the collection's contents with values read until the reader reports failure;
        /// returns false without touching anything when the collection or reader is null, which an
        /// extension method allows since it can be invoked on a null reference. With
        /// DelimitedRecord, Read returns false both at the end and on an item that does not parse,
        /// so a bad item stops the filling and later items stay unread. The other typed overloads
        /// below follow the same steps.
        /// </summary>
        public static Boolean ReadCollection(this AttributeReader reader, ICollection<bool> theCollection)
        {
            if (theCollection == null || reader == null)
                return false;
            // Clearing first means the result holds only what was read, never a merge with earlier
            // contents.
            theCollection.Clear();
            bool _;
            while (reader.Read(out _))
                theCollection.Add(_);
            return true;
        }

        /// <summary>
        /// For bytes, DelimitedRecord parses items as hexadecimal, so the item "1F" adds 31.
        /// </summary>
        public static Boolean ReadCollection(this AttributeReader reader, ICollection<byte> theCollection)
        {
            if (theCollection == null || reader == null)
                return false;
            theCollection.Clear();
            byte _;
            while (reader.Read(out _))
                theCollection.Add(_);
            return true;
        }

        public static Boolean ReadCollection(this AttributeReader reader, ICollection<sbyte> theCollection)
        {
            if (theCollection == null || reader == null)
                return false;
            theCollection.Clear();
            sbyte _;
            while (reader.Read(out _))
                theCollection.Add(_);
            return true;
        }

        public static Boolean ReadCollection(this AttributeReader reader, ICollection<short> theCollection)
        {
            if (theCollection == null || reader == null)
                return false;
            theCollection.Clear();
            short _;
            while (reader.Read(out _))
                theCollection.Add(_);
            return true;
        }

        public static Boolean ReadCollection(this AttributeReader reader, ICollection<ushort> theCollection)
        {
            if (theCollection == null || reader == null)
                return false;
            theCollection.Clear();
            ushort _;
            while (reader.Read(out _))
                theCollection.Add(_);
            return true;
        }

        public static Boolean ReadCollection(this AttributeReader reader, ICollection<int> theCollection)
        {
            if (theCollection == null || reader == null)
                return false;
            theCollection.Clear();
            int _;
            while (reader.Read(out _))
                theCollection.Add(_);
            return true;
        }

        public static Boolean ReadCollection(this AttributeReader reader, ICollection<uint> theCollection)
        {
            if (theCollection == null || reader == null)
                return false;
            theCollection.Clear();
            uint _;
            while (reader.Read(out _))
                theCollection.Add(_);
            return true;
        }

        public static Boolean ReadCollection(this AttributeReader reader, ICollection<long> theCollection)
        {
            if (theCollection == null || reader == null)
                return false;
            theCollection.Clear();
            long _;
            while (reader.Read(out _))
                theCollection.Add(_);
            return true;
        }

        public static Boolean ReadCollection(this AttributeReader reader, ICollection<ulong> theCollection)
        {
            if (theCollection == null || reader == null)
                return false;
            theCollection.Clear();
            ulong _;
            while (reader.Read(out _))
                theCollection.Add(_);
            return true;
        }

        /// <summary>
        /// For char, DelimitedRecord's Read never fails on a present item, so every remaining item
        /// is added, as its first character or as '\0' when the item is empty.
        /// </summary>
        public static Boolean ReadCollection(this AttributeReader reader, ICollection<char> theCollection)
        {
            if (theCollection == null || reader == null)
                return false;
            theCollection.Clear();
            char _;
            while (reader.Read(out _))
                theCollection.Add(_);
            return true;
        }

        public static Boolean ReadCollection(this AttributeReader reader, ICollection<float> theCollection)
        {
            if (theCollection == null || reader == null)
                return false;
            theCollection.Clear();
            float _;
            while (reader.Read(out _))
                theCollection.Add(_);
            return true;
        }

        public static Boolean ReadCollection(this AttributeReader reader, ICollection<double> theCollection)
        {
            if (theCollection == null || reader == null)
                return false;
            theCollection.Clear();
            double _;
            while (reader.Read(out _))
                theCollection.Add(_);
            return true;
        }

        /// <summary>
        /// For strings, every remaining item is added unchanged, since Read(out string) fails only
        /// past the end.
        /// </summary>
        public static Boolean ReadCollection(this AttributeReader reader, ICollection<string> theCollection)
        {
            if (theCollection == null || reader == null)
                return false;
            theCollection.Clear();
            string _;
            while (reader.Read(out _))
                theCollection.Add(_);
            return true;
        }

        public static Boolean ReadCollection(this AttributeReader reader, ICollection<DateTime> theCollection)
        {
            if (theCollection == null || reader == null)
                return false;
            theCollection.Clear();
            DateTime _;
            while (reader.Read(out _))
                theCollection.Add(_);
            return true;
        }

        /// <summary>
        /// With DelimitedRecord each item is parsed by Color2.TryParseHex, and the first item it
        /// rejects ends the loop.
        /// </summary>
        public static Boolean ReadCollection(this AttributeReader reader, ICollection<Color2> theCollection)
        {
            if (theCollection == null || reader == null)
                return false;
            theCollection.Clear();
            Color2 _;
            while (reader.Read(out _))
                theCollection.Add(_);
            return true;
        }
    }
}

namespace Serialization
{
    /// <summary>
    /// A string wrapper, that allows to read/write serveral values.
    /// It also provides IEnumerable<string>
    /// </summary>
    public class DelimitedRecord : AttributeWriter, AttributeReader, IEnumerable<string>
    {
        /// <summary>
        /// Reports the length of the backing array, which can exceed Count; setting it only ever
        /// grows the array, since EnsureCapacity ignores smaller or negative values.
        /// </summary>
        public int Capacity
        {
            get
            {
                if (items == null)
                    return 0;
                else
                    return items.Length;
            }
            set
            {
                EnsureCapacity(value);
            }
        }

        /// <summary>
        /// Backing store; only the first count entries are live, and entries past them may still
        /// hold strings from earlier contents.
        /// </summary>
        protected String[] items;

        /// <summary>
        /// Number of live items; writes append at this position and Parse resets it to zero before
        /// splitting.
        /// </summary>
        protected int count;

        /// <summary>
        /// Setting Count goes through SetCount, which pads new items with empty strings or blanks
        /// removed ones.
        /// </summary>
        public int Count
        {
            get
            {
                return count;
            }
            set
            {
                SetCount(value);
            }
        }

        /// <summary>
        /// Position of the item the next Read returns; it only moves forward, and Parse and Clear
        /// put it back to 0. Each Read advances it even when parsing fails, so a failed item is
        /// skipped, not retried.
        /// </summary>
        protected int readIndex;

        /// <summary>
        /// Indexes the backing array directly, so the bound is Capacity rather than Count: an index
        /// between Count and Capacity - 1 is accepted, and an index at or past Capacity throws
        /// IndexOutOfRangeException.
        /// </summary>
        public String this[int index]
        {
            get
            {
                return items[index];
            }
            set
            {
                items[index] = value;
            }
        }

        /// <summary>
        /// Character placed between items by ToString and recognized by Parse; every constructor
        /// first sets ';' and some then replace it.
        /// </summary>
        protected Char separator;

        /// <summary>
        /// Starts empty with separator ';' and room for one item.
        /// </summary>
        public DelimitedRecord() : base()
        {
            items = new String[0];
            separator = ';';
            EnsureCapacity(1); //Default capacity
        }

        /// <summary>
        /// Same as the default constructor but with a caller-chosen separator; the ';' assignment
        /// is overwritten right away.
        /// </summary>
        public DelimitedRecord(Char separatorChar) : base()
        {
            items = new String[0];
            separator = ';';
            separator = separatorChar;
            EnsureCapacity(1);
        }

        /// <summary>
        /// Pre-sizes the array; a negative capacity is ignored by EnsureCapacity, leaving an empty
        /// array that AddItem grows on the first write.
        /// </summary>
        public DelimitedRecord(int capacity) : base()
        {
            items = new String[0];
            separator = ';';
            EnsureCapacity(capacity);
        }

        /// <summary>
        /// Splits text on the default ';' separator, so "1;2;3" yields three items ready to Read.
        /// </summary>
        public DelimitedRecord(string text) : base()
        {
            items = new String[0];
            separator = ';';
            Parse(text);
        }

        /// <summary>
        /// The separator must be set before Parse runs, because Parse splits on the current
        /// separator; e.g. "a,b" with ',' yields "a" and "b".
        /// </summary>
        public DelimitedRecord(string text, Char separatorChar) : base()
        {
            items = new String[0];
            separator = ';';
            separator = separatorChar;
            Parse(text);
        }

        /// <summary>
        /// Joins the live items with the separator, e.g. items "1", "True", "FF" give "1;True;FF";
        /// no separator precedes the first item, and an empty record gives "".
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            for (int i = 0; i < count; i++)
            {
                if (i != 0)
                    builder.Append(separator);
                builder.Append(items[i]);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Both enumerators are given the array range from 0 to count, so spare capacity past Count
        /// is left out.
        /// </summary>
        System.Collections.Generic.IEnumerator<System.String> System.Collections.Generic.IEnumerable<System.String>.GetEnumerator()
        {
            return new ArrayEnumerator<String>(items, 0, count);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new ArrayEnumerator<String>(items, 0, count);
        }

        /// <summary>
        /// Changes the number of live items: growing from 2 to 4 makes items 2 and 3 empty strings,
        /// and shrinking from 4 to 2 blanks items 2 and 3 before count drops. A negative value or
        /// the current count leaves the record unchanged, and readIndex is never touched.
        /// </summary>
        public void SetCount(int newCount)
        {
            if (newCount < 0 || count == newCount)
                return;
            // Growing needs room first; when shrinking this call does nothing because the array is
            // already large enough.
            EnsureCapacity(newCount);
            if (count < newCount)
            {
                for (int i = count; i < newCount; i++)
                    items[i] = string.Empty;
            }
            else
            {
                for (int i = newCount; i < count; i++)
                    items[i] = string.Empty;
            }
            count = newCount;
        }

        /// <summary>
        /// Grows the array to exactly the requested size and never shrinks it; Array.Resize keeps
        /// the existing items and also creates the array when items is null.
        /// </summary>
        public void EnsureCapacity(int capacity)
        {
            // && binds tighter than ||, so this returns early when the array is already big enough
            // or when the request is negative.
            if (items != null && items.Length >= capacity || capacity < 0)
                return;
            Array.Resize<String>(ref items, capacity);
        }

        /// <summary>
        /// Makes this record hold the same items as other, e.g. copying a 3-item record into a
        /// 5-item one leaves 3 items; a null other empties this record. Items are copied as string
        /// references, and this is returned so calls can be chained.
        /// </summary>
        public DelimitedRecord CopyFrom(DelimitedRecord other)
        {
            int otherCount = other != null ? other.Count : 0;
            SetCount(otherCount);
            if (other != null)
            {
                for (int i = 0; i < otherCount; i++)
                    items[i] = other[i];
            }
            return this;
        }

        /// <summary>
        /// Empties the record for reuse by resetting the two counters only; the old strings stay in
        /// the array until writes overwrite them, and Capacity is unchanged.
        /// </summary>
        public void Clear()
        {
            count = 0;
            readIndex = 0;
        }

        /// <summary>
        /// Appends one item, doubling from the next count when full: with count 1 and an array of
        /// length 1 the array grows to (1 + 1) * 2 = 4. A null item is stored as given.
        /// </summary>
        protected void AddItem(String item)
        {
            if (items == null || count + 1 > items.Length)
                EnsureCapacity((count + 1) * 2); // Double size
            if (items == null)
                throw new NullReferenceException("this.elements is null");
            items[count++] = item;
        }

        /// <summary>
        /// Replaces the contents with items split from text on the separator; readIndex and count
        /// are reset first, so a null or empty text leaves an empty record. Empty tokens are
        /// dropped, so "a;;b" gives "a" and "b", and a '/' right before the separator keeps that
        /// separator as text.
        /// </summary>
        public DelimitedRecord Parse(String text)
        {
            readIndex = 0;
            count = 0;
            if (string.IsNullOrEmpty(text))
                return this;
            Boolean escaped = false;
            System.Text.StringBuilder token = new System.Text.StringBuilder();
            int i = 0;
            int length = text.Length;
            while (i < length)
            {
                Char c = text[i];
                // Escape trace with ';': in "a/;b;c" the '/' is first appended, then the following
                // ';' overwrites it, so the items are "a;b" and "c".
                if (c == separator)
                {
                    //Char is the seperator
                    if (!escaped)
                    {
                        //Last token was not a '/'. This is a real seperator
                        if (token.Length != 0)
                        {
                            // Only non-empty tokens are stored, which is why leading or
                            // consecutive separators produce no empty items.
                            this.AddItem(token.ToString());
                        }
                        token.Length = 0;
                    }
                    else
                    {
                        //Last Token was a '/' remove the '/' from the string
                        token[token.Length - 1] = c;
                    }
                }
                else
                {
                    token.Append(c);
                }
                // escaped reflects only the character just processed, so the escape applies solely
                // to a separator directly after '/'; a '/' followed by anything else stays in the
                // token.
                escaped = (c == '/');
                i++;
            }

            // Text that does not end with a separator leaves its last token here, e.g. the "c" in
            // "a;b;c".
            if (token.Length > 0)
                AddItem(token.ToString());
            return this;
        }

        /// <summary>
        /// Accepts "True" and "False" in any case, then whatever Boolean.TryParse accepts, then any
        /// invariant integer with nonzero meaning true, so "0" gives false and "5" gives true. Text
        /// matching none of these, such as "yes", returns false with value false, and the item is
        /// still consumed.
        /// </summary>
        public Boolean Read(out Boolean value)
        {
            if (readIndex >= count)
            {
                value = false;
                return false;
            }
            string s = items[readIndex++];
            if (s.Equals("False", System.StringComparison.InvariantCultureIgnoreCase))
            {
                value = false;
                return true;
            }
            if (s.Equals("True", System.StringComparison.InvariantCultureIgnoreCase))
            {
                value = true;
                return true;
            }
            // Boolean.TryParse also accepts the words with surrounding whitespace, which the exact
            // comparisons above do not.
            if (Boolean.TryParse(s, out value))
                return true;
            int i;
            if (Int32.TryParse(s, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out i))
            {
                value = (i != 0);
                return true;
            }
            value = false;
            return false;
        }

        /// <summary>
        /// Integer reads use NumberStyles.Integer with the invariant culture, allowing a leading
        /// sign and surrounding whitespace; out-of-range text such as "200" for SByte fails and
        /// returns false after consuming the item.
        /// </summary>
        public Boolean Read(out SByte value)
        {
            if (readIndex >= count)
            {
                value = 0;
                return false;
            }
            else
                return SByte.TryParse(items[readIndex++], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Bytes are read as hexadecimal to match Write(byte): "FF" gives 255, while "10" gives 16,
        /// not 10; HexNumber allows no sign.
        /// </summary>
        public Boolean Read(out Byte value)
        {
            if (readIndex >= count)
            {
                value = 0;
                return false;
            }
            else
                return Byte.TryParse(items[readIndex++], System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out value);
        }

        public Boolean Read(out Int16 value)
        {
            if (readIndex >= count)
            {
                value = 0;
                return false;
            }
            else
                return Int16.TryParse(items[readIndex++], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value);
        }

        public Boolean Read(out UInt16 value)
        {
            if (readIndex >= count)
            {
                value = 0;
                return false;
            }
            else
                return UInt16.TryParse(items[readIndex++], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value);
        }

        public Boolean Read(out Int32 value)
        {
            if (readIndex >= count)
            {
                value = 0;
                return false;
            }
            else
                return Int32.TryParse(items[readIndex++], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value);
        }

        public Boolean Read(out UInt32 value)
        {
            if (readIndex >= count)
            {
                value = 0;
                return false;
            }
            else
                return UInt32.TryParse(items[readIndex++], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value);
        }

        public Boolean Read(out Int64 value)
        {
            if (readIndex >= count)
            {
                value = 0;
                return false;
            }
            else
                return Int64.TryParse(items[readIndex++], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value);
        }

        public Boolean Read(out UInt64 value)
        {
            if (readIndex >= count)
            {
                value = 0;
                return false;
            }
            else
                return UInt64.TryParse(items[readIndex++], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Returns only the first character of the item, so "abc" gives 'a'; an empty item gives
        /// '\0' yet still reports success.
        /// </summary>
        public Boolean Read(out Char value)
        {
            if (readIndex >= count)
            {
                value = '\0';
                return false;
            }
            String s = items[readIndex++];
            if (string.IsNullOrEmpty(s))
            {
                value = '\0';
                return true;
            }
            value = s[0];
            return true;
        }

        /// <summary>
        /// Float styles with the invariant culture require '.' as the decimal point, so "1.5"
        /// parses while "1,5" fails.
        /// </summary>
        public Boolean Read(out Double value)
        {
            if (readIndex >= count)
            {
                value = 0;
                return false;
            }
            else
                return Double.TryParse(items[readIndex++], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
        }

        public Boolean Read(out Single value)
        {
            if (readIndex >= count)
            {
                value = 0;
                return false;
            }
            else
                return Single.TryParse(items[readIndex++], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Returns the stored item as it is, including null if a null string was written; only
        /// running past Count fails.
        /// </summary>
        public Boolean Read(out string value)
        {
            if (readIndex >= count)
            {
                value = string.Empty;
                return false;
            }
            else
            {
                value = items[readIndex++];
                return true;
            }
        }

        /// <summary>
        /// RoundtripKind restores the DateTimeKind carried by the "o" format that Write(DateTime)
        /// uses, so a UTC value read back stays UTC.
        /// </summary>
        public Boolean Read(out System.DateTime value)
        {
            if (readIndex >= count)
            {
                value = new System.DateTime();
                return false;
            }
            else
                return System.DateTime.TryParse(items[readIndex++], System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out value);
        }

        /// <summary>
        /// An exhausted record yields Color2.White rather than a zeroed value; present items are
        /// parsed by Color2.TryParseHex.
        /// </summary>
        public Boolean Read(out Color2 value)
        {
            if (readIndex >= count)
            {
                value = Color2.White;
                return false;
            }
            else
                return Color2.TryParseHex(items[readIndex++], System.Globalization.CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Distance items are parsed by Distance.TryParseDecimal with the invariant culture; past
        /// the end the value is default(Distance).
        /// </summary>
        public Boolean Read(out Distance value)
        {
            if (readIndex >= count)
            {
                value = default(Distance);
                return false;
            }
            else
                return Distance.TryParseDecimal(items[readIndex++], System.Globalization.CultureInfo.InvariantCulture, out value);
        }

        //And here follows all write functions, for primitive values.

        public Boolean Write(bool value)
        {
            // Every writer appends exactly one item and returns true; booleans become "True" or
            // "False", which Read(out Boolean) accepts back.
            AddItem(value ? "True" : "False");
            return true;
        }

        public Boolean Write(byte value)
        {
            // "X" writes uppercase hex with no padding, so 10 becomes "A" and 255 becomes "FF";
            // Read(out Byte) parses it back as hex.
            AddItem(value.ToString("X"));
            return true;
        }

        public Boolean Write(sbyte value)
        {
            // Signed and wider integers are written as decimal text with invariant formatting, so
            // a negative value comes out as e.g. "-5" whatever the current culture is.
            AddItem(value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            return true;
        }

        public Boolean Write(short value)
        {
            AddItem(value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            return true;
        }

        public Boolean Write(ushort value)
        {
            AddItem(value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            return true;
        }

        public Boolean Write(int value)
        {
            AddItem(value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            return true;
        }

        public Boolean Write(uint value)
        {
            AddItem(value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            return true;
        }

        public Boolean Write(long value)
        {
            AddItem(value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            return true;
        }

        public Boolean Write(ulong value)
        {
            AddItem(value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            return true;
        }

        public Boolean Write(char value)
        {
            // A char becomes a one-character item, which Read(out Char) recovers as its first
            // character.
            AddItem(value.ToString());
            return true;
        }

        public Boolean Write(double value)
        {
            // Invariant formatting writes '.' as the decimal point, matching the invariant parse
            // in Read(out Double).
            AddItem(value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            return true;
        }

        public Boolean Write(float value)
        {
            AddItem(value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            return true;
        }

        public Boolean Write(string value)
        {
            // The string becomes the item without any conversion.
            AddItem(value);
            return true;
        }

        public Boolean Write(System.DateTime value)
        {
            // Written in the round-trip format, which keeps fractional seconds and Kind.
            AddItem(value.ToString("o", System.Globalization.CultureInfo.InvariantCulture));
            return true;
        }

        public Boolean Write(Color2 value)
        {
            // Color2 and Distance are formatted by their own ToString with the invariant culture.
            AddItem(value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return true;
        }

        public Boolean Write(Distance value)
        {
            AddItem(value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return true;
        }

    }
}

namespace Components
{
    /// <summary>
    /// A structure for primitive type conversion.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout (System.Runtime.InteropServices.LayoutKind.Explicit)]
    public class ValueUnion : IResettable
    {
        /// <summary>
        /// Every value field starts at offset 0, so all of them share the same storage: writing one
        /// and reading another reinterprets the same bits, e.g. setting SingleValue to 1.0f and
        /// reading UInt32Value gives the IEEE 754 pattern 0x3F800000.
        /// </summary>
        [System.Runtime.InteropServices.FieldOffset (0)]
        public SByte SByteValue;

        /// <summary>
        /// A second name for the same single byte as SByteValue.
        /// </summary>
        [System.Runtime.InteropServices.FieldOffset (0)]
        public SByte SByteView;

        [System.Runtime.InteropServices.FieldOffset (0)]
        public Byte ByteValue;

        /// <summary>
        /// CharValue covers two bytes, the same ones as Int16Value and UInt16Value.
        /// </summary>
        [System.Runtime.InteropServices.FieldOffset (0)]
        public Char CharValue;

        [System.Runtime.InteropServices.FieldOffset (0)]
        public Int16 Int16Value;

        [System.Runtime.InteropServices.FieldOffset (0)]
        public UInt16 UInt16Value;

        [System.Runtime.InteropServices.FieldOffset (0)]
        public Int32 Int32Value;

        [System.Runtime.InteropServices.FieldOffset (0)]
        public UInt32 UInt32Value;

        /// <summary>
        /// Int64Value, UInt64Value and DoubleValue span all eight bytes, so they overlap every
        /// other field.
        /// </summary>
        [System.Runtime.InteropServices.FieldOffset (0)]
        public Int64 Int64Value;

        [System.Runtime.InteropServices.FieldOffset (0)]
        public UInt64 UInt64Value;

        [System.Runtime.InteropServices.FieldOffset (0)]
        public Single SingleValue;

        [System.Runtime.InteropServices.FieldOffset (0)]
        public Double DoubleValue;

        /// <summary>
        /// Byte0 to Byte7 expose the eight bytes one by one; which of them holds the low-order part
        /// of a number follows the machine's byte order, e.g. on a little-endian machine Int32Value
        /// = 0x01020304 gives Byte0 = 0x04 and Byte3 = 0x01.
        /// </summary>
        [System.Runtime.InteropServices.FieldOffset (0)]
        public Byte Byte0;

        [System.Runtime.InteropServices.FieldOffset (1)]
        public Byte Byte1;

        [System.Runtime.InteropServices.FieldOffset (2)]
        public Byte Byte2;

        [System.Runtime.InteropServices.FieldOffset (3)]
        public Byte Byte3;

        [System.Runtime.InteropServices.FieldOffset (4)]
        public Byte Byte4;

        [System.Runtime.InteropServices.FieldOffset (5)]
        public Byte Byte5;

        [System.Runtime.InteropServices.FieldOffset (6)]
        public Byte Byte6;

        [System.Runtime.InteropServices.FieldOffset (7)]
        public Byte Byte7;

        /// <summary>
        /// Maps index 0 to 7 onto Byte0 to Byte7; reading any other index returns Byte0, and
        /// writing any other index changes nothing.
        /// </summary>
        public Byte this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0:
                        return this.Byte0;
                    case 1:
                        return this.Byte1;
                    case 2:
                        return this.Byte2;
                    case 3:
                        return this.Byte3;
                    case 4:
                        return this.Byte4;
                    case 5:
                        return this.Byte5;
                    case 6:
                        return this.Byte6;
                    case 7:
                        return this.Byte7;
                    default:
                        return this.Byte0;
                }
            }
            set
            {
                switch (index)
                {
                    case 0:
                        this.Byte0 = value;
                        return;
                    case 1:
                        this.Byte1 = value;
                        return;
                    case 2:
                        this.Byte2 = value;
                        return;
                    case 3:
                        this.Byte3 = value;
                        return;
                    case 4:
                        this.Byte4 = value;
                        return;
                    case 5:
                        this.Byte5 = value;
                        return;
                    case 6:
                        this.Byte6 = value;
                        return;
                    case 7:
                        this.Byte7 = value;
                        return;
                }
            }
        }

        /// <summary>
        /// Zeroing the eight-byte Int64Value clears all overlapping fields at once.
        /// </summary>
        void IResettable.Reset()
        {
            //Reset everything.
            this.Int64Value = 0;
        }
    }
}

namespace Serialization
{
    /// <summary>
    /// Writes whole collections through AttributeWriter, one call per element in enumeration order.
    /// </summary>
    public static class WriterExtensions
    {

        /// <summary>
        /// Routes by exact element type to the bool, string, byte, int and float overloads; other
        /// element types go through the IPersistable path or throw NotImplementedException. The
        /// IPersistable cast works for any reference-type TItem implementing IPersistable because
        /// IEnumerable&lt;T&gt; is covariant, and the elements are copied into a new List before
        /// serialization.
        /// </summary>
        public static Boolean WriteCollection<TItem>(this AttributeWriter writer, ICollection<TItem> theCollection)
        {
            var itemType = typeof(TItem);
            if (itemType == typeof(bool))
                return WriteCollection(writer, theCollection as ICollection<bool>);
            else
            if (itemType == typeof(string))
                return WriteCollection(writer, theCollection as ICollection<string>);
            else
            if (itemType == typeof(byte))
                return WriteCollection(writer, theCollection as ICollection<byte>);
            else
            if (itemType == typeof(int))
                return WriteCollection(writer, theCollection as ICollection<int>);
            else
            if (itemType == typeof(float))
                return WriteCollection(writer, theCollection as ICollection<float>);
            // Covariance does not apply to value-type elements, so for those this cast succeeds
            // only if the collection object itself implements IEnumerable<IPersistable>.
            var persistables = theCollection as IEnumerable<IPersistable>;
            if (persistables != null)
                return WriteCollection(writer, new List<IPersistable>(persistables));
            else
                throw new NotImplementedException("No /Write support for ICollection<" + itemType + ">");
        }

        /// <summary>
        /// Each typed overload returns false for a null collection or writer and otherwise writes
        /// every element, ignoring the per-item result of Write; with DelimitedRecord, [true,
        /// false] becomes "True;False" after ToString.
        /// </summary>
        public static Boolean WriteCollection(this AttributeWriter writer, ICollection<bool> theCollection)
        {
            if (theCollection == null || writer == null)
                return false;
            foreach (var _ in theCollection)
                writer.Write(_);
            return true;
        }

        /// <summary>
        /// Char collections reach this overload only through a direct call with an
        /// ICollection&lt;char&gt;.
        /// </summary>
        public static Boolean WriteCollection(this AttributeWriter writer, ICollection<char> theCollection)
        {
            if (theCollection == null || writer == null)
                return false;
            foreach (var _ in theCollection)
                writer.Write(_);
            return true;
        }

        public static Boolean WriteCollection(this AttributeWriter writer, ICollection<string> theCollection)
        {
            if (theCollection == null || writer == null)
                return false;
            foreach (var _ in theCollection)
                writer.Write(_);
            return true;
        }

        public static Boolean WriteCollection(this AttributeWriter writer, ICollection<byte> theCollection)
        {
            if (theCollection == null || writer == null)
                return false;
            foreach (var _ in theCollection)
                writer.Write(_);
            return true;
        }

        public static Boolean WriteCollection(this AttributeWriter writer, ICollection<int> theCollection)
        {
            if (theCollection == null || writer == null)
                return false;
            foreach (var _ in theCollection)
                writer.Write(_);
            return true;
        }

        public static Boolean WriteCollection(this AttributeWriter writer, ICollection<float> theCollection)
        {
            if (theCollection == null || writer == null)
                return false;
            foreach (float _ in theCollection)
                writer.Write(_);
            return true;
        }

        /// <summary>
        /// Lets each element serialize itself into the same writer, in collection order; how many
        /// items each one adds depends on its own Serialize.
        /// </summary>
        public static Boolean WriteCollection(this AttributeWriter writer, ICollection<IPersistable> theCollection)
        {
            if (theCollection == null || writer == null)
                return false;
            foreach (var _ in theCollection)
                _.Serialize(writer);
            return true;
        }
    }
}

namespace Links
{
    /// <summary>
    /// A link that points to an entity by its name.
    /// </summary>
    /// <typeparam name="TEntity">The type this link points to</typeparam>
    public class EntityLink<TEntity> : Containers.EntityGroup, Data2.IChildNode
        where TEntity : App.Drawing.SceneObject
    {
        /// <summary>
        /// Exposes owner as the node's parent; assigning anything that is not a Document stores
        /// null because of the "as" cast.
        /// </summary>
        Data2.ICopyable Data2.IChildNode.Parent
        {
            get
            {
                return owner;
            }

            set
            {
                owner = value as Document;
            }
        }

        /// <summary>
        /// Document told to Invalidate when the target name changes; null until a parent is
        /// assigned.
        /// </summary>
        protected Document owner;

        public string TargetName()
        {
            return targetName;
        }

        /// <summary>
        /// Invalidates the owner only when the name actually changes and an owner is set, so
        /// assigning the same name twice triggers at most one invalidation.
        /// </summary>
        public void TargetName(string value)
        {
            if (this.targetName != value)
            {
                this.targetName = value;
                if (owner != null)
                {
                    owner.Invalidate();
                }
            }
        }

        /// <summary>
        /// Name looked up by Resolve and written as the "href" attribute.
        /// </summary>
        protected string targetName;

        /// <summary>
        /// The target or <c>default(TEntity)</c>.
        /// </summary>
        public TEntity LinkedEntity()
        {
            return linkedEntity;
        }

        /// <summary>
        /// Sets the cached entity without touching targetName or invalidating the owner, so the two
        /// can disagree until MatchesTarget is checked.
        /// </summary>
        public void LinkedEntity(TEntity value)
        {
            this.linkedEntity = value;
        }

        /// <summary>
        /// Cached result of Resolve; cleared by Dispose.
        /// </summary>
        protected TEntity linkedEntity;

        public const string ElementName = "link";

        /// <summary>
        /// Passes ElementName "link" to the base group.
        /// </summary>
        public EntityLink() : base(ElementName)
        {
        }

        /// <summary>
        /// Shows the target, e.g. "href door" for the target name "door".
        /// </summary>
        public override string ToString()
        {
            return string.Format("href {0}", targetName);
        }

        /// <summary>
        /// Base cleanup runs first; the linked entity reference is then dropped so the link no
        /// longer holds its target.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            linkedEntity = default(TEntity);
        }

        /// <summary>
        /// TargetName is set through TargetName(string), so the owner is invalidated when the name
        /// changes. The linked entity is shared, not cloned.
        /// </summary>
        public override Data2.ICopyable Copy(Data2.ICopyable source)
        {
            // Copying from an object that is not an EntityLink<TEntity> skips the link fields and
            // only runs the base copy.
            EntityLink<TEntity> other = source as EntityLink<TEntity>;
            if (other != null)
            {
                TargetName(other.targetName);
                this.linkedEntity = other.linkedEntity;
            }
            return base.Copy(source);
        }

        /// <summary>
        /// Builds a fresh link and copies this one into it, so the clone has the same target name
        /// and the same linked entity object.
        /// </summary>
        public override Data2.ICopyable Clone()
        {
            return new EntityLink<TEntity>().Copy(this);
        }

        /// <summary>
        /// Attribute names local to this class; "href" is the only entry.
        /// </summary>
        private static readonly Data2.AttributeNameTable attributeNames = new Data2.AttributeNameTable(new string[]
        {
            "href",
        });

        /// <summary>
        /// Checks the local table first, so "href" maps to its index there; other names are passed
        /// to the base class.
        /// </summary>
        public override int GetAttributeIndex(string name)
        {
            int index = attributeNames.IndexOf(name);
            if (index >= 0)
                return index;
            return base.GetAttributeIndex(name);
        }

        /// <summary>
        /// Index 0 names "href"; any other index is resolved by the base class.
        /// </summary>
        public override string GetAttributeName(int index)
        {
            if (index >= 0 && index < 1)
            {
                return attributeNames.GetName(index);
            }
            return base.GetAttributeName(index);
        }

        /// <summary>
        /// Reports a count of 1, covering only the "href" attribute.
        /// </summary>
        public override int GetAttributeCount()
        {
            return 1;
        }

        /// <summary>
        /// The index is cast to LinkAttribute and only the Href member is handled here. The name is
        /// assigned to the field directly, not through TargetName(string), so reading the attribute
        /// does not invalidate the owner; an exhausted DelimitedRecord gives an empty name.
        /// </summary>
        public override bool SetAttribute(int index, Serialization.AttributeReader reader)
        {
            LinkAttribute attribute = (LinkAttribute)index;
            if (attribute == LinkAttribute.Href)
            {
                targetName = Serialization.ReaderExtensions.ReadString(reader);
                return true;
            }
            return base.SetAttribute(index, reader);
        }

        /// <summary>
        /// Writes the current target name as one item; a null name is passed to the writer
        /// unchanged.
        /// </summary>
        public override bool GetAttribute(int index, Serialization.AttributeWriter writer)
        {
            LinkAttribute attribute = (LinkAttribute)index;
            if (attribute == LinkAttribute.Href)
            {
                writer.Write(this.targetName);
                return true;
            }
            return base.GetAttribute(index, writer);
        }

        /// <summary>
        /// Reports the attribute as default when the name is null or empty.
        /// </summary>
        public override bool IsDefaultAttribute(int index)
        {
            LinkAttribute attribute = (LinkAttribute)index;
            if (attribute == LinkAttribute.Href)
            {
                return string.IsNullOrEmpty(this.targetName);
            }
            return base.IsDefaultAttribute(index);
        }

        /// <summary>
        /// True when there is no entity and no name, or when the entity's key equals the name, e.g.
        /// key "door" with target "door"; a name with no entity, or an entity whose key differs,
        /// does not match.
        /// </summary>
        public bool MatchesTarget()
        {
            return (linkedEntity == null && string.IsNullOrEmpty(targetName)) || (linkedEntity != null && linkedEntity.GetKey() == targetName);
        }

        /// <summary>
        /// Searches the scene only when the cached entity disagrees with the name, so repeated
        /// calls after a matching lookup do no search; after renaming "door" to "gate" the next
        /// call looks up "gate" below the given scene. Whatever FindDescendantByName returns
        /// replaces the cached entity.
        /// </summary>
        public void Resolve(App.Drawing.SceneObject scene)
        {
            if (!MatchesTarget())
            {
                linkedEntity = scene.FindDescendantByName<TEntity>(targetName);
            }
        }
    }
}
