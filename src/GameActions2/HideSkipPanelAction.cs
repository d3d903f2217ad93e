namespace GameActions2
{
	using App.Drawing;
	using App.Lookup;
	using App.Windows;
	using db;
	using Execution;

	public class HideSkipPanelAction : Function
	{
		public HideSkipPanelAction()
		{
			this.AddArgument(StringTable.pae(65454), ValueType.String);
		}

		public override string GetName()
		{
			return "HideSkipPanel";
		}

		/// <summary>
		/// The named child of the current entity must exist. Its playback is halted before the
		/// panel is hidden.
		/// </summary>
		protected override bool OnExecute(ScriptContext context)
		{
			SceneObject entity = SceneHelper.FindEntity(context);
			if (entity == null)
			{
				return false;
			}
			entity = entity.FindDescendantByName<SceneObject>((string)context.GetArgument(0));
			if (entity == null)
			{
				return false;
			}
			entity.Halt();
			SkipPanel.HidePanel();
			return true;
		}

		public const string ActionName = "HideSkipPanel";
	}
}
