/*
 * Specializes the linked node list to hold one item type. That type's name is read once per closed
 * generic type from a throwaway instance built in the static constructor, and is then used for
 * allocation and containment checks.
 */
using System;

namespace Containers
{
	public class ItemContainer<TItem> : LinkedNodeList<TItem> where TItem : class, Data2.ICopyable, new()
	{
		public static readonly string ItemTypeName;

		public ItemContainer(string theName) : base(theName)
		{
			bq.Bootstrap.pbr();
		}

		public override Data2.ICopyable Clone()
		{
			return new ItemContainer<TItem>(typeName).Copy(this);
		}

		public override Data2.ICopyable Allocate(string theTypeName)
		{
			// A null or empty type name also allocates a TItem.
			if (theTypeName == ItemContainer<TItem>.ItemTypeName || string.IsNullOrEmpty(theTypeName))
			{
				return new TItem();
			}
			return null;
		}

		public override string[] GetItemTypeNames()
		{
			return new string[]
			{
				ItemContainer<TItem>.ItemTypeName
			};
		}

		public override bool CanContain(string theTypeName)
		{
			// This is an exact, case-sensitive match, and a null name throws.
			return theTypeName.Equals(ItemContainer<TItem>.ItemTypeName);
		}

		static ItemContainer()
		{
			bq.Bootstrap.pbr();
			TItem prototype = new TItem();
			ItemContainer<TItem>.ItemTypeName = prototype.GetTypeName();
		}
	}
}
