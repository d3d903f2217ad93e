/*
 * Defines the syntax-tree nodes for for, while and switch statements, a name-reference node, the
 * statement block and case containers, and the context that binds procedure names to stack slots
 * at run time. Each statement node creates its child containers in its constructor and adds them
 * to itself, so their order among the children is fixed at construction. Copy copies a node's own
 * fields and then defers to base.Copy, and Clone pairs a fresh instance with Copy. The attribute
 * methods move between numeric indices, names held in a static name table, and values read from or
 * written to serialization streams. Block.Allocate turns a type name into a new statement node,
 * and an ExecutionContext must be initialized before parameters and variables are declared, then
 * reset before it is reused.
 */
using System;
using System.Collections.Generic;

namespace Calls
{
    /// <summary>
    /// Loop statement node holding a loop variable name, a comparison mode, an argument list meant
    /// for three expression slots and a body block.
    /// </summary>
    public class ForStatement : StatementNode
    {
        /* tag names */
        public const string Keyword = "for";
        /* ids */
        protected string Name = (string.Empty);
        /// <summary>
        /// Starts as Int32, which IsDefaultAttribute treats as the default, so a fresh node reports
        /// its type attribute as default.
        /// </summary>
        protected Components.CompareMode Kind = (Components.CompareMode.Int32);
        /* sub type */
        protected Model.ArgumentList ChildNodes = (null);

        protected Model.Block BodyBlock = (null);

        public ForStatement() : base(Keyword)
        {
            // The argument list is added before the body block, which fixes its place as the
            // earlier of the two children this constructor adds.
            this.ChildNodes = new Model.ArgumentList();
            this.Add(this.ChildNodes);
            this.BodyBlock = new Model.Block();
            this.Add(this.BodyBlock);
        }
        /* field list of the Statement */
        private static readonly Data2.AttributeNameTable AttributeNames = (new Data2.AttributeNameTable(new string[] { db.StringTable.pae(19518), db.StringTable.pae(19538) }));


        /* properties for the field var of the Statement */
        [System.Runtime.CompilerServices.SpecialName]
        public Model.ArgumentList Children()
        {
            // Returns the live list rather than a copy, so adding or removing expressions through
            // it changes this node directly.
            return ChildNodes;
        }


        /* properties for the field block of the Statement */
        [System.Runtime.CompilerServices.SpecialName]
        public Model.Block Body()
        {
            return BodyBlock;
        }


        /* properties for the field name of the Statement */
        [System.Runtime.CompilerServices.SpecialName]
        public string VariableName()
        {
            return Name;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetVariableName(string a)
        {
            // Accepts any string, including null; IsDefaultAttribute treats null and empty alike
            // as the default name.
            Name = a;
        }


        /* properties for the field type of the Statement */
        [System.Runtime.CompilerServices.SpecialName]
        public Components.CompareMode Mode()
        {
            return Kind;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetMode(Components.CompareMode a)
        {
            Kind = a;
        }


        /// <summary>
        /// Builds a one-line summary from the variable name, the text of the first three expression
        /// slots and a label for the mode, all placed into one format string.
        /// </summary>
        public override string ToString()
        {
            string str = (string.Empty);
            Components.CompareMode mode = (Kind);
            // A mode outside the six listed cases leaves str empty, so the summary ends with an
            // empty label instead of failing.
            switch (mode)
            {
                case Components.CompareMode.Boolean:
                    str = (db.StringTable.pae(19258));
                    break;
                case Components.CompareMode.Int32:
                    str = (db.StringTable.pae(19266));
                    break;
                case Components.CompareMode.Single:
                    str = (db.StringTable.pae(19274));
                    break;
                case Components.CompareMode.Double:
                    str = (db.StringTable.pae(19280));
                    break;
                case Components.CompareMode.String:
                    str = (db.StringTable.pae(19286));
                    break;
                case Components.CompareMode.Dynamic:
                    str = (db.StringTable.pae(19294));
                    break;
            }

            // Each slot past the end of the list falls back to its own placeholder string, e.g.
            // with two children the third argument is a placeholder and the first two use their
            // own ToString.
            return string.Format((db.StringTable.pae(19302)), (Name), ChildNodes.Count > 0 ? ChildNodes.GetItem(0).ToString() : db.StringTable.pae(19380), ChildNodes.Count > 1 ? ChildNodes.GetItem(1).ToString() : db.StringTable.pae(19392), ChildNodes.Count > 2 ? ChildNodes.GetItem(2).ToString() : db.StringTable.pae(19404), (str));
        }
        public override string GetTypeName()
        {
            return (db.StringTable.pae(19416));
        }
        public override void Dispose()
        {
            base.Dispose();
        }


        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            // The as cast gives null for any other ICopyable, in which case nothing of this
            // class's own state is touched.
            ForStatement item1 = (a as ForStatement);
            if (item1 != null)
            {
                // The variable name and mode are copied here; everything else comes from base.Copy,
                // which this returns.
                SetVariableName(item1.Name);
                SetMode(item1.Kind);
            }
            return base.Copy(a);
        }
        public override Data2.ICopyable Clone()
        {
            // The new node starts with its own empty child containers from the constructor, and
            // Copy then brings this node's state into it.
            return (new ForStatement()).Copy(this);
        }


        /// <summary>
        /// Attribute indices 1 and 2 map to positions 0 and 1 of the name table; index 0 and any
        /// other value give an empty string, e.g. GetAttributeName(2) returns the table's second
        /// name.
        /// </summary>
        public override string GetAttributeName(int a)
        {
            if (a >= 1 && a < 3)
            {
                return AttributeNames.GetName(a - 1);
            }

            return string.Empty;
        }
        /// <summary>
        /// Inverse of GetAttributeName: table position p becomes index p + 1, so the first table
        /// name yields 1, and an unknown name yields -1.
        /// </summary>
        public override int GetAttributeIndex(string a)
        {
            int val2 = AttributeNames.IndexOf(a);
            if (val2 >= 0)
            {
                return val2 + 1;
            }
            return -1;
        }
        /// <summary>
        /// Reads the variable name as a string and the mode as a single byte cast straight to
        /// CompareMode; indices other than the two handled ones return false so the caller can deal
        /// with them.
        /// </summary>
        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            switch ((ForAttribute)a)
            {
                case ForAttribute.Var:
                    {
                        SetVariableName(Serialization.ReaderExtensions.ReadString(b));
                        return true;
                    }
                case ForAttribute.Type:
                    {
                        SetMode((Components.CompareMode)Serialization.ReaderExtensions.ReadByte(b));
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        /// <summary>
        /// Handles three name-keyed attributes that each set one of the three expression slots to
        /// an Int32 constant given as text; every other name is passed to the base implementation.
        /// </summary>
        public override bool SetAttribute(string a, Serialization.AttributeReader b)
        {
            if (a == (db.StringTable.pae(19426)) || a == (db.StringTable.pae(19438)) || a == (db.StringTable.pae(19446)))
            {
                int i;
                App.Logic.ConstantNode aab;
                // The three expression slots must exist before one can be addressed by position,
                // so a short list is padded with Int32 constants set to 0 up to three entries. They
                // are appended after any existing children, so children already present keep their
                // positions.
                if (ChildNodes.Count < 3)
                {
                    for (i = ChildNodes.Count; i < 3; i++)
                    {
                        aab = ((ChildNodes.Allocate(db.StringTable.pae(19458)) as App.Logic.ConstantNode));
                        aab.SetValueType(Components.ValueKind.Int32);
                        aab.GetValue().TryAssignInt((0));
                        ChildNodes.Insert(ChildNodes.Count, aab);
                    }
                }

                // num selects slot 0, 1 or 2; it starts at 0, so a name that passes the outer test
                // but matches none of the inner comparisons writes the first slot.
                int num = 0;
                string str;
                if ((str = a) != null)
                {
                    if (str == db.StringTable.pae(19472))
                    {
                        num = (0);
                    }
                    else if (str == db.StringTable.pae(19484))
                    {
                        num = (1);
                    }
                    else if (str == db.StringTable.pae(19492))
                    {
                        num = (2);
                    }
                }

                // An existing constant is reused in place; any other node in that slot is removed
                // and a new constant is inserted at the same position, so the other two slots keep
                // their indices.
                if (ChildNodes.GetItem(num) is App.Logic.ConstantNode)
                {
                    var vec = (ChildNodes.GetItem(num) as App.Logic.ConstantNode);
                    vec.SetValueType(Components.ValueKind.Int32);
                    vec.SetValueText(Serialization.ReaderExtensions.ReadString(b));
                }
                else
                {
                    ChildNodes.RemoveAt((num));
                    var v = (ChildNodes.Allocate(db.StringTable.pae(19504)) as App.Logic.ConstantNode);
                    v.SetValueType(Components.ValueKind.Int32);
                    v.SetValueText(Serialization.ReaderExtensions.ReadString(b));
                    ChildNodes.Insert((num), (v));
                }
                return true;

            }
            return base.SetAttribute(a, (b));
        }
        /// <summary>
        /// Mirror of SetAttribute(int): the name is written as a string and the mode as one byte,
        /// the same forms that reading expects.
        /// </summary>
        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            switch ((ForAttribute)a)
            {
                case ForAttribute.Var:
                    {
                        b.Write(Name);
                        return true;
                    }
                case ForAttribute.Type:
                    {
                        b.Write((byte)Kind);
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        /// <summary>
        /// Reports whether an attribute still holds its initial value; an empty or null name counts
        /// as default.
        /// </summary>
        public override bool IsDefaultAttribute(int a)
        {
            switch ((ForAttribute)a)
            {
                case ForAttribute.Var:
                    {
                        return (string.IsNullOrEmpty(Name));
                    }
                case ForAttribute.Type:
                    {
                        // Only the initial Int32 mode counts as the default type, so any other
                        // mode is written out.
                        return (Components.CompareMode.Int32 == Kind);
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        /// <summary>
        /// Counts three attribute indices; the name table supplies indices 1 and 2, and
        /// GetAttributeName returns an empty string for index 0.
        /// </summary>
        public override int GetAttributeCount()
        {
            return (3);
        }

    }

    /// <summary>
    /// Leaf node that refers to something by name; it keeps a parent link for IChildNode and has
    /// one attribute, the name.
    /// </summary>
    public class ReferenceNode : Data2.TypedObject, Data2.IChildNode, Model.IReferencable
    {
        public const string Keyword = "reference";
        /* ids */
        protected string Text = (string.Empty);
        /* 論理參照 */
        protected Data2.ICopyable ParentNode = (null);
        /* field list of the Variable */
        private static readonly Data2.AttributeNameTable AttributeNames = (new Data2.AttributeNameTable(new string[] { db.StringTable.pae(19582) }));

        public ReferenceNode() : base()
        {

            Text = (string.Empty);
        }



        /* properties for the field name of the Variable */
        [System.Runtime.CompilerServices.SpecialName]
        public string GetName()
        {
            return Text;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetName(string a)
        {
            Text = a;
        }

        /* implementation for the interface Data2.IChildNode */
        Data2.ICopyable Data2.IChildNode.Parent
        {
            get
            {
                return ParentNode;
            }
            set
            {
                ParentNode = (value);
            }
        }



        /// <summary>
        /// Returns just the name, so an unnamed reference prints as an empty string.
        /// </summary>
        public override string ToString()
        {
            return (Text);
        }
        public override string GetTypeName()
        {
            return (db.StringTable.pae(19560));
        }
        /// <summary>
        /// Clears the name after base cleanup, so a disposed node prints as empty; the parent link
        /// is left as it was.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            Text = (string.Empty);
        }


        /// <summary>
        /// Only the name is copied here, and only when the source is a ReferenceNode; the parent
        /// link is not touched by this method.
        /// </summary>
        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            ReferenceNode item1 = (a as ReferenceNode);
            if (item1 != null)
            {
                SetName(item1.Text);
            }
            return base.Copy(a);
        }
        public override Data2.ICopyable Clone()
        {
            return (new ReferenceNode()).Copy(this);
        }


        /// <summary>
        /// Unlike the statement nodes, indices here start at 0: index 0 is the table's only name,
        /// and every other index gives an empty string.
        /// </summary>
        public override string GetAttributeName(int a)
        {
            if (a >= 0 && a < 1)
            {
                return AttributeNames.GetName(a);
            }

            return string.Empty;
        }
        /// <summary>
        /// Returns the table position unchanged, so the one name maps to 0 and an unknown name to
        /// -1.
        /// </summary>
        public override int GetAttributeIndex(string a)
        {
            int val2 = AttributeNames.IndexOf(a);
            if (val2 >= 0)
            {
                return val2;
            }
            return -1;
        }
        /// <summary>
        /// Reads the name straight into the Text field through an out parameter.
        /// </summary>
        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            switch ((ReferenceAttribute)a)
            {
                case ReferenceAttribute.Name:
                    {
                        b.Read(out Text);
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            switch ((ReferenceAttribute)a)
            {
                case ReferenceAttribute.Name:
                    {
                        b.Write((Text));
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        /// <summary>
        /// Returns false on both branches, so the name never counts as default, even when it is
        /// empty.
        /// </summary>
        public override bool IsDefaultAttribute(int a)
        {
            switch ((ReferenceAttribute)a)
            {
                case ReferenceAttribute.Name:
                    {
                        return false;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        public override int GetAttributeCount()
        {
            return (1);
        }
    }

    /// <summary>
    /// Loop statement node with an argument list of condition expressions and a body block, both
    /// created and added in the constructor.
    /// </summary>
    public class WhileStatement : StatementNode
    {
        /* tag names */
        public const string Keyword = "while";
        /* sub type */
        protected Model.ArgumentList ConditionNodes = (null);

        protected Model.Block BodyBlock = (null);

        public WhileStatement() : base(Keyword)
        {
            // Conditions are added before the body, which fixes their order among the children
            // this constructor adds.
            this.ConditionNodes = new Model.ArgumentList();
            this.Add(this.ConditionNodes);
            this.BodyBlock = new Model.Block();
            this.Add(this.BodyBlock);
        }
        /* field list of the Statement */
        private static readonly Data2.AttributeNameTable AttributeNames = (new Data2.AttributeNameTable(new string[] { db.StringTable.pae(19658) }));


        /* properties for the field var of the Statement */
        [System.Runtime.CompilerServices.SpecialName]
        public Model.ArgumentList Conditions()
        {
            // Returns the live list, so changes made through it change this node directly.
            return ConditionNodes;
        }


        /* properties for the field block of the Statement */
        [System.Runtime.CompilerServices.SpecialName]
        public Model.Block Body()
        {
            return BodyBlock;
        }


        /// <summary>
        /// Shows only the first condition's text, or a placeholder when the list is empty; later
        /// conditions do not appear.
        /// </summary>
        public override string ToString()
        {
            return string.Format((db.StringTable.pae(19608)), ConditionNodes.Count > 0 ? ConditionNodes.GetItem(0).ToString() : db.StringTable.pae(19632));
        }
        public override string GetTypeName()
        {
            return (db.StringTable.pae(19644));
        }
        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// This class does not override Copy, so the inherited Copy is the one that fills the fresh
        /// node.
        /// </summary>
        public override Data2.ICopyable Clone()
        {
            return (new WhileStatement()).Copy(this);
        }


        /// <summary>
        /// Only index 1 has a name, taken from table position 0; every other index gives an empty
        /// string.
        /// </summary>
        public override string GetAttributeName(int a)
        {
            if (a >= 1 && a < 2)
            {
                return AttributeNames.GetName(a - 1);
            }

            return string.Empty;
        }
        /// <summary>
        /// Maps the single table name to index 1 and anything else to -1.
        /// </summary>
        public override int GetAttributeIndex(string a)
        {
            int val2 = AttributeNames.IndexOf(a);
            if (val2 >= 0)
            {
                return val2 + 1;
            }
            return -1;
        }
        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            switch ((WhileAttribute)a)
            {
                case WhileAttribute.Condition:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            switch ((WhileAttribute)a)
            {
                case WhileAttribute.Condition:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        /// <summary>
        /// The condition attribute is reported as default in every case.
        /// </summary>
        public override bool IsDefaultAttribute(int a)
        {
            switch ((WhileAttribute)a)
            {
                case WhileAttribute.Condition:
                    {
                        return (true);
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        /// <summary>
        /// Counts two indices, while the name table names only index 1.
        /// </summary>
        public override int GetAttributeCount()
        {
            return (2);
        }

    }
}

namespace Model
{
    public partial class Block : Containers.TypedItemCollection<Calls.StatementNode>, Data2.IChildNode
    {
        /// <summary>
        /// Tag name used by the parameterless constructor; other tags can be given through
        /// Block(string), as SwitchStatement does for its default branch.
        /// </summary>
        public const string Keyword = "block";
        protected Data2.ICopyable ParentNode = (null);

        public Block() : this(Keyword)
        {
        }

        /// <summary>
        /// Passes the tag name to the collection base, which lets the same class serve as
        /// differently tagged blocks.
        /// </summary>
        public Block(string a) : base(a)
        {
        }




        /* implementation for the interface Data2.IChildNode */
        public Data2.ICopyable Parent
        {
            get
            {
                return ParentNode;
            }
            set
            {
                ParentNode = (value);
            }
        }




        /// <summary>
        /// Prints the type name, so every block prints the same no matter what it contains.
        /// </summary>
        public override string ToString()
        {
            return (GetTypeName());
        }


        /// <summary>
        /// Starts from the parameterless constructor, which uses the default tag, and then copies
        /// this block into it.
        /// </summary>
        public override Data2.ICopyable Clone()
        {
            return (new Block()).Copy(this);
        }
        /// <summary>
        /// Factory for child statements: the name is looked up in a lazily built, case-sensitive
        /// (ordinal) dictionary of 11 entries, and the index it gives selects which statement type
        /// to construct.
        /// </summary>
        public override Data2.ICopyable Allocate(string a)
        {
            string str;
            if ((str = a) != null)
            {
                // The table is built on first use and kept in a static field of NodeTypeCache, so
                // later calls on any Block reuse it.
                if ((null) == NodeTypeCache.ktz)
                {
                    NodeTypeCache.ktz = (new Dictionary<string, int>(11, StringComparer.Ordinal)
                    {
                        {db.StringTable.pae(19692), 0},{db.StringTable.pae(19716), 1},{db.StringTable.pae(19732), 2},{db.StringTable.pae(19744), 3},{db.StringTable.pae(19770), 4},{db.StringTable.pae(19778), 5},{db.StringTable.pae(19794), 6},{db.StringTable.pae(19808), 7},{db.StringTable.pae(19818), 8},{db.StringTable.pae(19836), 9},{db.StringTable.pae(19852), 10}
                    });
                }

                int num;
                if (NodeTypeCache.ktz.TryGetValue(str, out num))
                {
                    // Each index yields a fresh node of one statement type, e.g. index 7 returns a
                    // new ForStatement whose argument list and body its constructor has already
                    // built.
                    switch (num)
                    {
                        case 0:
                            {
                                return (new Calls.AssignmentStatement());
                            }
                        case 1:
                            {
                                return (new Calls.MethodCall());
                            }
                        case 2:
                            {
                                return (new Calls.CallStatement());
                            }
                        case 3:
                            {
                                return (new Calls.ExecuteStatement());
                            }
                        case 4:
                            {
                                return (new Calls.IfStatement());
                            }
                        case 5:
                            {
                                return (new Calls.SwitchStatement());
                            }
                        case 6:
                            {
                                return (new Calls.WhileStatement());
                            }
                        case 7:
                            {
                                return (new Calls.ForStatement());
                            }
                        case 8:
                            {
                                return (new Calls.ForeachStatement());
                            }
                        case 9:
                            {
                                return (new Calls.ReturnStatement());
                            }
                        case 10:
                            {
                                return (new Calls.BreakStatement());
                            }
                    }
                }
            }

            // Reached for a null name or one absent from the table; the collection base then
            // decides what to allocate.
            return base.Allocate(a);
        }
        /// <summary>
        /// Builds a new array of 11 type names on every call, so a caller can change the result
        /// without affecting later calls.
        /// </summary>
        public override string[] GetItemTypeNames()
        {
            return (new string[] {
                    db.StringTable.pae(19866), db.StringTable.pae(19890), db.StringTable.pae(19906), db.StringTable.pae(19918), db.StringTable.pae(19944), db.StringTable.pae(19952), db.StringTable.pae(19968), db.StringTable.pae(19982), db.StringTable.pae(19992), db.StringTable.pae(20010), db.StringTable.pae(20026)
                });
        }
        /// <summary>
        /// Uses its own lazily built 11-entry ordinal table; any name found there is accepted, and
        /// a null or unknown name is passed to base.CanContain.
        /// </summary>
        public override bool CanContain(string a)
        {
            string str;
            if ((str = a) != null)
            {
                if ((null) == NodeTypeCache.kua)
                {
                    NodeTypeCache.kua = (new Dictionary<string, int>(11, StringComparer.Ordinal)
                    {
                        {db.StringTable.pae(20040), 0},{db.StringTable.pae(20064), 1},{db.StringTable.pae(20080), 2},{db.StringTable.pae(20092), 3},{db.StringTable.pae(20118), 4},{db.StringTable.pae(20126), 5},{db.StringTable.pae(20142), 6},{db.StringTable.pae(20156), 7},{db.StringTable.pae(20166), 8},{db.StringTable.pae(20184), 9},{db.StringTable.pae(20200), 10}
                    });
                }

                int num;
                if (NodeTypeCache.kua.TryGetValue(str, out num))
                {
                    switch (num)
                    {
                        case 0:
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                            {
                                return true;
                            }
                    }
                }
            }

            return base.CanContain(a);
        }


    }
}
namespace Calls
{
    /// <summary>
    /// One branch of a switch: a block of statements tagged as a case, plus the value that selects
    /// it.
    /// </summary>
    public class CaseNode : Model.Block
    {
        public const string Keyword2 = "case";
        /* ids */
        protected Components.DataValue ValueCell = (new Components.DataValue(0));

        /// <summary>
        /// Passes the case tag instead of the block tag, so the base Block carries a distinct name.
        /// </summary>
        public CaseNode() : base(Keyword2)
        {
        }
        /* field list of the Condition */
        private static readonly Data2.AttributeNameTable AttributeNames = (new Data2.AttributeNameTable(new string[] { db.StringTable.pae(20260) }));




        /* properties for the field test of the Condition */
        [System.Runtime.CompilerServices.SpecialName]
        public Components.DataValue CaseValue()
        {
            // Returns the live value object, so changes made through it change this case directly.
            return ValueCell;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string ValueText()
        {
            return ValueCell.ToString();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetValueText(string a)
        {
            // The result of TryAssignString is not passed back, so callers of this method cannot
            // tell whether the text was accepted.
            ValueCell.TryAssignString(a);
        }
        /* properties for the field type of the Condition */
        [System.Runtime.CompilerServices.SpecialName]
        public Components.ValueKind ValueType()
        {
            return ValueCell.GetKind();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetValueType(Components.ValueKind a)
        {
            ValueCell.SetKind(a);
        }


        /// <summary>
        /// Formats a fixed label together with the value's text.
        /// </summary>
        public override string ToString()
        {
            return string.Format((db.StringTable.pae(20226)), db.StringTable.pae(20248), (ValueCell));
        }
        /// <summary>
        /// After base cleanup the value is reset in place, and the same DataValue instance stays in
        /// use.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            ValueCell.Reset();
        }


        /// <summary>
        /// Copies the source's value into this node's own DataValue with CopyFrom, so the field
        /// keeps its instance instead of pointing at the source's.
        /// </summary>
        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            CaseNode item1 = (a as CaseNode);
            if (item1 != null)
            {
                ValueCell.CopyFrom(item1.ValueCell);
            }
            return base.Copy(a);
        }
        public override Data2.ICopyable Clone()
        {
            return (new CaseNode()).Copy(this);
        }


        /// <summary>
        /// Indices start at 0 here: index 0 is the value attribute, and any other index gives an
        /// empty string.
        /// </summary>
        public override string GetAttributeName(int a)
        {
            if (a >= 0 && a < 1)
            {
                return AttributeNames.GetName(a);
            }

            return string.Empty;
        }
        public override int GetAttributeIndex(string a)
        {
            int val2 = AttributeNames.IndexOf(a);
            if (val2 >= 0)
            {
                return val2;
            }
            return -1;
        }
        /// <summary>
        /// Reading and writing of the value both go through DataValue's static helpers, so the
        /// stored form is whatever those helpers define.
        /// </summary>
        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            switch ((CaseNodeAttribute)a)
            {
                case CaseNodeAttribute.Value:
                    {
                        Components.DataValue.ReadValue(b, ValueCell);
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            switch ((CaseNodeAttribute)a)
            {
                case CaseNodeAttribute.Value:
                    {
                        Components.DataValue.WriteValue(b, ValueCell);
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        public override bool IsDefaultAttribute(int a)
        {
            switch ((CaseNodeAttribute)a)
            {
                case CaseNodeAttribute.Value:
                    {
                        // The value counts as default while DataValue.IsEmpty reports it empty.
                        return ((ValueCell.IsEmpty()));
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        public override int GetAttributeCount()
        {
            return (1);
        }

    }

    /// <summary>
    /// Typed collection holding CaseNode items, with a parent link so it can sit under a
    /// SwitchStatement.
    /// </summary>
    public class CaseList : Containers.TypedItemCollection<CaseNode>, Data2.IChildNode
    {
        public const string Keyword = "cases";
        protected Data2.ICopyable ParentNode = (null);

        public CaseList() : base(Keyword)
        {
        }




        /* implementation for the interface Data2.IChildNode */
        public Data2.ICopyable Parent
        {
            get
            {
                return ParentNode;
            }
            set
            {
                ParentNode = (value);
            }
        }




        public override string ToString()
        {
            // Returns a fixed string, whatever the number of cases.
            return (db.StringTable.pae(20288));
        }


        public override Data2.ICopyable Clone()
        {
            return (new CaseList()).Copy(this);
        }
    }

    /// <summary>
    /// Branch statement node with three children in a fixed order: an argument list of selector
    /// expressions, a list of cases and a default block.
    /// </summary>
    public class SwitchStatement : StatementNode
    {
        /* tag names */
        public const string Keyword = "switch";
        /// <summary>
        /// Tag given to Block(string) for the default branch, which sets that block apart from
        /// blocks created with the ordinary tag.
        /// </summary>
        public const string DefaultKeyword = "default";
        /* sub type */
        protected Model.ArgumentList ChildNodes = (null);

        protected CaseList CaseContainer = (null);

        protected Model.Block DefaultBody = (null);

        public SwitchStatement() : base(Keyword)
        {
            // Added as expressions, then cases, then the default block; this constructor is the
            // only place that order is set.
            this.ChildNodes = new Model.ArgumentList();
            this.Add(this.ChildNodes);
            this.CaseContainer = new CaseList();
            this.Add(this.CaseContainer);
            this.DefaultBody = new Model.Block(DefaultKeyword);
            this.Add(this.DefaultBody);
        }
        /* field list of the Statement */
        private static readonly Data2.AttributeNameTable AttributeNames = (new Data2.AttributeNameTable(new string[] { db.StringTable.pae(20392) }));


        /* properties for the field var of the Statement */
        [System.Runtime.CompilerServices.SpecialName]
        public Model.ArgumentList Expressions()
        {
            return ChildNodes;
        }


        [System.Runtime.CompilerServices.SpecialName]
        public CaseList Cases()
        {
            return CaseContainer;
        }
        /* properties for the field block of the Statement */
        [System.Runtime.CompilerServices.SpecialName]
        public Model.Block Body()
        {
            // Returns the default-branch block; the case blocks are reached through Cases.
            return DefaultBody;
        }


        public override string ToString()
        {
            // Shows only the first selector expression, or a placeholder when there is none.
            return string.Format((db.StringTable.pae(20336)), ChildNodes.Count > 0 ? ChildNodes.GetItem(0).ToString() : db.StringTable.pae(20364));
        }
        public override string GetTypeName()
        {
            return (db.StringTable.pae(20376));
        }
        public override void Dispose()
        {
            base.Dispose();
        }


        public override Data2.ICopyable Clone()
        {
            return (new SwitchStatement()).Copy(this);
        }


        /// <summary>
        /// Only index 1 has a name, taken from table position 0; every other index gives an empty
        /// string.
        /// </summary>
        public override string GetAttributeName(int a)
        {
            if (a >= 1 && a < 2)
            {
                return AttributeNames.GetName(a - 1);
            }

            return string.Empty;
        }
        /// <summary>
        /// Maps the single table name to index 1 and anything else to -1.
        /// </summary>
        public override int GetAttributeIndex(string a)
        {
            int val2 = AttributeNames.IndexOf(a);
            if (val2 >= 0)
            {
                return val2 + 1;
            }
            return -1;
        }
        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            switch ((SwitchAttribute)a)
            {
                case SwitchAttribute.Expression:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            switch ((SwitchAttribute)a)
            {
                case SwitchAttribute.Expression:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        public override bool IsDefaultAttribute(int a)
        {
            switch ((SwitchAttribute)a)
            {
                case SwitchAttribute.Expression:
                    {
                        return (true);
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        /// <summary>
        /// Counts two indices, while the name table names only index 1.
        /// </summary>
        public override int GetAttributeCount()
        {
            return (2);
        }

    }
}

namespace Execution
{
    /**
     * @brief 状态上下文
     */
    public class ExecutionContext : Components.IResettable
    {
        /** 栈上下文 */
        private ScriptContext stack = (null);
        /** 本次require的名字字典表 */
        private readonly Dictionary<string, VariableSlot> slots = (new Dictionary<string, VariableSlot>(StringComparer.Ordinal));
        /// <summary>
        /// Stack position of the frame's own value; it is -1 until Initialize and again after
        /// Reset.
        /// </summary>
        private int currentIndex = (-1);
        private Model.Procedure scope = (null);

        /** 是否已经结束当前块 */
        private bool frozen = (false);
        /** 是否已经完成了当前帧 */
        private bool locked = (false);


        /* properties for the field stack of the Context */
        [System.Runtime.CompilerServices.SpecialName]
        public ScriptContext Stack()
        {
            return stack;
        }

        /* properties for the field __dll of the Context */
        [System.Runtime.CompilerServices.SpecialName]
        public int CurrentIndex()
        {
            return currentIndex;
        }

        /* properties for the field __block of the Context */
        [System.Runtime.CompilerServices.SpecialName]
        public bool IsFrozen()
        {
            return frozen;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetFrozen(bool a)
        {
            // Plain flag storage; within this class the flag is changed only here and in Reset,
            // which sets it back to false.
            frozen = a;
        }

        /* properties for the field __frame of the Context */
        [System.Runtime.CompilerServices.SpecialName]
        public bool IsLocked()
        {
            return locked;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetLocked(bool a)
        {
            locked = a;
        }

        /* properties for the field sys of the Context */
        [System.Runtime.CompilerServices.SpecialName]
        public object Value()
        {
            // Reads the value at currentIndex and gives null when none exists there; it needs
            // Initialize to have run, since stack is null before that.
            Components.DataValue item9 = (stack.GetValueAt(currentIndex));
            if (item9 != (null))
            {
                return item9.AsObject();
            }
            return null;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetValue(object a)
        {
            // Does nothing when no value exists at currentIndex.
            Components.DataValue item8 = (stack.GetValueAt(currentIndex));
            if (item8 != (null))
            {
                item8.SetObject(a);
            }
        }

        /* properties for the field namespace of the Context */
        [System.Runtime.CompilerServices.SpecialName]
        public Model.Procedure Scope()
        {
            return scope;
        }

        public Model.ScriptContainer Module
        {
            get
            {
                // With no procedure bound there is no module, so null is returned.
                if (null == scope)
                {
                    return (null);
                }


                return scope.Module;
            }
        }


        /** 初始化一个上下文 */
        public void Initialize(ScriptContext a, Model.Procedure b)
        {
            // Binds the stack and procedure, pushes the frame object, and records its position
            // under a fixed slot name.
            stack = (a);
            scope = (b);

            stack.PushValue().SetObject(a.GetFrameObject());
            // The index is the value count read right after the push, e.g. with 4 values already
            // on the stack the push makes 5 and currentIndex becomes 5.
            currentIndex = (stack.GetValueCount());

            // Dictionary.Add throws when the name is already present, so Initialize must not run
            // twice without ClearVariables or Reset in between.
            slots.Add((db.StringTable.pae(20412)), new VariableSlot(currentIndex, ValueType.Object));
        }
        /** 清理当前上下文环境 */
        public void ClearVariables()
        {
            // Drops all name bindings and the stack and procedure references, but keeps
            // currentIndex and both flags; Reset clears those as well.
            slots.Clear();

            scope = (null);
            stack = (null);
        }
        public void Reset()
        {
            ClearVariables();

            frozen = (false);
            locked = (false);
            currentIndex = (-1);
        }
        /** 查询符号对应的半地址 */
        public int GetSlotIndex(string a)
        {
            VariableSlot item2;
            if (slots.TryGetValue(a, out item2))
            {
                // An unknown name gives -1, which no slot created by this class uses.
                return (item2.Index());
            }
            return -1;
        }
        public ValueType GetSlotType(string a)
        {
            VariableSlot item1;
            if (slots.TryGetValue(a, out item1))
            {
                return (item1.SlotType());
            }
            // An unknown name gives ValueType.Void.
            return (ValueType.Void);
        }
        /** 请求参数 */
        public bool DeclareParameters(Model.Procedure a)
        {
            // Fails, after logging, when fewer arguments are present than declared parameters;
            // extra arguments are allowed and are simply given no name.
            int num = (stack.GetArgumentCount());
            // On the caller's context the frame's own value was pushed above the arguments,
            // inside their scope: it is no argument.
            if (currentIndex > stack.GetFrameBase()) num--;
            int count = (a.GetParameters().Count);
            if (num < (count))
            {
                App.Logging2.LogSinkRegistry.WriteFormatToDefault((db.StringTable.pae(20424)), (a));
                return false;
            }


            // Each argument is converted in place to its parameter's type unless the parameter is
            // Dynamic; at the first failed conversion the method logs and returns false, and the
            // slots added for earlier parameters stay in place.
            for (int i = 0; i < (count); i++)
            {
                var sys = (stack.GetArgument(i));
                var formal = (a.GetParameters().GetItem(i));
                // ValueType is cast numerically to ValueKind, so the two enums must keep matching
                // values for the conversion to target the declared type.
                if (ValueType.Dynamic != formal.GetDataType() && !(sys.TryChangeKind((Components.ValueKind)(formal.GetDataType()))))
                {
                    App.Logging2.LogSinkRegistry.WriteFormatToDefault((db.StringTable.pae(20524)), (formal.GetName()), (a));
                    return false;
                }

                // Argument i sits just above the frame base, e.g. with frame base 10 the first
                // parameter binds to slot 11 and the third to 13; a repeated parameter name makes
                // Add throw.
                slots.Add((formal.GetName()), new VariableSlot(i + stack.GetFrameBase() + 1, formal.GetDataType()));
            }

            return true;
        }
        /// <summary>
        /// Pushes one stack value per local variable and binds each name to the value count after
        /// its push, the same counting Initialize uses, e.g. with 5 values on the stack the first
        /// local gets 6; a repeated name makes Add throw.
        /// </summary>
        public bool DeclareVariables(Model.Procedure a)
        {
            int count = (a.Variables.Count);
            for (int i = 0; i < (count); i++)
            {
                Model.VariableNode variable = (a.Variables.GetItem(i));
                Components.DataValue value = (stack.PushValue());
                // A Dynamic variable keeps whatever kind PushValue gave the new value.
                if (variable.GetDataType() != ValueType.Dynamic)
                {
                    value.SetKind((Components.ValueKind)(variable.GetDataType()));
                }

                slots.Add(variable.GetName(), new VariableSlot(stack.GetValueCount(), variable.GetDataType()));
            }


            return true;
        }
    }

    /** 左半地址和字符串的对应关系,简易的合约 */
    public struct VariableSlot
    {
        /** 需要的符号 */
        private readonly int index;
        /** 对应的类型 */
        private readonly ValueType slotType;

        /// <summary>
        /// Immutable pairing of a stack index and the declared type for one name; the struct's
        /// default value has index 0.
        /// </summary>
        public VariableSlot(int a, ValueType b)
        {
            index = (a);
            slotType = (b);
        }

        /* properties for the field index of the Sys */
        [System.Runtime.CompilerServices.SpecialName]
        public int Index()
        {
            return index;
        }

        /* properties for the field type of the Sys */
        [System.Runtime.CompilerServices.SpecialName]
        public ValueType SlotType()
        {
            return slotType;
        }
    }
}
