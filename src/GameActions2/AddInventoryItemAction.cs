/*
 * Script command that puts an amount of an item into a slot of the default inventory and then asks
 * the quest screen, if it is open, to show the slot that changed.
 */
namespace GameActions2
{
	using App.Widgets;
	using db;
	using Execution;
	using Forms;
	using Inventory;
	using Inventory2;

	public class AddInventoryItemAction : Function
	{
		public AddInventoryItemAction()
		{
			this.AddArgument(StringTable.pae(66318), ValueType.Int);
			this.AddArgument(StringTable.pae(66340), ValueType.Int);
			this.AddArgument(StringTable.pae(66362), ValueType.Int);
		}

		public override string GetName()
		{
			return StringTable.pae(66382);
		}

		protected override bool OnExecute(ScriptContext context)
		{
			// The int arguments are cast to uint without checks, so a negative value such as -1
			// becomes 4294967295.
			uint slotId = (uint)context.GetArgument(0).AsInt();
			uint itemId = (uint)context.GetArgument(1).AsInt();
			uint amount = (uint)context.GetArgument(2).AsInt();
			Slot slot = InventoryContainer.Default.SetItem(slotId, itemId, amount);
			// A null slot from SetItem fails the command and skips the UI update.
			if (slot == null)
			{
				return false;
			}
			// The quest screen is optional; without it the item is still added and the command
			// succeeds.
			QuestScreen screen = WindowManager.Instance.FindForm<QuestScreen>();
			if (screen != null)
			{
				screen.GetOrScrollToSlot(slot.GetSlotIndex());
			}
			return true;
		}

		public const string ActionName = "AddInventoryItem";
	}
}
