/*
 * Holds two cells and a reversed flag for one pending swap or hint. Assign sets all three and
 * returns the instance so a pooled object is filled in one call, and Reset clears the cell
 * references before reuse.
 */
namespace CellGrid
{
	public class TilePair : Components.IResettable
	{
		public TilePair() {
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Cell First() {
			return FirstField;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SetFirst(Cell a) {
			FirstField = a;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public Cell Second() {
			return SecondField;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SetSecond(Cell a) {
			SecondField = a;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetIsReversed() {
			return IsReversed;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SetIsReversed(bool a) {
			IsReversed = a;
		}

		public void Reset() {
			FirstField = null;
			SecondField = null;
			IsReversed = false;
		}

		public TilePair Assign(Cell a, Cell b, bool g) {
			FirstField = a;
			SecondField = b;
			IsReversed = g;
			return this;
		}

		protected Cell FirstField;
		protected Cell SecondField;
		protected bool IsReversed;
	}
}
