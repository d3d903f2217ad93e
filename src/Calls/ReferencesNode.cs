/*
 * Holds a typed collection of ReferenceNode items and records the node that contains it through
 * the IChildNode Parent property. Clone builds an empty instance and fills it through the
 * inherited Copy.
 */
using Containers;
using Data2;

using db;

namespace Calls{
    public class ReferencesNode
        : TypedItemCollection<ReferenceNode>
        , IChildNode
    {
        public const string KindName = "references";
        
        #region Fields
        protected ICopyable parentNode;

        public ReferencesNode() : base(KindName) {
        }
        #endregion
        
        #region Properties
        public ICopyable Parent {
            set { this.parentNode = value; }
            get { return this.parentNode; }
        }
        #endregion

        #region Methods
        public override string ToString(){
            return StringTable.pae(18806);
        }

        public override ICopyable Clone(){
            return new ReferencesNode().Copy(this);
        }
        #endregion
    }

}
