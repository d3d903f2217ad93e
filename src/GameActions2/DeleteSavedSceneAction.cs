/*
 * Script command that calls TryDeployResources on the game scene form.
 */
namespace GameActions2
{
	using App.Logging2;
	using App.Widgets;
	using db;
	using Execution;
	using Forms;

	public class DeleteSavedSceneAction : Function
	{
		public DeleteSavedSceneAction()
		{
		}

		public override string GetName()
		{
			return StringTable.pae(64536);
		}

		protected override bool OnExecute(ScriptContext context)
		{
			GameScene scene = WindowManager.Instance.FindForm<GameScene>();
			// A missing game scene makes the command log a message from the string table and fail.
			if (scene == null)
			{
				LogSinkRegistry.WriteToDefault(StringTable.pae(64572));
				return false;
			}
			scene.TryDeployResources();
			return true;
		}

		public const string ActionName = "DeleteSavedScene";
	}
}
