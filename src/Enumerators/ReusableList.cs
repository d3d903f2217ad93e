/*
 * Keeps a pool of live TItem instances. Slots are filled with new objects whenever the array
 * grows, and Count only marks how many are in use. AddNew hands out the next existing object
 * rather than creating one. TrimTo resets IResettable objects as they enter or leave the used
 * range, and Dispose disposes every slot and drops the array. Items are written as IPersistable or
 * as text and read back by filling slots from AddNew.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Components;
using Serialization;

namespace Enumerators
{
	[DefaultMember("Item")]
	public class ReusableList<TItem> : IEnumerable, IEnumerable<TItem>, IPersistable, IDisposable where TItem : class, new()
	{
		public void Clear()
		{
			this.TrimTo(0);
		}

		public void Dispose()
		{
			if (this.items != null)
			{
				// Every slot up to the array length is disposed, including unused pooled objects
				// beyond Count.
				for (int i = this.items.Length, dIndex = 0; dIndex < i; dIndex++)
				{
					IDisposable disposable = this.items[dIndex] as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
					this.items[dIndex] = default(TItem);
				}
				this.items = null;
			}
			this.ItemCount = 0;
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

		public void ForEach(Action<TItem> theAction)
		{
			for (int i = 0; i < this.ItemCount; i++)
			{
				theAction(this.items[i]);
			}
		}

		public TItem AddNew()
		{
			if (this.items == null || this.ItemCount >= this.items.Length)
			{
				// Growth matches ResizableArray.Append (0 to 2, 2 to 5, 5 to 9), and
				// EnsureCapacity fills the new slots with fresh instances.
				this.EnsureCapacity(this.ItemCount + (this.ItemCount >> 1) + 2);
			}
			if (this.items != null)
			{
				TItem[] array = this.items;
				int num = this.ItemCount;
				this.ItemCount = num + 1;
				// The returned object may have been used before. It was reset when trimmed away,
				// not when handed out here.
				return array[num];
			}
			return default(TItem);
		}

		public bool RemoveLast()
		{
			// On an empty list TrimTo(-1) returns false.
			return this.TrimTo(this.ItemCount - 1);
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

		public int GetCount()
		{
			return this.ItemCount;
		}

		public void SetCount(int value)
		{
			this.TrimTo(value);
		}

		public TItem GetAt(int theIndex)
		{
			// There is no check against Count. SetAt replaces the pooled object in a slot, and
			// AddNew later hands out whatever was stored there.
			return this.items[theIndex];
		}

		public void SetAt(int theIndex, TItem value)
		{
			this.items[theIndex] = value;
		}

		public TItem GetLast()
		{
			if (this.ItemCount == 0)
			{
				return default(TItem);
			}
			return this.items[this.ItemCount - 1];
		}

		public TItem GetFirst()
		{
			if (this.ItemCount == 0)
			{
				return default(TItem);
			}
			return this.items[0];
		}

		public bool TrimTo(int value)
		{
			// Negative or unchanged values return false.
			if (value < 0 || this.ItemCount == value)
			{
				return false;
			}
			this.EnsureCapacity(value);
			if (this.ItemCount < value)
			{
				// Objects coming back into use are reset, as well as those leaving it.
				for (int i = this.ItemCount; i < value; i++)
				{
					IResettable reset = this.items[i] as IResettable;
					if (reset != null)
					{
						reset.Reset();
					}
				}
			}
			else
			{
				for (int j = value; j < this.ItemCount; j++)
				{
					IResettable reset2 = this.items[j] as IResettable;
					if (reset2 != null)
					{
						reset2.Reset();
					}
				}
			}
			this.ItemCount = value;
			return true;
		}

		public void EnsureCapacity(int theCapacity)
		{
			if ((this.items != null && this.items.Length >= theCapacity) || theCapacity < 0)
			{
				return;
			}
			int num = (this.items != null) ? this.items.Length : 0;
			Array.Resize<TItem>(ref this.items, theCapacity);
			while (num < theCapacity)
			{
				// Activator.CreateInstance uses the parameterless constructor that the new()
				// constraint guarantees.
				this.items[num] = Activator.CreateInstance<TItem>();
				num++;
			}
		}

		public bool Serialize(AttributeWriter theSerializer)
		{
			return ReusableList<TItem>.SerializeItems(theSerializer, this);
		}

		public bool Deserialize(AttributeReader theSerializer)
		{
			return ReusableList<TItem>.DeserializeItems(theSerializer, this);
		}

		IEnumerator<TItem> IEnumerable<TItem>.GetEnumerator()
		{
			return new ArrayEnumerator<TItem>(this.items, 0, this.ItemCount);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new ArrayEnumerator<TItem>(this.items, 0, this.ItemCount);
		}

		public ReusableList()
		{
			bq.Bootstrap.pbr();
		}

		public ReusableList(int theCount)
		{
			bq.Bootstrap.pbr();
			this.EnsureCapacity(theCount);
		}

		public static bool SerializeItems(AttributeWriter theSerializer, ReusableList<TItem> theTrain)
		{
			Type typeFromHandle = typeof(TItem);
			if (TypeCompatibility.instance.AreCompatible(typeFromHandle, typeof(IPersistable)))
			{
				foreach (IPersistable persistable in theTrain)
				{
					persistable.Serialize(theSerializer);
				}
				return true;
			}
			// Persistable items take priority; text is the fallback for writing and for
			// reading.
			if (TypeCompatibility.instance.AreCompatible(typeFromHandle, typeof(ITextParsable)))
			{
				foreach (ITextParsable parsable in theTrain)
				{
					theSerializer.Write(parsable.ToString(CultureInfo.InvariantCulture));
				}
				return true;
			}
			throw new NotImplementedException(db.StringTable.pae(4860));
		}

		public static bool DeserializeItems(AttributeReader theSerializer, ReusableList<TItem> theTrain)
		{
			Type typeFromHandle = typeof(TItem);
			// Text is used only for types that aren't IPersistable, matching the order
			// SerializeItems writes in.
			if (TypeCompatibility.instance.AreCompatible(typeFromHandle, typeof(ITextParsable)) && !TypeCompatibility.instance.AreCompatible(typeFromHandle, typeof(IPersistable)))
			{
				theTrain.Clear();
				string strLocal;
				// Each string read fills the next pooled object. The TryParse result is not
				// checked, so a string that fails to parse still adds a counted item.
				while (theSerializer.Read(out strLocal))
				{
					((ITextParsable)((object)theTrain.AddNew())).TryParse(strLocal, CultureInfo.InvariantCulture);
				}
				return true;
			}
			if (TypeCompatibility.instance.AreCompatible(typeFromHandle, typeof(IPersistable)))
			{
				theTrain.Clear();
				// One object is taken per attempt, including the final attempt whose Deserialize
				// returns false, and RemoveLast drops that one. Two stored records therefore take
				// three AddNew calls and leave Count at 2.
				while (((IPersistable)((object)theTrain.AddNew())).Deserialize(theSerializer))
				{
				}
				theTrain.RemoveLast();
				return true;
			}
			throw new NotImplementedException(db.StringTable.pae(4962));
		}

		protected TItem[] items;

		protected int ItemCount;
	}
}
