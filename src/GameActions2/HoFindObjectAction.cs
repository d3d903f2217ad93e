/*
 * Script command that activates an object in the hidden-object game controller by the name given
 * in its string argument.
 */
namespace GameActions2
{
	using App.Logging2;
	using App.Widgets;
	using db;
	using Execution;
	using Forms;

	public class HoFindObjectAction : Function
	{
		public HoFindObjectAction()
		{
			this.AddArgument(StringTable.pae(64056), ValueType.String);
		}

		public override string GetName()
		{
			return "HoFindObject";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			HoGameController controller = WindowManager.Instance.FindForm<HoGameController>();
			// Without the controller the command logs an error and fails.
			if (controller == null)
			{
				LogSinkRegistry.WriteToDefault("Error: FindObjectForm is not registered!!!");
				return false;
			}
			controller.ActivateByName(context.GetArgument(0).ToString());
			return true;
		}

		public const string ActionName = "HoFindObject";
	}
}
