/*
 * Holds a string key for an item that can sit in a keyed ItemContainer, and exposes that key as
 * its single serializable attribute. Every key change goes through SetKeyValue, which both the
 * IKeyed setter and attribute loading use. A contained item is re-filed by removing it under its
 * old key, changing the field and adding it back. The typed getters and setters are defaults that
 * report no value and refuse writes, and SetValue routes a boxed value to them by its runtime
 * type.
 */
using System;
using Data2;
using Serialization;

namespace Attributes
{
	/// <summary>
	/// Item with a string key; while in an ItemContainer, changing the key also moves it inside
	/// that container.
	/// </summary>
	public class NamedItem : TypedObject, ICopyable, IKeyed<string>, IAttributed, IChildNode, IDisposable
	{
		public NamedItem()
		{
			bq.Bootstrap.pbr();
			this.KeyValue = string.Empty;
		}

		public ItemContainer GetContainer()
		{
			return this.Container;
		}

		public void SetContainer(ItemContainer value)
		{
			this.Container = value;
		}

		ICopyable IChildNode.Parent
		{
			get
			{
				return this.Container;
			}
			set
			{
				// Anything that isn't an ItemContainer, including null, detaches the item.
				this.Container = (value as ItemContainer);
			}
		}

		public string GetKeyValue()
		{
			return this.KeyValue;
		}

		public void SetKeyValue(string value)
		{
			if (this.KeyValue != value)
			{
				if (this.Container != null)
				{
					// If the container already holds the new key, the rename is dropped without
					// any signal and the old key stays.
					if (!this.Container.HasItem(value))
					{
						ItemContainer container = this.Container;
						// Removal must use the old key, before the field changes; Add then files
						// the item under the new one.
						container.RemoveItem(this.KeyValue);
						this.KeyValue = value;
						container.Add(this);
					}
				}
				else
				{
					this.KeyValue = value;
				}
			}
		}

		string IKeyed<string>.Key
		{
			get
			{
				return this.KeyValue;
			}
			set
			{
				this.SetKeyValue(value);
			}
		}

		int IKeyed<string>.KeyIndex
		{
			get
			{
				return 0;
			}
		}

		public bool HasKey()
		{
			return !string.IsNullOrEmpty(this.KeyValue);
		}

		public override string ToString()
		{
			return string.Format(db.StringTable.pae(5232), db.StringTable.pae(5254), this.KeyValue);
		}

		public override string GetTypeName()
		{
			return db.StringTable.pae(5266);
		}

		public override ICopyable Copy(ICopyable theOther)
		{
			NamedItem text = theOther as NamedItem;
			// The key is copied only while this item is outside a container, so a contained item
			// never changes key behind its container's back. Either way this is returned.
			if (text != null && this.Container == null)
			{
				this.KeyValue = text.GetKeyValue();
			}
			return this;
		}

		public override ICopyable Clone()
		{
			// The fresh item has no container, so the key is copied. The result is a NamedItem
			// even for a subclass that doesn't override Clone.
			return new NamedItem().Copy(this);
		}

		public override string GetAttributeName(int theIndex)
		{
			if (theIndex >= 0 && theIndex < 1)
			{
				return NamedItem.attributeNames.GetName(theIndex);
			}
			return string.Empty;
		}

		public override int GetAttributeIndex(string theName)
		{
			// Any negative result from the name table is reported as -1.
			int index = NamedItem.attributeNames.IndexOf(theName);
			if (index >= 0)
			{
				return index;
			}
			return -1;
		}

		public override bool SetAttribute(int theIndex, AttributeReader theSerializer)
		{
			if ((AttributeId)theIndex != AttributeId.Key)
			{
				return false;
			}
			// Loading goes through SetKeyValue, so the container rule above applies to a loaded
			// key as well.
			this.SetKeyValue(ReaderExtensions.ReadString(theSerializer));
			return true;
		}

		public override bool GetAttribute(int theIndex, AttributeWriter theSerializer)
		{
			if ((AttributeId)theIndex != AttributeId.Key)
			{
				return false;
			}
			theSerializer.Write(this.KeyValue);
			return true;
		}

		public override bool IsDefaultAttribute(int theIndex)
		{
			// Only the key attribute can be default, and only while the key is null or empty.
			return (AttributeId)theIndex == AttributeId.Key && string.IsNullOrEmpty(this.KeyValue);
		}

		public override int GetAttributeCount()
		{
			return 1;
		}

		public virtual string GetString()
		{
			return string.Empty;
		}

		public virtual bool GetBool()
		{
			return false;
		}

		public virtual int GetInt()
		{
			return 0;
		}

		public virtual float GetFloat()
		{
			return 0f;
		}

		public virtual bool SetString(string value)
		{
			return false;
		}

		public virtual bool SetBool(bool value)
		{
			return false;
		}

		public virtual bool SetInt(int value)
		{
			return false;
		}

		public virtual bool SetFloat(float value)
		{
			return false;
		}

		public virtual object GetValue()
		{
			return null;
		}

		public virtual bool SetValue(object value)
		{
			// Dispatch is by exact runtime type, so a null value throws here, and a double or long
			// falls through to SetString via ToString.
			Type typeFromHandle = value.GetType();
			if (typeFromHandle == typeof(bool))
			{
				return this.SetBool((bool)value);
			}
			if (typeFromHandle == typeof(int))
			{
				return this.SetInt((int)value);
			}
			if (typeFromHandle == typeof(float))
			{
				return this.SetFloat((float)value);
			}
			return this.SetString(value.ToString());
		}

		static NamedItem()
		{
			bq.Bootstrap.pbr();
			NamedItem.attributeNames = new AttributeNameTable(new string[]
			{
				db.StringTable.pae(5278)
			});
		}

		public const string ItemKeyName = "item";

		protected ItemContainer Container;

		protected string KeyValue;

		private static readonly AttributeNameTable attributeNames;
	}
}
