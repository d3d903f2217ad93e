/*
 * Script command that advances guidance with a string and an int argument. The command succeeds or
 * fails according to what Advance returns.
 */
namespace GameActions2
{
	using db;
	using Execution;
	using Guidance;

	public class CheckTutorialAction : Function
	{
		public CheckTutorialAction()
		{
			this.AddArgument(StringTable.pae(63292), ValueType.String);
			this.AddArgument(StringTable.pae(63326), ValueType.Int);
		}

		public override string GetName()
		{
			return "CheckTutorial";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			return DefaultGuidanceController.Instance.Advance(context.GetArgument(0).ToString(), context.GetArgument(1).AsInt());
		}

		public const string ActionName = "CheckTutorial";
	}
}
