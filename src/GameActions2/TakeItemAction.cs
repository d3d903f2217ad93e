/*
 * Script command that passes its string argument to TryHandleDropByName on the quest screen.
 */
namespace GameActions2
{
	using App.Logging2;
	using App.Widgets;
	using db;
	using Execution;
	using Forms;

	public class TakeItemAction : Function
	{
		public TakeItemAction()
		{
			this.AddArgument(StringTable.pae(66484), ValueType.String);
		}

		public override string GetName()
		{
			return StringTable.pae(66514);
		}

		protected override bool OnExecute(ScriptContext context)
		{
			QuestScreen screen = WindowManager.Instance.FindForm<QuestScreen>();
			// A missing quest screen is logged with a message from the string table and fails; the
			// result of TryHandleDropByName is ignored.
			if (screen == null)
			{
				LogSinkRegistry.WriteToDefault(StringTable.pae(66534));
				return false;
			}
			screen.TryHandleDropByName(context.GetArgument(0).ToString());
			return true;
		}

		public const string ActionName = "TakeItem";
	}
}
