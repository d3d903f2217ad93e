/*
 * Keeps a typed, growable array of items alongside the item tracking in the NodeContainer base.
 * Add, Remove, Clear and Resize update the local array and then the base, so both views stay in
 * step when callers go through these methods. Items holds references in slots 0 to ItemCount-1,
 * and the slots past that are spare capacity. Reference lookups and the enumerators read only the
 * local array, while Contains asks the base. Resize fills new slots through Allocate, which a
 * subclass such as VectorList overrides.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Data2;
using db;
using Enumerators;
namespace Containers
{
	public class ItemCollection2<TItem> : NodeContainer, IEnumerable<TItem>, IEnumerable where TItem : class, ICopyable
	{
		/// <summary>
		/// Name reported by GetTypeName and ToString; set once by the constructor.
		/// </summary>
		protected string TypeName;
		/// <summary>
		/// Backing store whose Length is the capacity; only the first ItemCount slots are live.
		/// </summary>
		protected TItem[] Items;
		protected int ItemCount;
		public override int Count
		{
			get
			{
				return ItemCount;
			}
		}
		/// <summary>
		/// Indexes the raw array, so the bound is its Length rather than Count, and the setter does
		/// not tell the base container.
		/// </summary>
		public TItem this[ int index ]
		{
			get
			{
				return Items[ index ];
			}
			set
			{
				Items[ index ] = value;
			}
		}
		public override string ToString()
		{
			return string.Format( StringTable.pae( 46426 ), TypeName, ItemCount );
		}
		public override string GetTypeName()
		{
			return TypeName;
		}
		/// <summary>
		/// Nulls every slot up to the full capacity, not just the live ones, after the base has
		/// been disposed.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			int num = Items.Length;
			for( int i = 0; i < num; i++ )
			{
				Items[ i ] = default( TItem );
			}
			ItemCount = 0;
		}
		public override ICopyable Copy( ICopyable source )
		{
			return base.Copy( source );
		}
		public override ICopyable Clone()
		{
			return new ItemCollection2<TItem>( TypeName ).Copy( this );
		}
		public override bool Contains( ICopyable item )
		{
			TItem tItem = item as TItem;
			if( tItem == null )
			{
				return false;
			}
			return base.Contains( tItem );
		}
		public override bool Add( ICopyable item )
		{
			TItem tItem = item as TItem;
			if( tItem == null )
			{
				return false;
			}
			// Growth is Length + Length/2 + 4, so capacity goes 0, 4, 10, 19, 32 as items are
			// added one by one.
			if( ItemCount + 1 > Items.Length )
			{
				EnsureCapacity( Items.Length + ( Items.Length >> 1 ) + 4 );
			}
			Items[ ItemCount++ ] = tItem;
			// The base Add runs after the item is already stored locally, and its result is what
			// the caller sees.
			return base.Add( item );
		}
		public override bool Remove( ICopyable item )
		{
			TItem tItem = item as TItem;
			if( tItem == null )
			{
				return false;
			}
			int num = IndexOfItem( tItem );
			if( num < 0 )
			{
				return false;
			}
			// Shifts the tail down one slot. Removing index 1 of 4 copies the 2 items at 2 and 3
			// into 1 and 2, and then the old last slot is nulled.
			Array.Copy( Items, num + 1, Items, num, ItemCount - num - 1 );
			Items[ ItemCount - 1 ] = default( TItem );
			ItemCount--;
			return base.Remove( item );
		}
		public override IEnumerator GetEnumerator()
		{
			return new ArrayEnumerator<TItem>( Items, 0, ItemCount );
		}
		public override void Clear()
		{
			base.Clear();
			for( int i = 0; i < ItemCount; i++ )
			{
				Items[ i ] = default( TItem );
			}
			ItemCount = 0;
		}
		IEnumerator<TItem> IEnumerable<TItem>.GetEnumerator()
		{
			return new ArrayEnumerator<TItem>( Items, 0, ItemCount );
		}
		/// <summary>
		/// Grows to exactly the requested size; a request that is smaller, equal or negative is
		/// ignored.
		/// </summary>
		public void EnsureCapacity( int capacity )
		{
			if( Items.Length >= capacity || capacity < 0 )
			{
				return;
			}
			TItem[] array = new TItem[ capacity ];
			Items.CopyTo( array, 0 );
			Items = array;
		}
		public void Resize( int size )
		{
			if( size < 0 || ItemCount == size )
			{
				return;
			}
			EnsureCapacity( size );
			if( ItemCount < size )
			{
				for( int i = ItemCount; i < size; i++ )
				{
					TItem tItem = Allocate( string.Empty ) as TItem;
					Items[ i ] = tItem;
					base.Add( tItem );
				}
			}
			else
			{
				// A slot is nulled and its item disposed only when the base agreed to remove it;
				// ItemCount still drops to size either way.
				for( int i = size; i < ItemCount; i++ )
				{
					TItem tItem = Items[ i ];
					if( base.Remove( tItem ) )
					{
						Items[ i ] = default( TItem );
						tItem.Dispose();
					}
				}
			}
			ItemCount = size;
		}
		public int IndexOfItem( TItem theItem )
		{
			for( int i = 0; i < ItemCount; i++ )
			{
				if( object.ReferenceEquals( Items[ i ], theItem ) )
				{
					return i;
				}
			}
			return -1;
		}
		public bool ContainsItem( TItem theItem )
		{
			for( int i = 0; i < ItemCount; i++ )
			{
				if( object.ReferenceEquals( Items[ i ], theItem ) )
				{
					return true;
				}
			}
			return false;
		}
		public TItem GetItemAt( int theIndex )
		{
			if( theIndex < 0 || theIndex >= ItemCount )
			{
				return default( TItem );
			}
			return Items[ theIndex ];
		}
		public int FindIndex( Predicate<TItem> thePredicate )
		{
			for( int i = 0; i < ItemCount; i++ )
			{
				if( thePredicate( Items[ i ] ) )
				{
					return i;
				}
			}
			// No match gives int.MinValue, not the -1 that IndexOfItem uses.
			return int.MinValue;
		}
		public void ForEachItem( Action<TItem> theAction )
		{
			for( int i = 0; i < ItemCount; i++ )
			{
				theAction( Items[ i ] );
			}
		}
		public ItemCollection2( string typeName )
		{
			TypeName = string.Empty;
			Items = new TItem[ 0 ];
			TypeName = typeName;
		}
	}
}
