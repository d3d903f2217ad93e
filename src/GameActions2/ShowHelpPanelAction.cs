namespace GameActions2
{
	using App.Windows;
	using Components;
	using db;
	using Execution;
	using Game.Configuration;

	/// <summary>
	/// Script command that shows help text for a time taken from configuration, or from an optional
	/// second argument.
	/// </summary>
	public class ShowHelpPanelAction : Function
	{
		public ShowHelpPanelAction()
		{
			this.AddArgument(StringTable.pae(65364), ValueType.String);
		}

		public override string GetName()
		{
			return StringTable.pae(65386);
		}

		protected override bool OnExecute(ScriptContext context)
		{
			// The duration defaults to the config value, or to 3 seconds when the config has none.
			float duration = GameConfig.Default.ReadFloatOr(StringTable.pae(65416), 3f);
			// A second argument overrides that duration only if it converts to a float; for
			// example "5" gives 5, while a value that cannot convert keeps the default.
			if (context.GetArgumentCount() > 1)
			{
				DataValue value = context.GetArgument(1);
				if (value.TryChangeKind(ValueKind.Float))
				{
					duration = value.AsFloat();
				}
			}
			HelpPanel.Display(context.GetArgument(0).ToString(), duration);
			return true;
		}

		public const string ActionName = "ShowHelpPanel";
	}
}
