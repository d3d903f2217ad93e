/*
 * Represents a type conversion as a target ValueKind plus an ArgumentList child that holds the
 * value being converted. The constructor sets the target kind to Bool and registers the operand
 * list as a child through Add. ToString renders the cast with its first operand. Copy and Clone
 * carry the target kind over on top of base.Copy. The attribute methods serialize that kind as
 * attribute 1, stored as a UInt16.
 */
using System;
using System.Text;

using db;

using Data2;

using Components;

using Model;

using Serialization;

namespace App.Logic{
    public class CastExpression
        : ExpressionNode
    {
        public const string KindName = "cast";
        
        #region Fields
        /// <summary>
        /// Starts as Bool, which is the value IsDefaultAttribute treats as the default.
        /// </summary>
        protected ValueKind castKind;
        protected ArgumentList operands;

        public CastExpression() : base(KindName)
        {
            this.castKind = ValueKind.Bool;
            this.operands = new ArgumentList();
            this.Add(this.operands);
        }
        private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[]{ StringTable.pae(18480) });
        #endregion
        
        #region Properties
        public ValueKind GetCastKind() {
            return this.castKind;
        }
        public void SetCastKind(ValueKind value) {
            this.castKind = value;
        }
        public ArgumentList GetOperands() {
            return this.operands;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Picks a name string for castKind and falls back to the string set before the switch for
        /// kinds outside the six cases. Math.Min caps the loop at one operand, so only the first
        /// operand is rendered, and a node with no operands yields an empty string. Three operands
        /// still produce a single formatted entry.
        /// </summary>
        public override string ToString(){
            int num = Math.Min(this.operands.Count, 1);
            StringBuilder stringBuilder = new StringBuilder(28);
            string value = StringTable.pae(18350);
            switch (this.castKind){
                case ValueKind.Bool: {
                    value = StringTable.pae(18362);
                    break;
                }
                case ValueKind.Int: {
                    value = StringTable.pae(18374);
                    break;
                }
                case ValueKind.Float: {
                    value = StringTable.pae(18386);
                    break;
                }
                case ValueKind.String: {
                    value = StringTable.pae(18396);
                    break;
                }
                case ValueKind.Array: {
                    value = StringTable.pae(18410);
                    break;
                }
                case ValueKind.Object: {
                    value = StringTable.pae(18426);
                    break;
                }
            }
            bool flag = false;
            for (int i = 0; i < num; i++){
                if (flag) {
                    stringBuilder.AppendFormat(StringTable.pae(18442));
                }
                stringBuilder.AppendFormat(StringTable.pae(18448), value, this.operands.GetItem(i).ToString());
                flag = true;
            }
            return stringBuilder.ToString();
        }

        public override string GetTypeName() {
            return StringTable.pae(18468);
        }

        public override void Dispose(){
            base.Dispose();
        }

        /// <summary>
        /// Copies the target kind; the children and the return value are left to base.Copy.
        /// </summary>
        public override ICopyable Copy(ICopyable theOriginal){
            if (theOriginal is CastExpression){
                CastExpression other = (CastExpression)theOriginal;
                this.castKind = other.castKind;
            }
            return base.Copy(theOriginal);
        }

        public override ICopyable Clone(){
            // The new node's constructor builds its own operand list before Copy fills it.
            return new CastExpression().Copy(this);
        }

        /// <summary>
        /// Only attribute number 1 is named; any other number returns an empty string.
        /// </summary>
        public override string GetAttributeName(Int32 attribute){
            if (attribute >= 1 && attribute < 2){
                return attributeNames.GetName(attribute - 1);
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the table index plus 1, or -1 when the name is unknown.
        /// </summary>
        public override int GetAttributeIndex(string name){
            int num = attributeNames.IndexOf(name);
            if (num >= 0){
                return num + 1;
            }
            return -1;
        }

        public override Boolean SetAttribute(Int32 attribute, AttributeReader a){
            switch ((CastAttribute)attribute){
                case CastAttribute.Type: {
                    // Goes through SetCastKind. The kind is read as an unsigned 16-bit value,
                    // matching the width GetAttribute writes.
                    this.SetCastKind((ValueKind)ReaderExtensions.ReadUInt16(a));
                    return true;
                }
            }
            return false;
        }

        public override Boolean GetAttribute(Int32 attribute, AttributeWriter a){
            switch ((CastAttribute)attribute){
                case CastAttribute.Type: {
                    // Written as a UInt16 so SetAttribute reads back the same width.
                    a.Write((ushort)this.castKind);
                    return true;
                }
            }
            return false;
        }

        public override Boolean IsDefaultAttribute(Int32 attribute){
            switch ((CastAttribute)attribute) {
                case CastAttribute.Type: {
                    return this.castKind == ValueKind.Bool;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Covers numbers 0 and 1; only 1 has a name.
        /// </summary>
        public override int GetAttributeCount(){
            return 2;
        }
        #endregion
    }

}
