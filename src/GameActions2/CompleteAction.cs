/*
 * Script command that looks up three forms and, for each one present, applies its configuration,
 * reapplies stored settings or resets the panel.
 */
namespace GameActions2
{
	using App.Widgets;
	using App.Windows;
	using Execution;
	using Forms;

	public class CompleteAction : Function
	{
		public CompleteAction()
		{
		}

		public override string GetName()
		{
			return "Complete";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			// Each form is optional and handled on its own; the command returns true even when
			// none of them is found.
			HoGameController controller = WindowManager.Instance.FindForm<HoGameController>();
			if (controller != null)
			{
				controller.ApplyConfiguration();
			}
			MaskGameLevel level = WindowManager.Instance.FindForm<MaskGameLevel>();
			if (level != null)
			{
				level.ApplyStoredSettings();
			}
			SkipPanel panel = WindowManager.Instance.FindForm<SkipPanel>();
			if (panel != null)
			{
				panel.ResetPanel();
			}
			return true;
		}

		public const string ActionName = "Complete";
	}
}
