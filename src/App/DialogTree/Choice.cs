/*
 * Holds one dialog choice as three strings (a value, a title and a description) and exposes them
 * to the serialization layer as attributes 0 to 2. SetAttribute and GetAttribute switch on the
 * same index that the static name table maps names to, and IsDefaultAttribute counts empty strings
 * as defaults. Copy takes the three fields from another Choice and then hands the rest to the base
 * type, and Clone is built on Copy. Parent is a plain stored reference with no checks.
 */
using Containers;
using Serialization;
using Data2;
using db;
using Hierarchy;

namespace App.DialogTree
{
    public class Choice : TypedObject, IChildNode
    {
        public const string ElementName = "choice";
        
        /// <summary>
        /// Parent reads and writes this field with no validation, so it can hold any ICopyable or
        /// null.
        /// </summary>
        protected ICopyable ParentRef;

        protected string Value;
        protected string Title;
        protected string Description;
        
        private static readonly AttributeNameTable AttributeNames;
        
        /// <summary>
        /// All three strings start empty rather than null, so a new choice reports each of its
        /// attributes as default.
        /// </summary>
        public Choice()
        {
            #region
            Value = string.Empty;
            Title = string.Empty;
            Description = string.Empty;
            #endregion
        }

        public ICopyable Parent
        {
            get { return ParentRef; }
            set { ParentRef = value; }
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public string GetValue()
        {
            return Value;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetValue(string value)
        {
            Value = value;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public string GetTitle()
        {
            return Title;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetTitle(string value)
        {
            Title = value;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public string GetDescription()
        {
            return Description;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetDescription(string value)
        {
            Description = value;
        }

        public override string ToString()
        {
            // The third format argument is not Value itself but the text LocalizationCatalog looks
            // up for it, so Value acts as a lookup key while Title and Description are used as
            // stored.
            return string.Format(StringTable.pae(72920), Title, Description, LocalizationCatalog.Instance.LookupText(Value));
        }

        public override string GetTypeName()
        {
            return StringTable.pae(72980);
        }

        public override ICopyable Copy(ICopyable source)
        {
            #region
            // A source that is not a Choice, or is null, skips the field copy; base.Copy still
            // runs and its result is returned.
            var other = source as Choice;
            if (other != null)
            {
                Value = other.Value;
                Title = other.Title;
                Description = other.Description;
            }
            #endregion
            return base.Copy(source);
        }

        public override ICopyable Clone()
        {
            // Returns whatever Copy returns on the fresh instance, after the three fields have
            // been taken from this choice.
            return new Choice().Copy(this);
        }

        public override int GetAttributeIndex(string name)
        {
            // Local names are looked up first, so a name in this class's table shadows a base
            // attribute of the same name; only names not found here (IndexOf below zero) fall
            // through to the base.
            int index = AttributeNames.IndexOf(name);
            if (index >= 0)
                return index;
            return base.GetAttributeIndex(name);
        }

        public override string GetAttributeName(int index)
        {
            // Indices 0 to 2 come from the local table; any other index, including a negative one,
            // goes to the base type.
            if (index >= 0 && index < 3)
                return AttributeNames.GetName(index);
            return base.GetAttributeName(index);
        }

        public override int GetAttributeCount()
        {
            return 3;
        }

        public override bool SetAttribute(int index, AttributeReader reader)
        {
            #region
            // Each case reads one string from the reader and returns true to mark the index as
            // handled; unknown indices are passed to the base, and its result is returned.
            switch ((ChoiceAttribute)index)
            {
                case ChoiceAttribute.Value: // 0
                    Value = ReaderExtensions.ReadString(reader);
                    return true;
                case ChoiceAttribute.Title: // 1
                    Title = ReaderExtensions.ReadString(reader);
                    return true;
                case ChoiceAttribute.Description: // 2
                    Description = ReaderExtensions.ReadString(reader);
                    return true;
                default:
                    return base.SetAttribute(index, reader);
            }
            #endregion
        }

        public override bool GetAttribute(int index, AttributeWriter writer)
        {
            #region
            switch ((ChoiceAttribute)index)
            {
                case ChoiceAttribute.Value: // 0
                    writer.Write(Value);
                    return true;
                case ChoiceAttribute.Title: // 1
                    writer.Write(Title);
                    return true;
                case ChoiceAttribute.Description: // 2
                    writer.Write(Description);
                    return true;
                default:
                    return base.GetAttribute(index, writer);
            }
            #endregion
        }

        /// <summary>
        /// An attribute counts as default when its string is null or empty; for example, Title ""
        /// is default while Title "Yes" is not.
        /// </summary>
        public override bool IsDefaultAttribute(int index)
        {
            #region
            switch ((ChoiceAttribute)index)
            {
                case ChoiceAttribute.Value: // 0
                    return string.IsNullOrEmpty(Value);
                case ChoiceAttribute.Title: // 1
                    return string.IsNullOrEmpty(Title);
                case ChoiceAttribute.Description: // 2
                    return string.IsNullOrEmpty(Description);
                default:
                    return base.IsDefaultAttribute(index);
            }
            #endregion
        }

        static Choice()
        {
            // The name order fixes the index mapping: the first name is index 0 and SetAttribute
            // reads it into Value, the second into Title and the third into Description.
            // Reordering these entries changes which field each name fills.
            AttributeNames = new AttributeNameTable(new string[] { StringTable.pae(72996), StringTable.pae(73008), StringTable.pae(73020) });
        }
    }
}
