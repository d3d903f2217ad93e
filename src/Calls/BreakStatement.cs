/*
 * Represents a break statement as a StatementNode subtype with no state of its own. Every
 * attribute method recognizes its single attribute, Level, numbered 1, but Level holds no value.
 * SetAttribute reads nothing, GetAttribute writes nothing, and IsDefaultAttribute always reports
 * it as default.
 */
using System;

using Data2;

using Serialization;

using db;

namespace Calls {
    public class BreakStatement
        : StatementNode
    {
        public const string KindName2 = "break";
        /// <summary>
        /// Passes KindName2 to the StatementNode(string) constructor in place of the base's own
        /// kind string.
        /// </summary>
        public BreakStatement() : base(KindName2) {
        }

        private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[]{ StringTable.pae(18958) });

        #region Methods
        public override string ToString() {
            return StringTable.pae(18930);
        }

        public override string GetTypeName() {
            return StringTable.pae(18944);
        }
        
        public override void Dispose() {
            base.Dispose();
        }

        /// <summary>
        /// No Copy override exists here, so cloning relies entirely on the inherited Copy.
        /// </summary>
        public override ICopyable Clone() {
            return new BreakStatement().Copy(this);
        }

        /// <summary>
        /// Does not defer to StatementNode, so the base's own attribute name cannot be reached
        /// through this class; only number 1 resolves.
        /// </summary>
        public override string GetAttributeName(Int32 attribute) {
            if (attribute >= 1 && attribute < 2) {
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

        /// <summary>
        /// Returns true without reading anything from a.
        /// </summary>
        public override Boolean SetAttribute(Int32 attribute, AttributeReader a){
            switch ((BreakAttribute)attribute) {
                case BreakAttribute.Level: {
                    return true;
                }
            }
            return false;
        }

        public override Boolean GetAttribute(Int32 attribute, AttributeWriter a){
            switch ((BreakAttribute)attribute) {
                case BreakAttribute.Level: {
                    return true;
                }
            }
            return false;
        }

        public override Boolean IsDefaultAttribute(Int32 attribute) {
            switch ((BreakAttribute)attribute) {
                case BreakAttribute.Level: {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Covers numbers 0 and 1.
        /// </summary>
        public override int GetAttributeCount() {
            return 2;
        }
        #endregion
    }

}
