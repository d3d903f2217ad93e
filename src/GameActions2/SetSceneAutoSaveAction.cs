/*
 * Script command that sets the IsActive flag of the game scene form from its Boolean argument.
 */
namespace GameActions2
{
	using App.Logging2;
	using App.Widgets;
	using db;
	using Execution;
	using Forms;

	public class SetSceneAutoSaveAction : Function
	{
		public SetSceneAutoSaveAction()
		{
			this.AddArgument(StringTable.pae(64436), ValueType.Boolean);
		}

		public override string GetName()
		{
			return "SetSceneAutoSave";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			GameScene scene = WindowManager.Instance.FindForm<GameScene>();
			// A missing game scene is logged and fails; otherwise the flag is assigned directly.
			if (scene == null)
			{
				LogSinkRegistry.WriteToDefault("Error: CpScenes are not registered!!!");
				return false;
			}
			scene.IsActive = context.GetArgument(0).AsBool();
			return true;
		}

		public const string ActionName = "SetSceneAutoSave";
	}
}
