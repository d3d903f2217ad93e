/*
 * Stores a rows-by-columns grid of vertex objects in one row-major array, where vertex (r, c) sits
 * at index r * columns + c, and exposes it both as a geometric mesh and as a serializable node
 * container. Resize is the one place that reallocates the array: it keeps overlapping vertices and
 * creates new ones. The copy, interpolation and transform methods resize first and then write into
 * the existing vertex objects. Cells are the quads between neighbouring rows and columns, and the
 * lookup methods scan them in row-major order, while itemCount tracks the slots filled through
 * Allocate and Add.
 */
using Data2;
using Enumerators;
using Geometry;
using Serialization;

namespace App.Geometry
{
	[System.Reflection.DefaultMemberAttribute("Item")]
	public class VertexGrid<TVertex> : NodeContainer
		where TVertex : Vector2Value, new()
	{
		public const string GridTypeName = "grid";
		protected TVertex[] vertices;
		protected int rows;
		protected int columns;
		protected int itemCount;
		static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[] { "RowCount", "ColumnCount" });
		public VertexGrid()
		{
			// Every constructor starts with an empty array, so Resize and CopyFrom begin from a
			// zero-sized grid.
			this.vertices = new TVertex[0];
		}

		public VertexGrid(VertexGrid<TVertex> theGrid)
		{
			this.vertices = new TVertex[0];
			this.CopyFrom(theGrid);
		}

		public VertexGrid(int row, int column)
		{
			this.vertices = new TVertex[0];
			this.Resize(row, column);
		}

		public VertexGrid(int row, Vector2Value[] garray)
		{
			this.vertices = new TVertex[0];
			this.CopyFrom(row, garray);
		}

		public override int Count
		{
			get
			{
				// Reports the fill counter, not rows * columns, so after Clear it is 0 while
				// VertexCount is unchanged.
				return this.itemCount;
			}
		}

		public int LastRowIndex()
		{
			// Returns 0, not -1, for an empty grid, so empty and single-row grids give the same
			// value.
			if (rows <= 0)
				return 0;
			return rows - 1;
		}

		public int LastColumnIndex()
		{
			if (columns <= 0)
				return 0;
			return columns - 1;
		}

		public int CellCount()
		{
			// Cells lie between neighbouring vertices: a 3-row by 4-column grid has (4 - 1) * (3 -
			// 1) = 6 cells, and a single row or column has none.
			return LastColumnIndex() * LastRowIndex();
		}

		public int VertexCount()
		{
			return rows * columns;
		}

		public int RowCount()
		{
			return rows;
		}

		public void SetRowCount(int value)
		{
			this.Resize(value, columns);
		}

		public int ColumnCount()
		{
			return columns;
		}

		public void SetColumnCount(int value)
		{
			this.Resize(rows, value);
		}

		public TVertex GetVertex(int row, int column)
		{
			return vertices[row * columns + column];
		}

		public void SetVertex(int row, int column, TVertex value)
		{
			((TypedObject)vertices[row * columns + column]).Copy(value);
		}

		public TVertex GetVertex(int index)
		{
			return vertices[index];
		}

		public void SetVertex(int index, TVertex value)
		{
			((TypedObject)vertices[index]).Copy(value);
		}

		public TVertex FirstVertex()
		{
			// An empty grid gives default(TVertex), which is null.
			if (rows == 0 || columns == 0)
				return default(TVertex);
			return vertices[0];
		}

		public TVertex TopRightVertex()
		{
			if (rows == 0 || columns == 0)
				return default(TVertex);
			return vertices[columns - 1];
		}

		public TVertex LastVertex()
		{
			if (rows == 0 || columns == 0)
				return default(TVertex);
			return vertices[rows * columns - 1];
		}

		public TVertex BottomLeftVertex()
		{
			if (rows == 0 || columns == 0)
				return default(TVertex);
			// This returns index (rows-1)*columns, the start of the bottom row.
			return vertices[(rows - 1) * columns];
		}

		public override string ToString()
		{
			return "grid";
		}

		public override bool Equals(object obj)
		{
			VertexGrid<TVertex> v = obj as VertexGrid<TVertex>;
			if (v == null)
				return false;
			return (v == this);
		}

		public override int GetHashCode()
		{
			// Hashes only the dimensions; grids equal under == share dimensions, so equal grids
			// share a hash.
			return rows.GetHashCode() ^ columns.GetHashCode();
		}

		public override string GetTypeName()
		{
			return "grid";
		}

		public override void Dispose()
		{
			base.Dispose();
			// After this the grid has no array, so members that read vertices.Length, such as
			// Allocate, Add and ToPointArray, throw NullReferenceException.
			vertices = null;
			itemCount = 0;
			rows = 0;
			columns = 0;
		}

		public override ICopyable Copy(ICopyable obj)
		{
			VertexGrid<TVertex> v = obj as VertexGrid<TVertex>;
			// Dimensions are matched before base.Copy runs; a source that is not a
			// VertexGrid<TVertex> skips the resize.
			if (v != null)
				this.Resize(v.rows, v.columns);
			return base.Copy(obj);
		}

		public override ICopyable Clone()
		{
			// CopyFrom resizes the new grid and copies each vertex into its own instances.
			return new VertexGrid<TVertex>().CopyFrom(this);
		}

		public override ICopyable Allocate(string nodeName)
		{
			// Hands out the preallocated vertex in the next free slot, or null once itemCount
			// reaches the array length. Because Resize sets itemCount to rows * columns, Clear
			// must reset it before this returns anything.
			if (nodeName == "RowItem" || nodeName == string.Empty)
			{
				TVertex v;
				if (itemCount >= vertices.Length)
				{
					v = null;
				}
				else
				{
					v = vertices[itemCount];
				}
				return v;
			}
			return null;
		}

		public override bool Add(ICopyable item)
		{
			// Stores the item itself in the slot, replacing the preallocated vertex there; null,
			// non-TVertex items and a full array are refused.
			TVertex v = item as TVertex;
			if ((Vector2Value)v == null || itemCount >= vertices.Length)
				return false;
			vertices[itemCount++] = v;
			return base.Add(item);
		}

		public override string[] GetItemTypeNames()
		{
			return new string[] { "RowItem" };
		}

		public override bool CanContain(string typeName)
		{
			return typeName == "RowItem";
		}

		public override void Clear()
		{
			// Only resets the fill counter; the vertices and dimensions stay as they are.
			itemCount = 0;
		}

		public override System.Collections.IEnumerator GetEnumerator()
		{
			// Enumerates rows * columns entries, which is the whole array because Resize sizes it
			// to that product.
			return new ArrayEnumerator<TVertex>(vertices, 0, this.VertexCount());
		}

		public override int GetAttributeIndex(string attributeName)
		{
			int index;
			index = VertexGrid<TVertex>.AttributeNames.IndexOf(attributeName);
			if (index >= 0)
			{
				return index;
			}
			return base.GetAttributeIndex(attributeName);
		}

		public override string GetAttributeName(int attributeIndex)
		{
			if (attributeIndex >= 0 && attributeIndex < 2)
			{
				return VertexGrid<TVertex>.AttributeNames.GetName(attributeIndex);
			}
			return base.GetAttributeName(attributeIndex);
		}

		public override int GetAttributeCount()
		{
			return 2;
		}

		public override bool SetAttribute(int attributeIndex, AttributeReader attributeValue)
		{
			VertexGridAttribute enum1 = (VertexGridAttribute)attributeIndex;
			switch (enum1)
			{
				case VertexGridAttribute.RowCount: 
				{
					// Each count is applied through its own Resize, so reading rows and then
					// columns passes through an intermediate shape, keeping vertices wherever the
					// shapes overlap.
					this.SetRowCount(ReaderExtensions.ReadInt32(attributeValue));
					return true;
				}
				
				case VertexGridAttribute.ColumnCount: 
				{
					this.SetColumnCount(ReaderExtensions.ReadInt32(attributeValue));
					return true;
				}
			}
			return base.SetAttribute(attributeIndex, attributeValue);
		}

		public override bool GetAttribute(int attributeIndex, AttributeWriter attributeValue)
		{
			VertexGridAttribute enum1 = (VertexGridAttribute)attributeIndex;
			switch (enum1)
			{
				case VertexGridAttribute.RowCount: 
				{
					attributeValue.Write(rows);
					return true;
				}
				
				case VertexGridAttribute.ColumnCount: 
				{
					attributeValue.Write(columns);
					return true;
				}
			}
			return base.GetAttribute(attributeIndex, attributeValue);
		}

		public override bool IsDefaultAttribute(int attributeIndex)
		{
			VertexGridAttribute enum1 = (VertexGridAttribute)attributeIndex;
			switch (enum1)
			{
				case VertexGridAttribute.RowCount: 
				{
					return rows == 0;
				}
				
				case VertexGridAttribute.ColumnCount: 
				{
					return columns == 0;
				}
			}
			return base.IsDefaultAttribute(attributeIndex);
		}

		public TVertex GetCellCorner(int row, int column, int area)
		{
			// The bound is the last index, so only cells with a vertex to the right and below
			// pass; a row or column that is too large, or an unknown area, gives null.
			if (row >= this.LastRowIndex() || column >= this.LastColumnIndex())
				return default(TVertex);
			// Areas go round the cell in index order: 0 is (row, column), 1 is (row, column + 1),
			// 2 is (row + 1, column + 1) and 3 is (row + 1, column). With 3 columns, cell (1, 0)
			// area 2 reads index 2 * 3 + 1 = 7.
			switch (area)
			{
				case 0:
				{
					return vertices[row * columns + column];
				}
				
				case 1:
				{
					return vertices[row * columns + column + 1];
				}
				
				case 2:
				{
					return vertices[(row + 1) * columns + column + 1];
				}
				
				case 3:
				{
					return vertices[(row + 1) * columns + column];
				}
			}
			return default(TVertex);
		}

		public bool TryGetCell(int row, int column, out Quad outrect)
		{
			outrect = Quad.Empty;
			if (row >= this.LastRowIndex() || column >= this.LastColumnIndex())
				return false;
			// The quad corners follow the same order as GetCellCorner areas 0 to 3.
			outrect.Assign((Vector22)(Vector2Value)vertices[row * columns + column], (Vector22)(Vector2Value)vertices[row * columns + column + 1], (Vector22)(Vector2Value)vertices[(row + 1) * columns + column + 1], (Vector22)(Vector2Value)vertices[(row + 1) * columns + column]);
			return true;
		}

		public VertexGrid<TVertex> CopyFrom(VertexGrid<TVertex> theGrid)
		{
			// Resizes only when the shape differs, then copies each source vertex into this grid's
			// own instance at the same index.
			if (theGrid.rows != rows || theGrid.columns != columns)
				this.Resize(theGrid.rows, theGrid.columns);
			int count = this.vertices.Length;
			for (int i = 0; i < count; i = i + 1)
			{
				((TypedObject)vertices[i]).Copy(theGrid.vertices[i]);
			}
			return this;
		}

		public void CopyFrom(Vector2Value[,] agrid)
		{
			int column;
			// Dimension 0 is rows and dimension 1 is columns, and an array with no rows counts as
			// 0 by 0; the local named row holds the column count.
			int vcount = agrid.GetLength(0);
			if (vcount <= 0)
				column = 0;
			else
				column = agrid.GetLength(1);
			int row = column;
			if (vcount != rows || row != columns)
				this.Resize(vcount, row);
			int i = 0;
			for (; i < vcount; i = i + 1)
			{
				int j = 0;
				for (; j < row; j = j + 1)
				{
					vertices[i * columns + j].Copy(agrid[i, j]);
				}
			}
		}

		public void CopyFrom(int row, Vector2Value[] garray)
		{
			// The parameter gives the number of columns: 12 items with row = 4 make a 3-row by
			// 4-column grid. Zero throws DivideByZeroException, and items past rows * columns are
			// ignored.
			int c = garray.Length / row;
			if (c != rows || row != columns)
				this.Resize(c, row);
			int count = vertices.Length;
			for (int i = 0; i < count; i = i + 1)
			{
				((TypedObject)vertices[i]).Copy(garray[i]);
			}
		}

		public void CopyVerticesFrom(Vector2Value[] garray)
		{
			int length = System.Math.Min(garray.Length, this.vertices.Length);
			for (int i = 0; i < length; i = i + 1)
			{
				((TypedObject)vertices[i]).Copy(garray[i]);
			}
		}

		public void Resize(int line, int col)
		{
			// The same shape returns early, leaving the vertices and itemCount untouched.
			if (line == rows && col == columns)
				return;
			TVertex[] newArray;
			newArray = new TVertex[line * col];
			// Overlapping rows and columns keep their vertex objects at new indices: going from 2
			// x 2 to 2 x 3 moves vertex (1, 1) from index 3 to index 4.
			int theRowNum = System.Math.Min(rows, line);
			int theColumnNum = System.Math.Min(columns, col);
			for (int i = 0; i < theRowNum; i = i + 1)
			{
				for (int j = 0; j < theColumnNum; j = j + 1)
				{
					newArray[i * col + j] = vertices[i * columns + j];
				}
			}
			// The three blocks create vertices for the new columns of kept rows, the kept columns
			// of new rows, and the corner of new rows by new columns. Together they fill every
			// slot not copied above, including growth from an empty grid.
			if (col > columns && theRowNum > 0)
			{
				for (int i = 0; i < theRowNum; i = i + 1)
				{
					for (int j = columns; j < col; j = j + 1)
					{
						newArray[i * col + j] = System.Activator.CreateInstance<TVertex>();
					}
				}
			}
			if (line > rows && theColumnNum > 0)
			{
				for (int i = rows; i < line; i = i + 1)
				{
					for (int j = 0; j < theColumnNum; j = j + 1)
					{
						newArray[i * col + j] = System.Activator.CreateInstance<TVertex>();
					}
				}
			}
			if (line > rows && col > columns)
			{
				for (int i = rows; i < line; i = i + 1)
				{
					for (int j = columns; j < col; j = j + 1)
					{
						newArray[i * col + j] = System.Activator.CreateInstance<TVertex>();
					}
				}
			}
			this.vertices = newArray;
			this.rows = line;
			this.columns = col;
			// Every slot now holds a vertex, so the fill counter is set to full.
			this.itemCount = line * col;
		}

		public void FillFromQuad(Quad rect)
		{
			if (rows == 0 || columns == 0)
				return;
			// A single row or column uses a zero step, so its samples sit at the start. For 3
			// columns, the step is 0.5, putting the samples at 0, 0.5 and 1.
			float cStep = this.columns > 1 ? 1.0f / (float)(this.columns - 1) : 0.0f;
			float rStep = this.rows > 1 ? 1.0f / (float)(this.rows - 1) : 0.0f;
			int n = 0;
			for (int i = 0; i < this.rows; i++)
			{
				Vector22 tl;
				// Each row interpolates the left edge from corner0 to corner3 and the right edge
				// from corner1 to corner2, then spreads that row's vertices between the two
				// points; only Coordinates are written.
				Vector22.Lerp(out tl, ref rect.corner0, ref rect.corner3, rStep * i);
				Vector22 tr;
				Vector22.Lerp(out tr, ref rect.corner1, ref rect.corner2, rStep * i);
				for (int j = 0; j < this.columns; ++j)
				{
					this.vertices[n].Coordinates = Vector22.Lerp(tl, tr, cStep * j);
					++n;
				}
			}
		}

		public Bounds GetBorderPolyline()
		{
			if (this.vertices == null || this.vertices.Length == 0)
				return Bounds.Empty;
			// Builds the bounding box of the first and last rows and columns, starting from the
			// first vertex; inner vertices are not visited.
			Bounds box = new Bounds((Vector22)(Vector2Value)this.FirstVertex(), (Vector22)(Vector2Value)this.FirstVertex());
			// Index where the last row starts; for 3 rows of 4 columns it is 8.
			int low = (this.rows - 1) * this.columns;
			for (int i = 0; i < this.columns; ++i)
			{
				box.Include((Vector22)(Vector2Value)this.vertices[i]);
				box.Include((Vector22)(Vector2Value)this.vertices[i + low]);
			}
			for (int i = 0; i < this.rows; ++i)
			{
				int r = i * this.columns;
				box.Include((Vector22)(Vector2Value)this.vertices[r]);
				box.Include((Vector22)(Vector2Value)this.vertices[r + this.columns - 1]);
			}
			return box;
		}

		public Vector22[,] ToArray2D()
		{
			Vector22[,] arr = new Vector22[this.rows, this.columns];
			int n = 0;
			for (int i = 0; i < this.rows; ++i)
			{
				for (int j = 0; j < this.columns; ++j)
				{
					arr[i, j] = (Vector22)(Vector2Value)this.vertices[n];
					++n;
				}
			}
			return arr;
		}

		public Vector22[] ToPointArray()
		{
			Vector22[] points = new Vector22[this.vertices.Length];
			for (int i = 0; i < points.Length; ++i)
			{
				points[i] = (Vector22)(Vector2Value)this.vertices[i];
			}
			return points;
		}

		public bool ContainsPoint(Vector22 thePoint)
		{
			int rowCount = this.LastRowIndex();
			int columnCount = this.LastColumnIndex();
			if (rowCount == 0 || columnCount == 0)
				return false;
			Quad rect = Quad.Empty;
			for (int i = 0; i < rowCount; ++i)
			{
				for (int j = 0; j < columnCount; ++j)
				{
					if (this.TryGetCell(i, j, out rect) && rect.Contains(thePoint))
					{
						return true;
					}
				}
			}
			return false;
		}

		public bool TryFindCell(Vector22 thePoint, out int theRow, out int theColumn)
		{
			// Outputs stay -1 when no cell contains the point; otherwise the first containing cell
			// in row-major order is returned.
			theRow = -1;
			theColumn = -1;
			int rowCount = this.LastRowIndex();
			int columnCount = this.LastColumnIndex();
			if (rowCount == 0 || columnCount == 0)
				return false;
			Quad rect = Quad.Empty;
			for (int i = 0; i < rowCount; ++i)
			{
				for (int j = 0; j < columnCount; ++j)
				{
					if (this.TryGetCell(i, j, out rect) && rect.Contains(thePoint))
					{
						theRow = i;
						theColumn = j;
						return true;
					}
				}
			}
			return false;
		}

		public bool TryFindNearestCorner(Vector22 thePoint, out int theRow, out int theColumn)
		{
			theRow = -1;
			theColumn = -1;
			int row;
			int column;
			// Only a point inside some cell gets an answer, and the search is limited to that
			// cell's four corners.
			if (!this.TryFindCell(thePoint, out row, out column))
				return false;
			theRow = row;
			theColumn = column;
			float min, diff;
			Vector22 v2 = thePoint - (Vector22)(Vector2Value)this.vertices[row * columns + column];
			min = v2.LengthSquared();
			Vector22 v3 = thePoint - (Vector22)(Vector2Value)this.vertices[row * columns + column + 1];
			diff = v3.LengthSquared();
			// Corners are tried in the order (r, c), (r, c + 1), (r + 1, c), (r + 1, c + 1), and a
			// later corner wins only when strictly nearer, so ties keep the earlier one. Squared
			// lengths rank the corners the same way distances do, without a square root.
			if (min > diff)
			{
				min = diff;
				theColumn = column + 1;
			}
			Vector22 v4 = thePoint - (Vector22)(Vector2Value)this.vertices[(row + 1) * columns + column];
			diff = v4.LengthSquared();
			if (min > diff)
			{
				min = diff;
				theRow = row + 1;
				theColumn = column;
			}
			diff = (thePoint - (Vector22)(Vector2Value)this.vertices[(row + 1) * columns + column + 1]).LengthSquared();
			if (min > diff)
			{
				theRow = row + 1;
				theColumn = column + 1;
			}
			return true;
		}

		public bool ForEachWithin(Vector22 centre, float radius, System.Action<TVertex> theAction)
		{
			if (theAction == null || this.vertices == null || this.vertices.Length == 0)
				return false;
			// Compares squared distances, so a vertex exactly radius away is included: with radius
			// 2, a vertex at distance 2 gives 4 <= 4. A negative radius squares to the same value
			// as its positive.
			float r = radius * radius;
			foreach (TVertex v in this.vertices)
			{
				if ((centre - v.Coordinates).LengthSquared() <= r)
				{
					theAction(v);
				}
			}
			return true;
		}

		public static bool operator ==(VertexGrid<TVertex> theLeft, VertexGrid<TVertex> theRight)
		{
			if (System.Object.ReferenceEquals(theLeft, theRight))
				return true;
			if (System.Object.ReferenceEquals(theLeft, null))
				return false;
			if (System.Object.ReferenceEquals(theRight, null))
				return false;
			if (theLeft.rows != theRight.rows || theLeft.columns != theRight.columns)
				return false;
			// Dimensions already match here, so n is the full vertex count, and each pair is
			// compared with the Vector2Value operator.
			int n = System.Math.Min(theLeft.VertexCount(), theRight.VertexCount());
			for (int i = 0; i < n; ++i)
			{
				if ((Vector2Value)theLeft.vertices[i] != (Vector2Value)theRight.vertices[i])
					return false;
			}
			return true;
		}

		public static bool operator !=(VertexGrid<TVertex> theLeft, VertexGrid<TVertex> theRight)
		{
			if (System.Object.ReferenceEquals(theLeft, theRight))
				return false;
			if (System.Object.ReferenceEquals(theLeft, null))
				return true;
			if (System.Object.ReferenceEquals(theRight, null))
				return true;
			if (theLeft.rows != theRight.rows || theLeft.columns != theRight.columns)
				return true;
			int n = System.Math.Min(theLeft.VertexCount(), theRight.VertexCount());
			for (int i = 0; i < n; ++i)
			{
				if ((Vector2Value)theLeft.vertices[i] != (Vector2Value)theRight.vertices[i])
					return true;
			}
			return false;
		}

		public static bool Interpolate(VertexGrid<TVertex> theResult, VertexGrid<TVertex> theBegin, VertexGrid<TVertex> theEnd, float factor)
		{
			// Begin and end must share a shape; the result is resized to it and each vertex is
			// blended in place.
			if (theBegin.rows != theEnd.rows || theBegin.columns != theEnd.columns)
				return false;
			theResult.Resize(theBegin.rows, theBegin.columns);
			int n = theResult.vertices.Length;
			for (int i = 0; i < n; ++i)
			{
				Vector2Value.Blend(theResult.vertices[i], theBegin.vertices[i], theEnd.vertices[i], factor);
			}
			return true;
		}

		public static VertexGrid<TVertex> Transform(VertexGrid<TVertex> theResult, Matrix2 matrix, VertexGrid<TVertex> theGrid)
		{
			// The result takes the source's shape, and each of its vertices receives the
			// transformed source vertex at the same index.
			theResult.Resize(theGrid.rows, theGrid.columns);
			int n = theResult.vertices.Length;
			for (int i = 0; i < n; ++i)
			{
				Vector2Value.TransformInto(theResult.vertices[i], matrix, theGrid.vertices[i]);
			}
			return theResult;
		}
	}
}
