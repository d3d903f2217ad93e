/*
 * Script statement nodes for assignment, procedure call, if and return. Each constructor creates
 * its parts as child lists or blocks and adds them as children in a fixed order, and the getters
 * hand back those same instances. ToString builds a one-line text from the parts through the
 * shared Names helper. Clone constructs a fresh node and fills it from this one through Copy.
 * CallStatement also keeps its function name as a field, copies it before the base copy, and
 * exposes it as its only own attribute, at index 1 after the label at 0.
 */
using Data2;
using Model;
using Serialization;

namespace Calls
{
    /// <summary>
    /// Assigns the values of its expressions, by position, to the variables its references name.
    /// </summary>
    public class AssignmentStatement : StatementNode
    {
        public const string Keyword = "assign";

        protected ArgumentList Expressions;
        protected ReferencesNode References;

        public AssignmentStatement() : base(Keyword)
        {
            // The expressions go in as the first child and the references as the second; ToString
            // puts the references left of " = ", so two references and two expressions read like
            // "a, b = x, y", each part being that child's own ToString.
            this.Expressions = new ArgumentList();
            this.References = new ReferencesNode();
            this.Add(this.Expressions);
            this.Add(this.References);
        }

        /// <summary>
        /// The expressions whose values are assigned.
        /// </summary>
        public ArgumentList GetTarget()
        {
            return this.Expressions;
        }

        /// <summary>
        /// The variables that receive the values.
        /// </summary>
        public ReferencesNode GetValues()
        {
            return this.References;
        }

        public override string ToString()
        {
            return string.Join(", ", Names(this.References)) + " = " + string.Join(", ", Names(this.Expressions));
        }

        /// <summary>
        /// The name the evaluator dispatches on.
        /// </summary>
        public override string GetTypeName()
        {
            return db.StringTable.Get(26930);
        }

        public override ICopyable Clone()
        {
            // The constructor gives the new node its own child lists; Copy then fills it from this
            // node and returns it as the clone.
            return new AssignmentStatement().Copy(this);
        }

        /// <summary>
        /// Walks any sequence and keeps each item's ToString in order; an empty sequence gives an
        /// empty array, so that part of a join prints nothing, e.g. "return " with no values.
        /// </summary>
        internal static string[] Names(System.Collections.IEnumerable items)
        {
            var names = new System.Collections.Generic.List<string>();
            foreach (object item in items)
            {
                names.Add(item.ToString());
            }
            return names.ToArray();
        }
    }

    /// <summary>
    /// Calls a procedure of the script module by name, as a statement.
    /// </summary>
    public class CallStatement : StatementNode, ICallable, ICallSource
    {
        public const string Keyword = "call";

        /// <summary>
        /// Starting empty rather than null keeps ToString and IsDefaultAttribute working before the
        /// attribute is read.
        /// </summary>
        protected string FunctionName = string.Empty;
        protected ArgumentList Arguments;

        /// <summary>
        /// The table's position 0 stands for attribute index 1, since index 0 is the statement
        /// label.
        /// </summary>
        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[] { "function" });

        public CallStatement() : base(Keyword)
        {
            this.Arguments = new ArgumentList();
            this.Add(this.Arguments);
        }

        public string GetFunctionName()
        {
            return this.FunctionName;
        }

        public ArgumentList GetArguments()
        {
            return this.Arguments;
        }

        public override string ToString()
        {
            return this.FunctionName + "(" + string.Join(", ", AssignmentStatement.Names(this.Arguments)) + ")";
        }

        /// <summary>
        /// The name the evaluator dispatches on.
        /// </summary>
        public override string GetTypeName()
        {
            return db.StringTable.Get(26970);
        }

        public override ICopyable Copy(ICopyable source)
        {
            // Only a CallStatement source gives its function name; any other source still goes on
            // to the base copy.
            CallStatement other = source as CallStatement;
            if (other != null)
            {
                this.FunctionName = other.FunctionName;
            }
            return base.Copy(source);
        }

        public override ICopyable Clone()
        {
            return new CallStatement().Copy(this);
        }

        public override string GetAttributeName(int attribute)
        {
            // Only index 1 is in range and maps to table entry 0; any other index, the label at 0
            // included, gives an empty string here.
            if (attribute >= 1 && attribute < 2)
            {
                return AttributeNames.GetName(attribute - 1);
            }
            return string.Empty;
        }

        public override int GetAttributeIndex(string name)
        {
            // A name at table position 0 gives 1; a name not in the table gives -1.
            int num = AttributeNames.IndexOf(name);
            return num >= 0 ? num + 1 : -1;
        }

        public override bool SetAttribute(int attribute, AttributeReader reader)
        {
            if ((CallStatementAttribute)attribute == CallStatementAttribute.Function)
            {
                // Returning true marks the attribute as handled; every other index returns false.
                this.FunctionName = ReaderExtensions.ReadString(reader);
                return true;
            }
            return false;
        }

        public override bool GetAttribute(int attribute, AttributeWriter writer)
        {
            if ((CallStatementAttribute)attribute == CallStatementAttribute.Function)
            {
                writer.Write(this.FunctionName);
                return true;
            }
            return false;
        }

        public override bool IsDefaultAttribute(int attribute)
        {
            // Function counts as default only while the name is null or empty.
            return (CallStatementAttribute)attribute == CallStatementAttribute.Function && string.IsNullOrEmpty(this.FunctionName);
        }

        public override int GetAttributeCount()
        {
            // Two counts the label at index 0 and Function at index 1.
            return 2;
        }
    }

    /// <summary>
    /// Runs the then block when the first value of its condition is true, else the else block.
    /// </summary>
    public class IfStatement : StatementNode
    {
        public const string Keyword = "if";
        public const string ElseKeyword = "else";

        protected ArgumentList Condition;
        protected Block ThenBranch;
        protected Block ElseBranch;

        public IfStatement() : base(Keyword)
        {
            // Condition, then branch and else branch become children in that order; only the else
            // block is built with the else keyword, the then block uses Block's parameterless
            // constructor.
            this.Condition = new ArgumentList();
            this.ThenBranch = new Block();
            this.ElseBranch = new Block(ElseKeyword);
            this.Add(this.Condition);
            this.Add(this.ThenBranch);
            this.Add(this.ElseBranch);
        }

        public ArgumentList GetCondition()
        {
            return this.Condition;
        }

        public Block GetThenBranch()
        {
            return this.ThenBranch;
        }

        public Block GetElseBranch()
        {
            return this.ElseBranch;
        }

        public override string ToString()
        {
            // Only the condition is shown, e.g. "if (x)"; the branches are left out.
            return "if (" + string.Join(", ", AssignmentStatement.Names(this.Condition)) + ")";
        }

        /// <summary>
        /// The name the evaluator dispatches on.
        /// </summary>
        public override string GetTypeName()
        {
            return db.StringTable.Get(27008);
        }

        public override ICopyable Clone()
        {
            return new IfStatement().Copy(this);
        }
    }

    /// <summary>
    /// Pushes the values of its expressions as the results of the procedure.
    /// </summary>
    public class ReturnStatement : StatementNode
    {
        public const string Keyword = "return";

        protected ArgumentList Values;

        public ReturnStatement() : base(Keyword)
        {
            // The value list is the only child, and the class adds no attribute handling of its
            // own.
            this.Values = new ArgumentList();
            this.Add(this.Values);
        }

        public ArgumentList GetValue()
        {
            return this.Values;
        }

        public override string ToString()
        {
            // With values a and b this reads "return a, b".
            return "return " + string.Join(", ", AssignmentStatement.Names(this.Values));
        }

        /// <summary>
        /// The name the evaluator dispatches on.
        /// </summary>
        public override string GetTypeName()
        {
            return db.StringTable.Get(27088);
        }

        public override ICopyable Clone()
        {
            return new ReturnStatement().Copy(this);
        }
    }
}
