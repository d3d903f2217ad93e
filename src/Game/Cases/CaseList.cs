/*
 * Holds case requirements as a cloneable child collection and matches an offered item against
 * them.
 */
using Data2;

namespace Game.Cases
{
    public class CaseList : Containers.TypedItemCollection<CaseRequirement>, IChildNode
    {
        public const string CasesElementName = "cases";//TAG

        public CaseList() : base(CasesElementName)
        {
        }

        private ICopyable parent;

        ICopyable IChildNode.Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public override ICopyable Clone()
        {
            return new CaseList().Copy(this);
        }

        public CaseRequirement FindCase(uint itemId, uint itemCount)
        {
            // Returns the first case with the same item id that needs no more than itemCount, or
            // null; for example, a need of 3 with 5 held matches.
            return (this.Items.Find(theCase => itemId == theCase.GetItemId() && !(itemCount < theCase.GetItemCount())));
        }
    }
}
