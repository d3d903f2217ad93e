/*
 * Keyed collection of DialogNode items, which DialogNode.SetKey checks and updates when a node is
 * renamed; the key is attribute 0, and Parent is a plain stored reference.
 */
using Containers;
using Serialization;
using Serialization2;
using Data2;
using db;

namespace App.DialogTree
{
    public class NodeCollection : NamedItemCollection<string, DialogNode>, IChildNode
    {
        public const string ElementName = "nodes";

        public NodeCollection() : base(ElementName)
        {
        }
        
        protected ICopyable ParentRef;
        
        public ICopyable Parent
        {
            get { return ParentRef; }
            set { ParentRef = value; }
        }

        public override string ToString()
        {
            return StringTable.pae(73204);
        }

        public override int GetKeyIndex()
        {
            return 0;
        }

        public override ICopyable Clone()
        {
            return new NodeCollection().Copy(this);
        }
    }
}
