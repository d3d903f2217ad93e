/*
 * Models a named procedure made of a parameter collection, a local variable collection and a code
 * block, kept as a keyed entry in a KeyedList. The key is also the only serialized attribute,
 * name, at index 0. Renaming goes through SetKey, which puts the entry back at its old position in
 * the container. Module finds the owning script container, either as the parent list itself or
 * through a FolderNode parent.
 */
namespace Model
{
    using System;
    using System.Text;

    using Serialization;
    using Geometry;
    using Containers;
    using Links;
    using Components2;
    using Data2;
    using Signals;
    using Execution;
    using Elements;

    using App.Drawing;

    public class Procedure : EntityGroup, ICopyable, IKeyed<string>, IAttributed, IChildNode, IDisposable
    {
        public const string ProcedureName = "procedure";

        public const string ParametersName = "parameters";

        protected KeyedList<string, IKeyed<string>> Container;

        protected string KeyValue;
        protected VariableCollection Parameters;
        protected VariableCollection VariableList;

        protected Block Code;
        private static readonly AttributeNameTable AttributeIndexer = new AttributeNameTable(new string[] { "name" });

        /// <summary>
        /// The three children are created and added in this order: parameters, variables, code.
        /// </summary>
        public Procedure() : base(ProcedureName)
        {
            Parameters = new VariableCollection(ParametersName);
            VariableList = new VariableCollection();
            Code = new Block();
            Add(Parameters);
            Add(VariableList);
            Add(Code);
        }

        Data2.ICopyable IChildNode.Parent
        {
            get { return Container; }
            // A parent that is not a KeyedList of string-keyed items is stored as null.
            set { Container = value as KeyedList<string, IKeyed<string>>; }
        }

        string IKeyed<string>.Key
        {
            get { return KeyValue; }
            set { SetKey(value); }
        }

        int IKeyed<string>.KeyIndex
        {
            get { return 0; }
        }

        public bool HasKey()
        {
            return !string.IsNullOrEmpty(KeyValue);
        }

        public string GetKey()
        {
            return KeyValue;
        }

        public void SetKey(string a)
        {
            // Inside a container the rename happens only if the new key is unused and valid;
            // otherwise the call is ignored and the old key stays. Example: in [a, run, b],
            // renaming run to go removes run and inserts go at index 1, so the order is kept.
            if (KeyValue != a)
            {
                if (Container != null)
                {
                    if (!Container.ContainsKey(a) && Container.IsValidKey(a))
                    {
                        var z1 = Container;
                        // The index is taken before RemoveKey so that Insert puts the entry back
                        // at its old position.
                        int b1 = Container.IndexOf(this);

                        z1.RemoveKey(KeyValue);

                        KeyValue = a;

                        z1.Insert(b1, this);
                    }
                }
                else
                {
                    KeyValue = a;
                }
            }
        }

        public VariableCollection GetParameters()
        {
            return Parameters;
        }

        public VariableCollection Variables
        {
            get { return VariableList; }
        }

        public Block GetCode()
        {
            return Code;
        }

        public ScriptContainer Module
        {
            get
            {
                ScriptContainer z1 = Container as ScriptContainer;
                if (z1 != null)
                {
                    return z1;
                }
                else
                {
                    // With a FolderNode parent the folder's module is returned; any other parent,
                    // or none, gives null.
                    FolderNode z2 = Container as FolderNode;
                    if (z2 != null)
                    {
                        return z2.Module;
                    }

                    return null;
                }
            }
        }

        public KeyedList<string, IKeyed<string>> GetContainer()
        {
            return Container;
        }

        public override string ToString()
        {
            var z1 = new StringBuilder(128);

            bool d1 = false;

            // Builds the key, a colon, the comma-separated parameters and a semicolon. Example:
            // key run with parameters x and y gives "run :x, y;", each parameter rendered by its
            // own ToString.
            z1.AppendFormat("{0} :", this.KeyValue);

            foreach (VariableNode i in Parameters)
            {
                if (d1) z1.Append(", ");

                z1.Append(i.ToString());
                d1 = true;
            }

            z1.Append(";");

            return z1.ToString();
        }

        public override string GetTypeName()
        {
            return "pd";
        }

        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            // asignation section

            Procedure z1 = a as Procedure;
            if (z1 != null)
            {
                // The key is copied only when this procedure is in no container, so a copy inside
                // a list cannot take a key already in use there; otherwise the key stays as it is.
                if (this.Container == null)
                {
                    this.KeyValue = z1.KeyValue;
                }
            }

            // inheritance section
            return base.Copy(a);
        }

        public override Data2.ICopyable Clone()
        {
            var a = new Procedure();
            return a.Copy(this);
        }

        public override string GetAttributeName(int a)
        {
            // Only index 0 (name) exists. Unknown indices and names give empty, -1 or false and
            // are not passed to the base.
            if (a >= 0 && a < 0 + 1)
            {
                return Procedure.AttributeIndexer.GetName(a);
            }

            return string.Empty;
        }

        public override int GetAttributeIndex(string a)
        {
            int z1 = Procedure.AttributeIndexer.IndexOf(a);
            if (z1 >= 0)
            {
                return z1;
            }

            return -1;
        }

        public override bool SetAttribute(int a, AttributeReader b)
        {
            ProcedureAttribute z1 = (ProcedureAttribute)a;

            switch (z1)
            {
                case ProcedureAttribute.NameAttributeIndex:
                    // The name is set through SetKey, so inside a container a duplicate or invalid
                    // name is ignored.
                    this.SetKey(ReaderExtensions.ReadString(b));
                    return true;
            }

            return false;
        }

        public override bool GetAttribute(int a, AttributeWriter b)
        {
            ProcedureAttribute z1 = (ProcedureAttribute)a;

            switch (z1)
            {
                case ProcedureAttribute.NameAttributeIndex:
                    b.Write(this.KeyValue);
                    return true;
            }

            return false;
        }

        public override bool IsDefaultAttribute(int a)
        {
            ProcedureAttribute z1 = (ProcedureAttribute)a;

            switch (z1)
            {
                case ProcedureAttribute.NameAttributeIndex:
                    return string.IsNullOrEmpty(this.KeyValue);
            }

            return false;
        }

        public override int GetAttributeCount()
        {
            return 0 + 1;
        }

        public VariableNode GetParameter(int a)
        {
            // Out-of-range indices, negative ones included, return null rather than throwing.
            if (a < 0 || a >= this.Parameters.Count)
            {
                return null;
            }

            return this.Parameters.GetItem(a);
        }
    }
}
