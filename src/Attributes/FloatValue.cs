/*
 * Stores one float behind the named-item attribute scheme, where the base class owns index 0 and
 * this class adds index 1 for the value. Reading and writing that attribute, copying, cloning and
 * the text, whole-number and true/false conversions all act on the single protected Value field.
 * Every setter here reports success except SetString, which can fail.
 */
using System;
using Data2;
using Serialization;
using db;

namespace Attributes
{
    /// <summary>
    /// A named decimal value that converts to and from text, whole numbers and true/false.
    /// </summary>
    public class FloatValue : NamedItem
    {
		public const string FloatTypeName = "float";
		public const string TYPENAME = FloatTypeName;

		public float GetFloatValue()
        {
            return Value;
        }

		public void SetFloatValue(float value)
        {
            Value = value;
        }

        public override string ToString()
        {
			return string.Format(StringTable.pae(39486), StringTable.pae(39514), KeyValue, Value);
        }

		public override string GetTypeName()
        {
            return StringTable.pae(39528);
        }

		/// <summary>
		/// The value is taken only from another FloatValue; any other source leaves Value as it
		/// was, while base.Copy still runs on it.
		/// </summary>
		public override ICopyable Copy(ICopyable source)
        {
            FloatValue other = source as FloatValue;
            if (other != null)
            {
                Value = other.Value;
            }
            return base.Copy(source);
        }

		public override ICopyable Clone()
        {
            // Cloning makes a new instance and fills it through Copy, so the clone receives
            // exactly what Copy carries over.
            return new FloatValue().Copy(this);
        }

		public override string GetAttributeName(int index)
        {
            // Only index 1 is handled here, mapped to entry 0 of the name table; every other index
            // goes to the base class.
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
                // A name found at table position 0 becomes index 1, one past the base range, which
                // GetAttributeCount of 2 covers.
                return index + 1;
            }

            return base.GetAttributeIndex(name);
        }

		public override bool SetAttribute(int index, AttributeReader reader)
        {
            switch (index)
            {
                case 1: Value = ReaderExtensions.ReadSingle(reader); return true;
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
                // Zero counts as default, and so does negative zero, since it compares equal; NaN
                // never does.
                case 1: return (Value == 0);
            }

            return base.IsDefaultAttribute(index);
        }

		public override int GetAttributeCount()
        {
            return 2;
        }

		public override string GetString()
        {
            // The invariant culture keeps a dot as decimal separator, so the text reads back the
            // same through SetString.
            return Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

		public override bool GetBool()
        {
            // NaN compares unequal to zero, so it converts to true.
            return (Value != 0);
        }

		public override int GetInt()
        {
            // The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
            return (int)Value;
        }

		public override float GetFloat()
        {
            return Value;
        }

		public override bool SetString(string text)
        {
            try
            {
				// A null or malformed string, or one out of range, throws and is reported as false
				// with the value unchanged.
				Value = Convert.ToSingle(text, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                return false;
            }

            return true;
        }

		public override bool SetBool(bool value)
        {
            // True is stored as 1 and false as 0, which GetBool's nonzero test turns back into the
            // same flag.
            Value = (value ? 1 : 0);

            return true;
        }

		public override bool SetInt(int value)
        {
            // Whole numbers larger than 2^24 in size may round, so 16777217 is stored as 16777216.
            Value = value;

            return true;
        }

		public override bool SetFloat(float value)
        {
            Value = value;

            return true;
        }

		public override object GetValue()
        {
            return Value;
        }

        protected float Value;

        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]
        {
            StringTable.pae(39542)
        });
    }
}
