using App.Widgets;
using Catalogs;
using Forms;
using Presentation;
using Providers;
using Xunit;

namespace Game.Tests
{
	// These open game screens in WindowManager, where other classes look for none (the HUD and
	// take actions fail without one), so they run apart from the parallel tests.
	[CollectionDefinition("Screens", DisableParallelization = true)]
	public class ScreensCollection
	{
	}

	// Scene jobs on the game screens, opened in a window as OpenWindow builds one: the form class
	// registered under the screen's name is swapped in, and the widgets its layout would hold are
	// added before the window is entered.
	[Collection("Screens")]
	public class SceneJobTests
	{
		static SceneJobTests()
		{
			// GameSetup's form classes; ScriptTests adds its script libraries to the evaluator.
			ProfileCatalog.Instance.AddModule(new ProfileProvider());
		}

		static PageModule Open<TForm>(string name) where TForm : FormWidget
		{
			PageModule page = WindowManager.Instance.OpenWindow<FormWidget>("job_" + name);
			Assert.True(page.ReplaceForm<TForm>(name, name + ".xml"));
			return page;
		}

		// The script command finds the open mask level and uncovers the cover of that name.
		[Fact]
		public void MaskFindObjectUncoversTheNamedCoverOnTheMaskLevel()
		{
			string command = GameActions2.MaskFindObjectAction.ActionName;
			Assert.False(ScriptTests.Act("Game", command, "lid"));
			PageModule page = Open<MaskGameLevel>(MaskGameLevel.GameName);
			try
			{
				var view = new SceneWidget();
				view.SetKey(db.StringTable.Get(24534));
				page.Form.AddChild(view);
				var lid = new Beams.CollisionMask();
				lid.SetKey("lid");
				view.Scene.GetRoot().AddChild(lid);
				Assert.True(lid.GetEnabledOverride());

				Assert.True(ScriptTests.Act("Game", command, "lid"));
				Assert.False(lid.GetEnabledOverride());
			}
			finally
			{
				WindowManager.Instance.CloseWindow(page);
			}
		}

		// A press on a filled inventory slot of the quest screen drags its item out; cancelling
		// the drag takes the slot's highlight off again.
		[Fact]
		public void PressingAnInventorySlotDragsItsItemOut()
		{
			var entry = new Game.Items.ItemEntry();
			entry.SetKey(901);
			Game.Items.ItemTable.Default.AddItem(entry);
			Inventory.InventoryContainer.Default.GetSlot(0).AddItem(901, 1);
			PageModule page = Open<QuestScreen>(QuestScreen.QuestGameName);
			try
			{
				var slot = new SlotControl();
				slot.SetKey("slot_0");
				page.Form.AddChild(slot);
				page.RaiseEnterEvent();

				slot.OnEditStarted(slot);
				slot.OnDragStarted(Input.PointerEvent.Mouse0, Geometry.Point.Zero);
				Assert.True(slot.GetHighlighted());
				Assert.True(TooltipController.Instance.GetIsShowing());
				Assert.True(TooltipController.Instance.Hide());
				Assert.False(slot.GetHighlighted());
			}
			finally
			{
				TooltipController.Instance.Hide();
				WindowManager.Instance.CloseWindow(page);
				Game.Items.ItemTable.Default.RemoveKey(901);
				Inventory.InventoryContainer.Default.Reconstruct();
			}
		}
	}
}
