/*
 * Keyed collection of named items that also serves as a typed value store. Items live in a
 * dictionary under each item's key value. Add and Remove keep each item's container back-link in
 * step with membership, and Clear and Dispose dispose items as they release them. Copy rebuilds
 * the contents by allocating a fresh item for each source item's type name and copying into it.
 * The ReadXOr and AssignX helpers find an item by key and convert through that item's own getters
 * and setters.
 */
using System;
using System.Collections.Generic;
using Containers;
using Data2;

namespace Attributes
{
	public  class ItemContainer:NamedItem, ICopyable, IContainer, IKeyedCollection, System.Collections.IEnumerable, IDisposable, IAttributed
	{
		public const string ContainerTag="container";

		/// <summary>
		/// Copy does not change this field, so Clone passes it to the constructor to keep it.
		/// </summary>
		protected string typeName = ContainerTag;
		/// <summary>
		/// Each item is stored under the key it had when it was added.
		/// </summary>
		protected Dictionary<string, NamedItem> mBodies = new Dictionary<string, NamedItem>();
		public ItemContainer():base()
		{
			this.typeName = ContainerTag;
		}
		public ItemContainer(string typeName):base()
		{
			this.typeName = typeName;
		}
		public int Count
		{
			get
			{
				return this.mBodies.Count;
			}
		}
		/// <summary>
		/// A missing name returns null instead of throwing; a null name still throws from the
		/// dictionary.
		/// </summary>
		public NamedItem this[string name]
		{
			get
			{
				NamedItem ret = null;
				this.mBodies.TryGetValue(name, out ret);
				return ret;
			}
		}
		public override string ToString()
		{
			return string.Format("Type:{0}, Key:{1}, Count:{2}", typeName, KeyValue, mBodies.Count);
		}
		public override string GetTypeName()
		{
			return typeName;
		}
		public override void Dispose()
		{
			// Each item is unlinked and disposed before the dictionary is emptied.
			foreach (NamedItem item in this)
			{
				item.SetContainer(null);
				item.Dispose();
			}
			mBodies.Clear();
			base.Dispose();
		}
		public override ICopyable Copy(ICopyable other)
		{
			ItemContainer rhs = other as ItemContainer;
			if (rhs != null)
			{
				// The current items are disposed first, so copying replaces the contents instead
				// of merging them.
				this.Clear();
				foreach (ICopyable item in rhs)
				{
					// Allocation goes through the virtual Allocate, so a subclass that overrides
					// it can rebuild its own item types.
					ICopyable newItem = this.Allocate(item.GetTypeName());
					if (newItem==null)
					{
						// Second attempt with an empty type name; if that also gives null, the
						// source item is skipped.
						newItem = this.Allocate(string.Empty);
						if (newItem==null)
						{
							continue;
						}
					}
					newItem.Copy(item);
					this.Add(newItem);
				}
			}
			// Items are copied before base state, and the base call runs for any source.
			return base.Copy(other);
		}
		public override ICopyable Clone()
		{
			return new ItemContainer(typeName).Copy(this);
		}
		public virtual ICopyable Allocate(string type)
		{
			switch (type)
			{
				case BoolValue.TYPENAME:
					return new BoolValue();
				case IntValue.TYPENAME:
					return new IntValue();
				case FloatValue.TYPENAME:
					return new FloatValue();
				case StringValue.TYPENAME:
					return new StringValue();
				case ItemContainer.ContainerTag:
					return new ItemContainer();
			}
			return null;
		}
		public virtual string[] GetItemTypeNames()
		{
			return new string[]{BoolValue.TYPENAME, IntValue.TYPENAME, FloatValue.TYPENAME, StringValue.TYPENAME, ItemContainer.ContainerTag};
		}
		public virtual bool Contains(ICopyable item)
		{
			NamedItem _item = item as NamedItem;
			if (_item==null)
			{
				return false;
			}
			// Scans the values by equality, so the cost grows with the item count.
			return this.mBodies.ContainsValue(_item);
		}
		public virtual bool CanContain(string type)
		{
			switch (type)
			{
				case BoolValue.TYPENAME:
				case IntValue.TYPENAME:
				case FloatValue.TYPENAME:
				case StringValue.TYPENAME:
				case ItemContainer.ContainerTag:
					return true;
			}
			return false;
		}
		public virtual bool Add(ICopyable item)
		{
			NamedItem _item = item as NamedItem;
			// Rejects arguments that aren't NamedItem and keys that IsValidKey refuses; the base
			// rule refuses only null.
			if (_item==null||!IsValidKey(_item.GetKeyValue()))
			{
				return false;
			}
			// A duplicate key is refused and the existing item is kept.
			if (this.mBodies.ContainsKey(_item.GetKeyValue()))
			{
				return false;
			}
			this.mBodies[_item.GetKeyValue()] = _item;
			_item.SetContainer(this);
			return true;
		}
		public virtual bool Remove(ICopyable item)
		{
			NamedItem _item = item as NamedItem;
			if (_item==null)
			{
				return false;
			}
			// Removes whatever is stored under the item's key; returns false when that key has no
			// entry.
			if (!this.mBodies.Remove(_item.GetKeyValue()))
			{
				return false;
			}
			_item.SetContainer(null);
			return true;
		}
		public virtual System.Collections.IEnumerator GetEnumerator()
		{
			return this.mBodies.Values.GetEnumerator();
		}
		public virtual void Clear()
		{
			foreach (NamedItem item in this)
			{
				// Disposes each item before unlinking it, the reverse of the order Dispose uses.
				item.Dispose();
				item.SetContainer(null);
			}
			mBodies.Clear();
		}
		public virtual bool IsValidKey(string key)
		{
			return key!=null;
		}
		public virtual int GetKeyIndex()
		{
			return 0;
		}
		Type IKeyedCollection.GetKeyType()
		{
			return typeof(string);
		}
		bool IKeyedCollection.IsValidKey(object key)
		{
			// The explicit members turn object keys into strings with ToString, so a null key
			// throws a NullReferenceException.
			return IsValidKey(key.ToString());
		}
		bool IKeyedCollection.ContainsKey(object key)
		{
			return this.mBodies.ContainsKey(key.ToString());
		}
		bool IKeyedCollection.RemoveKey(object key)
		{
			return this.RemoveItem(key.ToString());
		}
		ICopyable IKeyedCollection.Find(object key)
		{
			NamedItem ret = null;
			mBodies.TryGetValue(key.ToString(), out ret);
			return ret;
		}
		public bool RemoveItem(string key)
		{
			NamedItem _value = null;
			if (!mBodies.TryGetValue(key, out _value))
			{
				return false;
			}
			// Goes through Remove so the back-link is cleared as well.
			return this.Remove(_value);
		}
		public bool HasItem(string key)
		{
			return mBodies.ContainsKey(key);
		}
		public bool TryGetItem(string key, out NamedItem value)
		{
			return mBodies.TryGetValue(key, out value);
		}
		public bool ReadBoolOr(string key, bool def)
		{
			NamedItem _value;
			if (!this.TryGetItem(key, out _value))
			{
				return def;
			}
			// A present item is converted by its own getter, whatever its type; the default is
			// used only for a missing key.
			return _value.GetBool();
		}
		public int ReadIntOr(string key, int def)
		{
			NamedItem _value;
			if (!this.TryGetItem(key, out _value))
			{
				return def;
			}
			return _value.GetInt();
		}
		public float ReadFloatOr(string key, float def)
		{
			NamedItem _value;
			if (!this.TryGetItem(key, out _value))
			{
				return def;
			}
			return _value.GetFloat();
		}
		public string ReadStringOr(string key, string def)
		{
			NamedItem _value;
			if (!this.TryGetItem(key, out _value))
			{
				return def;
			}
			return _value.GetString();
		}
		public bool AssignBool(string key, bool value)
		{
			NamedItem _value;
			if (!this.TryGetItem(key, out _value))
			{
				// A missing key is not created here; only AssignValue adds items.
				return false;
			}
			return _value.SetBool(value);
		}
		public bool AssignInt(string key, int value)
		{
			NamedItem _value;
			if (!this.TryGetItem(key, out _value))
			{
				return false;
			}
			return _value.SetInt(value);
		}
		public bool AssignFloat(string key, float value)
		{
			NamedItem _value;
			if (!this.TryGetItem(key, out _value))
			{
				return false;
			}
			return _value.SetFloat(value);
		}
		public bool AssignString(string key, string value)
		{
			NamedItem _value;
			if (!this.TryGetItem(key, out _value))
			{
				return false;
			}
			return _value.SetString(value);
		}
		public bool AssignValue(string key, object value)
		{
			NamedItem _value;
			if (!this.TryGetItem(key, out _value))
			{
				// The new item's type follows the runtime type of value. AssignValue("speed",
				// 2.5f) adds a FloatValue keyed "speed" and sets 2.5f on it, while a double 2.5
				// would get a StringValue.
				Type type = value.GetType();
				if (type == typeof(bool))
				{
					_value = new BoolValue();
				}
				else if (type == typeof(int))
				{
					_value = new IntValue();
				}
				else if (type == typeof(float))
				{
					_value = new FloatValue();
				}
				else
				{
					_value = new StringValue();
				}
				_value.SetKeyValue(key);
				// The result of Add is not checked; the value is set on the new item either way.
				Add(_value);
			}
			return _value.SetValue(value);
		}
		public object ReadValue(string key)
		{
			NamedItem _value;
			if (!this.TryGetItem(key, out _value))
			{
				return null;
			}
			return _value.GetValue();
		}
	}
	
}
