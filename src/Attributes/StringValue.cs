/*
 * Stores one piece of text, possibly null, behind the named-item attribute scheme, where index 1
 * holds the text after the base class's index 0. The numeric and true/false getters parse the text
 * on each call and return 0 or false when parsing throws. The numeric setters format with the
 * invariant culture so those getters can read their output back. SetString always succeeds and
 * stores any text, null included.
 */
using System;
using Data2;
using Serialization;
using db;

namespace Attributes
{
    /// <summary>
    /// A named text value; its conversions parse on read and swallow failures.
    /// </summary>
    public class StringValue : NamedItem
    {
		public const string StringTypeName = "string";
		public const string TYPENAME = StringTypeName;

		public string GetStringValue()
        {
            return Value;
        }

		public void SetStringValue(string value)
        {
            Value = value;
        }

        public override string ToString()
        {
			return string.Format(StringTable.pae(39618), StringTable.pae(39648), KeyValue, Value);
        }

		public override string GetTypeName()
        {
			return StringTable.pae(39664);
        }

        public override ICopyable Copy(ICopyable source)
        {
            StringValue other = source as StringValue;
            // Only another StringValue supplies text; the string reference is shared, which is
            // harmless because strings cannot change.
            if (other != null)
            {
                Value = other.Value;
            }

            return base.Copy(source);
        }

		public override ICopyable Clone()
        {
            // The clone is a new instance filled through Copy.
            return new StringValue().Copy(this);
        }

		public override string GetAttributeName(int index)
        {
            // Index 1 maps to name table entry 0; other indices go to the base class.
            if (index >= 1 && index < 2)
            {
                return AttributeNames.GetName(index - 1);
            }

            return base.GetAttributeName(index);
        }

		public override int GetAttributeIndex(string name)
        {
            int index = AttributeNames.IndexOf(name);
            if (index >= 0)
            {
                // The one name in the table lands at index 1, inside the count of 2.
                return index + 1;
            }

            return base.GetAttributeIndex(name);
        }

		public override bool SetAttribute(int index, AttributeReader reader)
        {
            switch (index)
            {
                case 1: Value = ReaderExtensions.ReadString(reader); return true;
            }

            return base.SetAttribute(index, reader);
        }

		public override bool GetAttribute(int index, AttributeWriter writer)
        {
            switch (index)
            {
                case 1: writer.Write(Value); return true;
            }

            return base.GetAttribute(index, writer);
        }

		public override bool IsDefaultAttribute(int index)
        {
            switch (index)
            {
                // Only null counts as default; an empty string is still written out.
                case 1: return (Value == null);
            }
            return base.IsDefaultAttribute(index);
        }

		public override int GetAttributeCount()
        {
            return 2;
        }

		public override string GetString()
        {
            return Value;
        }

		public override bool GetBool()
        {
            // A null value converts to 0 and so gives false.
            try
            {
                // True only when the text parses as a nonzero whole number; unparseable text gives
                // false.
                return (Convert.ToInt32(Value) != 0);
            }
            catch
            {
            }

            return false;
        }

		public override int GetInt()
        {
            try
            {
                // A null string gives 0; malformed text is caught and also yields 0.
                return Convert.ToInt32(Value);
            }
            catch
            {
            }

            return 0;
        }

		public override float GetFloat()
        {
            // Null converts to 0, and text that does not parse as a decimal is caught below.
            try
            {
				// The invariant culture matches what SetFloat writes, so decimals round-trip.
				return Convert.ToSingle(Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
            }

            return 0;
        }

		public override bool SetString(string text)
        {
            // Null is stored as given, which makes IsDefaultAttribute report the attribute as
            // default.
            Value = text;

            return true;
        }

		public override bool SetBool(bool value)
        {
			Value = value ? StringTable.pae(39686) : StringTable.pae(39680);

            return true;
        }

		public override bool SetInt(int value)
        {
            // Numbers are written in the invariant culture so they parse back the same way.
            Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture);

            return true;
        }

		public override bool SetFloat(float value)
        {
            // For example, 2.5 is stored as "2.5", which GetFloat reads back as 2.5, but GetInt
            // cannot parse it as a whole number and returns 0.
            Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture);

            return true;
        }

		public override object GetValue()
        {
            return Value;
        }

        /// <summary>
        /// Starts as null, so a fresh instance reports its attribute as default and GetInt returns
        /// 0.
        /// </summary>
        protected string Value;

        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]
        {
            StringTable.pae(39692)
        });
    }
}
