/*
 * Keeps a hexagon's side and height in step and derives three offsets from them. Either setter
 * computes the other dimension through sqrt(3)/2 (or its inverse), rounded to nearest, then
 * rebuilds HalfOffset, DoubleOffset and MidOffset in that order, because DoubleOffset and
 * MidOffset read HalfOffset's new X.
 */
namespace CellGrid
{
	public class HexLayout
	{
		[System.Runtime.CompilerServices.SpecialName]
		public int GetSide() {
			return Side;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SetSide(int a) {
			Side = a;
			// Example: Side 20 gives Height (int)(17.32 + 0.5) = 17, HalfOffset (10, 17),
			// DoubleOffset (40, 34), MidOffset (30, 34).
			Height = (int)(Side * 0.8660254037844386 + 0.5);
			HalfOffset.SetX(Side >> 1);
			HalfOffset.SetY(Height);
			DoubleOffset.SetX(Side + (HalfOffset.GetX() << 1));
			DoubleOffset.SetY(Height << 1);
			MidOffset.SetX(Side + HalfOffset.GetX());
			MidOffset.SetY(DoubleOffset.GetY());
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int GetHeight() {
			return Height;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SetHeight(int a) {
			Height = a;
			// Rounding means a round trip need not return the start value: Side 19 gives Height
			// 16, and SetHeight(16) gives Side 18.
			Side = (int)(Height * 1.1547005383792515 + 0.5);
			HalfOffset.SetX(Side >> 1);
			HalfOffset.SetY(GetHeight());
			DoubleOffset.SetX(Side + (HalfOffset.GetX() << 1));
			DoubleOffset.SetY(GetHeight() << 1);
			MidOffset.SetX(Side + HalfOffset.GetX());
			MidOffset.SetY(DoubleOffset.GetY());
		}
		[System.Runtime.CompilerServices.SpecialName]
		public Geometry.Size GetHalfOffset() {
			return HalfOffset;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public Geometry.Size GetDoubleOffset() {
			return DoubleOffset;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public Geometry.Size GetMidOffset() {
			return MidOffset;
		}

		/// <summary>
		/// All three offsets stay Zero until SetSide or SetHeight runs.
		/// </summary>
		public HexLayout() {
			HalfOffset = Geometry.Size.Zero;
			DoubleOffset = Geometry.Size.Zero;
			MidOffset = Geometry.Size.Zero;
		}

		protected int Side;
		protected int Height;
		protected Geometry.Size HalfOffset;
		protected Geometry.Size DoubleOffset;
		protected Geometry.Size MidOffset;
	}
}
