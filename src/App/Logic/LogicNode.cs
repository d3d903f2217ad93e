/*
 * An expression node that holds a mode and a list of input expressions. It renders them as text
 * and stores the mode as one numbered attribute. The constructor creates the ArgumentList and adds
 * it as a child, so Inputs and the child list are the same object. ToString chooses a label from
 * the mode and joins the inputs with it. Attribute numbers start at 1 and map onto a one-entry
 * name table at index num - 1. Copy and Clone carry the mode across and leave the rest to the base
 * class.
 */
using System.Text;
using Data2;
using db;
using Model;
using Serialization;
using NodeMode = App.Logic.LogicMode;

namespace App.Logic
{
	public class LogicNode : ExpressionNode
	{
		public const string Logic = "logic";

		/// <summary>
		/// IsDefaultAttribute treats only none as the default value for this field.
		/// </summary>
		protected NodeMode Mode;

		protected ArgumentList Inputs;

		public LogicNode() : base(Logic)
		{
			this.Inputs = new ArgumentList();
			this.Add(this.Inputs);
		}

		/// <summary>
		/// Built in the static constructor with a single entry, which attribute number 1 maps to.
		/// </summary>
		private static readonly AttributeNameTable AttributeNames;

		public NodeMode GetMode()
		{
			return Mode;
		}

		public void SetMode(NodeMode mode)
		{
			Mode = mode;
		}

		public ArgumentList GetInputs()
		{
			return Inputs;
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder(128);
			string value = string.Empty;
			int num = Inputs.Count;
			// For any mode other than none, and or test, the label stays empty.
			switch (Mode)
			{
			case NodeMode.none:
				value = StringTable.pae(23454);
				break;
			case NodeMode.and:
				value = StringTable.pae(23464);
				break;
			case NodeMode.test:
				value = StringTable.pae(23472);
				// Test mode prints only the first input, when there is one.
				if (num > 1)
				{
					num = 1;
				}
				break;
			}
			stringBuilder.Append(StringTable.pae(23482));
			if (Mode == NodeMode.test)
			{
				// Reached when test mode has no inputs.
				if (num == 0)
				{
					stringBuilder.AppendFormat(StringTable.pae(23488), value);
				}
				else
				{
					bool flag = false;
					for (int i = 0; i < num; i++)
					{
						if (flag)
						{
							stringBuilder.Append(StringTable.pae(23508));
						}
						stringBuilder.AppendFormat(StringTable.pae(23516), value, Inputs.GetItem(i).ToString());
						flag = true;
					}
				}
			}
			else if (num == 0)
			{
				stringBuilder.AppendFormat(StringTable.pae(23534), value);
			}
			else
			{
				// The label is placed between neighbouring inputs. For three inputs the output is
				// input0, label, input1, label, input2, with separators around each label.
				for (int j = 0; j < num; j++)
				{
					if (j != 0)
					{
						stringBuilder.Append(StringTable.pae(23564));
						stringBuilder.Append(value);
						stringBuilder.Append(StringTable.pae(23570));
					}
					stringBuilder.Append(Inputs.GetItem(j).ToString());
				}
				// A single input has no neighbour to separate from, so the label is appended once
				// after it.
				if (num == 1)
				{
					stringBuilder.AppendFormat(StringTable.pae(23576), value);
				}
			}
			stringBuilder.Append(StringTable.pae(23598));
			return stringBuilder.ToString();
		}

		public override string GetTypeName()
		{
			return StringTable.pae(23604);
		}

		public override void Dispose()
		{
			base.Dispose();
		}

		public override ICopyable Copy(ICopyable a)
		{
			// Mode is copied only when the source is a LogicNode; base.Copy is called in every
			// case.
			LogicNode other = a as LogicNode;
			if (other != null)
			{
				Mode = other.Mode;
			}
			return base.Copy(a);
		}

		public override ICopyable Clone()
		{
			// The new node starts with its own empty Inputs list and then copies from this node.
			return new LogicNode().Copy(this);
		}

		public override string GetAttributeName(int num)
		{
			// Only attribute number 1 has a name; every other number gives an empty string.
			if (num >= 1 && num < 2)
			{
				return AttributeNames.GetName(num - 1);
			}
			return string.Empty;
		}

		public override int GetAttributeIndex(string attrName)
		{
			int num = AttributeNames.IndexOf(attrName);
			if (num >= 0)
			{
				// Shifts the zero-based table index to the one-based attribute number, so table
				// index 0 gives 1. An unknown name gives -1.
				return num + 1;
			}
			return -1;
		}

		public override bool SetAttribute(int fnum, AttributeReader reader)
		{
			LogicNodeAttribute id = (LogicNodeAttribute)fnum;
			if (id == LogicNodeAttribute.type)
			{
				// Reads the mode as an Int32, which matches the int that GetAttribute writes.
				Mode = (NodeMode)ReaderExtensions.ReadInt32(reader);
				return true;
			}
			return false;
		}

		public override bool GetAttribute(int fnum, AttributeWriter writer)
		{
			LogicNodeAttribute id = (LogicNodeAttribute)fnum;
			if (id == LogicNodeAttribute.type)
			{
				writer.Write((int)Mode);
				return true;
			}
			return false;
		}

		public override bool IsDefaultAttribute(int fnum)
		{
			LogicNodeAttribute id = (LogicNodeAttribute)fnum;
			// True only for the type attribute while the mode is none; every other attribute
			// number reports false.
			return id == LogicNodeAttribute.type && Mode == NodeMode.none;
		}

		public override int GetAttributeCount()
		{
			return 2;
		}

		static LogicNode()
		{
			AttributeNames = new AttributeNameTable(new string[1]
			{
				StringTable.pae(23618)
			});
		}
	}
}
