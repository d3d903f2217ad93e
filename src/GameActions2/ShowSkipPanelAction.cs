/*
 * Script command that shows the skip panel for a named descendant of the current entity, using the
 * warning time of the current profile.
 */
namespace GameActions2
{
	using App.Drawing;
	using App.Lookup;
	using App.Windows;
	using db;
	using Execution;
	using Game.Saves;

	public class ShowSkipPanelAction : Function
	{
		public ShowSkipPanelAction()
		{
			this.AddArgument(StringTable.pae(65514), ValueType.String);
		}

		public override string GetName()
		{
			return "ShowSkipPanel";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			// Each lookup must succeed in order: entity, then the descendant named by the
			// argument, then the current profile. Any null fails the command.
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
			if (SaveManager.Instance.GetCurrentProfile() == null)
			{
				return false;
			}
			// The profile is fetched again here; the null check above guards this second call.
			SkipPanel.ShowFor(entity, SaveManager.Instance.GetCurrentProfile().GetWarningTime());
			return true;
		}

		public const string ActionName = "ShowSkipPanel";
	}
}
