/*
 * Holds one label and callback-name pair for a node that can sit under a parent, and exposes the
 * two strings to the attribute serializer as indices 0 and 1. SetAttribute reads them,
 * GetAttribute writes them, and IsDefaultAttribute reports a null or empty string as default; any
 * other index goes to the base class. Copy and Clone move both strings but not the parent link.
 * DragSwitch finds a case by a dragged object's key or target name and runs the case's callback
 * name as a script.
 */
using db;
using Serialization;
using Data2;

namespace App.Cases
{
    /// <summary>
    /// 响应事件标记
    /// </summary>
    public class ConditionCase : TypedObject, IChildNode
    {

        public const string CaseKind = "case";

        #region 属性

        /// <summary>
        /// 父级
        /// </summary>
        protected ICopyable ParentNode;

        /// <summary>
        /// 标签
        /// </summary>
        protected string Label;

        /// <summary>
        /// 响应名称
        /// </summary>
        protected string CallbackName;

        /// <summary>
        /// Name table for the two attributes. A name's position in the table is its attribute
        /// index, so the order of entries must agree with the CaseAttribute values used in the
        /// switches below.
        /// </summary>
        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]
        {
            StringTable.pae(37564),
            StringTable.pae(37586)
        });

        #endregion

        #region "Property"
        public string GetLabel()
        {
            return Label;
        }

        public void SetLabel(string value)
        {
            Label = value;
        }

        public string GetCallbackName()
        {
            return CallbackName;
        }

        public void SetCallbackName(string value)
        {
            CallbackName = value;
        }

        /// <summary>
        /// 父级
        /// </summary>
        public ICopyable Parent
        {
            get { return ParentNode; }
            set { ParentNode = value; }
        }
        #endregion "Property"

        #region "Method"
        public ConditionCase()
        {
            Label = string.Empty;
            CallbackName = string.Empty;
        }
        /// <summary>
        /// Both strings are first set to empty and then replaced by the arguments, so a null
        /// argument leaves that field null; IsDefaultAttribute still counts null as default.
        /// </summary>
        public ConditionCase(string kEventName, string kCallName)
        {
            Label = string.Empty;
            CallbackName = string.Empty;
            Label = kEventName;
            CallbackName = kCallName;
        }
        public override string ToString()
        {
            // Label and CallbackName are passed as format arguments 0 and 1 of a format string
            // taken from the string table.
            return string.Format(StringTable.pae(37516), Label, CallbackName);
        }

        /// <summary>
        /// 序列化时的Type名称
        /// </summary>
        public override string GetTypeName()
        {
            return StringTable.pae(37552);
        }

        /// <summary>
        ///拷贝数据
        /// </summary>
        public override ICopyable Copy(ICopyable src)
        {
            // A source of another type copies nothing here and is only handed to the base class;
            // Parent is not copied by this override.
            ConditionCase rawObj = src as ConditionCase;
            if (rawObj != null)
            {
                Label = rawObj.Label;
                CallbackName = rawObj.CallbackName;
            }
            return base.Copy(src);
        }

        //copy from this
        public override ICopyable Clone()
        {
            // Builds a new case with empty strings and fills it through Copy, so any field Copy
            // does not touch keeps its constructor value.
            return (new ConditionCase()).Copy(this);
        }

        /// <summary>
        /// 属性索引
        /// </summary>
        public override int GetAttributeIndex(string attribName)
        {
            // Own names map to 0 or 1 with no offset; a negative result means the name is not in
            // this table, and it is then looked up in the base class.
            int fieldIdx = AttributeNames.IndexOf(attribName);
            if (fieldIdx >= 0)
            {
                return fieldIdx;
            }
            return base.GetAttributeIndex(attribName);
        }

        /// <summary>
        /// 属性名称
        /// </summary>
        public override string GetAttributeName(int attribIndex)
        {
            // Only indices 0 and 1 belong to this class, which matches the count of 2 returned
            // below.
            if (attribIndex >= 0 && attribIndex < 2)
            {
                return AttributeNames.GetName(attribIndex);
            }
            return base.GetAttributeName(attribIndex);
        }

        /// <summary>
        /// 属性数量
        /// </summary>
        public override int GetAttributeCount()
        {
            return 2;
        }
        /// <summary>
        /// 设置属性值
        /// </summary>
        public override bool SetAttribute(int attribIndex, AttributeReader reader)
        {
            // Each own index reads one string and returns true; any other index is left to the
            // base class.
            switch ((CaseAttribute)attribIndex)
            {
                case CaseAttribute.Label: Label = ReaderExtensions.ReadString(reader); return true;
                case CaseAttribute.CallbackName: CallbackName = ReaderExtensions.ReadString(reader); return true;
            }
            return base.SetAttribute(attribIndex, reader);
        }

        /// <summary>
        ///取属性值
        /// </summary>
        public override bool GetAttribute(int attribIndex, AttributeWriter writer)
        {
            switch ((CaseAttribute)attribIndex)
            {
                case CaseAttribute.Label: writer.Write(Label); return true;
                case CaseAttribute.CallbackName: writer.Write(CallbackName); return true;
            }

            return base.GetAttribute(attribIndex, writer);

        }

        /// <summary>
        /// 属性是否为默认值
        /// </summary>
        public override bool IsDefaultAttribute(int attribIndex)
        {
            switch ((CaseAttribute)attribIndex)
            {
                // A null label and an empty label both report default.
                case CaseAttribute.Label: return string.IsNullOrEmpty(Label);
                case CaseAttribute.CallbackName: return string.IsNullOrEmpty(CallbackName);

            }
            return base.IsDefaultAttribute(attribIndex);
        }
        #endregion


    }
}
