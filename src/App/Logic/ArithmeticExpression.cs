/*
 * Represents an arithmetic operation in an expression tree as an ArithmeticOp plus an ArgumentList
 * child that holds the operands. The constructor creates the operand list and registers it as a
 * child through Add. ToString renders the operation together with its operands. Copy and Clone
 * carry the operator over on top of base.Copy. The attribute methods expose the operator as one
 * serialized attribute, numbered 1.
 */
using System;
using System.Text;

using db;

using Data2;

using Components;

using Model;

using Serialization;

namespace App.Logic {
    public class ArithmeticExpression
        : ExpressionNode
    {
        public const string KindName = "arithmetic";
        
        #region Fields
        /// <summary>
        /// Set by SetOperation, Copy or SetAttribute; IsDefaultAttribute reports the Add value as
        /// the default.
        /// </summary>
        protected ArithmeticOp operation;
        protected ArgumentList operands;

        public ArithmeticExpression() : base(KindName)
        {
            this.operands = new ArgumentList();
            this.Add(this.operands);
        }
        /// <summary>
        /// The table holds one name, so name lookups resolve only to attribute number 1.
        /// </summary>
        private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[]{ StringTable.pae(18318) });
        #endregion
        
        #region Properties
        public ArithmeticOp GetOperation() {
            return this.operation;
        }
        public void SetOperation(ArithmeticOp value) {
            this.operation = value;
        }
        public ArgumentList GetOperands() {
            return this.operands;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Looks up a symbol string for the operation, and leaves it empty for any value outside
        /// the six cases. The body is wrapped in an opening and a closing string. Negate formats
        /// each operand on its own with the symbol and puts a separator between entries. Every
        /// other operation joins the operands with the symbol between two padding strings: operands
        /// x, y, z give x, pad, symbol, pad, y, pad, symbol, pad, z.
        /// </summary>
        public override string ToString(){
            StringBuilder stringBuilder = new StringBuilder(128);
            string value = string.Empty;
            int count = this.operands.Count;
            switch (this.operation){
                case ArithmeticOp.Negate: {
                    value = StringTable.pae(18136);
                    break;
                }
                case ArithmeticOp.Add: {
                    value = StringTable.pae(18142);
                    break;
                }
                case ArithmeticOp.Subtract: {
                    value = StringTable.pae(18148);
                    break;
                }
                case ArithmeticOp.Multiply: {
                    value = StringTable.pae(18154);
                    break;
                }
                case ArithmeticOp.Divide: {
                    value = StringTable.pae(18160);
                    break;
                }
                case ArithmeticOp.Modulo: {
                    value = StringTable.pae(18166);
                    break;
                }
            }
            stringBuilder.Append(StringTable.pae(18172));
            if (this.operation == ArithmeticOp.Negate) {
                // With no operands, only the symbol is formatted.
                if (count == 0) {
                    stringBuilder.AppendFormat(StringTable.pae(18178), value);
                }else {
                    bool flag = false;
                    for (int i = 0; i < count; i++){
                        if (flag) {
                            stringBuilder.Append(StringTable.pae(18198));
                        }
                        stringBuilder.AppendFormat(StringTable.pae(18206), value, this.operands.GetItem(i).ToString());
                        flag = true;
                    }
                }
            }else {
                if (count == 0) {
                    stringBuilder.AppendFormat(StringTable.pae(18224), value);
                }
                else {
                    for (int j = 0; j < count; j++) {
                        if (j != 0) {
                            stringBuilder.Append(StringTable.pae(18254));
                            stringBuilder.Append(value);
                            stringBuilder.Append(StringTable.pae(18260));
                        }
                        stringBuilder.Append(this.operands.GetItem(j).ToString());
                    }
                    // A single operand gets the symbol appended after it through a format string,
                    // because the join loop above inserts nothing for one item.
                    if (count == 1) {
                        stringBuilder.AppendFormat(StringTable.pae(18266), value);
                    }
                }
            }
            stringBuilder.Append(StringTable.pae(18288));
            return stringBuilder.ToString();
        }

        public override string GetTypeName() {
            return StringTable.pae(18294);
        }

        public override void Dispose(){
            base.Dispose();
        }

        /// <summary>
        /// Only the operator is copied here. The operand list, registered as a child in the
        /// constructor, is left to base.Copy, which also supplies the return value.
        /// </summary>
        public override ICopyable Copy(ICopyable theOriginal){
            if (theOriginal is ArithmeticExpression){
                ArithmeticExpression other = (ArithmeticExpression)theOriginal;
                this.operation = other.operation;
            }
            return base.Copy(theOriginal);
        }

        /// <summary>
        /// Builds a fresh node, whose constructor creates its own operand list, then copies this
        /// node into it.
        /// </summary>
        public override ICopyable Clone(){
            return new ArithmeticExpression().Copy(this);
        }

        /// <summary>
        /// Attribute numbers are 1-based here: only 1 maps to the name table, at index 0, and any
        /// other number yields an empty string.
        /// </summary>
        public override string GetAttributeName(Int32 attribute){
            if (attribute >= 1 && attribute < 2){
                return attributeNames.GetName(attribute - 1);
            }
            return string.Empty;
        }

        /// <summary>
        /// Reverses GetAttributeName by adding 1 to the table index; unknown names return -1.
        /// </summary>
        public override int GetAttributeIndex(string name){
            int num = attributeNames.IndexOf(name);
            if (num >= 0){
                return num + 1;
            }
            return -1;
        }

        public override Boolean SetAttribute(Int32 attribute, AttributeReader a){
            switch ((ArithmeticAttribute)attribute){
                case ArithmeticAttribute.Operator: {
                    // The Int32 is cut to a byte before the enum cast, so 258 becomes 2.
                    this.operation = (ArithmeticOp)((byte)ReaderExtensions.ReadInt32(a));
                    return true;
                }
            }
            return false;
        }

        public override Boolean GetAttribute(Int32 attribute, AttributeWriter a){
            switch ((ArithmeticAttribute)attribute) {
                case ArithmeticAttribute.Operator: {
                    // Narrowed to a byte and then widened, so the Int32 written here matches what
                    // SetAttribute reads back.
                    a.Write((int)((byte)this.operation));
                    return true;
                }
            }
            return false;
        }

        public override Boolean IsDefaultAttribute(Int32 attribute){
            switch ((ArithmeticAttribute)attribute) {
                case ArithmeticAttribute.Operator: {
                    return this.operation == ArithmeticOp.Add;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Returns 2, covering numbers 0 and 1; only 1 has a name.
        /// </summary>
        public override int GetAttributeCount(){
            return 2;
        }
        #endregion
    }

}
