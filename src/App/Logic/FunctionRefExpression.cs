/*
 * Models a reference to a function by module name and function name. Both names are plain strings
 * that are rendered through one format string, copied, and serialized as two string attributes at
 * indices 1 and 2. Attribute dispatch casts the integer index to FunctionRefAttribute, and any
 * other index gets false or an empty name, with no fallback to the base. The node holds no child
 * lists, so Copy and the attribute methods carry all of its state.
 */
using System;

using db;

using Data2;

using Model;

using Serialization;

namespace App.Logic {
    public class FunctionRefExpression
        : ExpressionNode
        , ICallTarget
    {
        /// <summary>
        /// Serialization kind tag for function reference nodes.
        /// </summary>
        public const string KindName = "function_ref";
        
        #region Fields
        /// <summary>
        /// Both names start null, and nothing here validates them; any string, including null or
        /// empty, is stored as given.
        /// </summary>
        protected string moduleName;
        protected string functionName;
        /// <summary>
        /// Module name and function name map to indices 1 and 2 in that order; index 0 belongs to
        /// the base.
        /// </summary>
        private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[]{ StringTable.pae(18744), StringTable.pae(18762) });
        #endregion
        
        #region Properties
        public string GetModuleName() {
            return this.moduleName;
        }
        public void SetModuleName(string value) {
            this.moduleName = value;
        }
        public string GetFunctionName() {
            return this.functionName;
        }
        public void SetFunctionName(string value) {
            this.functionName = value;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Null names format as empty text, so an unset reference still renders.
        /// </summary>
        public override string ToString(){
            // The module name is format argument 0 and the function name is argument 1.
            return string.Format(StringTable.pae(18688), this.moduleName, this.functionName);
        }

        public override string GetTypeName() {
            return StringTable.pae(18716);
        }

        public override ICopyable Copy(ICopyable theOriginal){
            // A non-matching original leaves both names unchanged and only runs the base copy.
            if (theOriginal is FunctionRefExpression){
                FunctionRefExpression other = (FunctionRefExpression)theOriginal;
                // Both names are taken from the original even when null, so a copy never keeps
                // stale names from before.
                this.SetModuleName(other.moduleName);
                this.SetFunctionName(other.functionName);
            }
            return base.Copy(theOriginal);
        }

        public override ICopyable Clone() {
            // Clone starts from a node whose names are null, so the names come only from Copy.
            return new FunctionRefExpression().Copy(this);
        }

        public override string GetAttributeName(Int32 attribute) {
            // Valid indices are 1 and 2, which the table stores at 0 and 1.
            if (attribute >= 1 && attribute < 3){
                return attributeNames.GetName(attribute - 1);
            }
            return string.Empty;
        }

        /// <summary>
        /// Table positions 0 and 1 become indices 1 and 2; e.g. the function-name entry returns 2.
        /// An unknown name gives -1.
        /// </summary>
        public override int GetAttributeIndex(string name){
            int num = attributeNames.IndexOf(name);
            if (num >= 0){
                return num + 1;
            }
            return -1;
        }

        public override Boolean SetAttribute(Int32 attribute, AttributeReader a){
            switch ((FunctionRefAttribute)attribute){
                case FunctionRefAttribute.Module: {
                    // The string read is stored through the setter with no check, so an empty
                    // value is kept as empty.
                    this.SetModuleName(ReaderExtensions.ReadString(a));
                    return true;
                }
                case FunctionRefAttribute.Function: {
                    this.SetFunctionName(ReaderExtensions.ReadString(a));
                    return true;
                }
            }
            // Any index other than the two names, including 0, is reported as unhandled.
            return false;
        }

        public override Boolean GetAttribute(Int32 attribute, AttributeWriter a){
            switch ((FunctionRefAttribute)attribute){
                case FunctionRefAttribute.Module: {
                    // Each name is written as its own string value under its own index.
                    a.Write(this.moduleName);
                    return true;
                }
                case FunctionRefAttribute.Function: {
                    a.Write(this.functionName);
                    return true;
                }
            }
            return false;
        }

        public override Boolean IsDefaultAttribute(Int32 attribute){
            switch ((FunctionRefAttribute)attribute){
                case FunctionRefAttribute.Module: {
                    // Each name is default when null or empty, so the two are saved independently.
                    return string.IsNullOrEmpty(this.moduleName);
                }
                case FunctionRefAttribute.Function: {
                    return string.IsNullOrEmpty(this.functionName);
                }
            }
            return false;
        }
        
        /// <summary>
        /// One base slot plus two names.
        /// </summary>
        public override int GetAttributeCount() {
            return 3;
        }
        #endregion
    }

}
