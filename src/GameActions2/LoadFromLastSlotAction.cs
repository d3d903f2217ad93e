/*
 * Script command that calls ResetCurrentLevel on the save manager and always succeeds.
 */
namespace GameActions2
{
	using Execution;
	using Game.Saves;

	public class LoadFromLastSlotAction : Function
	{
		public LoadFromLastSlotAction()
		{
		}

		public override string GetName()
		{
			return "LoadFromLastSlot";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			SaveManager.Instance.ResetCurrentLevel();
			return true;
		}

		public const string ActionName = "LoadFromLastSlot";
	}
}
