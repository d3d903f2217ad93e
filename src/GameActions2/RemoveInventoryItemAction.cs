/*
 * Script command that removes an item from one slot of the default inventory. It takes a slot id
 * and two further ids, resets the slot when its amount reaches zero, and refreshes the quest
 * screen if it is open.
 */
namespace GameActions2
{
	using App.Widgets;
	using db;
	using Execution;
	using Forms;
	using Inventory;

	public class RemoveInventoryItemAction : Function
	{
		public RemoveInventoryItemAction()
		{
			this.AddArgument(StringTable.pae(65654), ValueType.Int);
			this.AddArgument(StringTable.pae(65676), ValueType.Int);
			this.AddArgument(StringTable.pae(65698), ValueType.Int);
		}

		public override string GetName()
		{
			return "RemoveInventoryItem";
		}

		protected override bool OnExecute(ScriptContext context)
		{
			// Negative ints wrap when cast to uint, for example -1 becomes 4294967295.
			uint uiTestingCampaign = (uint)context.GetArgument(0).AsInt();
			uint objectiveId = (uint)context.GetArgument(1).AsInt();
			uint uiInvListId = (uint)context.GetArgument(2).AsInt();
			InventorySlot slot = InventoryContainer.Default.GetSlot(uiTestingCampaign);
			if (slot == null)
			{
				return false;
			}
			Inventory.SlotState state = slot.RemoveItem(objectiveId, uiInvListId);
			// A missing slot or a null state from RemoveItem fails the command before any UI work.
			if (state == null)
			{
				return false;
			}
			// When the remaining amount is exactly zero, the slot is reset instead of being kept
			// as an empty stack.
			if (state.GetAmount() == 0u)
			{
				state.ResetSlot();
			}
			QuestScreen screen = WindowManager.Instance.FindForm<QuestScreen>();
			if (screen != null)
			{
				screen.RefreshSlots();
			}
			return true;
		}

		public const string ActionName = "RemoveInventoryItem";
	}
}
