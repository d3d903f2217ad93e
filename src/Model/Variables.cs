/*
 * Models a procedure's declared variables and the lists that hold them. VariableNode keeps a name
 * and a ValueType and exposes them through the attribute get, set and default methods as two
 * serialized attributes, name at 0 and type at 1. VariableCollection holds such nodes in order.
 */
using Data2;
using Execution;
using Serialization;

namespace Model
{
	/// <summary>
	/// A declared parameter or local variable of a procedure: a name and a value type. A new
	/// variable is Dynamic, so it takes whatever kind it is given.
	/// </summary>
	public class VariableNode : TypedObject, IChildNode
	{
		public const string Keyword = "variable";

		/// <summary>
		/// Empty and Dynamic are also what IsDefaultAttribute treats as default, so a new node
		/// reports both of its attributes as default.
		/// </summary>
		protected string Name = string.Empty;
		protected ValueType DataType = ValueType.Dynamic;
		protected ICopyable ParentNode;

		private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[] { "name", "type" });

		public VariableNode()
		{
		}

		public VariableNode(string name, ValueType type)
		{
			Name = name;
			DataType = type;
		}

		/// <summary>
		/// This is an explicit implementation, so Parent is reachable only through an IChildNode
		/// reference.
		/// </summary>
		ICopyable IChildNode.Parent
		{
			get { return ParentNode; }
			set { ParentNode = value; }
		}

		public string GetName()
		{
			return Name;
		}

		public ValueType GetDataType()
		{
			return DataType;
		}

		public override string ToString()
		{
			// For example, type Dynamic and name "count" give "Dynamic count".
			return DataType + " " + Name;
		}

		public override string GetTypeName()
		{
			return Keyword;
		}

		public override ICopyable Copy(ICopyable source)
		{
			// Only a VariableNode source copies the name and type, and this override never touches
			// ParentNode. Base Copy runs for any source.
			VariableNode other = source as VariableNode;
			if (other != null)
			{
				Name = other.Name;
				DataType = other.DataType;
			}
			return base.Copy(source);
		}

		public override ICopyable Clone()
		{
			return new VariableNode().Copy(this);
		}

		public override string GetAttributeName(int index)
		{
			// Indexes outside 0 and 1 get an empty name instead of reaching the table.
			if (index >= 0 && index < 2)
			{
				return AttributeNames.GetName(index);
			}
			return string.Empty;
		}

		public override int GetAttributeIndex(string name)
		{
			return AttributeNames.IndexOf(name);
		}

		public override bool SetAttribute(int index, AttributeReader reader)
		{
			switch ((VariableNodeAttribute)index)
			{
				case VariableNodeAttribute.Name:
					Name = ReaderExtensions.ReadString(reader);
					return true;
				case VariableNodeAttribute.Type:
					// The type is stored as one byte and cast back to ValueType without a range
					// check.
					DataType = (ValueType)ReaderExtensions.ReadByte(reader);
					return true;
			}
			return false;
		}

		public override bool GetAttribute(int index, AttributeWriter writer)
		{
			switch ((VariableNodeAttribute)index)
			{
				case VariableNodeAttribute.Name:
					writer.Write(Name);
					return true;
				case VariableNodeAttribute.Type:
					writer.Write((byte)DataType);
					return true;
			}
			return false;
		}

		public override bool IsDefaultAttribute(int index)
		{
			switch ((VariableNodeAttribute)index)
			{
				case VariableNodeAttribute.Name:
					// IsNullOrEmpty also covers a null Name, such as one passed to the
					// two-argument constructor.
					return string.IsNullOrEmpty(Name);
				case VariableNodeAttribute.Type:
					return DataType == ValueType.Dynamic;
			}
			return false;
		}

		public override int GetAttributeCount()
		{
			return 2;
		}
	}

	/// <summary>
	/// The parameters or the local variables of a procedure, in declaration order.
	/// </summary>
	public class VariableCollection : Containers.TypedItemCollection<VariableNode>, IChildNode
	{
		public const string VariablesName = "variables";

		protected ICopyable ParentNode;

		public VariableCollection() : base(VariablesName)
		{
		}

		public VariableCollection(string name) : base(name)
		{
		}

		public ICopyable Parent
		{
			get { return ParentNode; }
			set { ParentNode = value; }
		}

		public override ICopyable Clone()
		{
			// This passes the current TypeName, so a copy of a collection made with another name
			// keeps that name.
			return new VariableCollection(TypeName).Copy(this);
		}
	}
}
