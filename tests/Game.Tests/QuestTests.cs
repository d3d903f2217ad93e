using System;
using System.IO;
using System.Reflection;
using App.FileSystem;
using App.Widgets;
using Forms;
using Geometry;
using Inventory;
using Presentation;
using Serialization2;
using Xunit;
using S = db.StringTable;

namespace Game.Tests
{
	// The quest screen opened as the program opens it, its scenes loaded from files through the
	// screen's own paths, and played through the host's pointer.
	public class QuestTests
	{
		// A scene object as SceneTests writes it (type-name keys 46988, 47008 and 47028), named
		// (1382) and placed by its first key (frame 8190, position 8570, and more attributes).
		static string Node(string type, string body)
		{
			return "{\"46988\":\"" + type + "\",\"47008\":\"" + type + "\",\"47028\":\"" + type + "\"," + body + "}";
		}

		static string Object(string type, string name, string body, int x, int y, string key = "")
		{
			string first = "{\"46988\":\"" + S.Get(45806) + "\",\"47008\":\"key\",\"47028\":\"key\",\"" + S.Get(8190) + "\":0,\"" +
				S.Get(8570) + "\":\"" + x + ";" + y + "\"" + key + "}";
			return Node(type, "\"" + S.Get(1382) + "\":\"" + name + "\"," + body + "\"47110\":[" + Node("animation", "\"47088\":[" + first + "]") + "]");
		}

		static string SceneText(params string[] objects)
		{
			string root = Node(new App.Drawing.RootElement().GetTypeName(), "\"47110\":[" + Node("children", "\"47088\":[" + string.Join(",", objects) + "]") + "]");
			return Node(new App.Drawing.Sequence().GetTypeName(), "\"47110\":[" + root + "]");
		}

		// The quest screen, opened by Session.LoadScene, with the children its layout would hold
		// built in code (the layout is not part of this source): the scene view, the hidden
		// close-up view and one bar slot. A pressed scene view takes the pointer only while its
		// click-through flag is off, as a layout sets it.
		sealed class Quest : IDisposable
		{
			public QuestScreen Screen;
			public SceneWidget View;
			public SceneWidget SubScene;
			public SlotControl Slot;
			PageModule page;
			readonly string root = Path.Combine(Path.GetTempPath(), "quest-" + Path.GetRandomFileName());
			readonly string scheme = ResourceRegistry.Instance.GetScheme("scene");
			SubDirectoryFileSystem files;
			bool format;
			readonly uint item;

			public Quest(uint item, string notes)
			{
				this.item = item;
				try
				{
					Open(notes);
				}
				catch
				{
					Dispose();
					throw;
				}
			}

			void Open(string notes)
			{
				Play.Boot();
				// Scene paths carry no scheme and no extension, so they take the default scheme
				// (id 44402) and the default format (id 47152); in the game these are words of a
				// registered file system and serializer. Here the default scheme gets a folder and
				// the JSON serializer stands in for the default format.
				files = new SubDirectoryFileSystem(new Storage.LocalFileSystem(), root);
				ResourceRegistry.Instance.RegisterHandler(scheme, files);
				format = FormatRegistry.Instance.Register(new TextTreeFormat(FormatRegistry.Instance.DefaultPath));
				var entry = new Game.Items.ItemEntry();
				entry.SetKey(item);
				entry.SetNotes(notes);
				Game.Items.ItemTable.Default.AddItem(entry);
				Sessions.Session.Instance.LoadScene(QuestScreen.QuestGameName, string.Empty);
				page = Play.Until(QuestScreen.QuestGameName);
				Screen = (QuestScreen)page.Form;
				Screen.SetBounds(new Rect2(0, 0, 1024, 768));
				View = Add(S.Get(24534), new Rect2(0, 0, 1024, 768));
				SubScene = Add(S.Get(53176), new Rect2(300, 100, 400, 400));
				SubScene.Visible = false;
				Slot = new SlotControl();
				Slot.SetKey("slot_0");
				Slot.SetBounds(new Rect2(20, 680, 64, 64));
				Play.Add(Screen, Slot);
			}

			SceneWidget Add(string key, Rect2 bounds)
			{
				var view = new SceneWidget();
				view.SetKey(key);
				view.SetBounds(bounds);
				view.SetClickThrough(false);
				return Play.Add(Screen, view);
			}

			// A scene file at the path that the program's load asks for.
			public void Write(string folder, string name, string text)
			{
				string path = Path.Combine(root, FormatRegistry.Instance.ResolveFullPath(PathUtil.CombineNormalized(folder, name)));
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, text);
			}

			public void Dispose()
			{
				TooltipController.Instance.Hide();
				TooltipController.Instance.SetStateCallback(null);
				if (page != null)
				{
					WindowManager.Instance.CloseWindow(page);
				}
				Game.Items.ItemTable.Default.RemoveKey(item);
				InventoryContainer.Default.Reconstruct();
				ResourceRegistry.Instance.FindHandlers(scheme).Remove(files);
				if (format)
				{
					FormatRegistry.Instance.Unregister(FormatRegistry.Instance.DefaultPath);
				}
				if (Directory.Exists(root))
				{
					Directory.Delete(root, true);
				}
			}
		}

		// ItemSwitch takes a dragged page whose type name is "c"; the item stack that the slot's
		// drag carries names its type by id 59618, one word with it in the game but its digits
		// under the stand-in. When the drag shows, its page is swapped for the same stack under
		// the name the switch compares with.
		class Stack : Inventory3.ItemStack, IDragTarget
		{
			public Stack(uint id, uint amount) : base(id, amount) { }
			string IDragTarget.GetTypeName() { return "c"; }
		}

		// The scene's item is taken into the bar; a press on its slot drags it out through
		// TooltipController. Let go over nothing, the drag is cancelled and the item stays; let
		// go over the item switch whose case asks for it, the item is used on the switch and
		// leaves the inventory.
		[Fact]
		public void AnItemDraggedFromItsSlotOntoTheItemSwitchIsUsedOnIt()
		{
			using (var quest = new Quest(901, string.Empty))
			{
				string key = Object(Game.Switches.ScriptObject.ItemKind, "key", "\"text_color\":901,", 100, 100);
				string @case = Node("case", "\"" + S.Get(67134) + "\":901,\"" + S.Get(67146) + "\":1,\"" + S.Get(67170) + "\":\"open\"");
				// The switch's hotspot is wide: the scene hands it to the drag after the move that
				// enters it, and it accepts the item on the pointer's next move over it.
				string door = Object(Game.Switches.ItemSwitch.ItemSwitchName, "door", "\"47110\":[" + Node("cases", "\"47088\":[" + @case + "]") + "],", 700, 150,
					",\"wpos\":\"-80;-80;80;-80;80;80;-80;80\"");
				quest.Write(quest.Screen.GetBasePath(), string.Format(S.Get(24810), "hall"), SceneText(key, door));
				Assert.True(quest.Screen.LoadScene("hall"));
				// The TakeItem command takes the item by its name into the bar; the item's id is its
				// "text_color" attribute.
				Assert.True(ScriptTests.Act("Game", new GameActions2.TakeItemAction().GetName(), "key"));
				InventorySlot pack = InventoryContainer.Default.GetSlot(0u);
				Assert.NotNull(pack.FindSlotByItem(901));
				FieldInfo page = typeof(TooltipController).GetField("Placement", BindingFlags.Instance | BindingFlags.NonPublic);
				TooltipController.Instance.SetStateCallback((state, view) =>
				{
					var stack = view.GetCurrentPage() as Inventory3.ItemStack;
					if (state == TooltipState.Shown && stack != null)
					{
						page.SetValue(TooltipController.Instance, new Stack(stack.GetId(), stack.GetQuantity()));
					}
				});

				Play.Drag(quest.Slot, new Point(900, 600));
				Assert.NotNull(pack.FindSlotByItem(901));
				Assert.False(quest.Slot.GetHighlighted());

				Play.Drag(quest.Slot, new Point(700, 150));
				Assert.Null(pack.FindSlotByItem(901));
			}
		}

		// A press on the slot of an item with notes opens the close-up that the notes name, loaded
		// from the sub-scene folder; a press on the close-up's empty space closes it again.
		[Fact]
		public void ANoteItemOpensItsCloseUpAndAPressOnEmptySpaceClosesIt()
		{
			using (var quest = new Quest(902, "Letter"))
			{
				quest.Write(quest.Screen.GetSubsceneFolder(), "letter" + S.Get(54062), SceneText(Object(Game.Switches.ScriptObject.ItemKind, "seal", string.Empty, 50, 50)));
				// Taken into the bar as the screen takes a picked item.
				Assert.True(quest.Screen.TryEnterGame(902, string.Empty, Vector22.Zero, null));

				Play.Click(quest.Slot);
				Assert.True(quest.SubScene.Visible);
				Assert.NotNull(quest.SubScene.FindElement("seal"));
				Assert.True(quest.Slot.GetHighlighted());

				Play.Click(quest.SubScene);
				Assert.False(quest.SubScene.Visible);
				Assert.Null(quest.SubScene.FindElement("seal"));
				Assert.False(quest.Slot.GetHighlighted());
			}
		}
	}
}
