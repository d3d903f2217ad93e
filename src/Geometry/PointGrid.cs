/*
 * A resizable grid of 2D points stored row-major in one flat array, where (row, column) lives at
 * Cells[row*Columns + column] and each 2x2 block of neighbours forms a Quad cell. Most shape
 * changes go through Resize, which keeps the overlapping block. Fill, Contains, TryFindCell and
 * FindNearest work on these cells through GetCell and direct indexing. The enumerator, the text
 * form and the binary form all visit points in the same row-major order, and the binary form is
 * the rows, then the columns, then every point.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Globalization;
using Components;

namespace Geometry
{
	/// <remarks>2d массив векторов</remarks>
	public class PointGrid : IEnumerable<Vector22>, Serialization.IPersistable, Components.ITextParsable
	{
		/// <summary>
		/// Resize and Clear keep its length equal to Rows*Columns.
		/// </summary>
		protected Vector22[] Cells;

		protected int Rows;

		protected int Columns;

		public PointGrid()
		{
			Cells=new Vector22[0];
		}

		public PointGrid(PointGrid a)
		{
			Cells=new Vector22[0];
			Assign(a);
		}

		public PointGrid(int a, int b)
		{
			Cells=new Vector22[0];
			Resize(a, b);
		}

		public PointGrid(int a, Vector22[] b)
		{
			Cells=new Vector22[0];
			Assign(a, b);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetMaxRow()
		{
			// The index of the last row, which is also the number of quad rows; it is clamped to 0
			// for an empty grid.
			if(Rows <= 0) {
				return 0;
			}
			return Rows-1;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetMaxColumn()
		{
			if(Columns <= 0) {
				return 0;
			}
			return Columns-1;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetQuadCount()
		{
			// Quads sit between neighbouring points, so a 3x4 grid has 2*3 = 6.
			return GetMaxColumn()*GetMaxRow();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetCellCount()
		{
			return Rows*Columns;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetRows()
		{
			return Rows;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetRows(int a)
		{
			Resize(a, Columns);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetColumns()
		{
			return Columns;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetColumns(int a)
		{
			Resize(Rows, a);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Vector22 GetAt(int a, int b)
		{
			return Cells[a*Columns+b];
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetAt(int a, int b, Vector22 g)
		{
			Cells[a*Columns+b]=g;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Vector22 GetAt(int a)
		{
			return Cells[a];
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetAt(int a, Vector22 b)
		{
			Cells[a]=b;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Vector22 GetFirstPoint()
		{
			// The corner getters return Zero whenever either dimension is 0.
			if(Rows==0 || Columns==0) {
				return Vector22.Zero;
			}
			return Cells[0];
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Vector22 GetFirstRowEnd()
		{
			if(Rows==0 || Columns==0) {
				return Vector22.Zero;
			}
			return Cells[Columns-1];
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Vector22 GetLastPoint()
		{
			if(Rows==0 || Columns==0) {
				return Vector22.Zero;
			}
			return Cells[Rows*Columns-1];
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Vector22 GetFirstColumnEnd()
		{
			if(Rows==0 || Columns==0) {
				return Vector22.Zero;
			}
			return Cells[(Rows-1)*Columns];
		}

		public PointGrid Clone()
		{
			return new PointGrid(this);
		}

		public Quad GetCell(int a, int b)
		{
			// The last row and the last column start no quad, so they give Quad.Empty.
			if(a >= GetMaxRow() || b >= GetMaxColumn()) {
				return Quad.Empty;
			}
			// The corners go around the cell: (a,b), (a,b+1), (a+1,b+1), (a+1,b).
			return new Quad(Cells[a*Columns+b], Cells[a*Columns+b+1], Cells[(a+1)*Columns+(b+1)], Cells[(a+1)*Columns+b]);
		}

		public void Assign(PointGrid a)

		{
			if(a.Rows!=Rows || a.Columns!=Columns) {
				Resize(a.Rows, a.Columns);
			}
			int num=a.Cells.Length;
			for(int i=0; i<num; i++) {
				Cells[i]=a.Cells[i];
			}
		}

		public void Assign(Vector22[,] a)

		{
			int num=a.GetLength(0);
			// With zero rows the column count is taken as 0, so a [0, n] array yields an empty
			// grid.
			int num2=(num>0)?a.GetLength(1):0;
			if(num!=Rows || num2!=Columns) {
				Resize(num, num2);
			}
			for(int i=0; i<num; i++) {
				for(int j=0; j<num2; j++) {
					Cells[i*Columns+j]=a[i, j];
				}
			}
		}

		public void Assign(int a, Vector22[] b)
		{
			// a is the column count. Integer division drops leftover points: 10 points with a = 3
			// give 3 rows, and the tenth point is ignored. a = 0 throws DivideByZeroException.
			int num=b.Length/a;
			if(num!=Rows || a!=Columns) {
				Resize(num, a);
			}
			int num2=Cells.Length;
			for(int i=0; i<num2; i++) {
				Cells[i]=b[i];
			}
		}

		public void AssignPoints(Vector22[] a)
		{
			// Copies without resizing; surplus source points are ignored, and cells beyond a
			// shorter source keep their values.
			int num=Math.Min(a.Length, Cells.Length);
			for(int i=0; i<num; i++) {
				Cells[i]=a[i];
			}
		}

		public void Resize(int a, int b)
		{
			// An unchanged shape returns early and keeps the existing array.
			if(a==Rows && b==Columns) {
				return;
			}
			Vector22[] array=new Vector22[a*b];
			// Only the overlapping top-left block is copied, re-indexed by the new column count;
			// new cells start at default. Example: going from 2x3 to 3x2 keeps rows 0-1 and
			// columns 0-1.
			int num=Math.Min(Rows, a);
			int num2=Math.Min(Columns, b);
			for(int i=0; i<num; i++) {
				for(int j=0; j<num2; j++) {
					array[i*b+j]=Cells[i*Columns+j];
				}
			}
			Cells=array;
			Rows=a;
			Columns=b;
		}

		public void Fill(Quad a)
		{
			if(Rows==0 || Columns==0) {
				return;
			}
			// The column step is 1/(Columns-1), so the first and last columns land on the quad's
			// edges; a single column uses step 0 and stays on the corner0-corner3 edge.
			float num=(Columns>1)?((float)1)/((float)Columns-1):((float)0);
			int num2=0;
			for(float num3=(Rows>1)?((float)1)/((float)Rows-1):((float)0), num4=((float)0); num4<((float)Rows); num4++) {
				Vector22 start;
				// Each row's ends slide down the corner0-to-corner3 and corner1-to-corner2 edges
				// at the fraction row/(Rows-1), and points are spaced between them; 3 rows use 0,
				// 0.5 and 1.
				Vector22.Lerp(out start, ref a.corner0, ref a.corner3, num3*num4);
				Vector22 end;
				Vector22.Lerp(out end, ref a.corner1, ref a.corner2, num3*num4);
				for(int i=0; i<Columns; i++) {
					Cells[num2]=Vector22.Lerp(start, end, num*i);
					num2++;
				}
			}
		}

		public Bounds GetBounds()
		{
			// Starts as a degenerate box at the first point, which is Zero for an empty grid.
			Bounds result=new Bounds(GetFirstPoint(), GetFirstPoint());
			int num=Cells.Length;
			for(int i=0; i<num; i++) {
				result.Include(Cells[i]);
			}
			return result;
		}

		public void Clear()
		{
			Cells=new Vector22[0];
			Columns=0;
			Rows=0;
		}

		public Vector22[,] ToArray2D()
		{
			Vector22[,] array=new Vector22[Rows, Columns];
			int num=0;
			for(int i=0; i<Rows; i++) {
				for(int j=0; j<Columns; j++) {
					array[i, j]=Cells[num];
					num++;
				}
			}
			return array;
		}

		public Vector22[] ToArray()
		{
			// Returns a new array, so callers may change it without touching the grid.
			return ((Vector22[])Cells.Clone());
		}

		public static bool TryParseGrid(string a, IFormatProvider b, PointGrid g)
		{
			if(g==null) {
				return false;
			}
			string[] array=a.Split(Components.Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
			int num=array.Length;
			// The text is the row count, the column count, then X, Y pairs in row-major order;
			// fewer than two tokens clears the grid.
			if(num<2) {
				g.Clear();
				return false;
			}
			// Convert.ToInt32 throws on non-numeric counts instead of returning false.
			int num2=Convert.ToInt32(array[0]);
			int num3=Convert.ToInt32(array[1]);
			g.Resize(num2, num3);
			int num4=2;
			Vector22 result=Vector22.Zero;
			for(int i=0; i<num2; i++) {
				int j=0;
				// Filling stops when the tokens run out, and unfilled cells keep what Resize left.
				// A bad number returns false with the grid partly filled.
				while(j<num3 && num4+1<num) {
					if(!Single.TryParse(array[num4], NumberStyles.Float, b, out result.X)) {
						return false;
					}
					if(!Single.TryParse(array[num4+1], NumberStyles.Float, b, out result.Y)) {
						return false;
					}
					g.SetAt(i, j, result);
					j++;
					num4+=2;
				}
			}
			return true;
		}

		public static PointGrid ParseGrid(string a, IFormatProvider b)
		{
			string[] array=a.Split(Components.Separators.Separators2, StringSplitOptions.RemoveEmptyEntries);
			int num=array.Length;
			if(num<2) {
				throw new InvalidCastException(String.Format(db.StringTable.Get(23840), a, typeof(PointGrid)));
			}
			int num2=Convert.ToInt32(array[0]);
			int num3=Convert.ToInt32(array[1]);
			PointGrid result=new PointGrid(num2, num3);
			int num4=2;
			Vector22 point=(Vector22)Point.Zero;
			// Missing pairs leave cells at default; Convert.ToSingle throws on a bad number.
			for(int i=0; i<num2 && num4<num; i++) {
				for(int j=0; j<num3 && num4+1<num; j++, num4+=2) {
					point.X=Convert.ToSingle(array[num4], b);
					point.Y=Convert.ToSingle(array[num4+1], b);
					result.SetAt(i, j, point);
				}
			}
			return result;
		}

		public static bool SerializeGrid(Serialization.AttributeWriter a, PointGrid b)
		{
			// Points go out in enumerator order, which DeserializeGrid reads back into flat
			// indices 0 upward.
			a.Write(b.GetRows());
			a.Write(b.GetColumns());
			foreach(Vector22 point in b) {
				Vector22.Write(a, point);
			}
			return true;
		}

		public static bool DeserializeGrid(Serialization.AttributeReader a, PointGrid b)
		{
			// Emptied first, so a failed header read leaves an empty grid rather than stale
			// points.
			b.Resize(0, 0);
			int rows;
			if(!a.Read(out rows)) {
				return false;
			}
			int columns;
			if(!a.Read(out columns)) {
				return false;
			}
			b.Resize(rows, columns);
			int num=b.GetCellCount();
			for(int i=0; i<num; i++) {
				Vector22 point;
				Vector22.Read(a, out point);
				b.SetAt(i, point);
			}
			return true;
		}

		public static PointGrid DeserializeGrid(Serialization.AttributeReader a)
		{
			PointGrid result=new PointGrid();
			DeserializeGrid(a, result);
			return result;
		}

		public static bool Lerp(PointGrid a, PointGrid b, PointGrid g, float o)
		{
			// a is the destination, and b and g must share a shape, otherwise a stays untouched. a
			// may be b or g, since each slot is read before it is written.
			if(b.Rows!=g.Rows || b.Columns!=g.Columns) {
				return false;
			}
			a.Resize(b.Rows, b.Columns);
			int num=a.Cells.Length;
			for(int i=0; i<num; i++) {
				a.Cells[i]=Vector22.Lerp(b.Cells[i], g.Cells[i], o);
			}
			return true;
		}

		public static PointGrid Transform(PointGrid a, Matrix2 b, PointGrid g)
		{
			// a receives each point of g transformed by b, and a is returned.
			a.Resize(g.Rows, g.Columns);
			int num=a.Cells.Length;
			for(int i=0; i<num; i++) {
				Vector22.Transform(out a.Cells[i], b, ref g.Cells[i]);
			}
			return a;
		}

		public override string ToString()
		{
			return ToString(CultureInfo.InvariantCulture);
		}

		public override bool Equals(object a)
		{
			PointGrid other = a as PointGrid;
			return other != null && (other == this);
		}

		public override int GetHashCode()
		{
			// Hashes only the shape; equal grids always share a shape, so this stays consistent
			// with Equals.
			return Rows.GetHashCode()^Columns.GetHashCode();
		}

		public string ToString(IFormatProvider a)
		{
			// The capacity guesses 32 characters per cell, and each cell is preceded by a ';'.
			StringBuilder stringBuilder=new StringBuilder(GetCellCount()*32);
			stringBuilder.AppendFormat(db.StringTable.Get(23818), Rows, Columns, ';');
			int num=Cells.Length;
			for(int i=0; i<num; i++) {
				stringBuilder.Append(';');
				stringBuilder.Append(Cells[i].ToString(a));
			}
			return stringBuilder.ToString();
		}

		public bool TryParse(string a, IFormatProvider b)
		{
			return TryParseGrid(a, b, this);
		}

		public bool Serialize(Serialization.AttributeWriter a)
		{
			return SerializeGrid(a, this);
		}

		public bool Deserialize(Serialization.AttributeReader a)
		{
			return DeserializeGrid(a, this);
		}

		public bool Contains(Vector22 a)
		{
			int num=GetMaxRow();
			int num2=GetMaxColumn();
			// A grid with a single row or a single column has no quads, so nothing lies inside it.
			if(num==0 || num2==0) {
				return false;
			}
			bool flag=false;
			for(int i=0; i<num && !flag; i++) {
				for(int j=0; j<num2 && !flag; j++) {
					flag=GetCell(i, j).ContainsCcw(a);
				}
			}
			return flag;
		}

		/// <returns>Возвращает квадрат, который содержит точку</returns>
		public bool TryFindCell(Vector22 a, out int b, out int g)
		{
			b=-1;
			g=-1;
			int num=GetMaxRow();
			int num2=GetMaxColumn();
			if(num==0 || num2==0) {
				return false;
			}
			bool flag=false;
			for(int i=0; i<num && !flag; i++) {
				for(int j=0; j<num2 && !flag; j++) {
					// Scans row by row and stops at the first hit, so when two cells contain the
					// point the earlier one in row-major order wins.
					flag=GetCell(i, j).ContainsCcw(a);
                    if (flag) {
                        b = i;
                        g = j;
                    }
				}
			}
			return flag;
		}

		/// <returns>Возвращает углы квадрата, которые ближе всех к точке</returns>
		public bool FindNearest(Vector22 a, out int b, out int g)
		{
			b=-1;
			g=-1;
			int row;
			int column;
			if(!TryFindCell(a, out row, out column)) {
				return false;
			}
			b=row;
			g=column;
			float num;
			float num2;
			// Compares the found cell's corners by squared distance: first top-left against
			// top-right to pick g, then the bottom corner in column g. 2*column+1-g swaps column
			// and column+1, which covers the fourth corner. Example: in cell (2,3), a point
			// nearest the bottom-right corner gives g = 4 and then b = 3.
			Vector22 delta=a-Cells[b*Columns+g];
			num=delta.LengthSquared();
			Vector22 delta2=a-Cells[b*Columns+g+1];
			num2=delta2.LengthSquared();
			if(num>num2) {
				num=num2;
				g=g+1;
			}
			Vector22 delta3=a-Cells[(b+1)*Columns+g];
			num2=delta3.LengthSquared();
			if(num>num2) {
				num=num2;
				b=b+1;
			}
			num2=(a-Cells[(row+1)*Columns+(2*column+1-g)]).LengthSquared();
			if(num>num2) {
				b=row+1;
				g=2*column+1-g;
			}
			return true;
		}

		public IEnumerator<Vector22> GetEnumerator()
		{
			// Yields the first GetCellCount entries, in row-major order.
			return new Enumerators.ArrayEnumerator<Vector22>(Cells, 0, GetCellCount());
		}

		IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new Enumerators.ArrayEnumerator<Vector22>(Cells, 0, GetCellCount());
		}

		public static bool operator ==(PointGrid a, PointGrid b)
		{
			// The reference check first covers both being null; after that come the null checks,
			// the shape and then each point.
			if(System.Object.ReferenceEquals(a, b)) {
				return true;
			}

			if(System.Object.ReferenceEquals(a, null) || System.Object.ReferenceEquals(b, null)) {
				return false;
			}
			if(a.Rows!=b.Rows || a.Columns!=b.Columns) {
				return false;
			}
			int num=a.GetCellCount();
			int i=0;
			while(i<num) {
				if(a.Cells[i]!=b.Cells[i]) {
					return false;
				}
				i++;
			}
			return true;
		}

		public static bool operator!=(PointGrid a, PointGrid b)
		{
			if(System.Object.ReferenceEquals(a, b)) {
				return false;
			}

			if(System.Object.ReferenceEquals(a, null) || System.Object.ReferenceEquals(b, null)) {
				return true;
			}
			if(a.Rows!=b.Rows || a.Columns!=b.Columns) {
				return true;
			}
			int num=a.GetCellCount();
			int i=0;
			while(i<num) {
				if(a.Cells[i]!=b.Cells[i]) {
					return true;
				}
				i++;
			}
			return false;
		}

	}
}
