/*
 * Stores one named value in a variable tree by wrapping a DataValue that holds its kind and
 * content. The name doubles as the key in whatever keyed list holds the variable, so SetName
 * renames by removing the variable from that parent and reinserting it, which keeps the parent's
 * keyed lookup current. The whole-value, text and kind setters all act on the one owned DataValue
 * rather than replacing it. The key and the value are read and written as two attributes for
 * serialization, and ToString renders a "name = (type) value" line for display.
 */
using System.Text;
using Components;
using Containers;
using Data2;
using Serialization;
using db;

namespace VariableTree
{
    /// <summary>
    /// A named typed value stored in a folder or the root collection; its name is the key in both
    /// the parent list and the root's flat index.
    /// </summary>
    public class Variable : TypedObject, IKeyed<string>, IChildNode, ICopyable, System.IDisposable, IAttributed
    {
        public const string VariableKindName = "variable";
        /// <summary>
        /// Set through Parent. Any parent that is not a KeyedList of keyed items is stored as null
        /// here, which makes the variable behave as detached.
        /// </summary>
        protected KeyedList<string, IKeyed<string>> parentCollection;
        /// <summary>
        /// The empty string is the unnamed state; HasName and IsDefaultAttribute treat null and
        /// empty alike.
        /// </summary>
        protected string name;
        /// <summary>
        /// Owned for the variable's whole life: the setters change it in place and Dispose disposes
        /// it.
        /// </summary>
        protected DataValue data;
        static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[] { StringTable.pae(79876), StringTable.pae(79888) });

        #region Ctor

        public Variable()
        {
            name = string.Empty;
            data = new DataValue();
        }

        #endregion

        #region HashMap

        string IKeyed<string>.Key
        {
            get { return name; }
            set { SetName(value); }
        }

        int IKeyed<string>.KeyIndex { get { return 0; } }

        public ICopyable Parent
        {
            get { return parentCollection; }
            set { parentCollection = value as KeyedList<string, IKeyed<string>>; }
        }

        #endregion

        #region Swap with Editor

        public string GetName()
        {
            return name;
        }

        /// <summary>
        /// Example: renaming "hp" to "mp" under a parent that has no "mp" and accepts the key. The
        /// position i is read, "hp" is removed, the field becomes "mp", and the variable is
        /// inserted again at i.
        /// </summary>
        public void SetName(string value)
        {
            if (name != value)
            {
                if (parentCollection != null)
                {
                    // The rename is refused silently when the name is taken in the parent or fails
                    // its key rules.
                    if ((!parentCollection.ContainsKey(value)) && parentCollection.IsValidKey(value))
                    {
                        KeyedList<string, IKeyed<string>> thisParent = parentCollection;
                        // Remove and reinsert at the same index keep the order while re-keying the
                        // parent, which also re-indexes the root.
                        int index = parentCollection.IndexOf(this);
                        // RemoveKey has to run while the field still holds the old name, because
                        // the parent finds the entry by that key.
                        thisParent.RemoveKey(name);
                        name = value;
                        thisParent.Insert(index, this);
                    }
                }
                else
                {
                    // A detached variable takes any name as given, with no check for reserved
                    // characters or uniqueness; those rules apply only once it has a parent.
                    name = value;
                }
            }
        }

        public DataValue GetData()
        {
            return data;
        }

        public void SetData(DataValue value)
        {
            // The owned DataValue is kept and filled from value rather than being swapped for it.
            data.CopyFrom(value);
        }

        public string GetDataText()
        {
            return data.ToString();
        }

        public void SetDataText(string value)
        {
            data.TryAssignString(value);
        }

        public ValueKind GetDataKind()
        {
            return data.GetKind();
        }

        public void SetDataKind(ValueKind value)
        {
            data.SetKind(value);
        }

        public bool HasName()
        {
            return !string.IsNullOrEmpty(name);
        }

        #endregion

        #region Common Method

        /// <summary>
        /// Example: a variable "speed" holding an integer gives "speed = (int) " followed by the
        /// DataValue text. A kind outside the six listed leaves only "speed =".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(name);
            sb.Append(" =");
            switch (data.GetKind())
            {
                case ValueKind.Nil:
                    sb.Append(" nil");
                    break;
                case ValueKind.Boolen:
                    // Booleans are rendered from AsBool as lowercase true or false instead of
                    // through DataValue.ToString.
                    sb.Append(data.AsBool() ? " true" : " false");
                    break;
                case ValueKind.Integer:
                    sb.AppendFormat(" (int) {0}", data.ToString());
                    break;
                case ValueKind.Decimal:
                    sb.AppendFormat(" (float) {0}", data.ToString());
                    break;
                case ValueKind.String:
                    sb.AppendFormat(" (string) {0}", data.ToString());
                    break;
                case ValueKind.Scene:
                    sb.AppendFormat(" (scene) {0}", data.ToString());
                    break;
            }
            return sb.ToString();
        }

        public override string GetTypeName()
        {
            return VariableKindName;
        }

        /// <summary>
        /// The name is cleared directly rather than through SetName, so no parent list is updated
        /// here.
        /// </summary>
        public override void Dispose()
        {
            name = string.Empty;
            data.Dispose();
        }

        /// <summary>
        /// A source that is not a Variable leaves this one untouched. In every case the method
        /// returns this, which is how Clone gets back the filled instance.
        /// </summary>
        public override ICopyable Copy(ICopyable arg)
        {
            Variable v = arg as Variable;
            if (null != v)
            {
                // Once attached, the name stays, so copying data never causes a clash with a
                // sibling.
                if (parentCollection == null)
                {
                    name = v.GetName();
                }
                SetData(v.GetData());
            }
            return this;
        }

        /// <summary>
        /// A new Variable has no parent, so Copy takes the source's name as well as its data.
        /// </summary>
        public override ICopyable Clone()
        {
            return new Variable().Copy(this);
        }

        #endregion

        #region IObtainable

        /// <summary>
        /// Only indices 0 and 1 have names; any other index gives the empty string rather than an
        /// error.
        /// </summary>
        public override string GetAttributeName(int attributeIndex)
        {
            if (attributeIndex >= 0 && attributeIndex < 2)
            {
                return attributeNames.GetName(attributeIndex);
            }
            return string.Empty;
        }

        /// <summary>
        /// An unknown name returns -1, because this class has no base attributes to fall back on.
        /// </summary>
        public override int GetAttributeIndex(string attributeName)
        {
            int index = attributeNames.IndexOf(attributeName);
            if (index >= 0)
            {
                return index;
            }
            return -1;
        }

        /// <summary>
        /// An index outside the two known attributes returns false without reading content.
        /// </summary>
        public override bool SetAttribute(int index, AttributeReader content)
        {
            switch ((VariableItemAttribute)index)
            {
                case VariableItemAttribute.Key:
                    // Assigns directly, skipping SetName, so loading happens before insertion and
                    // indexing.
                    name = ReaderExtensions.ReadString(content);
                    return true;
                case VariableItemAttribute.Value:
                    // The value is read into the existing DataValue instance instead of a new one.
                    DataValue.ReadValue(content, data);
                    return true;
            }
            return false;
        }

        public override bool GetAttribute(int index, AttributeWriter writeTo)
        {
            switch ((VariableItemAttribute)index)
            {
                case VariableItemAttribute.Key:
                    writeTo.Write(name);
                    return true;
                case VariableItemAttribute.Value:
                    DataValue.WriteValue(writeTo, data);
                    return true;
            }
            return false;
        }

        public override bool IsDefaultAttribute(int index)
        {
            switch ((VariableItemAttribute)index)
            {
                case VariableItemAttribute.Key:
                    return string.IsNullOrEmpty(name);
                case VariableItemAttribute.Value:
                    // The value is default when the DataValue reports empty, and then it can be
                    // left out of saved output.
                    return data.IsEmpty();
            }
            // An unknown index is never treated as default.
            return false;
        }

        /// <summary>
        /// Two attributes, key and value, matching the two entries of the name table.
        /// </summary>
        public override int GetAttributeCount()
        {
            return 2;
        }

        #endregion
    }
}
