/*
 * Base attribute access in which the name-based calls resolve an index through GetAttributeIndex
 * and then use the index-based overload. Every default here reports no attributes, so a subclass
 * has to override both the index lookup and the index overloads to expose any.
 */
using Serialization;

namespace Data2
{
	public abstract class AttributeHolder : Data2.IAttributed
	{
		public virtual bool SetAttribute(int index, Serialization.AttributeReader reader)
		{
			return false;
		}

		public virtual bool SetAttribute(string name, Serialization.AttributeReader reader)
		{
			// A null reader is refused before the name is looked up; the getter makes no such
			// check on its writer.
			if(reader == null)
			{
				return false;
			}
			int index = this.GetAttributeIndex(name);
			if(index < 0)
			{
				return false;
			}
			return this.SetAttribute(index, reader);
		}

		public virtual bool GetAttribute(int index, Serialization.AttributeWriter writer)
		{
			return false;
		}

		public virtual bool GetAttribute(string name, Serialization.AttributeWriter writer)
		{
			int index = this.GetAttributeIndex(name);
			if(index < 0)
			{
				return false;
			}
			return this.GetAttribute(index, writer);
		}

		public virtual string GetAttributeName(int index)
		{
			return null;
		}

		public virtual int GetAttributeIndex(string name)
		{
			return -1;
		}

		public virtual bool IsDefaultAttribute(int index)
		{
			return false;
		}

		public virtual int GetAttributeCount()
		{
			return 0;
		}
	}
}
