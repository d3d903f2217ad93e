/*
 * Finds a root scene object through the context, then looks up one named descendant per argument
 * and pushes each in argument order. If no root is found, it pushes nothing and returns false.
 */
using App.Drawing;
using db;
using Execution;

namespace App.Lookup
{
	public class FindEntityNode : Function
	{
		public const string FindEntity = "FindEntity";
		public FindEntityNode()
		{
			AddArgument(StringTable.pae(23170), ValueType.String);
			ReturnTypes.Add(ValueType.Object);
			Variadic = true;
		}

		public override string GetName()
		{
			return StringTable.pae(23188);
		}

		protected override bool OnExecute(ScriptContext context)
		{
			SceneObject root = SceneHelper.FindEntity(context);
			if (root == null)
			{
				return false;
			}
			int i = context.GetArgumentCount();
			for (int i2 = 0; i2 < i; i2++)
			{
				// Each argument is turned into its search name with ToString.
				SceneObject value = root.FindDescendantByName<SceneObject>(context.GetArgument(i2).ToString());
				context.PushResult().SetObject(value);
			}
			return true;
		}
	}
}
