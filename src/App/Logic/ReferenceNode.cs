/*
 * Defines two expression nodes that each hold one name string: a variable name for ReferenceNode,
 * and a function name for CallNode, which also owns an ArgumentList. Both expose that string as
 * attribute index 1 through a one-entry name table, leaving index 0 to ExpressionNode, and both
 * report an attribute count of 2. Copy takes the name from a source of the same class and then
 * returns the result of base.Copy. Clone creates a fresh node and copies this one into it.
 */
using Data2;
using Model;
using Serialization;

namespace App.Logic
{
    /// <summary>
    /// Expression that reads a variable or parameter of the current frame by name.
    /// </summary>
    public class ReferenceNode : ExpressionNode, IReferencable
    {
        public const string KindName = "reference";

        /// <summary>
        /// Starts empty, not null; SetName and SetAttribute can replace it with any string the
        /// caller passes.
        /// </summary>
        protected string variableName = string.Empty;

        /// <summary>
        /// Static and shared by all ReferenceNodes; table position 0 ("name") is attribute index 1.
        /// </summary>
        private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[] { "name" });

        public ReferenceNode() : base(KindName)
        {
        }

        public string GetName()
        {
            return this.variableName;
        }

        public void SetName(string value)
        {
            this.variableName = value;
        }

        public override string ToString()
        {
            return this.variableName;
        }

        /// <summary>
        /// The name the evaluator dispatches on.
        /// </summary>
        public override string GetTypeName()
        {
            return db.StringTable.Get(27118);
        }

        public override ICopyable Copy(ICopyable source)
        {
            // A source that is not a ReferenceNode copies no name; base.Copy runs either way and
            // its result is returned.
            ReferenceNode other = source as ReferenceNode;
            if (other != null)
            {
                this.variableName = other.variableName;
            }
            return base.Copy(source);
        }

        public override ICopyable Clone()
        {
            // A new node starts with an empty name, so after Copy the clone's name equals this
            // one's.
            return new ReferenceNode().Copy(this);
        }

        public override string GetAttributeName(int attribute)
        {
            // Only index 1 has a name, stored at table position 0; index 0 and indexes 2 and up
            // give an empty string without asking the base.
            if (attribute >= 1 && attribute < 2)
            {
                return attributeNames.GetName(attribute - 1);
            }
            return string.Empty;
        }

        public override int GetAttributeIndex(string attributeName)
        {
            // Maps "name" back to 1; an unknown name gives -1.
            int num = attributeNames.IndexOf(attributeName);
            return num >= 0 ? num + 1 : -1;
        }

        public override bool SetAttribute(int attribute, AttributeReader reader)
        {
            // Any other index, 0 included, returns false and changes nothing.
            if ((ReferenceAttribute)attribute == ReferenceAttribute.Name)
            {
                this.variableName = ReaderExtensions.ReadString(reader);
                return true;
            }
            return false;
        }

        public override bool GetAttribute(int attribute, AttributeWriter writer)
        {
            if ((ReferenceAttribute)attribute == ReferenceAttribute.Name)
            {
                writer.Write(this.variableName);
                return true;
            }
            return false;
        }

        public override bool IsDefaultAttribute(int attribute)
        {
            // Name counts as default while the name is null or empty; every other index reports
            // false.
            return (ReferenceAttribute)attribute == ReferenceAttribute.Name && string.IsNullOrEmpty(this.variableName);
        }

        public override int GetAttributeCount()
        {
            // Index 0 plus the name at 1, matching the upper bound of 2 in GetAttributeName.
            return 2;
        }
    }

    /// <summary>
    /// Expression that calls a procedure of the script module by name and leaves its results for
    /// the caller.
    /// </summary>
    public class CallNode : ExpressionNode, ICallable, ICallSource
    {
        public const string KindName = "call";

        protected string functionName = string.Empty;
        protected ArgumentList arguments;

        private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[] { "function" });

        public CallNode() : base(KindName)
        {
            this.arguments = new ArgumentList();
            // The list is created here, handed to the inherited Add, and also kept in the field
            // that GetArguments returns.
            this.Add(this.arguments);
        }

        public string GetFunctionName()
        {
            return this.functionName;
        }

        public void SetFunctionName(string value)
        {
            this.functionName = value;
        }

        public ArgumentList GetArguments()
        {
            return this.arguments;
        }

        public override string ToString()
        {
            // Example: function "max" with two arguments whose ToString gives "a" and "b" yields
            // "max(a, b)"; with no arguments it yields "max()".
            System.Text.StringBuilder builder = new System.Text.StringBuilder(128);
            builder.Append(this.functionName).Append('(');
            for (int i = 0; i < this.arguments.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(", ");
                }
                builder.Append(this.arguments.GetItem(i).ToString());
            }
            return builder.Append(')').ToString();
        }

        /// <summary>
        /// The name the evaluator dispatches on.
        /// </summary>
        public override string GetTypeName()
        {
            return db.StringTable.Get(27228);
        }

        public override ICopyable Copy(ICopyable source)
        {
            // Only functionName is copied here; this override does not touch the argument list.
            CallNode other = source as CallNode;
            if (other != null)
            {
                this.functionName = other.functionName;
            }
            return base.Copy(source);
        }

        public override ICopyable Clone()
        {
            return new CallNode().Copy(this);
        }

        public override string GetAttributeName(int attribute)
        {
            // Same scheme as ReferenceNode: index 1 is "function", and any other index gives an
            // empty string.
            if (attribute >= 1 && attribute < 2)
            {
                return attributeNames.GetName(attribute - 1);
            }
            return string.Empty;
        }

        public override int GetAttributeIndex(string attributeName)
        {
            int num = attributeNames.IndexOf(attributeName);
            return num >= 0 ? num + 1 : -1;
        }

        public override bool SetAttribute(int attribute, AttributeReader reader)
        {
            if ((CallNodeAttribute)attribute == CallNodeAttribute.Function)
            {
                this.functionName = ReaderExtensions.ReadString(reader);
                return true;
            }
            return false;
        }

        public override bool GetAttribute(int attribute, AttributeWriter writer)
        {
            if ((CallNodeAttribute)attribute == CallNodeAttribute.Function)
            {
                writer.Write(this.functionName);
                return true;
            }
            return false;
        }

        public override bool IsDefaultAttribute(int attribute)
        {
            return (CallNodeAttribute)attribute == CallNodeAttribute.Function && string.IsNullOrEmpty(this.functionName);
        }

        public override int GetAttributeCount()
        {
            return 2;
        }
    }
}
