/*
 * Script command that passes its two string arguments, in order, to LoadScene on the session
 * instance. It always succeeds.
 */
namespace GameActions2
{
	using db;
	using Execution;
	using Sessions;

	public class StartSceneAction : Function
	{
		public StartSceneAction()
		{
			this.AddArgument(StringTable.pae(65574), ValueType.String);
			this.AddArgument(StringTable.pae(65602), ValueType.String);
		}

		public override string GetName()
		{
			return "StartScene";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			Session.Instance.LoadScene(context.GetArgument(0).ToString(), context.GetArgument(1).ToString());
			return true;
		}

		public const string ActionName = "StartScene";
	}
}
