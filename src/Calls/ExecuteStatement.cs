/*
 * Represents a statement that calls a procedure by name and passes it an argument list. The name
 * is the only stored attribute (index 1), and the arguments sit in a child list that is added to
 * the node at construction. ToString builds call text from the name, the arguments and a closing
 * token. Copy carries over the name and leaves the rest to the base copy.
 */
using System;
using System.Text;

using Model;

using Serialization;

using Data2;

using App.Logic;

using db;

namespace Calls{
    public class ExecuteStatement
        : StatementNode
        , ICallSource
    {
        /// <summary>
        /// Serialization kind tag for execute statements.
        /// </summary>
        public const string KindName3 = "execute_ref";
        
        #region Fields
        protected string procedureName;
        protected ArgumentList arguments;

        /// <summary>
        /// The argument list is created once, and the same instance is both the field and a child
        /// of the node.
        /// </summary>
        public ExecuteStatement() : base(KindName3) {
            this.arguments = new ArgumentList();
            this.Add(this.arguments);
        }

        /// <summary>
        /// The procedure name is attribute index 1.
        /// </summary>
        private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[]{ StringTable.pae(19058) });
        #endregion
        
        #region Properties
        public string GetProcedureName() {
            return this.procedureName;
        }
        /// <summary>
        /// The name is stored without checks; null and empty are both allowed.
        /// </summary>
        public void SetProcedureName(string value) {
            this.procedureName = value;
        }
        public ArgumentList GetArguments() {
            return this.arguments;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Renders the procedure name, then the arguments separated by a delimiter, then a closing
        /// token.
        /// </summary>
        public override string ToString() {
            // The 128 is only an initial capacity; longer output still fits.
            StringBuilder sb = new StringBuilder(128);
            bool flag = false;
            // The name is formatted first, and a null name renders as empty text.
            sb.AppendFormat(StringTable.pae(19004), this.procedureName);
            // Every argument must be an ExpressionNode, or the foreach cast throws.
            foreach (ExpressionNode node in this.arguments){
                // Separators go only between arguments; e.g. arguments x and y give the name part,
                // x, a separator, y, then the closing token.
                if (flag) {
                    sb.Append(StringTable.pae(19018));
                }
                sb.Append(node.ToString());
                flag = true;
            }
            // The closing token is appended even when there are no arguments.
            sb.Append(StringTable.pae(19026));
            return sb.ToString();
        }

        public override string GetTypeName() {
            return StringTable.pae(19032);
        }

        /// <summary>
        /// Only the name is copied here; arguments rely on the base copy.
        /// </summary>
        public override ICopyable Copy(ICopyable theOriginal){
            // For any other original type, only the base copy runs, so the name stays as it was.
            if (theOriginal is ExecuteStatement){
                ExecuteStatement other = (ExecuteStatement)theOriginal;
                this.SetProcedureName(other.procedureName);
            }
            return base.Copy(theOriginal);
        }

        public override ICopyable Clone() {
            // The new statement has a null name and an empty argument list until Copy fills them.
            return new ExecuteStatement().Copy(this);
        }

        public override string GetAttributeName(Int32 attribute) {
            // Index 0, the statement label, returns an empty string here, because this override
            // never falls back to the base.
            if (attribute >= 1 && attribute < 2) {
                return attributeNames.GetName(attribute - 1);
            }
            return string.Empty;
        }

        public override int GetAttributeIndex(string name) {
            int num = attributeNames.IndexOf(name);
            if (num >= 0) {
                return num + 1;
            }
            return -1;
        }

        public override Boolean SetAttribute(Int32 attribute, AttributeReader a) {
            switch ((ExecuteAttribute)attribute){
                case ExecuteAttribute.Procedure: {
                    this.SetProcedureName(ReaderExtensions.ReadString(a));
                    return true;
                }
            }
            // Other indices, including 0, report false with nothing read.
            return false;
        }

        public override Boolean GetAttribute(Int32 attribute, AttributeWriter a) {
            switch ((ExecuteAttribute)attribute){
                case ExecuteAttribute.Procedure: {
                    // The name is written as it stands.
                    a.Write(this.procedureName);
                    return true;
                }
            }
            return false;
        }

        public override Boolean IsDefaultAttribute(Int32 attribute) {
            switch ((ExecuteAttribute)attribute){
                case ExecuteAttribute.Procedure: {
                    // A null or empty procedure name counts as default and is skipped on save.
                    return string.IsNullOrEmpty(this.procedureName);
                }
            }
            return false;
        }
        
        public override int GetAttributeCount() {
            // The count covers index 0 from the statement base and the procedure name at index 1.
            return 2;
        }
        #endregion
    }

}
