/*
 * Script command that passes its two string arguments to CompleteAndRemoveObjective on the shared
 * objective tracker.
 */
namespace GameActions2
{
	using db;
	using Execution;
	using Tracking;

	public class MarkMapPointAction : Function
	{
		public MarkMapPointAction()
		{
			this.AddArgument(StringTable.pae(65202), ValueType.String);
			this.AddArgument(StringTable.pae(65230), ValueType.String);
		}

		public override string GetName()
		{
			return "MarkMapPoint";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			// The argument order is kept as given, and the command reports success whatever the
			// tracker does.
			SharedObjectiveTracker.Instance.CompleteAndRemoveObjective(context.GetArgument(0).ToString(), context.GetArgument(1).ToString());
			return true;
		}

		public const string ActionName = "MarkMapPoint";
	}
}
