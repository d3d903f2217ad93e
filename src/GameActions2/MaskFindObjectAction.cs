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
		/// Fails and logs when the MaskGameLevel form is missing. Otherwise it uncovers the object
		/// by name.
		/// </summary>
		protected override bool OnExecute(ScriptContext context)
		{
			MaskGameLevel level = WindowManager.Instance.FindForm<MaskGameLevel>();
			if (level == null)
			{
				LogSinkRegistry.WriteToDefault("Error: FindObjectForm is not registered!!!");
				return false;
			}
			level.SpawnByName(context.GetArgument(0).ToString());
			return true;
		}

		public const string ActionName = "MaskFindObject";
	}
}
