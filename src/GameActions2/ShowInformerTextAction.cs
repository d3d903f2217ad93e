/*
 * Script command that passes its string argument to PlaySound on the game scene.
 */
namespace GameActions2
{
	using App.Widgets;
	using db;
	using Execution;
	using Forms;

	public class ShowInformerTextAction : Function
	{
		public ShowInformerTextAction()
		{
			this.AddArgument(StringTable.pae(64826), ValueType.String);
		}

		public override string GetName()
		{
			return StringTable.pae(64848);
		}

		protected override bool OnExecute(ScriptContext context)
		{
			GameScene scene = WindowManager.Instance.FindForm<GameScene>();
			// When the scene is missing, the call is skipped but the command still reports
			// success.
			if (scene != null)
			{
				scene.PlaySound(context.GetArgument(0).ToString());
			}
			return true;
		}

		public const string ActionName = "ShowInformerText";
	}
}
