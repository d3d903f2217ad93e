/*
 * Provides the base for statement nodes: an EntityGroup that records its parent through IChildNode
 * and takes its kind string from a constructor argument, so subclasses such as BreakStatement can
 * supply their own. It adds one attribute, Label, at number 0, and defers every other number, name
 * and attribute to EntityGroup.
 */
using System;

using Containers;
using Data2;

using Serialization;

using db;

namespace Calls {
    public partial class StatementNode
        : EntityGroup
        , IChildNode
    {
        public const string KindName = "statement";

        #region Fields
        protected ICopyable parentNode;
        private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[]{ StringTable.pae(18896) });
        #endregion

        #region Construction

        /// <summary>
        /// The parameterless form uses this class's own KindName.
        /// </summary>
        public StatementNode(): this(KindName){
        }

        public StatementNode(string theKnownType): base(theKnownType){
        } 
        #endregion

        #region Properties
        public ICopyable Parent {
            set {
                this.parentNode = value;
            }
            get {
                return this.parentNode;
            }
        }
        #endregion

        #region Methods
        public override string ToString() {
            return StringTable.pae(18852);
        }

        public override string GetTypeName() {
            return StringTable.pae(18874);
        }

        public override void Dispose() {
            base.Dispose();
        }

        public override ICopyable Clone() {
            return new StatementNode().Copy(this);
        }

        /// <summary>
        /// Unlike BreakStatement, numbering here is 0-based: number 0 is this class's name, and any
        /// other number goes to the base.
        /// </summary>
        public override string GetAttributeName(Int32 attribute){
            if (attribute >= 0 && attribute < 1){
                return attributeNames.GetName(attribute);
            }
            return base.GetAttributeName(attribute);
        }

        /// <summary>
        /// Returns the table index unchanged, or the base's index for names not in the table.
        /// </summary>
        public override int GetAttributeIndex(string name){
            int num = attributeNames.IndexOf(name);
            if (num >= 0){
                return num;
            }
            return base.GetAttributeIndex(name);
        }

        /// <summary>
        /// Label is accepted without reading from a; other numbers go to the base.
        /// </summary>
        public override Boolean SetAttribute(Int32 attribute, AttributeReader a) {
            switch ((StatementAttribute)attribute) {
                case StatementAttribute.Label:{
                    return true;
                }
            }
            return base.SetAttribute(attribute, a);
        }

        public override Boolean GetAttribute(Int32 attribute, AttributeWriter a){
            switch ((StatementAttribute)attribute) {
                case StatementAttribute.Label: {
                    return true;
                }
            }
            return base.GetAttribute(attribute, a);
        }

        /// <summary>
        /// Label always counts as default; every other attribute is answered by the base.
        /// </summary>
        public override Boolean IsDefaultAttribute(Int32 attribute){
            switch ((StatementAttribute)attribute) {
                case StatementAttribute.Label: {
                    return true;
                }
                default:{
                    return base.IsDefaultAttribute(attribute);
                }
            }
        }

        /// <summary>
        /// Returns 1, counting only this class's own attribute.
        /// </summary>
        public override int GetAttributeCount() {
            return 1;
        }
        #endregion
    }

}
