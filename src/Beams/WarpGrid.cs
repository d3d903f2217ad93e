using Geometry;

namespace Beams
{
	/// <summary>
	/// A grid of points spread over a quad; each four neighbouring points make one cell quad, so
	/// moving an inner point warps the four cells around it.
	/// </summary>
	public class WarpGrid
	{
		protected Vector22[] points = new Vector22[0];
		protected int rows;
		protected int columns;

		public void Resize(int rowCount, int columnCount)
		{
			rows = rowCount;
			columns = columnCount;
			points = new Vector22[rowCount * columnCount];
		}

		/// <summary>
		/// Spreads the points evenly over the quad: row 0 runs along the edge from corner 0 to 1,
		/// the last row along the edge from corner 3 to 2.
		/// </summary>
		public void Fit(Quad quad)
		{
			for (int y = 0; y < rows; y++)
			{
				float v = rows > 1 ? y / (float)(rows - 1) : 0f;
				Vector22 left = quad.GetCornerAt(0) + (quad.GetCornerAt(3) - quad.GetCornerAt(0)) * v;
				Vector22 right = quad.GetCornerAt(1) + (quad.GetCornerAt(2) - quad.GetCornerAt(1)) * v;
				for (int x = 0; x < columns; x++)
				{
					float u = columns > 1 ? x / (float)(columns - 1) : 0f;
					points[y * columns + x] = left + (right - left) * u;
				}
			}
		}

		public Vector22 GetPoint(int row, int column)
		{
			return points[row * columns + column];
		}

		public void SetPoint(int row, int column, Vector22 value)
		{
			points[row * columns + column] = value;
		}

		/// <summary>
		/// The cell whose top-left point is (row, column), with the corners in Quad's order.
		/// </summary>
		public Quad GetCellQuad(int row, int column)
		{
			return new Quad(GetPoint(row, column), GetPoint(row, column + 1), GetPoint(row + 1, column + 1), GetPoint(row + 1, column));
		}
	}
}
