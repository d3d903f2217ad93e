namespace GameActions2
{
	using App.Logging2;
	using App.Widgets;
	using db;
	using Execution;
	using Forms;

	public class MaskFindObjectAction : Function
	{
		public MaskFindObjectAction()
		{
			this.AddArgument(StringTable.pae(63940), ValueType.String);
		}

		public override string GetName()
		{
			return "MaskFindObject";
		}

		/// <summary>
		/// Fails and logs when the HoGameController form is missing. Otherwise it activates the
		/// object by name.
		/// </summary>
		protected override bool OnExecute(ScriptContext context)
		{
			HoGameController controller = WindowManager.Instance.FindForm<HoGameController>();
			if (controller == null)
			{
				LogSinkRegistry.WriteToDefault("Error: FindObjectForm is not registered!!!");
				return false;
			}
			controller.ActivateByName(context.GetArgument(0).ToString());
			return true;
		}

		public const string ActionName = "MaskFindObject";
	}
}
