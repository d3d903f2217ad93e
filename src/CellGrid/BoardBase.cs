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
	}
}
