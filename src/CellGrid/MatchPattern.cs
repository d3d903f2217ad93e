/*
 * Describes one hint pattern over a window of eight cells. Mask flags which cell bits take part,
 * and StartIndex and EndIndex name two bit indices. The static helpers split an index into row
 * (index >> 2) and column (index & 3), which gives two rows of four that fit the byte mask.
 */
namespace CellGrid
{
	public class MatchPattern : Components.IResettable
	{
		public const int RowShift = 4;
		public const int CellShift = 2;

		public MatchPattern() {
		}

		public MatchPattern(byte a, byte b, byte g) {
			Mask = a;
			StartIndex = b;
			EndIndex = g;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public byte GetMask() {
			return Mask;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetMask(byte a) {
			Mask = a;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public byte GetStartIndex() {
			return StartIndex;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetStartIndex(byte a) {
			StartIndex = a;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public byte GetEndIndex() {
			return EndIndex;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetEndIndex(byte a) {
			EndIndex = a;
		}

		/// <summary>
		/// set all member to zero
		/// </summary>
		public void Reset() {
			Mask = 0;
			StartIndex = 0;
			EndIndex = 0;
		}

		/// <summary>
		/// Returns this so a freshly pooled instance can be filled in one chained call.
		/// </summary>
		public MatchPattern Set(byte a, byte b, byte g) {
			Mask = a;
			StartIndex = b;
			EndIndex = g;
			return this;
		}

		public bool HasCell(int a) {
			return Bits.BitOps.TestBit(Mask, a);
		}

		public bool HasCellAt(int a, int b) {
			return Bits.BitOps.TestBit(Mask, PackCell(a, b));
		}

		public static int CellRow(int a) {
			return a >> 2;
		}

		public static int CellColumn(int a) {
			return a & 3;
		}

		/// <summary>
		/// This is the inverse of CellRow and CellColumn: PackCell(1, 2) = 6, and CellRow(6) = 1,
		/// CellColumn(6) = 2. Column values above 3 wrap through &amp; 3.
		/// </summary>
		public static int PackCell(int a, int b) {
			return (a << 2) + (b & 3);
		}

		protected byte Mask;
		protected byte StartIndex;
		protected byte EndIndex;
	}
}
