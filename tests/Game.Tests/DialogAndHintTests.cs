using App.DialogTree;
using App.Widgets;
using App.Windows;
using Singletons;
using Xunit;

namespace Game.Tests
{
	// The conversation form that the ShowDialog action opens, and the main menu's hint sound.
	public class DialogAndHintTests
	{
		public DialogAndHintTests()
		{
			Play.Boot();
		}

		[Fact]
		public void ShowDialogOpensTheConversationFormWithItsDialog()
		{
			// A dialog whose speaker names one of its nodes, as the loaded dialog files give it.
			var dialog = new DialogRecord();
			dialog.SetKeyValue("intro");
			dialog.SetSpeaker("start");
			// Its first node offers two replies, each naming the node it leads to.
			foreach (string key in new[] { "start", "ask", "bribe" })
			{
				var node = new DialogNode();
				node.SetKey(key);
				dialog.Nodes.Add(node);
			}
			foreach (string key in new[] { "ask", "bribe" })
			{
				var choice = new Choice();
				choice.SetTitle(key);
				choice.SetValue(key);
				dialog.Nodes.Find("start").Add(choice);
			}
			DefaultState.Instance.GetModels().Add(dialog);
			string showDialog = new GameActions2.ShowDialogAction().GetName();

			// The action runs from a script through the game action set that GameSetup adds.
			Assert.True(ScriptTests.Act("Game", showDialog, "intro"));
			PageModule page = WindowManager.Instance.FindWindow(db.StringTable.pae(66294));
			var form = Assert.IsType<CoreDialogForm>(page.Form);
			Assert.Same(dialog, form.GetDialog());
			Assert.Same(DefaultState.Instance, form.GetCore());
			// The form's layout is not part of this source: its reply list and its reply template,
			// with the font the layout names, are added here. The replies' texts are hidden ids,
			// which read as digits.
			var font = Play.DigitFont();
			Resources.ResourceManager.Instance.CreateResource<Resources.FontResource>("reply", "fonts", "reply.fnt").SetFontAsset(font);
			var list = new FlowLayout();
			list.SetKey(db.StringTable.pae(74064));
			list.SetBounds(new Geometry.Rect2(0, 0, 400, 100));
			Play.Add(form, list);
			Play.AddButton(form, db.StringTable.pae(74098), 0, 600).SetTitle("reply");
			// The layout comes before the dialog as the form opens: the dialog is set again on it.
			form.SetDialog(null);
			form.SetDialog(dialog);
			// The form slides in and stays shown once its slide has ended, for its replies to be clicked.
			Play.Frames(60);
			Assert.Same(page, WindowManager.Instance.FindWindow(db.StringTable.pae(66294)));
			Assert.True(page.GetFormVisible());
			// A click on a reply, measured in the template's font, moves the dialog to its node,
			// which offers no replies.
			Play.Click(list.FindChild<ButtonControl>("bribe"));
			Assert.Equal(0, list.GetChildCount());
			WindowManager.Instance.CloseWindow(page);

			// An unknown dialog, or one whose title names no node, opens nothing.
			Assert.False(ScriptTests.Act("Game", showDialog, "nothing"));
			dialog.SetSpeaker("elsewhere");
			Assert.False(ScriptTests.Act("Game", showDialog, "intro"));
			Assert.Null(WindowManager.Instance.FindWindow(db.StringTable.pae(66294)));
			DefaultState.Instance.GetModels().Remove(dialog);
		}

		// A dialog whose speaker names its first node, which offers one reply leading to a node
		// with none.
		static DialogRecord AddDialog(string key, string first, string reply)
		{
			var dialog = new DialogRecord();
			dialog.SetKeyValue(key);
			dialog.SetSpeaker(first);
			foreach (string nodeKey in new[] { first, reply })
			{
				var node = new DialogNode();
				node.SetKey(nodeKey);
				dialog.Nodes.Add(node);
			}
			var choice = new Choice();
			choice.SetTitle(reply);
			choice.SetValue(reply);
			dialog.Nodes.Find(first).Add(choice);
			DefaultState.Instance.GetModels().Add(dialog);
			return dialog;
		}

		// The conversation form, once a reply was picked in one dialog, shows the next dialog set
		// on it from that dialog's first node.
		[Fact]
		public void TheNextDialogOnTheFormStartsAtItsFirstNode()
		{
			DialogRecord porter = AddDialog("porter", "gate", "pass");
			DialogRecord smith = AddDialog("smith", "forge", "buy");
			Assert.True(ScriptTests.Act("Game", new GameActions2.ShowDialogAction().GetName(), "porter"));
			PageModule page = WindowManager.Instance.FindWindow(db.StringTable.pae(66294));
			var form = (CoreDialogForm)page.Form;
			// The form's reply list and reply template, with their font, as its layout gives them.
			var font = Play.DigitFont();
			Resources.ResourceManager.Instance.CreateResource<Resources.FontResource>("answer", "fonts", "answer.fnt").SetFontAsset(font);
			var list = new FlowLayout();
			list.SetKey(db.StringTable.pae(74064));
			list.SetBounds(new Geometry.Rect2(0, 0, 400, 100));
			Play.Add(form, list);
			Play.AddButton(form, db.StringTable.pae(74098), 0, 600).SetTitle("answer");
			form.SetDialog(null);
			form.SetDialog(porter);
			Play.Frames(60);
			Play.Click(list.FindChild<ButtonControl>("pass"));
			Assert.Equal(0, list.GetChildCount());

			form.SetDialog(smith);
			Play.Frames(2);
			Assert.NotNull(list.FindChild<ButtonControl>("buy"));
			WindowManager.Instance.CloseWindow(page);
			DefaultState.Instance.GetModels().Remove(porter);
			DefaultState.Instance.GetModels().Remove(smith);
		}

		[Fact]
		public void EditorButtonPlaysTheHintPanelForThreeSecondsThenStopsIt()
		{
			string root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "hint-audio-" + System.Guid.NewGuid().ToString("N"));
			System.IO.Directory.CreateDirectory(root);
			System.IO.File.WriteAllBytes(System.IO.Path.Combine(root, "hint.wav"), new byte[64]);
			string resources = UnityEngine.Resources.Root;
			UnityEngine.Resources.Root = root;
			try
			{
				Resources.ResourceManager.Instance.CreateResource<Resources.SoundResource>("hint", "menu", "hint.wav");
				// The game adds its voice groups under hidden ids, and the menu looks this one up by a
				// plain name: it is added here under that name.
				var panel = new Assets.BehaviourFactoryOne();
				Assets.AssetManager.Instance.AddBundle("hint_panel", panel);
				// A looping voice, so only the panel's time ends it.
				Assets.AudioPlayer voice = panel.PlayWithVolumeAndPan("hint", true);

				// With no profile the menu asks for a new player first; the button continues the
				// session that a started game has.
				Game.Saves.SaveManager.Instance.CreateProfile("Hinted");
				Sessions.Session.Instance.Reset();
				Sessions.Session.Instance.LoadScene(Forms.MainMenuScreen.MainMenuName, string.Empty);
				PageModule menu = Play.Until(Forms.MainMenuScreen.MainMenuName);
				// The menu's layout is not part of this source: its button is added here.
				Play.Click(Play.AddButton(menu.Form, "btn_editor", 100, 100));

				// The game's frames run the panel's time: still playing after 2 s, stopped after 3.
				Play.Frames(110);
				Assert.True(voice.IsPlaying());
				Assert.Equal(2f, panel.GetProgress() * 3f, 0);
				Play.Frames(90);
				Assert.False(voice.IsPlaying());
			}
			finally
			{
				Assets.AssetManager.Instance.RemoveBundle("hint_panel");
				Game.Saves.SaveManager.Instance.DeleteProfile("Hinted");
				UnityEngine.Resources.Root = resources;
			}
		}
	}
}
