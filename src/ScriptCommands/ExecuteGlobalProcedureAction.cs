/*
 * Script command that runs a procedure from the shared GlobalProcedures container by name. The
 * remaining arguments are pushed into a fresh scope, the host calls the procedure, and the scope
 * is then closed.
 */
namespace ScriptCommands
{
	using App.Logging2;
	using db;
	using Execution;
	using Model;

	public class ExecuteGlobalProcedureAction : Function
	{
		public ExecuteGlobalProcedureAction()
		{
			this.AddArgument(StringTable.pae(64254), ValueType.String);
		}

		public override string GetName()
		{
			return "ExecuteGlobalProcedure";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			GlobalProcedures procedures = GlobalProcedures.Instance;
			string name = context.GetArgument(0).ToString();
			// A null or empty name fails the command without logging.
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}
			Procedure procedure = procedures.FindScript(name);
			if (procedure == null)
			{
				LogSinkRegistry.WriteFormatToDefault("Can't find {0} procedure!!!", new object[]
				{
					name
				});
				return false;
			}
			int count = context.GetArgumentCount();
			// Values are read at index + i for i from 1 to count - 1. For example, with count 3
			// the values come from frame base + 2 and frame base + 3.
			int index = context.GetFrameBase() + 1;
			// Values pushed inside this scope go to the procedure call, and EndScope closes the
			// scope once the call returns.
			context.BeginScope();
			for (int i = 1; i < count; i++)
			{
				context.PushValue(context.GetValueAt(index + i));
			}
			bool result = context.GetHost().CallMethod(context, procedure);
			context.EndScope();
			return result;
		}

		public const string ActionName = "ExecuteGlobalProcedure";
	}
}
