/*
 * Stores one whole number behind the named-item attribute scheme, with the base class owning index
 * 0 and index 1 read and written here as a 32-bit integer. Copy, Clone and every conversion work
 * through the protected Value field. Conversions from decimals and true/false always succeed,
 * while SetString reports false when the text cannot be turned into a number.
 */
using System;
using Data2;
using Serialization;
using db;

namespace Attributes
{
    /// <summary>
    /// A named whole-number value that converts to and from text, decimals and true/false.
    /// </summary>
    public class IntValue : NamedItem
    {
        public const string IntTypeName = "int";
        public const string TYPENAME = IntTypeName;

		public int GetIntValue()
        {
            return Value;
        }

		public void SetIntValue(int value)
        {
            Value = value;
        }

        public override string ToString()
        {
			return string.Format(StringTable.pae(39556), StringTable.pae(39584), KeyValue, Value);
        }

		public override string GetTypeName()
        {
			return StringTable.pae(39594);
        }

		public override ICopyable Copy(ICopyable source)
        {
            // Only another IntValue supplies a value; for any other source Value is kept and
            // base.Copy still runs.
            IntValue other = source as IntValue;
            if (other != null)
            {
                Value = other.Value;
            }

            return base.Copy(source);
        }

		public override ICopyable Clone()
        {
            // The clone is a new instance filled through Copy, so it holds exactly what Copy
            // transfers.
            return new IntValue().Copy(this);
        }

		public override string GetAttributeName(int index)
        {
            // Index 1 maps to name table entry 0; anything else is left to the base class.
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
                // Shifting by one places this class's single attribute right after the base
                // class's index 0.
                return index + 1;
            }

            return base.GetAttributeIndex(name);
        }

		public override bool SetAttribute(int index, AttributeReader reader)
        {
            switch (index)
            {
                case 1: Value = ReaderExtensions.ReadInt32(reader); return true;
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
                // Zero is the default, so a zero value may be left out when saving.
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
            // This uses the current culture, while SetString parses with Convert defaults.
            return Value.ToString();
        }

		public override bool GetBool()
        {
            // Any nonzero value, negative ones included, converts to true.
            return Value != 0;
        }

		public override int GetInt()
        {
            return Value;
        }

		public override float GetFloat()
        {
            // Values larger than 2^24 in size may round when widened to float, so 16777217 becomes
            // 16777216.
            return Value;
        }

        public override bool SetString(string text)
        {
            try
            {
                // Convert.ToInt32 turns null into 0; malformed or overflowing text throws and is
                // reported as false with the value kept.
                Value = Convert.ToInt32(text);
            }
            catch
            {
                return false;
            }
            return true;
        }

		public override bool SetBool(bool value)
        {
            // True becomes 1 and false 0, matching GetBool's nonzero test on the way back.
            Value = (value ? 1 : 0);

            return true;
        }

		public override bool SetInt(int value)
        {
            Value = value;

            return true;
        }

		public override bool SetFloat(float value)
        {
            // The cast truncates toward zero, so 3.7 gives 3.
            Value = (int)value;

            return true;
        }

		public override object GetValue()
        {
            return Value;
        }

        /// <summary>
        /// The single stored value; it starts at 0, which IsDefaultAttribute treats as default.
        /// </summary>
        protected int Value;

        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]
        {
			StringTable.pae(39604)
        });
    }
}
