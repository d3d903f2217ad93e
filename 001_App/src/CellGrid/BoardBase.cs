namespace CellGrid
{
	/// <summary>
	/// The cell layout a field moves on: maps pixels to cells and back, and steps between
	/// neighbouring cells.
	/// </summary>
	public abstract class BoardBase
	{
		public abstract void SetHalfSize(int halfSize);
		public abstract Geometry.Point PixelToCell(Geometry.Point pixel);
		public abstract Geometry.Point CellToPixel(Geometry.Point cell);
		public abstract bool AreNeighbours(Geometry.Point from, Geometry.Point to);
		public abstract int DirectionCount();
		public abstract Geometry.Point Step(Geometry.Point cell, Heading heading, int count);
		public abstract Heading GetDirection(int index);

		public void __n8453debabe9ffab029f9c778(int halfSize) { SetHalfSize(halfSize); }
		public Geometry.Point __n69effeec52e8f678bfbdd5a2(Geometry.Point pixel) { return PixelToCell(pixel); }
		public bool __nac191e16586ecb20e195957e(Geometry.Point from, Geometry.Point to) { return AreNeighbours(from, to); }
		public int __n492a4ea1351e69c5bc5d8c77() { return DirectionCount(); }
		public Geometry.Point __n7b473886e43e3067c49a2989(Geometry.Point cell, Heading heading, int count) { return Step(cell, heading, count); }
		public Heading __n98d4cdb36c60b9f01f71f40c(int index) { return GetDirection(index); }
		public Geometry.Point __nc1d3f604b9654e2b8a71525e(Geometry.Point cell) { return CellToPixel(cell); }
	}
}
