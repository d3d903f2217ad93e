/*
 * Represents a reference, by name, to a procedure inside an expression, and implements ICallable.
 * Unlike the operator nodes, it builds no operand list. Its only state is the procedure name
 * string. ToString formats that name, Copy carries it over before base.Copy, and the attribute
 * methods serialize it as a string under attribute number 1.
 */
using System;

using db;

using Data2;

using Model;

using Serialization;

namespace App.Logic {
    public class ProcedureRefExpression
        : ExpressionNode
        , ICallable
    {
        public const string KindName = "procedure_ref";
        
        #region Fields
        /// <summary>
        /// Null until set; IsDefaultAttribute treats both null and empty as the default.
        /// </summary>
        protected string procedureName;
        private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[]{ StringTable.pae(18638) });
        #endregion
        
        #region Properties
        public string GetProcedureName() {
            return this.procedureName;
        }
        public void SetProcedureName(string value) {
            this.procedureName = value;
        }
        #endregion

        #region Methods
        public override string ToString(){
            // string.Format renders a null name as empty text.
            return string.Format(StringTable.pae(18588), this.procedureName);
        }

        public override string GetTypeName() {
            return StringTable.pae(18608);
        }

        public override void Dispose(){
            base.Dispose();
        }

        /// <summary>
        /// Copies only the name; everything else is left to base.Copy.
        /// </summary>
        public override ICopyable Copy(ICopyable theOriginal){
            if (theOriginal is ProcedureRefExpression){
                ProcedureRefExpression other = (ProcedureRefExpression)theOriginal;
                this.procedureName = other.procedureName;
            }
            return base.Copy(theOriginal);
        }

        public override ICopyable Clone() {
            return new ProcedureRefExpression().Copy(this);
        }

        /// <summary>
        /// Attribute numbers are 1-based; only 1 maps to the name table.
        /// </summary>
        public override string GetAttributeName(Int32 attribute){
            if (attribute >= 1 && attribute < 2){
                return attributeNames.GetName(attribute - 1);
            }
            return string.Empty;
        }

        public override int GetAttributeIndex(string name){
            int num = attributeNames.IndexOf(name);
            if (num >= 0){
                return num + 1;
            }
            return -1;
        }

        public override Boolean SetAttribute(Int32 attribute, AttributeReader a){
            switch ((ProcedureRefAttribute)attribute) {
                case ProcedureRefAttribute.Procedure: {
                    // Replaces the name directly, with no check for null or empty.
                    this.procedureName = ReaderExtensions.ReadString(a);
                    return true;
                }
            }
            return false;
        }

        public override Boolean GetAttribute(Int32 attribute, AttributeWriter a){
            switch ((ProcedureRefAttribute)attribute) {
                case ProcedureRefAttribute.Procedure: {
                    a.Write(this.procedureName);
                    return true;
                }
            }
            return false;
        }

        public override Boolean IsDefaultAttribute(Int32 attribute){
            switch ((ProcedureRefAttribute)attribute) {
                case ProcedureRefAttribute.Procedure: {
                    return string.IsNullOrEmpty(this.procedureName);
                }
            }
            return false;
        }
        
        /// <summary>
        /// Covers numbers 0 and 1; only 1 has a name.
        /// </summary>
        public override int GetAttributeCount() {
            return 2;
        }
        #endregion
    }

}
