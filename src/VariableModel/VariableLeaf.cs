/*
 * Represents one named variable whose value lives in a DataValue, optionally owned by a
 * VariableTable. While owned, the key doubles as the table's lookup key. SetKey therefore renames
 * by removing the leaf under its old key and re-adding it under the new one, and Copy leaves the
 * key alone. The attribute methods expose exactly two attributes, key and value, for reading and
 * writing through AttributeReader and AttributeWriter.
 */
using System.Text;
using Components;
using Data2;
using Serialization;
using db;

namespace VariableModel
{
    public class VariableLeaf : TypedObject, IKeyed<string>, IChildNode, ICopyable, System.IDisposable, IAttributed
    {
        public const string TypeLabel = "variable";
        protected VariableTable container;
        protected string key;
        protected DataValue data;
        static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[] { StringTable.pae(79442), StringTable.pae(79454) });

        string IKeyed<string>.Key
        {
            get { return key; }
            set { SetKey(value); }
        }

        int IKeyed<string>.KeyIndex { get { return 0; } }

        public ICopyable Parent
        {
            get { return container; }
            // A parent that is not a VariableTable leaves container null, so the leaf then acts as
            // detached in SetKey and Copy.
            set { container = value as VariableTable; }
        }

        public VariableLeaf()
        {
            // A new leaf has an empty key, so HasKey is false, and its own DataValue, which
            // SetData and the other data accessors write into.
            key = string.Empty;
            data = new DataValue();
        }

        #region Inspector.ValiableGraph

        public string GetKey()
        {
            return key;
        }

        public void SetKey(string value)
        {
            // Renaming to the current key does nothing, and for an attached leaf a key the table
            // already holds or rejects is ignored silently, so renaming "a" to an existing "b"
            // leaves the leaf as "a".
            if (key != value)
            {
                if (container != null)
                {
                    if ((!container.ContainsKey(value)) && container.IsValidKey(value))
                    {
                        VariableTable thisParent = container;
                        // The old key must still be set when RemoveKey runs, and the new key must
                        // be set before AddItem files the leaf under it.
                        thisParent.RemoveKey(key);
                        key = value;
                        thisParent.AddItem(this);
                    }
                }
                else
                {
                    key = value;
                }
            }
        }

        public DataValue GetData()
        {
            return data;
        }

        public void SetData(DataValue value)
        {
            // Values are copied into the existing DataValue, so references obtained from GetData
            // stay valid and the caller's value is not shared.
            data.CopyFrom(value);
        }

        public string GetDataText()
        {
            return data.ToString();
        }

        public void SetDataText(string value)
        {
            // The result of TryAssignString is discarded, so callers get no sign of whether the
            // text was accepted.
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

        public bool HasKey()
        {
            return !string.IsNullOrEmpty(key);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(key);
            sb.Append(" =");
            // An Integer 5 under key "x" gives "x = (int) 5", and a kind not listed here yields
            // just "x =".
            switch (data.GetKind())
            {
                case ValueKind.Nil:
                    sb.Append(" nil");
                    break;
                case ValueKind.Boolen:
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

        #endregion

        public override string GetTypeName()
        {
            return TypeLabel;
        }

        public override void Dispose()
        {
            key = string.Empty;
            data.Dispose();
        }

        public override ICopyable Copy(ICopyable arg)
        {
            VariableLeaf v = arg as VariableLeaf;
            if (null != v)
            {
                // Only a detached leaf takes the source key, since an attached leaf's key must
                // change through SetKey to keep the table's index right, and a Clone starts
                // detached and so copies both.
                if (container == null)
                {
                    key = v.GetKey();
                }
                SetData(v.GetData());
            }
            return this;
        }

        public override ICopyable Clone()
        {
            return new VariableLeaf().Copy(this);
        }

        #region IObtainable

        public override string GetAttributeName(int attributeIndex)
        {
            // Indices outside 0 and 1 give an empty string and unknown names give -1, with no
            // fallback to the base class.
            if (attributeIndex >= 0 && attributeIndex < 2)
            {
                return attributeNames.GetName(attributeIndex);
            }
            return string.Empty;
        }

        public override int GetAttributeIndex(string attributeName)
        {
            int index = attributeNames.IndexOf(attributeName);
            if (index >= 0)
            {
                return index;
            }
            return -1;
        }

        public override bool SetAttribute(int index, AttributeReader content)
        {
            switch ((VariableAttribute)index)
            {
                case VariableAttribute.Key:
                    // The key is assigned directly, bypassing SetKey, so an owning table is not
                    // told of the change.
                    key = ReaderExtensions.ReadString(content);
                    return true;
                case VariableAttribute.Value:
                    DataValue.ReadValue(content, data);
                    return true;
            }
            return false;
        }

        public override bool GetAttribute(int index, AttributeWriter writeTo)
        {
            switch ((VariableAttribute)index)
            {
                case VariableAttribute.Key:
                    writeTo.Write(key);
                    return true;
                case VariableAttribute.Value:
                    DataValue.WriteValue(writeTo, data);
                    return true;
            }
            return false;
        }

        public override bool IsDefaultAttribute(int index)
        {
            switch ((VariableAttribute)index)
            {
                case VariableAttribute.Key:
                    return string.IsNullOrEmpty(key);
                case VariableAttribute.Value:
                    return data.IsEmpty();
            }
            return false;
        }

        public override int GetAttributeCount()
        {
            return 2;
        }

        #endregion
    }
}
