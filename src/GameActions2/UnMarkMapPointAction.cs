namespace GameActions2
{
	using db;
	using Execution;
	using Tracking;

	public class UnMarkMapPointAction : Function
	{
		public UnMarkMapPointAction()
		{
			this.AddArgument(StringTable.pae(63852), ValueType.String);
			this.AddArgument(StringTable.pae(63880), ValueType.String);
		}

		public override string GetName()
		{
			return "UnMarkMapPoint";
		}

		/// <summary>
		/// Takes two strings and passes both on as given.
		/// </summary>
		protected override bool OnExecute(ScriptContext context)
		{
			SharedObjectiveTracker.Instance.MarkIncomplete(context.GetArgument(0).ToString(), context.GetArgument(1).ToString());
			return true;
		}

		public const string ActionName = "UnMarkMapPoint";
	}
}
