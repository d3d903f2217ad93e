/*
 * An element whose only state is its type name, which ToString and GetTypeName return and Clone
 * passes to the new copy. It reports no attributes: the count is zero, every index counts as
 * default, and reads and writes succeed without touching the value.
 */
using Serialization;

namespace Data2
{
	public class NamedElement : TypedObject
	{
		protected string typeName;

		public NamedElement(string name)
		{
			typeName = string.Empty;
			typeName = name;
		}

		public override string ToString()
		{
			return typeName;
		}
		public override string GetTypeName()
		{
			return typeName;
		}
		public override ICopyable Clone()
		{
			return new NamedElement(typeName).Copy(this);
		}
		public override bool GetAttribute(int index, AttributeWriter val)
		{
			return true;
		}
		public override bool SetAttribute(int index, AttributeReader val)
		{
			return true;
		}
		public override string GetAttributeName(int index)
		{
			return string.Empty;
		}
		public override int GetAttributeIndex(string name)
		{
			// Every name resolves to index 0, so a caller that treats a non-negative index as
			// known accepts any name.
			return 0;
		}
		public override bool IsDefaultAttribute(int index)
		{
			return true;
		}
		public override int GetAttributeCount()
		{
			return 0;
		}
	}
}
