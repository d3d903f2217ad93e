/*
 * Keeps items in a flat row-major array of rows × columns cells, where cell (r, c) sits at r *
 * columnCount + c and itemCount marks how many leading cells are in use. Resize rebuilds the array
 * for a new shape: it carries over the overlapping block, fills new cells through the virtual
 * Allocate, disposes cells that fall outside, and registers each change with the base container.
 * After a Resize every cell counts as used. Clear only resets the count, so later Add calls write
 * over cells from index 0. Rows and Columns are also the grid's two serialized attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data2;
using Components;
using Enumerators;
using Serialization;

namespace Containers
{
	public class ResizableGrid<TItem> : NodeContainer, System.Collections.Generic.IEnumerable<TItem>, System.Collections.IEnumerable where TItem : class, ICopyable, IResettable
	{
		protected string TypeName;
		/// <summary>
		/// After any Resize the length is rowCount * columnCount; the array starts out empty.
		/// </summary>
		protected TItem[] cells;

		protected int rowCount;
		protected int columnCount;
		/// <summary>
		/// This is the number of leading cells in use. Enumeration, IndexOf, ItemAt, FindIndex and
		/// Add all stop at it rather than at the array length.
		/// </summary>
		protected int itemCount;

		public ResizableGrid(string typeName)
		{
			TypeName = string.Empty;
			cells = new TItem [0];
			TypeName = typeName;
		}

		public override int Count
		{
			get
			{
				return itemCount;
			}
		}

		public int Rows
		{
			get
			{
				return rowCount;
			}
			set
			{
				// Any change goes through Resize, which keeps the other dimension as it is.
				if (rowCount != value)
					Resize(value, columnCount);
			}
		}

		public int Columns
		{
			get
			{
				return columnCount;
			}
			set
			{
				if (columnCount != value)
					Resize(rowCount, value);
			}
		}

		public TItem this[int index]
		{
			get
			{
				// There is no range check beyond the array's own. Indexes past itemCount still
				// reach allocated cells, and indexes outside the array throw.
				return cells [index];
			}
			set
			{
				cells [index] = value;
			}
		}

		public TItem this[int row, int column]
		{
			get
			{
				// Out-of-range coordinates read as null here and are ignored by the setter,
				// instead of throwing.
				if (row < 0 || row >= rowCount || column < 0 || column >= columnCount)
					return null;
				return cells [row * columnCount + column];
			}
			set
			{
				if (row >= 0 && row < rowCount && column >= 0 && column < columnCount)
					cells [row * columnCount + column] = value;
			}
		}

		public override string ToString()
		{
			return string.Format(db.StringTable.pae(46448), TypeName, rowCount, columnCount);
		}
		public override string GetTypeName()
		{
			return TypeName;
		}
		public override void Dispose()
		{
			base.Dispose();
			// References are dropped but the items are not disposed. The array keeps its length
			// while the dimensions go to zero.
			for (int length = cells.Length, i = 0; i < length; i++)
				cells [i] = null;
			rowCount = 0;
			columnCount = 0;
			itemCount = 0;
		}
		public override ICopyable Copy(ICopyable source)
		{
			ResizableGrid<TItem> grid = source as ResizableGrid<TItem>;
			if (grid != null)
			{
				// The shape is copied first, and each setter may run a full Resize before
				// base.Copy handles the rest.
				Rows = grid.Rows;
				Columns = grid.Columns;
			}
			return base.Copy(source);
		}
		public override ICopyable Clone()
		{
			return new ResizableGrid<TItem>(TypeName).Copy(this);
		}

		public virtual ICopyable Allocate()
		{
			return null;
		}
		public override bool Contains(ICopyable serializable)
		{
			TItem tItem = serializable as TItem;
			if (tItem == null)
				return false;
			return base.Contains(tItem);
		}
		public override bool Add(ICopyable serializable)
		{
			TItem tItem = serializable as TItem;
			if (tItem == null)
				return false;
			// Add fits only while there is a free cell. After a Resize, itemCount already equals
			// rows * cols, so Add fails until Clear or Remove lowers it. This test also guarantees
			// columnCount is nonzero for the division below.
			if (itemCount >= rowCount * columnCount)
				return false;
			if (itemCount + 1 > cells.Length)
				return false;
			cells [itemCount++] = tItem;
			base.Add(serializable);
			// Row and column come from the flat index. For example, with 3 columns the fifth item
			// (index 4) lands at row 1, column 1.
			OnItemAdded(tItem, (itemCount - 1) / columnCount, (itemCount - 1) % columnCount);
			return true;
		}
		public override bool Remove(ICopyable serializable)
		{
			TItem tItem = serializable as TItem;
			if (tItem == null)
				return false;
			int num = IndexOf(tItem);
			// Only the last item in use can be removed, stack style; any other item is refused.
			if (num != itemCount - 1)
				return false;
			cells [num] = null;
			itemCount--;
			return base.Remove(serializable);
		}
		public override System.Collections.IEnumerator GetEnumerator()
		{
			return new ArrayEnumerator<TItem>(cells, 0, itemCount);
		}
		public override void Clear()
		{
			base.Clear();
			// Cells keep their items and only the count goes back, so PooledGrid can hand the same
			// objects out again.
			itemCount = 0;
		}
		public override int GetAttributeIndex(string name)
		{
			int num = ResizableGrid<TItem>.AttributeNames.IndexOf(name);
			if (num >= 0)
				return num;
			return base.GetAttributeIndex(name);
		}
		public override string GetAttributeName(int index)
		{
			if (index >= 0 && index < 2)
				return ResizableGrid<TItem>.AttributeNames.GetName(index);
			return base.GetAttributeName(index);
		}
		public override int GetAttributeCount()
		{
			return 2;
		}
		public override bool SetAttribute(int index, AttributeReader val)
		{
			switch ((GridAttribute)index)
			{
			case GridAttribute.Rows:
				Rows = ReaderExtensions.ReadInt32(val);
				return true;
			case GridAttribute.Columns:
				Columns = ReaderExtensions.ReadInt32(val);
				return true;
			default:
				return base.SetAttribute(index, val);
			}
		}
		public override bool GetAttribute(int index, AttributeWriter val)
		{
			switch ((GridAttribute)index)
			{
			case GridAttribute.Rows:
				val.Write(rowCount);
				return true;
			case GridAttribute.Columns:
				val.Write(columnCount);
				return true;
			default:
				return base.GetAttribute(index, val);
			}
		}

		public override bool IsDefaultAttribute(int index)
		{
			switch ((GridAttribute)index)
			{
			case GridAttribute.Rows:
				return rowCount == 0;
			case GridAttribute.Columns:
				return columnCount == 0;
			default:
				return base.IsDefaultAttribute(index);
			}
		}

		protected virtual void OnItemAdded(TItem theItem, int row, int col)
		{
		}

		System.Collections.Generic.IEnumerator<TItem> System.Collections.Generic.IEnumerable<TItem>.GetEnumerator()
		{
			return new ArrayEnumerator<TItem>(cells, 0, itemCount);
		}

		/// <summary>
		/// Works in four passes comparing the old and new shapes. First the overlapping block is
		/// copied. Then the cells right of it (new columns in kept rows), below it (new rows in
		/// kept columns) and in the bottom-right corner are each created when growing, or removed
		/// from the base and disposed when shrinking. For example, going from 2×2 to 3×3 copies 4
		/// cells and creates 2 + 2 + 1 = 5, giving 9.
		/// </summary>
		public void Resize(int rows, int cols)
		{
			// Returning early keeps an unchanged shape from reallocating and re-adding items.
			if (rows == rowCount && cols == columnCount)
				return;
			if (rows < 0)
				throw new ArgumentOutOfRangeException("rows");
			if (cols < 0)
				throw new ArgumentOutOfRangeException("cols");
			// checked makes an oversized shape throw OverflowException instead of wrapping to a
			// wrong length.
			TItem[] array = new TItem[checked(rows * cols)];
			// This is the block shared by the old and new shapes. Reads from cells use the old
			// stride columnCount, while writes to array use the new stride cols.
			int num = System.Math.Min(rowCount, rows);
			int num2 = System.Math.Min(columnCount, cols);
			for (int i = 0; i < num; i++)
			{
				for (int j = 0; j < num2; j++)
					array [i * cols + j] = cells [i * columnCount + j];
			}
			TItem tItem = null;
			if (num > 0)
			{
				if (cols > columnCount)
				{
					for (int k = 0; k < num; k++)
					{
						for (int j = columnCount; j < cols; j++)
						{
							tItem = (Allocate() as TItem);
							array [k * cols + j] = tItem;
							base.Add(tItem);
							OnItemAdded(tItem, k, j);
						}
					}
				}
				if (cols < columnCount)
				{
					for (int k = 0; k < num; k++)
					{
						for (int j = cols; j < columnCount; j++)
						{
							tItem = cells [k * columnCount + j];
							// A cell is cleared and disposed only when the base container actually
							// held it.
							if (base.Remove(tItem))
							{
								cells [k * columnCount + j] = null;
								tItem.Dispose();
							}
						}
					}
				}
			}
			if (num2 > 0)
			{
				if (rows > rowCount)
				{
					for (int l = rowCount; l < rows; l++)
					{
						for (int m = 0; m < num2; m++)
						{
							tItem = (Allocate() as TItem);
							array [l * cols + m] = tItem;
							base.Add(tItem);
							OnItemAdded(tItem, l, m);
						}
					}
				}
				if (rows < rowCount)
				{
					for (int l = rows; l < rowCount; l++)
					{
						for (int m = 0; m < num2; m++)
						{
							tItem = cells [l * columnCount + m];
							if (base.Remove(tItem))
							{
								cells [l * columnCount + m] = null;
								tItem.Dispose();
							}
						}
					}
				}
			}
			if (rows > rowCount && cols > columnCount)
			{
				for (int n = rowCount; n < rows; n++)
				{
					for (int m = columnCount; m < cols; m++)
					{
						tItem = (Allocate() as TItem);
						array [n * cols + m] = tItem;
						base.Add(tItem);
						OnItemAdded(tItem, n, m);
					}
				}
			}
			if (rows < rowCount && cols < columnCount)
			{
				for (int n = rows; n < rowCount; n++)
				{
					for (int m = cols; m < columnCount; m++)
					{
						tItem = cells [n * columnCount + m];
						if (base.Remove(tItem))
						{
							cells [n * columnCount + m] = null;
							tItem.Dispose();
						}
					}
				}
			}
			// The old array is dropped, and itemCount becomes the full cell count, so every cell
			// in the new shape now counts as in use.
			cells = array;
			rowCount = rows;
			columnCount = cols;
			itemCount = rows * cols;
		}
		public int IndexOf(TItem theItem)
		{
			for (int i = 0; i < itemCount; i++)
			{
				if (object.ReferenceEquals(cells [i], theItem))
					return i;
			}
			return -1;
		}
		public bool HoldsItem(TItem theItem)
		{
			for (int i = 0; i < itemCount; i++)
			{
				if (object.ReferenceEquals(cells [i], theItem))
					return true;
			}
			return false;
		}

		public TItem ItemAt(int index)
		{
			if (index < 0 || index >= itemCount)
				return null;
			return cells [index];
		}

		public int FindIndex(System.Predicate<TItem> thePredicate)
		{
			for (int i = 0; i < itemCount; i++)
			{
				if (thePredicate(cells [i]))
					return i;
			}
			// Returns int.MinValue when nothing matches, not -1 as IndexOf does.
			return int.MinValue;
		}

		public void ForEachItem(System.Action<TItem> theAction)
		{
			for (int i = 0; i < itemCount; i++)
				theAction(cells [i]);
		}
		/// <summary>
		/// Holds the names for indices 0 and 1; both index lookups defer to the base for anything
		/// outside this table.
		/// </summary>
		private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]{
			db.StringTable.pae(46480),
			db.StringTable.pae(46492)
		});
	}
}
