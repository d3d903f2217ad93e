/*
 * A grid that reuses its own cells instead of allocating them. Allocate() builds a fresh TItem,
 * which Resize uses to fill new cells. Allocate(typeName) hands back the cell at the current item
 * count after resetting it. So after Clear drops the count to zero, each Allocate and Add pair
 * walks the existing cells in order. The grid adds one attribute, ItemType, after the two grid
 * attributes.
 */
using System;
using Data2;
using Components;
using Serialization;

namespace Containers
{
	public class PooledGrid<TItem> : ResizableGrid<TItem> where TItem : class, ICopyable, IResettable, new()
	{
		public static readonly string ItemTypeName = new TItem().GetTypeName();

		private static readonly AttributeNameTable PooledAttributeNames = new AttributeNameTable(new string[]{
		db.StringTable.pae(46504)
		});
		public PooledGrid(string typeName) : base(typeName)
		{
		}
		public override ICopyable Clone()
		{
			return new PooledGrid<TItem>(TypeName).Copy(this);
		}

		public override ICopyable Allocate(string typeName)
		{
			// Null or empty names count as a match. Once itemCount reaches the array length this
			// returns null, so no slot beyond the grid is handed out.
			if (typeName == ItemTypeName || string.IsNullOrEmpty(typeName))
			{
				TItem tItem = (itemCount < cells.Length) ? cells [itemCount] : default(TItem);
				if (tItem != null)
					tItem.Reset();
				return tItem;
			}
			return null;
		}
		public override ICopyable Allocate()
		{
			return new TItem();
		}
		public override string[] GetItemTypeNames()
		{
			return new string[]{ ItemTypeName };
		}
		public override bool CanContain(string typeName)
		{
			return typeName.Equals(ItemTypeName);
		}
		public override int GetAttributeIndex(string name)
		{
			int num = PooledGrid<TItem>.PooledAttributeNames.IndexOf(name);
			// The grid's own names start at index 2, after the base grid's indices 0 and 1.
			if (num >= 0)
				return num + 2;
			return base.GetAttributeIndex(name);
		}
		public override string GetAttributeName(int index)
		{
			if (index >= 2 && index < 3)
				return PooledGrid<TItem>.PooledAttributeNames.GetName(index - 2);
			return base.GetAttributeName(index);
		}
		public override int GetAttributeCount()
		{
			return 3;
		}
		public override bool SetAttribute(int index, AttributeReader val)
		{
			PooledAttribute attribute = (PooledAttribute)index;
			if (attribute == PooledAttribute.ItemType)
				return true;
			return base.SetAttribute(index, val);
		}
		public override bool GetAttribute(int index, AttributeWriter val)
		{
			PooledAttribute attribute = (PooledAttribute)index;
			if (attribute == PooledAttribute.ItemType)
				return true;
			return base.GetAttribute(index, val);
		}
		public override bool IsDefaultAttribute(int index)
		{
			PooledAttribute attribute = (PooledAttribute)index;
			// ItemType is non-default only when the grid has rows. It is then written with its
			// index but no value, because GetAttribute writes nothing for it.
			if (attribute == PooledAttribute.ItemType)
				return rowCount == 0;
			return base.IsDefaultAttribute(index);
		}
	}
}
