/*
 * Represents a procedure reference in an expression tree: a procedure name string plus a list of
 * argument expressions kept as a child node. The constructor creates that argument list and adds
 * it as a child, so GetTargets and ToString always see the same list instance. The name is this
 * node's own serialized attribute, read by SetAttribute and written by GetAttribute at index 1.
 * Copy takes the name from the source and leaves the rest to base.Copy.
 */
using System;
using System.Text;

namespace App.Logic
{
    #region 操作数-过程引用

    public partial class ExecuteRefNode : ExpressionNode, Model.ICallSource
    {
        public const string ExecuteRefName = "execute_ref";

        /// <summary>
        /// Procedure name. It stays null until it is set, and IsDefaultAttribute reports it as
        /// default while it is null or empty.
        /// </summary>
        protected string executeRef;

        protected Model.ArgumentList executeTargets;

        public ExecuteRefNode() : base(ExecuteRefName)
        {
            // The list is created once and registered as a child here, so GetTargets, ToString and
            // the base node all work on this one instance.
            this.executeTargets = new Model.ArgumentList();
            this.Add(this.executeTargets);
        }

        /// <summary>
        /// Table holding this node's one own attribute name. It is filled by the static
        /// constructor, and its position 0 corresponds to attribute index 1.
        /// </summary>
        private static readonly Data2.AttributeNameTable attributeNames;

        [System.Runtime.CompilerServices.SpecialName]
        public string GetExecuteRef()
        {
            return executeRef;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetExecuteRef(string value)
        {
            executeRef = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Model.ArgumentList GetTargets()
        {
            return executeTargets;
        }

        public override string ToString()
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder(128);

	        // This flag turns true after the first target, so the separator goes only between
	        // targets. For targets a, b and c, a separator is appended before b and before c but
	        // not before a.
	        bool bStartSplit = false;

	        str.AppendFormat(db.StringTable.SearchString(0x000045ea), executeRef);

	        foreach (ExpressionNode curExpr in executeTargets)
            {
		        if(bStartSplit)
                {
                    str.Append(db.StringTable.SearchString(0x000045f8));
                }

		        str.Append(curExpr.ToString());

		        bStartSplit = true;
	        }

	        // The closing text is appended even when the argument list is empty.
	        str.Append(db.StringTable.SearchString(0x00004600));

	        return str.ToString();
        }

        public override string GetTypeName()
        {
            return db.StringTable.SearchString(0x00004606);
        }

        public override Data2.ICopyable Copy(Data2.ICopyable src)
        {
            // When src is not an ExecuteRefNode, the name is left unchanged and only base.Copy
            // runs.
            ExecuteRefNode source = src as ExecuteRefNode;
            if (source != null)
            {
                SetExecuteRef(source.executeRef);
            }

            return base.Copy(src);
        }

        public override Data2.ICopyable Clone()
        {
            // The fresh node's constructor builds its own argument list before this node is copied
            // into it.
            return new ExecuteRefNode().Copy(this);
        }

        public override string GetAttributeName(int attrIdx)
        {
            // Only index 1 has a name, read from table position 0. Index 0, index 2 and any other
            // value give an empty string.
            if (attrIdx >= 1 && attrIdx < 2)
            {
                return attributeNames.GetName(attrIdx - 1);
            }
            else
            {
                return string.Empty;
            }
        }

        public override int GetAttributeIndex(string attrName)
        {
            // This is the inverse of GetAttributeName: table position 0 becomes index 1, and an
            // unknown name gives -1.
            int idx = attributeNames.IndexOf(attrName);
            if (idx >= 0)
                return idx + 1;

            return -1;
        }

        public override bool SetAttribute(int attrIdx, Serialization.AttributeReader value)
        {
            // Casting an int to an enum does not throw for values outside the enum. Such values
            // simply fail the comparison, and the method returns false.
            ExecuteRefAttribute attr = (ExecuteRefAttribute)attrIdx;
            if (attr == ExecuteRefAttribute.ExecuteRef)
            {
                executeRef = Serialization.ReaderExtensions.ReadString(value);
                return true;
            }
            else
                return false;
        }

        public override bool GetAttribute(int attrIdx, Serialization.AttributeWriter value)
        {
            ExecuteRefAttribute attr = (ExecuteRefAttribute)attrIdx;
            if (attr == ExecuteRefAttribute.ExecuteRef)
            {
                value.Write(executeRef);
                return true;
            }
            else
                return false;
        }

        public override bool IsDefaultAttribute(int attrIdx)
        {
            ExecuteRefAttribute attr = (ExecuteRefAttribute)attrIdx;
            // Only the name attribute can be default, and only while it is null or empty. Every
            // other index returns false.
            if (attr == ExecuteRefAttribute.ExecuteRef && string.IsNullOrEmpty(executeRef))
            {
                return true;
            }
            else
                return false;
        }

        public override int GetAttributeCount()
        {
            return 2;
        }

        static ExecuteRefNode()
        {
            attributeNames = new Data2.AttributeNameTable(new string[]
            {
			    db.StringTable.SearchString(0x00004620)
            });
        }
    }

    #endregion
}
