/*
 * Script functions for numbers and for the frame object, each built the same way. The constructor
 * declares the argument and return types. GetName returns the script name from the string table.
 * OnExecute reads arguments from the ScriptContext and pushes results onto it. Variadic nodes
 * repeat their work for every argument or every pair of arguments, so one call can push several
 * results. The context nodes read or replace the object held by the current frame.
 */
using Components;
using db;
using Execution;

namespace App.Logging
{
	public class AbsFloatNode : Function
	{
		public const string AbsF = "AbsF";
		public AbsFloatNode()
		{
			AddArgument(StringTable.pae(23212), ValueType.Float);
			ReturnTypes.Add(ValueType.Float);
			// Variadic lets callers pass more than the one declared argument, and OnExecute loops
			// over all of them.
			Variadic = true;
		}

		public override string GetName()
		{
			return StringTable.pae(23232);
		}

		protected override bool OnExecute(ScriptContext context)
		{
			int i = context.GetArgumentCount();
			for (int i2 = 0; i2 < i; i2++)
			{
				DataValue value = context.GetArgument(i2);
				// One result is pushed per argument, in argument order; for example (-1.5, 2)
				// pushes 1.5 and 2. With no arguments nothing is pushed and the call still
				// succeeds.
				context.PushResult().SetFloat(System.Math.Abs(value.AsFloat()));
			}
			return true;
		}
	}

	public class AbsIntNode : Function
	{
		public const string AbsI = "AbsI";
		public AbsIntNode()
		{
			AddArgument(StringTable.pae(23244), ValueType.Int);
			ReturnTypes.Add(ValueType.Int);
			Variadic = true;
		}

		public override string GetName()
		{
			return StringTable.pae(23264);
		}

		protected override bool OnExecute(ScriptContext context)
		{
			int i = context.GetArgumentCount();
			for (int i2 = 0; i2 < i; i2++)
			{
				DataValue value = context.GetArgument(i2);
				// System.Math.Abs throws OverflowException for int.MinValue, because its magnitude
				// has no Int32 form.
				context.PushResult().SetInt(System.Math.Abs(value.AsInt()));
			}
			return true;
		}
	}

	public class RandIntNode : Function
	{
		public const string RandI = "RandI";
		public RandIntNode()
		{
			AddArgument(StringTable.pae(23276), ValueType.Int);
			AddArgument(StringTable.pae(23292), ValueType.Int);
			ReturnTypes.Add(ValueType.Int);
			Variadic = true;
		}

		public override string GetName()
		{
			return StringTable.pae(23308);
		}

		protected override bool OnExecute(ScriptContext context)
		{
			int i = context.GetArgumentCount();
			// Starting at index 1 and stepping by 2 reads the pairs (0,1), (2,3), and so on. With
			// five arguments this pushes two results, and the fifth argument is never read.
			for (int i2 = 1; i2 < i; i2 += 2)
			{
				DataValue first = context.GetArgument(i2 - 1);
				DataValue second = context.GetArgument(i2);
				context.PushResult().SetInt(RandomUtil.NextIntBetween(first.AsInt(), second.AsInt()));
			}
			return true;
		}
	}

	public class RandFloatNode : Function
	{
		public const string RandF = "RandF";
		public RandFloatNode()
		{
			AddArgument(StringTable.pae(23322), ValueType.Float);
			AddArgument(StringTable.pae(23338), ValueType.Float);
			ReturnTypes.Add(ValueType.Float);
			Variadic = true;
		}

		public override string GetName()
		{
			return StringTable.pae(23354);
		}

		protected override bool OnExecute(ScriptContext context)
		{
			int i = context.GetArgumentCount();
			// Pairs are read the same way as in RandIntNode, giving one float per complete pair.
			for (int i2 = 1; i2 < i; i2 += 2)
			{
				DataValue first = context.GetArgument(i2 - 1);
				DataValue second = context.GetArgument(i2);
				context.PushResult().SetFloat(RandomUtil.NextFloatBetween(first.AsFloat(), second.AsFloat()));
			}
			return true;
		}
	}

	public class GetContextNode : Function
	{
		public const string GetContext = "GetContext";
		public GetContextNode()
		{
			// No arguments are declared; the node only returns the frame object.
			ReturnTypes.Add(ValueType.Object);
		}

		public override string GetName()
		{
			return StringTable.pae(23368);
		}

		protected override bool OnExecute(ScriptContext context)
		{
			context.PushResult().SetObject(context.GetFrameObject());
			return true;
		}
	}

	public class SetContextNode : Function
	{
		public const string SetContext = "SetContext";
		public SetContextNode()
		{
			AddArgument(StringTable.pae(23392), ValueType.Object);
		}

		public override string GetName()
		{
			return StringTable.pae(23416);
		}

		protected override bool OnExecute(ScriptContext context)
		{
			int i = context.GetArgumentCount();
			// With no argument the frame object is left as it was, and the call still reports
			// success.
			if (i >= 1)
			{
				context.SetFrameObject(context.GetArgument(0).AsObject());
			}
			return true;
		}
	}
}
