/*
 * Provides a growable array that tracks a logical Count separately from the backing array's
 * length. EnsureCapacity sizes the array exactly to the request. Resize sets Count and writes
 * default values into slots entering or leaving the live range. RemoveAt, RemoveRange, Insert,
 * RemoveLast and Clear all change Count through Resize, while Append increments it directly. The
 * backing array stays null until first needed and never shrinks. Text and serialized forms are
 * handed to Separators, WriterExtensions and ReaderExtensions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Components;
using Serialization;

namespace Enumerators
{
	public class ResizableArray<TItem> : IEnumerable<TItem>, ICollection<TItem>, IList<TItem>, IEnumerable, IPersistable, ITextParsable, IResettable
	{
		public ArrayEnumerator<TItem> GetFastEnumerator()
		{
			// Enumeration covers only the first Count slots, not the spare capacity.
			return new ArrayEnumerator<TItem>(this.items, 0, this.ItemCount);
		}

		public int Count
		{
			get
			{
				return this.ItemCount;
			}
			set
			{
				this.Resize(value);
			}
		}

		public TItem this[int theIndex]
		{
			get
			{
				// Bounds come from the backing array, not Count, so slots past Count up to the
				// capacity can be read and written. An array that was never allocated throws.
				return this.items[theIndex];
			}
			set
			{
				this.items[theIndex] = value;
			}
		}

		public ResizableArray()
		{
			bq.Bootstrap.pbr();
		}

		public ResizableArray(int theCount)
		{
			bq.Bootstrap.pbr();
			// Count becomes theCount, with every slot holding default(TItem).
			this.Resize(theCount);
		}

		/// <summary>
		/// Reserves theCapacity slots, each holding theValue, with Count still 0; the indexer reads
		/// those slots until items are appended over them.
		/// </summary>
		public ResizableArray(int theCapacity, TItem theValue)
		{
			bq.Bootstrap.pbr();
			this.EnsureCapacity(theCapacity);
			for (int i = 0; i < theCapacity; i++)
			{
				this.items[i] = theValue;
			}
		}

		public int GetCapacity()
		{
			if (this.items == null)
			{
				return 0;
			}
			return this.items.Length;
		}

		public void SetCapacity(int value)
		{
			this.EnsureCapacity(value);
		}

		public TItem LastItem()
		{
			if (this.items != null && this.ItemCount > 0)
			{
				return this.items[this.ItemCount - 1];
			}
			return default(TItem);
		}

		public override string ToString()
		{
			return this.ToString(CultureInfo.InvariantCulture);
		}

		void IResettable.Reset()
		{
			this.Clear();
		}

		public string ToString(IFormatProvider theFormat)
		{
			// The invariant culture is used whatever provider is passed.
			return Separators.ToText<TItem>(this, CultureInfo.InvariantCulture);
		}

		public bool TryParse(string theString, IFormatProvider theProvider)
		{
			return ResizableArray<TItem>.ParseText(theString, theProvider, this);
		}

		public bool Serialize(AttributeWriter theSerializer)
		{
			return ResizableArray<TItem>.SerializeItems(theSerializer, this);
		}

		public bool Deserialize(AttributeReader theSerializer)
		{
			return ResizableArray<TItem>.DeserializeItems(theSerializer, this);
		}

		IEnumerator<TItem> IEnumerable<TItem>.GetEnumerator()
		{
			return new ArrayEnumerator<TItem>(this.items, 0, this.ItemCount);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new ArrayEnumerator<TItem>(this.items, 0, this.ItemCount);
		}

		void ICollection<TItem>.Add(TItem theItem)
		{
			this.Append(theItem);
		}

		bool ICollection<TItem>.Remove(TItem theItem)
		{
			// Removes the first matching item, if any.
			int num = this.IndexOf(theItem);
			if (num >= 0)
			{
				this.RemoveAt(num);
				return true;
			}
			return false;
		}

		bool ICollection<TItem>.Contains(TItem theItem)
		{
			for (int i = 0; i < this.ItemCount; i++)
			{
				// Equals is called on the stored item, so with a reference TItem a null slot
				// within Count throws; IndexOf works the same way.
				if (this.items[i].Equals(theItem))
				{
					return true;
				}
			}
			return false;
		}

		void ICollection<TItem>.CopyTo(TItem[] theArray, int theArrayIndex)
		{
			// Copies only what fits: a 5-slot array at index 3 receives the first 2 items of a
			// 4-item list, with no exception.
			int num = Math.Min(theArray.Length - theArrayIndex, this.ItemCount);
			for (int i = 0; i < num; i++)
			{
				theArray[theArrayIndex + i] = this.items[i];
			}
		}

		bool ICollection<TItem>.IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public void Resize(int theCount)
		{
			// Negative or unchanged counts are ignored.
			if (theCount < 0 || this.ItemCount == theCount)
			{
				return;
			}
			// Growing through Resize gives exactly theCount slots, with no extra headroom.
			this.EnsureCapacity(theCount);
			if (this.ItemCount < theCount)
			{
				for (int i = this.ItemCount; i < theCount; i++)
				{
					// New slots are set to default even if they already held values, such as those
					// written by the two-argument constructor.
					this.items[i] = default(TItem);
				}
			}
			else
			{
				for (int j = theCount; j < this.ItemCount; j++)
				{
					// Dropped slots are cleared so they no longer hold references.
					this.items[j] = default(TItem);
				}
			}
			this.ItemCount = theCount;
		}

		public void EnsureCapacity(int theCapacity)
		{
			if ((this.items != null && this.items.Length >= theCapacity) || theCapacity < 0)
			{
				return;
			}
			// Array.Resize creates the array when items is null and keeps the existing elements.
			Array.Resize<TItem>(ref this.items, theCapacity);
		}

		public ResizableArray<TItem> CopyFrom(ResizableArray<TItem> theArray)
		{
			// A null source empties this array, and this is returned for chaining.
			int num = (theArray != null) ? theArray.Count : 0;
			this.Resize(num);
			if (theArray != null)
			{
				for (int i = 0; i < num; i++)
				{
					this.items[i] = theArray[i];
				}
			}
			return this;
		}

		public void Clear()
		{
			this.Resize(0);
		}

		public TItem Find(Predicate<TItem> thePredicate)
		{
			for (int i = 0; i < this.ItemCount; i++)
			{
				if (thePredicate(this.items[i]))
				{
					return this.items[i];
				}
			}
			return default(TItem);
		}

		public bool Exists(Predicate<TItem> thePredicate)
		{
			for (int i = 0; i < this.ItemCount; i++)
			{
				if (thePredicate(this.items[i]))
				{
					return true;
				}
			}
			return false;
		}

		public void ForEach(Action<TItem> theAction)
		{
			for (int i = 0; i < this.ItemCount; i++)
			{
				theAction(this.items[i]);
			}
		}

		public void Append(TItem theItem)
		{
			if (this.items == null || this.ItemCount + 1 > this.items.Length)
			{
				// Grows by half plus two, so capacity 0 becomes 2, 2 becomes 5 and 5 becomes 9. An
				// array with a spare slot is not regrown.
				this.EnsureCapacity(this.ItemCount + (this.ItemCount >> 1) + 2);
			}
			int num = this.ItemCount;
			TItem itemLocal = theItem;
			this.items[num] = itemLocal;
			this.ItemCount++;
		}

		public void RemoveAt(int theIndex)
		{
			if (theIndex >= 0 && theIndex < this.ItemCount)
			{
				for (int i = theIndex + 1; i < this.ItemCount; i++)
				{
					this.items[i - 1] = this.items[i];
				}
				// Resize clears the now-duplicated last slot. An index outside 0..Count-1 does
				// nothing.
				this.Resize(this.ItemCount - 1);
			}
		}

		public void RemoveRange(int theIndex, int theLength)
		{
			// theLength is clamped to the end, so a range past Count removes up to the end.
			if (theIndex >= 0 && theIndex < this.ItemCount)
			{
				// For example, with Count 5, RemoveRange(3, 10) clamps the length to 2, shifts
				// nothing and leaves Count 3.
				theLength = Math.Min(theLength, this.ItemCount - theIndex);
				for (int i = theIndex + theLength; i < this.ItemCount; i++)
				{
					this.items[i - theLength] = this.items[i];
				}
				this.Resize(this.ItemCount - theLength);
			}
		}

		public void Insert(int theIndex, TItem theItem)
		{
			if (theIndex >= 0 && theIndex <= this.ItemCount)
			{
				// An index equal to Count appends. Resize grows Count first, and the copy runs
				// from the end so no item is overwritten before it moves.
				this.Resize(this.ItemCount + 1);
				for (int i = this.ItemCount - 2; i >= theIndex; i--)
				{
					this.items[i + 1] = this.items[i];
				}
				this.items[theIndex] = theItem;
			}
		}

		public int IndexOf(TItem theItem)
		{
			for (int i = 0; i < this.ItemCount; i++)
			{
				if (this.items[i].Equals(theItem))
				{
					return i;
				}
			}
			return -1;
		}

		public bool RemoveLast()
		{
			if (this.ItemCount == 0)
			{
				return false;
			}
			this.Resize(this.ItemCount - 1);
			return true;
		}

		public TItem GetAt(int theIndex)
		{
			// Unlike the indexer, out-of-range or unallocated reads return default(TItem).
			if (this.items != null && theIndex < this.ItemCount && theIndex >= 0)
			{
				return this.items[theIndex];
			}
			return default(TItem);
		}

		public static bool ParseText(string theString, IFormatProvider theProvider, ResizableArray<TItem> theArray)
		{
			// theProvider is not passed on; Separators.ParseList fills theArray.
			return Separators.ParseList<TItem>(theString, theArray);
		}

		public static bool SerializeItems(AttributeWriter theSerializer, ResizableArray<TItem> theArray)
		{
			return WriterExtensions.WriteCollection<TItem>(theSerializer, theArray);
		}

		public static bool DeserializeItems(AttributeReader theSerializer, ResizableArray<TItem> theArray)
		{
			return ReaderExtensions.ReadCollection<TItem>(theSerializer, theArray);
		}

		protected TItem[] items;

		protected int ItemCount;
	}
}
