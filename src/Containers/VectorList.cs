/*
 * Specialises the item collection for one item type that can be created with new(). The static
 * constructor captures that type's own name once per TItem, and Allocate, CanContain and
 * GetItemTypeNames all answer in terms of that name.
 */
using System;
using Data2;
namespace Containers
{
	public class VectorList<TItem> : ItemCollection2<TItem> where TItem : class, ICopyable, new()
	{
		public static readonly string ItemTypeName;
		public override ICopyable Clone()
		{
			return new VectorList<TItem>( TypeName ).Copy( this );
		}
		public override ICopyable Allocate( string typeName )
		{
			// A null or empty name also creates an item, which is how Resize in the base fills new
			// slots.
			if( typeName == VectorList<TItem>.ItemTypeName || string.IsNullOrEmpty( typeName ) )
			{
				return new TItem();
			}
			return null;
		}
		public override string[] GetItemTypeNames()
		{
			return new string[]
			{
				VectorList<TItem>.ItemTypeName
			};
		}
		public override bool CanContain( string typeName )
		{
			// Exact match only; typeName must not be null.
			return typeName.Equals( VectorList<TItem>.ItemTypeName );
		}
		static VectorList()
		{
			TItem tItem = new TItem();
			VectorList<TItem>.ItemTypeName = tItem.GetTypeName();
		}
		public VectorList( string typeName ) : base( typeName )
		{
		}
	}
}
