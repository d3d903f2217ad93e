namespace Grids
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Text;
    using System.Reflection;

	using Components;
	using Core2;
	using Geometry;
	using Enumerators;
	using Serialization;
	using GridVertex = Grids.Vertex;
	using GridQuad = Grids.Quad;

    /// <summary>
    /// Background Grid
    /// </summary>
    [DefaultMemberAttribute("Item")]
    public class Grid
	    : IEnumerable, IEnumerable<GridVertex>
       	, IPersistable, ITextParsable
    {
	    /// <summary>
	    /// The points are stored row by row, with length rows * columns and index r * columns + c.
	    /// In a 3 x 4 grid, point (2, 1) is at index 9.
	    /// </summary>
	    protected GridVertex[] cells;

	    protected int rows;
	    protected int columns;

	    public Grid()
	    {
		    this.cells = new GridVertex[0];
	    }

	    public Grid(Grid value)
	    {
		    this.cells = new GridVertex[0];
		    this.CopyFrom(value);
	    }

	    public Grid(int rowCount, int colCount)
	    {
		    this.cells = new GridVertex[0];
		    this.Resize(rowCount, colCount);
	    }

	    public Grid(int colCount, GridVertex[] flatList)
	    {
		    this.cells = new GridVertex[0];
		    this.CopyFrom(colCount, flatList);
	    }

	    /// <summary>
	    /// Gets the index of the last row in the grid.
	    /// </summary>
	    /// <remarks>The row count is subtracted by one, or zero for an empty grid.</remarks>
	    public int GetMaxRow()
	    {
		    // An empty grid and a grid with one row both give 0.
		    return this.rows > 0 ? this.rows - 1 : 0;
	    }

	    /// <summary>
	    /// Gets the index of the last column in the grid.
	    /// </summary>
	    /// <remarks>The column count is subtracted by one, or zero for an empty grid.</remarks>
	    public int GetMaxColumn()
	    {
		    return this.columns > 0 ? this.columns - 1 : 0;
	    }

	    /// <summary>
	    /// Gets the number of cells spanned by the grid points.
	    /// </summary>
	    /// <remarks>The number equals to 
	    /// <see cref="GetMaxRow"/> * <see cref="GetMaxColumn"/>.</remarks>
	    public int GetMaxCellIndex()
	    {
		    // This counts the cells between the points: 3 x 4 points give 2 * 3 = 6 cells.
		    return this.GetMaxColumn() * this.GetMaxRow();
	    }

	    /// <summary>
	    /// Gets the count of the points in the grid.
	    /// </summary>
	    /// <remarks>The number equals to 
	    /// <see cref="GetRows"/> * <see cref="GetColumns"/></remarks>
	    public int GetCount()
	    {
		    return this.rows * this.columns;
	    }

	    /// <summary>
	    /// Gets the number of rows.
	    /// </summary>
	    public int GetRows()
	    {
		    return this.rows;
	    }

	    /// <summary>
	    /// Sets the number of rows.
	    /// </summary>
	    /// <param name="value">The new number of rows.</param>
	    /// <remarks>The points are kept where they fit into the resized grid.</remarks>
	    public void SetRows(int value)
	    {
		    this.Resize(value, this.columns);
	    }

	    /// <summary>
	    /// Gets the number of columns.
	    /// </summary>
	    public int GetColumns()
	    {
		    return this.columns;
	    }

	    /// <summary>
	    /// Sets the number of columns.
	    /// </summary>
	    /// <param name="value">The new number of columns.</param>
	    /// <remarks>The points are kept where they fit into the resized grid.</remarks>
	    public void SetColumns(int value)
	    {
		    this.Resize(this.rows, value);
	    }

	    /// <summary>
	    /// Gets an element from the grid by row and column index.
	    /// </summary>
	    /// <param name="rowIndex">The row index, a value fits in [0, rows).</param>
	    /// <param name="colIndex">The column index, a value fits in [0, columns).</param>
	    public GridVertex GetCell(int rowIndex, int colIndex)
	    {
		    return this.cells[rowIndex * this.columns + colIndex];
	    }

	    /// <summary>
	    /// Puts an element to the grid.
	    /// </summary>
	    /// <param name="rowIndex">The row ordinal, a value fits in [0, rows).</param>
	    /// <param name="colIndex">The column ordinal, a value fits in [0, columns).</param>
	    /// <param name="value">The target value.</param>
	    public void SetCell(int rowIndex, int colIndex, GridVertex value)
	    {
		    this.cells[rowIndex * this.columns + colIndex] = value;
	    }

	    /// <summary>
	    /// Gets an element in flat index.
	    /// </summary>
	    /// <param name="index">The index of the element, an integer.</param>
	    /// <returns>The element found.</returns>
	    public GridVertex GetCellByIndex(int index)
	    {
		    return this.cells[index];
	    }

	    /// <summary>
	    /// Puts an element in flat index.
	    /// </summary>
	    /// <param name="index">The index of the element.</param>
	    /// <param name="value">The value to be inserted.</param>
	    public void SetCellByIndex(int index, GridVertex value)
	    {
		    this.cells[index] = value;
	    }

	    /// <summary>
	    /// Gets the value at the top left corner.
	    /// </summary>
	    /// <returns>The value found. If nonexisted, positive infinity.</returns>
	    public GridVertex GetTopLeft()
	    {
		    if (0 == this.rows || 0 == this.columns)
		    {
			    // Positive infinity is returned when the grid has no points.
			    return GridVertex.PositiveInfinity;
		    }
		    return this.cells[0];
	    }

	    /// <summary>
	    /// Gets the value at the top right corner.
	    /// </summary>
	    /// <returns>The value found. If nonexisted, positive infinity.</returns>
	    public GridVertex GetTopRight()
	    {
		    if (0 == this.rows || 0 == this.columns)
		    {
			    return GridVertex.PositiveInfinity;
		    }
		    // This is the last point of the first row.
		    return this.cells[columns - 1];
	    }

	    /// <summary>
	    /// Gets the value at the bottom right corner.
	    /// </summary>
	    /// <returns>The value found. If nonexisted, positive infinity.</returns>
	    public GridVertex GetBottomRight()
	    {
		    if (0 == this.rows || 0 == this.columns)
		    {
			    return GridVertex.PositiveInfinity;
		    }
		    // This is the last point in the flat array.
		    return this.cells[rows * columns - 1];
	    }

	    /// <summary>
	    /// Gets the value at the bottom left corner.
	    /// </summary>
	    /// <returns>The value found. If nonexisted, positive infinity.</returns>
	    public GridVertex GetBottomLeft()
	    {
		    if (0 == this.rows || 0 == this.columns)
		    {
			    return GridVertex.PositiveInfinity;
		    }
		    return this.cells[(this.rows - 1) * this.columns];
	    }

	    public override string ToString()
	    {
		    return ToString(CultureInfo.InvariantCulture);
	    }

	    public override bool Equals(object obj)
	    {
		    Grid asObj = obj as Grid;
		    // Equality compares the values through the == operator.
		    return asObj != null && asObj == this;
	    }

	    public override int GetHashCode()
	    {
		    // Only the dimensions are hashed; equal grids have equal dimensions, so the hash stays
		    // consistent with Equals.
		    return this.rows.GetHashCode()
			    ^ this.columns.GetHashCode();
	    }

	    /// <summary>
	    /// Convert a grid to lexical character sequences.
	    /// </summary>
	    /// <param name="format">A string to decide how to format.</param>
	    /// <returns></returns>
	    public string ToString(IFormatProvider format)
	    {
		    StringBuilder sb = new StringBuilder(this.GetCount() * 32);
		    // A header with the dimensions comes first, then each point prefixed by ';'.
		    sb.AppendFormat(db.StringTable.Get(46278), this.rows, this.columns, ';');
		    for (int n = this.cells.Length, i = 0; i < n; ++i)
		    {
			    sb.Append(';');
			    sb.Append(this.cells[i].ToString(format));
		    }
		    return sb.ToString();
	    }

	    /// <summary>
	    /// Try to parse a grid from lexical string.
	    /// </summary>
	    /// <param name="text">The target lexical string.</param>
	    /// <param name="format">A formatter.</param>
	    /// <returns></returns>
	    public bool TryParse(string text, IFormatProvider format)
	    {
		    return ParseInto(text, format, this);
	    }

	    /// <summary>
	    /// Convert a grid to an binary-based content.
	    /// </summary>
	    /// <param name="writer">The interface to write data.</param>
	    /// <returns></returns>
	    public bool Serialize(AttributeWriter writer)
	    {
		    return WriteTo(writer, this);
	    }

	    /// <summary>
	    /// Try to parse a grid from a binary-based interface.
	    /// </summary>
	    /// <param name="reader">The interface to read data.</param>
	    /// <returns></returns>
	    public bool Deserialize(AttributeReader reader)
	    {
		    return ReadFrom(reader, this);
	    }

	    public IEnumerator<GridVertex> GetEnumerator()
	    {
		    // Enumeration covers exactly rows * columns points.
		    return new ArrayEnumerator<GridVertex>(cells, 0, this.GetCount());
	    }

	    IEnumerator IEnumerable.GetEnumerator()
	    {
		    return new ArrayEnumerator<GridVertex>(cells, 0, this.GetCount());
	    }

	    /// <summary>
	    /// Duplicate a grid.
	    /// </summary>
	    /// <returns></returns>
	    public Grid Clone()
	    {
		    return new Grid(this);
	    }

	    public GridQuad GetQuad(int rowIndex, int colIndex)
	    {
		    // The last row and the last column start no cell, so GetQuad returns Empty for them.
		    // The corners are given top left, top right, bottom right, bottom left.
		    if ((rowIndex >= this.GetMaxRow()) || (colIndex >= this.GetMaxColumn()))
		    {
			    return GridQuad.Empty;
		    }
		    return new GridQuad(
			    this.cells[rowIndex * this.columns + colIndex],
			    this.cells[rowIndex * this.columns + colIndex + 1],
			    this.cells[(rowIndex + 1) * this.columns + colIndex + 1],
			    this.cells[(rowIndex + 1) * this.columns + colIndex]);
	    }

	    /// <summary>
	    /// Gets a replication of a grid by value comparison.
	    /// </summary>
	    /// <param name="src">The grid to copy data from.</param>
	    /// <remarks>The grid is resized first when the row or column counts differ, and then the values are copied.</remarks>
	    public void CopyFrom(Grid src)
	    {
		    if (src.rows != this.rows
			    || src.columns != this.columns)
		    {
			    this.Resize(src.rows, src.columns);
		    }

		    // After the resize both arrays have the same length, so every source point fits.
		    for (int n = src.cells.Length, i = 0; i < n; ++i)
		    {
			    this.cells[i] = src.cells[i];
		    }
	    }

	    /// <summary>
	    /// Gets a replication of a grid by value comparison.
	    /// </summary>
	    /// <param name="src">The grid to copy data from.</param>
	    /// <remarks>The grid is resized first when the dimensions differ, and then the values are copied.</remarks>
	    public void CopyFrom(GridVertex[,] src)
	    {
		    int m = src.GetLength(0);
		    // With no rows the column count is treated as 0, so a 0 x 5 array gives a 0 x 0 grid.
		    int n = m > 0 ? src.GetLength(1) : 0;
		    if (m != this.rows
			    || n != this.columns)
		    {
			    this.Resize(m, n);
		    }
		    for (int i = 0; i < m; ++i)
		    {
			    for (int j = 0; j < n; ++j)
			    {
				    this.cells[i * this.columns + j] = src[i, j];
			    }
		    }
	    }

	    /// <summary>
	    /// Gets a replication of a grid by value comparison.
	    /// </summary>
	    /// <param name="colCount">The number of columns.</param>
	    /// <param name="flatList">The values row by row.</param>
	    /// <remarks>The grid is resized first when the dimensions differ, and then the values are copied.</remarks>
	    public void CopyFrom(int colCount, GridVertex[] flatList)
	    {
		    // The row count is rounded down: 10 values with 3 columns give 3 rows, and the last
		    // value is ignored. A column count of 0 throws a DivideByZeroException.
		    int i = flatList.Length / colCount;
		    if (i != this.rows || colCount != this.columns)
		    {
			    this.Resize(i, colCount);
		    }
		    for (int n = this.cells.Length, j = 0; j < n; ++j)
		    {
			    this.cells[j] = flatList[j];
		    }
	    }

	    /// <summary>
	    /// Copies values into the grid in flat order.
	    /// </summary>
	    /// <param name="src">The values to copy.</param>
	    /// <remarks>The count of copied values is <c>Math.Min(src.Length, this.cells.Length)</c>.</remarks>
	    public void CopyCells(GridVertex[] src)
	    {
		    for (int min = Math.Min(src.Length, this.cells.Length), n = 0; n < min; ++n)
		    {
			    this.cells[n] = src[n];
		    }
	    }

	    /// <summary>
	    /// Sets the number of rows and columns of the grid.
	    /// </summary>
	    /// <param name="rowCount">Number of rows.</param>
	    /// <param name="colCount">Number of columns.</param>
	    public void Resize(int rowCount, int colCount)
	    {
		    // Unchanged dimensions keep the same array and its values.
		    if (rowCount == this.rows
			    && colCount == this.columns)
		    {
			    return;
		    }

		    GridVertex[] newData = new GridVertex[rowCount * colCount];
		    int minRowCount = Math.Min(this.rows, rowCount);
		    int minColCount = Math.Min(this.columns, colCount);
		    // Only the overlapping block is kept, at the same row and column; new points get
		    // default values. Resizing 2 x 3 to 3 x 2 keeps the top left 2 x 2 block.
		    for(int r = 0; r < minRowCount; ++r)
		    {
			    for(int c = 0; c < minColCount; ++c)
			    {
				    newData[r * colCount + c] = this.cells[r * this.columns + c];
			    }
		    }

		    this.cells = newData;
		    this.rows = rowCount;
		    this.columns = colCount;
	    }

	    /// <summary>
	    /// Spreads the positions of all points evenly across a quad.
	    /// </summary>
	    /// <param name="bb">The quad to spread the points across.</param>
	    public void InterpolateCells(Geometry.Quad bb)
	    {
		    if (this.rows == 0 || this.columns == 0) return;

		    // The steps are fractions of the span: 3 columns give 0.5, which places the points at
		    // 0, 0.5 and 1.
		    float colStep = this.columns > 1 ? 1f / (this.columns - 1) : 0f;
		    float rowStep = this.rows > 1 ? 1f / (this.rows - 1) : 0f;

		    int count = 0;

		    for (int r = 0; r < this.rows; ++r)
		    {
			    Vector22 leftPos = Vector22.Lerp(bb.corner0, bb.corner3, rowStep * r);
			    Vector22 rightPos = Vector22.Lerp(bb.corner1, bb.corner2, rowStep * r);

			    for(int c = 0; c < this.columns; ++c)
			    {
				    // Only positions change; colours are kept.
				    this.cells[count].Position = Vector22.Lerp(leftPos, rightPos, colStep * c);
				    ++count;
			    }
		    }
	    }

	    public Bounds ToMesh()
	    {
		    // The bounds start at the first point rather than the origin, so they do not grow
		    // toward zero.
		    Bounds r = new Bounds((Vector22)this.GetTopLeft(), (Vector22)GetTopLeft());
		    for (int n = this.cells.Length, i = 0; i < n; ++i)
		    {
			    r.Include((Vector22)this.cells[i]);
		    }
		    return r;
	    }

	    /// <summary>
	    /// Clear all elements in the grid.
	    /// </summary>
	    public void Clear()
	    {
		    this.cells = new GridVertex[0];
		    this.columns = 0;
		    this.rows = 0;
	    }

	    /// <summary>
	    /// Copies the grid into a two dimensional array.
	    /// </summary>
	    public GridVertex[,] ToArray2D()
	    {
		    GridVertex[,] data = new GridVertex[this.rows, this.columns];

		    int off = 0;
		    for (int r = 0; r < this.rows; ++r)
		    {
			    for (int c = 0; c < this.columns; ++c, ++off)
			    {
				    data[r, c] = this.cells[off];
			    }
		    }
		    return data;
	    }

	    public GridVertex[] ToArray()
	    {
		    // The result is a new array, so resizing the grid later does not affect it.
		    return (GridVertex[])this.cells.Clone();
	    }

	    /// <summary>
	    /// Try to convert the grid to raw data.
	    /// </summary>
	    /// <returns></returns>
	    /// <remarks>Noticed that in case there is no element, an empty array is returned, not a null reference.</remarks>
	    public Vector22[] ToPoints()
	    {
		    int n = this.GetCount();
		    Vector22[] r = new Vector22[n];
		    for (int i = 0; i < n; ++i)
		    {
			    r[i] = (Vector22)this.cells[i];
		    }
		    return r;
	    }

	    /// <summary>
	    /// Checks whether the vector lies inside any cell of the grid.
	    /// </summary>
	    /// <param name="value">The vector to test with.</param>
	    /// <returns>True when a cell contains the vector.</returns>
	    public bool Contains(Vector22 value)
	    {
		    int ln = this.GetMaxRow();
		    int mn = this.GetMaxColumn();
            // With fewer than two rows or two columns the grid has no cells.
            if (ln == 0 || mn == 0)
            {
                return false;
            }
		    bool r = false;
		    // The search stops at the first cell that contains the point, in row order, so a point
		    // on a shared edge goes to the earlier cell.
		    for (int i = 0; i < ln && !r; ++i)
		    {
			    for (int j = 0; j < mn && !r; ++j)
			    {
				    r = this.GetQuad(i, j).Contains(value);
			    }
		    }
		    return r;
	    }

	    /// <summary>
	    /// Checks whether the vector lies inside any cell of the grid.
	    /// </summary>
	    /// <param name="value">The vector to test with.</param>
	    /// <param name="rowIndex">The row of the cell found, or -1.</param>
	    /// <param name="colIndex">The column of the cell found, or -1.</param>
	    /// <returns>True when a cell contains the vector.</returns>
	    public bool Contains(Vector22 value, out int rowIndex, out int colIndex)
	    {
		    rowIndex = -1;
		    colIndex = -1;
		    int ln = this.GetMaxRow();
		    int mn = this.GetMaxColumn();
            if (ln == 0 || mn == 0)
            {
                return false;
            }
		    bool r = false;
		    for (int i = 0; i < ln && !r; ++i)
		    {
			    for (int j = 0; j < mn && !r; ++j)
			    {
				    r = this.GetQuad(i, j).Contains(value);
				    if (r)
				    {
					    rowIndex = i;
					    colIndex = j;
				    }
			    }
		    }
		    return r;
	    }

	    /// <summary>
	    /// Get the grid index of the point nearest to a vector.
	    /// </summary>
	    /// <param name="value">The vector to test with.</param>
	    /// <param name="rowIndex">The row index, a value fits in [0, rows).</param>
	    /// <param name="colIndex">The column index, a value fits in [0, columns).</param>
	    /// <returns>True when the vector lies inside the grid.</returns>
	    public bool FindNearest(Vector22 value, out int rowIndex, out int colIndex)
	    {
		    rowIndex = -1;
		    colIndex = -1;
            // Outside the grid both indices stay -1 and the result is false.
            if (!this.Contains(value, out var i, out var j))
            {
                return false;
            }

		    rowIndex = i;
		    colIndex = j;

		    float dist1, dist2;
		    Vector22 v1 = value - (Vector22)this.cells[rowIndex * this.columns + colIndex];
		    dist1 = v1.Length();
		    Vector22 v2 = value - (Vector22)this.cells[rowIndex * this.columns + colIndex + 1];
		    dist2 = v2.Length();
		    if (dist1 > dist2)
		    {
			    dist1 = dist2;
			    ++colIndex;
		    }
		    Vector22 v3 = value - (Vector22)this.cells[(rowIndex + 1) * this.columns + colIndex];
		    dist2 = v3.Length();
		    if (dist1 > dist2)
		    {
			    dist1 = dist2;
			    ++rowIndex;
		    }
		    int otherCol = (colIndex == j) ? j + 1 : j;
		    dist2 = (value - (Vector22)this.cells[(i + 1) * this.columns + otherCol]).Length();
		    if (dist1 > dist2)
		    {
			    rowIndex = i + 1;
			    colIndex = otherCol;
		    }

		    return true;
	    }

	    public static bool operator ==(Grid lhs, Grid right)
	    {
		    if (object.ReferenceEquals(lhs, right))
		    {
			    return true;
		    }

		    if (object.ReferenceEquals(lhs, null) || object.ReferenceEquals(right, null))
		    {
			    return false;
		    }

		    if (lhs.rows != right.rows
			    || lhs.columns != right.columns)
		    {
			    return false;
		    }

		    // The dimensions are equal at this point, so both arrays hold the same count.
		    for (int n = lhs.GetCount(), i = 0; i < n; ++i)
		    {
				if (lhs.cells[i] != right.cells[i])
				{
					return false;
				}
		    }

		    return true;
	    }

	    public static bool operator !=(Grid lhs, Grid right)
	    {
		    if (object.ReferenceEquals(lhs, right))
		    {
			    return false;
		    }

		    if (object.ReferenceEquals(lhs, null) || object.ReferenceEquals(right, null))
		    {
			    return true;
		    }

		    if (lhs.rows != right.rows
			    || lhs.columns != right.columns)
		    {
			    return true;
		    }

		    for (int n = lhs.GetCount(), i = 0; i < n; ++i)
		    {
				if (lhs.cells[i] != right.cells[i])
				{
					return true;
				}
		    }

		    return false;
	    }

	    public static bool Lerp(Grid result, Grid previous, Grid next, float k)
	    {
		    // When the dimensions differ, result is left untouched and false is returned.
		    if (previous.rows != next.rows
			    || previous.columns != next.columns)
		    {
			    return false;
		    }

		    // Resize is a no-op when result is already the right size, so result may be one of the
		    // inputs.
		    result.Resize(previous.rows, previous.columns);
		    for (int vertexCount = result.cells.Length, i = 0; i < vertexCount; ++i)
		    {
                result.cells[i].Position = Vector22.Lerp(previous.cells[i].Position, next.cells[i].Position, k);
                result.cells[i].Color = Color2.Lerp(previous.cells[i].Color, next.cells[i].Color, k);
		    }
		    return true;
	    }

	    public static Grid Transform(Grid lhs, Matrix2 rhs, Grid right)
	    {
		    // lhs takes the dimensions of right; only positions are transformed, and the colours
		    // of lhs are kept where the resize preserves them.
		    lhs.Resize(right.rows, right.columns);
		    for (int vertexCount = lhs.cells.Length, i = 0; i < vertexCount; ++i)
		    {
                Vector22.Transform(out lhs.cells[i].Location, rhs, ref right.cells[i].Location);
            }
		    return lhs;
	    }

	    public static bool ParseInto(string s, IFormatProvider provider, Grid result)
	    {
		    if (null == result)
		    {
			    return false;
		    }

		    // The text holds rows and columns, then three words per point: x, y and colour.
		    string[] words = s.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
		    int wordLen = words.Length;
		    if (wordLen < 2)
		    {
			    result.Clear();
			    return false;
		    }
		    if (!int.TryParse(words[0], NumberStyles.Integer, CultureInfo.CurrentCulture, out int r)
			    || !int.TryParse(words[1], NumberStyles.Integer, CultureInfo.CurrentCulture, out int c))
		    {
			    result.Clear();
			    return false;
		    }
		    // Negative sizes, and sizes whose product exceeds int.MaxValue, are rejected.
		    if (!IsValidSize(r, c))
		    {
			    result.Clear();
			    return false;
		    }
		    result.Resize(r, c);

		    int i = 2;
		    // v is reused for every point; each of its fields is overwritten before it is stored.
		    GridVertex v = GridVertex.PositiveInfinity;

		    // Parsing stops when the words run out, so the remaining points keep their defaults
		    // from the resize.
		    for (int n = 0; n < r && i < wordLen; ++n)
		    {
			    for (int m = 0; m < c && i + 2 < wordLen; ++m, i += 3)
			    {
				    if (false == float.TryParse(words[i], NumberStyles.Float, provider, out v.Location.X))
				    {
					    return false;
				    }
				    if (false == float.TryParse(words[i + 1], NumberStyles.Float, provider, out v.Location.Y))
				    {
					    return false;
				    }
				    if (false == Color2.TryParseHex(words[i + 2], provider, out v.Tint))
				    {
					    return false;
				    }
				    result.SetCell(n, m, v);
			    }
		    }
		    return true;
	    }

	    public static Grid Parse(string s, IFormatProvider provider)
	    {
		    string[] words = s.Split(Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
		    int wordLen = words.Length;
		    if (wordLen < 2)
		    {
			    throw new InvalidCastException(string.Format(db.StringTable.Get(46300), s, typeof(Grid)));
		    }
		    int r = Convert.ToInt32(words[0]);
		    int c = Convert.ToInt32(words[1]);
		    if (!IsValidSize(r, c))
		    {
			    throw new InvalidCastException(string.Format(db.StringTable.Get(46300), s, typeof(Grid)));
		    }
		    Grid result = new Grid(r, c);

		    int i = 2;
		    GridVertex v = GridVertex.PositiveInfinity;

		    for (int n = 0; n < r && i < wordLen; ++n)
		    {
			    for (int m = 0; m < c && i + 2 < wordLen; ++m, i += 3)
			    {
                    v.Location.X = float.Parse(words[i], NumberStyles.Float, provider);
					v.Location.Y = float.Parse(words[i + 1], NumberStyles.Float, provider);
					v.Color = Color2.ParseHex(words[i + 2], provider);
					result.SetCell(n, m, v);
			    }
		    }
		    return result;
	    }

	    public static bool WriteTo(AttributeWriter writer, Grid value)
	    {
		    // The stored layout is rows, columns, then the points row by row.
		    writer.Write(value.GetRows());
		    writer.Write(value.GetColumns());
            foreach(GridVertex vtx in value)
            {
                GridVertex.WriteVertex(writer, vtx);
            }
		    return true;
	    }

	    public static bool ReadFrom(AttributeReader reader, Grid result)
	    {
		    // The grid is emptied first, so a failed read leaves it with no points.
		    result.Resize(0, 0);
		    if (false == reader.Read(out int rowCount))
		    {
			    return false;
		    }
		    if (false == reader.Read(out int colCount))
		    {
			    return false;
		    }
		    if (!IsValidSize(rowCount, colCount))
		    {
			    return false;
		    }
		    result.Resize(rowCount, colCount);
		    int n = result.GetCount(); GridVertex v;
		    for (int i = 0; i < n; ++i)
		    {
                GridVertex.ReadVertex(reader, out v);
                result.SetCellByIndex(i, v);
		    }
		    return true;
	    }

	    private static bool IsValidSize(int rowCount, int colCount)
	    {
		    // The product is computed in long so it cannot overflow; 50000 x 50000 is caught
		    // instead of wrapping.
		    return rowCount >= 0 && colCount >= 0
			    && (long)rowCount * colCount <= int.MaxValue;
	    }
    }
}
