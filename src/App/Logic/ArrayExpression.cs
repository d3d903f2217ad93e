/*
 * Models an array literal whose elements live in a child argument list. ToString renders them as
 * text, and the attribute methods expose one named slot, Elements, at index 1 for the serializer.
 * Name and index lookups shift the table's zero-based positions up by one. The Elements slot is
 * accepted but moves no data.
 */
using System;
using System.Text;

using db;

using Data2;

using Model;

using Serialization;

namespace App.Logic {
    public class ArrayExpression
        : ExpressionNode
    {
        /// <summary>
        /// Serialization kind tag for array nodes.
        /// </summary>
        public const string KindName = "array";
        
        #region Fields
        protected ArgumentList elements;

        /// <summary>
        /// The field and the node's contents share one list instance, so whatever GetElements
        /// returns is the list the node holds.
        /// </summary>
        public ArrayExpression() : base(KindName)
        {
            this.elements = new ArgumentList();
            this.Add(this.elements);
        }
        /// <summary>
        /// The elements attribute is index 1; the base owns index 0.
        /// </summary>
        private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[]{ StringTable.pae(18538) });
        #endregion
        
        #region Properties
        public ArgumentList GetElements() {
            return this.elements;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Renders the elements between opening and closing delimiters with a separator between
        /// them. An empty array still gets both delimiters.
        /// </summary>
        public override string ToString(){
            int count = this.elements.Count;
            // The 28 is only a starting capacity; the builder grows for longer output.
            StringBuilder stringBuilder = new StringBuilder(28);
            bool flag = false;
            stringBuilder.Append(StringTable.pae(18506));
            // The flag puts a separator before each element except the first; e.g. three elements
            // give two separators.
            for (int i = 0; i < count; i++){
                if (flag) {
                    stringBuilder.AppendFormat(StringTable.pae(18512));
                }
                stringBuilder.Append(this.elements.GetItem(i).ToString());
                flag = true;
            }
            stringBuilder.Append(StringTable.pae(18518));
            return stringBuilder.ToString();
        }

        public override string GetTypeName() {
            return StringTable.pae(18524);
        }

        public override void Dispose(){
            base.Dispose();
        }

        /// <summary>
        /// The array has no field of its own to copy, so everything depends on the base copy.
        /// </summary>
        public override ICopyable Copy(ICopyable theOriginal){
            return base.Copy(theOriginal);
        }

        public override ICopyable Clone(){
            // The fresh node's constructor makes its own empty list, and Copy then fills it from
            // this one.
            return new ArrayExpression().Copy(this);
        }

        public override string GetAttributeName(Int32 attribute) {
            // Only index 1 is valid and maps to table position 0. Index 0 and anything above 1
            // return an empty string without asking the base.
            if (attribute >= 1 && attribute < 2) {
                return attributeNames.GetName(attribute - 1);
            }
            return string.Empty;
        }

        public override int GetAttributeIndex(string name){
            // A name found at table position 0 is reported as index 1; an unknown name gives -1.
            int num = attributeNames.IndexOf(name);
            if (num >= 0){
                return num + 1;
            }
            return -1;
        }

        /// <summary>
        /// Elements are reported as handled, but no data is read or written here.
        /// IsDefaultAttribute always reports them as default.
        /// </summary>
        public override Boolean SetAttribute(Int32 attribute, AttributeReader a){
            // Indices other than Elements, including the base's 0, return false here.
            switch ((ArrayAttribute)attribute) {
                case ArrayAttribute.Elements: {
                    return true;
                }
            }
            return false;
        }

        public override Boolean GetAttribute(Int32 attribute, AttributeWriter a){
            switch ((ArrayAttribute)attribute) {
                case ArrayAttribute.Elements: {
                    return true;
                }
            }
            return false;
        }

        public override Boolean IsDefaultAttribute(Int32 attribute){
            switch ((ArrayAttribute)attribute) {
                case ArrayAttribute.Elements: {
                    return true;
                }
            }
            return false;
        }
        
        public override int GetAttributeCount() {
            return 2;
        }
        #endregion
    }

}
