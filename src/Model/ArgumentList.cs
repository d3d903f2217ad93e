/*
 * Holds a node's argument expressions and, while loading, creates each one from its type name. A
 * static name-to-factory table is built on the first Allocate. It maps the name that each of the
 * twelve node classes reports to the lambda that makes that class.
 */
using System;
using System.Collections.Generic;
using App.Logic;
using Data2;

namespace Model
{
	/// <summary>
	/// The expressions of a statement or expression node, evaluated in order. Loading allocates
	/// each entry by the type name of its expression node.
	/// </summary>
	public class ArgumentList : Containers.TypedItemCollection<ExpressionNode>, IChildNode
	{
		public const string Keyword = "arguments";

		protected ICopyable ParentNode;

		/// <summary>
		/// The order here sets the order of GetItemTypeNames, and each lambda makes a fresh node.
		/// </summary>
		private static readonly Func<ExpressionNode>[] Factories =
		{
			() => new ConstantNode(), () => new ReferenceNode(), () => new FunctionRefExpression(),
			() => new ProcedureRefExpression(), () => new ArrayExpression(), () => new InvokeNode(),
			() => new CallNode(), () => new ExecuteRefNode(), () => new CompareCondition(),
			() => new LogicNode(), () => new ArithmeticExpression(), () => new CastExpression(),
		};

		private static Dictionary<string, Func<ExpressionNode>> FactoryByName;

		public ArgumentList() : base(Keyword)
		{
		}

		public ICopyable Parent
		{
			get { return ParentNode; }
			set { ParentNode = value; }
		}

		public override ICopyable Clone()
		{
			return new ArgumentList().Copy(this);
		}

		public override ICopyable Allocate(string typeName)
		{
			// Each factory runs once here to read its type name, and a later factory with the same
			// name replaces an earlier one. The table is filled in a local and assigned whole, so
			// FactoryByName is either null or complete.
			if (FactoryByName == null)
			{
				var table = new Dictionary<string, Func<ExpressionNode>>(StringComparer.Ordinal);
				foreach (Func<ExpressionNode> factory in Factories)
				{
					table[factory().GetTypeName()] = factory;
				}
				FactoryByName = table;
			}

			Func<ExpressionNode> found;
			// The null check keeps TryGetValue from throwing ArgumentNullException, so a null name
			// and an unknown name both give null.
			if (typeName != null && FactoryByName.TryGetValue(typeName, out found))
			{
				return found();
			}
			return null;
		}

		public override string[] GetItemTypeNames()
		{
			// Each call builds a throwaway node per factory instead of reading the cached table.
			var names = new string[Factories.Length];
			for (int i = 0; i < names.Length; i++)
			{
				names[i] = Factories[i]().GetTypeName();
			}
			return names;
		}
	}
}
