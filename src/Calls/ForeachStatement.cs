/*
 * Models a foreach statement with a loop variable name, a list of items and a child block. Both
 * the list and the block are created and added to the node in the constructor. ToString picks one
 * of two layouts by item count. The variable name is the only serialized attribute, at index 1.
 * Copy sets the name and then defers to the base copy for the children.
 */
using System;
using System.Text;

using Model;
using Data2;

using Serialization;

using db;

namespace Calls {
    /// <Summary>
    /// Represents a foreach statement.
    /// </Summary> 
    public class ForeachStatement
        : StatementNode
    {
        /// <summary>
        /// Serialization kind tag for foreach statements.
        /// </summary>
        public const string KindName4 = "foreach";
        
        #region Fields
        /// <summary>
        /// The variable name starts null and is stored without validation.
        /// </summary>
        protected string variableName;
        protected ArgumentList items;
        protected Block source;

        /// <summary>
        /// Both children are created here, so Clone and Copy always start from a node that already
        /// holds an empty list and an empty block.
        /// </summary>
        public ForeachStatement() : base(KindName4) {
            this.items = new ArgumentList();
            this.source = new Block();
            // The items list is added before the source block, which sets their order in the
            // node's contents.
            this.Add(this.items);
            this.Add(this.source);
        }

        /// <summary>
        /// The variable name is attribute index 1.
        /// </summary>
        private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[]{ StringTable.pae(19228) });
        #endregion
        
        #region Properties
        public ArgumentList GetItems() {
            return this.items;
        }
        public Block GetSource() {
            return this.source;
        }
        public string GetVariableName() {
            return this.variableName;
        }
        public void SetVariableName(string value) {
            this.variableName = value;
        }
        #endregion
        
        #region Methods

        /// <summary>
        /// With zero or one item, a single format is used, and zero items use a placeholder. With
        /// more items, the list is joined with separators inside its own delimiters.
        /// </summary>
        public override string ToString() {
            int count = this.items.Count;
            // Count 0 formats the placeholder as the second argument, and count 1 formats item 0's
            // text. Both use the same single format with the variable name first.
            if (count <= 1 ){
                return string.Format(StringTable.pae(19088), this.variableName, count > 0 ? this.items.GetItem(0).ToString() : StringTable.pae(19138));
            }
            StringBuilder stringBuilder = new StringBuilder();
            // With two or more items, the variable name goes into an opening format and the items
            // follow it.
            stringBuilder.AppendFormat(StringTable.pae(19150), this.variableName);
            bool flag = false;
            // The items are enumerated as plain objects, so any item type works here because only
            // ToString is called.
            foreach (object current in this.items){
                if (flag) {
                    stringBuilder.Append(StringTable.pae(19194));
                }
                // The flag is set before the append, but the separator check has already run, so
                // separators still fall only between items; e.g. three items give two separators.
                flag = true;
                stringBuilder.Append(current.ToString());
            }
            // The closing delimiter ends the multi-item layout; the one-item and empty layouts
            // return earlier without it.
            stringBuilder.Append(StringTable.pae(19202));
            return stringBuilder.ToString();
        }

        public override string GetTypeName() {
            return StringTable.pae(19210);
        }
            
        public override void Dispose() {
            base.Dispose();
        }

        /// <summary>
        /// Copies the variable name; items and source are left to the base copy.
        /// </summary>
        public override ICopyable Copy(ICopyable theOriginal){
            // A non-foreach original leaves the name untouched and still passes through the base
            // copy.
            if (theOriginal is ForeachStatement){
                ForeachStatement other = (ForeachStatement)theOriginal;
                this.SetVariableName(other.variableName);
            }
            return base.Copy(theOriginal);
        }

        public override ICopyable Clone() {
            // The fresh statement's own empty list and block receive the copied contents through
            // Copy.
            return new ForeachStatement().Copy(this);
        }

        public override string GetAttributeName(Int32 attribute) {
            // Only index 1 maps to a name. Index 0, the inherited label, returns an empty string
            // here.
            if (attribute >= 1 && attribute < 2) {
                return attributeNames.GetName(attribute - 1);
            }
            return string.Empty;
        }

        public override int GetAttributeIndex(string name){
            // A name at table position 0 is reported as index 1; an unknown name gives -1.
            int num = attributeNames.IndexOf(name);
            if (num >= 0) {
                return num + 1;
            }
            return -1;
        }

        public override Boolean SetAttribute(Int32 attribute, AttributeReader a) {
            switch ((ForeachAttribute)attribute){
                case ForeachAttribute.Variable: {
                    // The string read goes through the setter, so loading and code calls follow
                    // one path.
                    this.SetVariableName(ReaderExtensions.ReadString(a));
                    return true;
                }
            }
            // Indices other than Variable, including 0, are not handled and return false.
            return false;
        }

        public override Boolean GetAttribute(Int32 attribute, AttributeWriter a){
            switch ((ForeachAttribute)attribute){
                case ForeachAttribute.Variable: {
                    // The variable name is written exactly as stored.
                    a.Write(this.variableName);
                    return true;
                }
            }
            return false;
        }

        public override Boolean IsDefaultAttribute(Int32 attribute) {
            switch ((ForeachAttribute)attribute){
                case ForeachAttribute.Variable: {
                    // A null or empty variable name counts as default and is not written.
                    return string.IsNullOrEmpty(this.variableName);
                }
            }
            return false;
        }
        
        public override int GetAttributeCount() {
            // The count is two: the inherited label at index 0 and the variable name at index 1.
            return 2;
        }
        #endregion
    }
}
