/*
 * A named item holding one boolean that converts to and from text, integers and floats, and
 * serializes as one attribute at index 1. The numeric and text setters treat any nonzero number as
 * true, and the numeric getters return 1 or 0.
 */
using System;
using Data2;
using Serialization;
using db;

namespace Attributes
{
    public class BoolValue : NamedItem
    {
		public const string BoolTypeName = "bool";
		public const string TYPENAME = BoolTypeName;

		public bool GetBoolValue()
        {
            return Value;
        }

        public void SetBoolValue(bool value)
        {
            Value = value;
        }

        public override string ToString()
        {
			return string.Format(StringTable.pae(39410), StringTable.pae(39436), KeyValue, Value);
        }

        public override string GetTypeName()
        {
            return StringTable.pae(39448);
        }

		public override ICopyable Copy(ICopyable source)
        {
            BoolValue other = source as BoolValue;
            if (other != null)
            {
                // Value is copied only from another BoolValue; base Copy then runs for any source.
                Value = other.Value;
            }

            return base.Copy(source);
        }

		public override ICopyable Clone()
        {
            return new BoolValue().Copy(this);
        }

		public override string GetAttributeName(int index)
        {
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
                // The one name in AttributeNames maps to index 1, and GetAttributeName handles
                // only that index before falling back to the base.
                return index + 1;
            }

            return base.GetAttributeIndex(name);
        }

		public override bool SetAttribute(int index, AttributeReader reader)
        {
            switch (index)
            {
                case 1: Value = ReaderExtensions.ReadBool(reader); return true;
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
                // False counts as the default for slot 1.
                case 1: return (!Value);
            }
            return base.IsDefaultAttribute(index);
        }

		public override int GetAttributeCount()
        {
            // The count includes this class's slot at index 1.
            return 2;
        }

		public override string GetString()
        {
            if (!Value)
            {
                return StringTable.pae(39460);
            }
            return StringTable.pae(39466);
        }

		public override bool GetBool()
        {
            return Value;
        }

		public override int GetInt()
        {
            if (!Value)
            {
                return 0;
            }

            return 1;
        }

		public override float GetFloat()
        {
            if (!Value)
            {
                return 0f;
            }

            return 1f;
        }

		public override bool SetString(string text)
        {
            bool parsed;
            // Boolean text is tried first; bool.TryParse accepts true and false in any letter
            // case.
            if (bool.TryParse(text, out parsed))
            {
                Value = parsed;

                return true;
            }
            else
            {
                int number = 0;
                // An invariant-culture integer is tried next: "5" or "-1" give true and "0" gives
                // false. Text that fits neither returns false and leaves the value unchanged.
                if (int.TryParse(text, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out number))
                {
                    Value = (number != 0);

                    return true;
                }
            }

            return false;
        }

		public override bool SetBool(bool value)
        {
            Value = value;

            return true;
        }

		public override bool SetInt(int value)
        {
            // Any nonzero int, for example -3, sets true.
            Value = (value != 0);

            return true;
        }

		public override bool SetFloat(float value)
        {
            // float.Equals treats 0 and -0 as equal, so both give false; 0.5 gives true.
            Value = (!value.Equals(0f));

            return true;
        }

		/// <summary>
		/// The value is returned boxed as object.
		/// </summary>
		public override object GetValue()
        {
            return Value;
        }

        /// <summary>
        /// Starts false, the state IsDefaultAttribute treats as default.
        /// </summary>
        protected bool Value;

        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]
        {
            StringTable.pae(39472)
        });
    }
}
