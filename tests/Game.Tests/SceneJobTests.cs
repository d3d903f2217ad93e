using Animation;
using App.Widgets;
using App.Windows;
using Forms;
using Geometry;
using Presentation;
using Sessions;
using Xunit;
using S = db.StringTable;

namespace Game.Tests
{
	// Scene jobs on the booted game.
	public class SceneJobTests
	{
		// Under the stand-in table the type names that the screens collect their items by are not
		// the names that Lever and CollisionMask give; in the product each pair names one type.
		class ListedLever : Beams.Lever
		{
			public override string GetTypeName() { return S.pae(60176); }
		}

		class ListedCover : Beams.CollisionMask
		{
			public override string GetTypeName() { return S.pae(55122); }
		}

		// The game screens finish or read their layout as they are entered (an empty level
		// completes at once, reading its scene widget), and no layout file can be read here (there
		// is no loader for them, and their element names are hidden). So a screen is opened as
		// OpenWindow builds a window: the form class registered under the screen's name is swapped
		// in, the test adds the widgets its layout would hold, then enters the window.
		static PageModule Open<TForm>(string name) where TForm : FormWidget
		{
			Play.Boot();
			PageModule page = WindowManager.Instance.OpenWindow<FormWidget>("job_" + name);
			Assert.True(page.ReplaceForm<TForm>(name, name + ".xml"));
			page.Form.SetBounds(new Rect2(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height));
			return page;
		}

		static TNode Keyed<TNode>(TNode node, string key) where TNode : Elements.SceneNode
		{
			node.SetKey(key);
			return node;
		}

		// The screen's scene view, and its carrier whose first track (named by the layout) flies
		// found items in one step.
		static SceneWidget AddScene(FormWidget form, out CarrierModule layer)
		{
			layer = new CarrierModule();
			var track = layer.GetSlot0Data();
			track.AddKeyAtFrame(0);
			track.AddKeyAtFrame(1);
			track.SetWrapMode(TrackMode.Once);
			form.AddChild(layer);
			form.AddChild(new EffectGroup());
			var view = Keyed(new SceneWidget(), S.Get(24534));
			form.AddChild(view);
			return view;
		}

		// The scene's load ends as a scene file's would (no scene files are part of this source),
		// and the window is entered. Under the stand-in table a screen labels a flight with one id
		// and checks its landing against another (one word in the product), so the landing gets
		// the label that is checked.
		static void Enter(PageModule page, SceneWidget view, CarrierModule layer, string landing)
		{
			view.HandleSceneLoaded(view.Scene, "level");
			page.RaiseEnterEvent();
			layer.SetItemHandler((CarrierItemHandler)((sender, kind, item) => item.SetLabel(landing)) + layer.GetItemHandler());
		}

		// A hidden-object level whose one listed item (cup) lies twice in the scene; the item
		// counters are built as the scene gets ready, so their list and template are wired first.
		static PageModule OpenHoLevel(params Widget[] layout)
		{
			PageModule page = Open<HoGameController>(HoGameController.HoGameName);
			SceneWidget view = AddScene(page.Form, out CarrierModule layer);
			Play.Add(page.Form, Keyed(new FlowLayout(), S.pae(59646)));
			Play.Add(page.Form, Keyed(new RichTextBlock(), S.pae(59700)));
			foreach (Widget widget in layout)
			{
				page.Form.AddChild(widget);
			}
			for (int i = 0; i < 2; i++)
			{
				var cup = Keyed(new ListedLever(), "cup" + i);
				cup.SetGroupKey("cup");
				view.Scene.GetRoot().AddChild(cup);
			}
			Enter(page, view, layer, S.pae(59886));
			return page;
		}

		static void Find(string command, string name)
		{
			Assert.True(ScriptTests.Act("Game", command, name));
			// The found item flies to its place.
			Play.Frames(20);
		}

		// Going to a scene: the session launches the scene's form behind the curtain registered
		// for it, which is gone once the form is open.
		[Fact]
		public void GoingToASceneOpensItsFormBehindTheSessionsCurtain()
		{
			Play.Boot();
			Session.Instance.LoadScene(MainGameScreen.MainGameName, "hall");
			Play.Frames(1);
			Assert.IsType<ShadowForm>(WindowManager.Instance.FindWindow(S.Get(69422)).Form);
			Assert.Null(WindowManager.Instance.FindWindow(MainGameScreen.MainGameName));
			PageModule scene = Play.Until(MainGameScreen.MainGameName);
			try
			{
				Assert.IsType<MainGameScreen>(scene.Form);
				Assert.Null(WindowManager.Instance.FindWindow(S.Get(69422)));
				// A hint taken on a screen whose layout binds no hint panel is still taken.
				Assert.True(((MainGameScreen)scene.Form).TryEnterGame(1, S.Get(53912), Vector22.Zero, null));
			}
			finally
			{
				WindowManager.Instance.CloseWindow(scene);
			}
		}

		// Finding a listed item (the script command does what a click on it does) flies it to its
		// counter; once none is left, the level completes and opens the completion form.
		[Fact]
		public void FindingTheListedItemsFinishesTheHiddenObjectLevel()
		{
			PageModule level = OpenHoLevel();
			string command = GameActions2.HoFindObjectAction.ActionName;
			try
			{
				Find(command, "cup0");
				Assert.Null(WindowManager.Instance.FindWindow(S.pae(60312)));
				Find(command, "cup1");
				Assert.IsType<HoCompleteForm>(WindowManager.Instance.FindWindow(S.pae(60312)).Form);
			}
			finally
			{
				WindowManager.Instance.CloseWindow(S.pae(60312));
				WindowManager.Instance.CloseWindow(level);
			}
		}

		// A hint asked for while the last item flies points from the scene's drag handle to its
		// switch with a line on the carrier's second track, which outlasts the flight; the level
		// still completes as the item lands.
		[Fact]
		public void TheLastItemLandingFinishesTheLevelWhileAHintLinePlays()
		{
			PageModule level = OpenHoLevel();
			var hoGame = (HoGameController)level.Form;
			var layer = hoGame.FindChild<CarrierModule>();
			var line = layer.GetSlot1Data();
			line.AddKeyAtFrame(0);
			line.AddKeyAtFrame(300);
			line.SetWrapMode(TrackMode.Once);
			var slot = new App.Drawing.DragSwitch();
			slot.GetCaseTable().Add(new App.Cases.ConditionCase("plate", null));
			var plate = Keyed(new App.Drawing.DragHandle(), "plate");
			plate.SetLockedOverride(false);
			slot.SetLockedOverride(false);
			var view = hoGame.FindChild<SceneWidget>();
			view.Scene.GetRoot().AddChild(slot);
			view.Scene.GetRoot().AddChild(plate);
			string command = GameActions2.HoFindObjectAction.ActionName;
			try
			{
				Find(command, "cup0");
				Assert.True(ScriptTests.Act("Game", command, "cup1"));
				Assert.True(hoGame.TryUseHint(out _));
				Play.Frames(20);
				Assert.IsType<HoCompleteForm>(WindowManager.Instance.FindWindow(S.pae(60312)).Form);
			}
			finally
			{
				WindowManager.Instance.CloseWindow(S.pae(60312));
				WindowManager.Instance.CloseWindow(level);
			}
		}

		// The mask command finds the open mask level and uncovers the cover of that name: the cover
		// flies to the icon that lists it, and the two are parted once it lands.
		[Fact]
		public void MaskCommandSendsTheNamedCoverToTheIconThatListsIt()
		{
			string command = GameActions2.MaskFindObjectAction.ActionName;
			Assert.False(ScriptTests.Act("Game", command, "lid"));
			PageModule page = Open<MaskGameLevel>(MaskGameLevel.GameName);
			try
			{
				SceneWidget view = AddScene(page.Form, out CarrierModule layer);
				// The icon list is filled as the scene gets ready, so it and its template are wired first.
				Play.Add(page.Form, Keyed(new FlowLayout(), S.pae(54608)));
				Play.Add(page.Form, Keyed(new IconWidget(), S.pae(54620)));
				var lid = Keyed(new ListedCover(), "lid");
				view.Scene.GetRoot().AddChild(lid);
				Enter(page, view, layer, S.pae(54806));
				var icon = Assert.IsType<IconWidget>(lid.GetTag());
				Assert.Same(lid, icon.GetTag());
				Assert.True(lid.GetEnabledOverride());

				Find(command, "lid");
				Assert.False(lid.GetEnabledOverride());
				Assert.Null(lid.GetTag());
				Assert.Null(icon.GetTag());
			}
			finally
			{
				WindowManager.Instance.CloseWindow(page);
			}
		}

		// A click on the hint button spends a hint through the screen's TryUseHint; with none left
		// the panel counts down, a request on its waiting button is refused, and once the count
		// down (the profile's time limit) ends the hint is back and the next click spends it.
		[Fact]
		public void AHintRequestUsesTheScreensHintAndAnotherWaitsForTheRecharge()
		{
			Play.Boot();
			// The count down reads the current profile's time limit.
			Game.Saves.SaveManager.Instance.CreateProfile("Hinter");
			Game.Saves.SaveManager.Instance.ActivateProfileNamed("Hinter");
			var panel = Keyed(new HintPanel(), S.Get(53262));
			PageModule level = null;
			try
			{
				// The hint panel's own layout: its hint button and the button shown while it waits,
				// bound as the panel reads its layout. Under the stand-in table the keys a button is
				// bound by differ from the keys its click is checked against (one word in the product),
				// so each button then takes the key that is checked.
				panel.SetBounds(new Rect2(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height));
				var hint = Keyed(new ButtonControl(), S.pae(55598));
				var waiting = Keyed(new ButtonControl(), S.pae(55650));
				panel.AddChild(hint);
				panel.AddChild(waiting);
				hint.SetBounds(new Rect2(100, 100, 200, 140));
				waiting.SetBounds(new Rect2(300, 100, 400, 140));
				panel.MarkChildren(panel);
				hint.SetKey(S.pae(55772));
				waiting.SetKey(S.pae(55824));
				level = OpenHoLevel(panel);
				// The one hint the difficulty's config (hidden keys) gives a new session.
				Inventory.SlotState hints = Inventory.InventoryContainer.Default.GetItem(1u, 0u);
				hints.AddAmount(0u, 1u);
				Play.Click(hint);
				Assert.Equal(0u, hints.GetAmount());
				Assert.False(hint.Visible);
				Play.Click(waiting);
				Assert.Equal(0u, hints.GetAmount());
				Play.Frames((int)(Game.Saves.SaveManager.Instance.GetCurrentProfile().GetTimeLimit() * 60) + 10);
				Assert.Equal(1u, hints.GetAmount());
				Assert.True(hint.Visible);
				Play.Click(hint);
				Assert.Equal(0u, hints.GetAmount());
			}
			finally
			{
				panel.FinishHint();
				WindowManager.Instance.CloseWindow(level);
				Game.Saves.SaveManager.Instance.DeleteProfile("Hinter");
			}
		}
	}
}
