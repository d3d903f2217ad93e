/*
 * Script command that saves the current profile under the name given in its string argument. It
 * always returns true.
 */
namespace GameActions2
{
	using db;
	using Execution;
	using Game.Saves;

	public class SaveToSlotAction : Function
	{
		public SaveToSlotAction()
		{
			this.AddArgument(StringTable.pae(64934), ValueType.String);
		}

		public override string GetName()
		{
			return StringTable.pae(64952);
		}

		protected override bool OnExecute(ScriptContext context)
		{
			SaveManager.Instance.SaveProfileAs(context.GetArgument(0).ToString());
			return true;
		}

		public const string ActionName = "SaveToSlot";
	}
}
