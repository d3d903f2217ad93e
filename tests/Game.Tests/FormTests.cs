using System.Collections.Generic;
using App.Widgets;
using App.Windows;
using Catalogs;
using Providers;
using Xunit;

namespace Game.Tests
{
	public class FormTests
	{
		// A form that records what its wired children report.
		private class RecordingForm : FormWidget
		{
			public readonly List<string> Events = new List<string>();

			protected override void OnChildClicked(ButtonControl button, ButtonEventKind kind, DragArgs args)
			{
				base.OnChildClicked(button, kind, args);
				Events.Add("click:" + button.GetKey());
			}

			protected override void OnChildEnter(Slider slider, PropertyEventKind kind)
			{
				Events.Add("slider:" + slider.GetValue());
			}
		}

		private static readonly object Lock = new object();
		private static bool registered;

		private static void Register()
		{
			lock (Lock)
			{
				if (!registered)
				{
					ProfileCatalog.Instance.AddModule(new ProfileProvider());
					registered = true;
				}
			}
		}

		private static ButtonControl AddButton(FormWidget form, string key)
		{
			ButtonControl button = new ButtonControl();
			button.SetKey(key);
			form.AddChild(button);
			return button;
		}

		// Press and release over the button, as the page does for a click.
		private static void Click(ButtonControl button)
		{
			button.OnEditStarted(button);
			button.OnDragStarted(Input.PointerEvent.Mouse0, Geometry.Point.Zero);
			button.OnDragEnded(Input.PointerEvent.Mouse0, Geometry.Point.Zero);
		}

		// The main menu's quit button asks through the yes/no page, opened behind FormManager's
		// curtain; answering yes exits the game.
		[Fact]
		public void MainMenuQuitAsksAndYesQuitsTheGame()
		{
			Play.Boot();
			// With no profile the menu asks for a new player first.
			Game.Saves.SaveManager.Instance.CreateProfile("Quitter");
			try
			{
				Sessions.Session.Instance.LoadScene(Forms.MainMenuScreen.MainMenuName, string.Empty);
				PageModule menu = Play.Until(Forms.MainMenuScreen.MainMenuName);
				Play.Click(Play.AddButton(menu.Form, "btn_quit", 100, 100));
				PageModule question = Play.Until("frm_yesno");
				Assert.False(UnityEngine.Application.QuitRequested);
				Play.Click(Play.AddButton(question.Form, db.StringTable.pae(74344), 300, 300));
				Play.Frames(90);
				Assert.Null(WindowManager.Instance.FindWindow("frm_yesno"));
				Assert.True(UnityEngine.Application.QuitRequested);
			}
			finally
			{
				UnityEngine.Application.CancelQuit();
				Game.Saves.SaveManager.Instance.DeleteProfile("Quitter");
			}
		}

		[Fact]
		public void ButtonClickReachesTheFormHandler()
		{
			RecordingForm form = new RecordingForm();
			ButtonControl button = AddButton(form, "ok");
			form.OnAttached();
			Click(button);
			Assert.Equal(new[] { "click:ok" }, form.Events);
		}

		[Fact]
		public void SliderChangeReachesTheFormOnlyWhenTheValueMoves()
		{
			RecordingForm form = new RecordingForm();
			Slider slider = new Slider();
			form.AddChild(slider);
			form.OnAttached();
			slider.SetValue(0.5f);
			slider.SetValue(0.5f);
			Assert.Equal(new[] { "slider:0.5" }, form.Events);
		}

		[Fact]
		public void ListBoxSelectionIsReportedAndAForeignItemClearsIt()
		{
			ListBox list = new ListBox();
			ListItem item = new ListItem();
			list.AddChild(item);
			List<ListItem> seen = new List<ListItem>();
			list.SelectionChanged += (sender, kind, selected) => seen.Add(selected);
			list.SetSelectedItem(item);
			Assert.Same(item, list.GetSelectedItem());
			Assert.True(item.IsSelected);
			list.SetSelectedItem(new ListItem());
			Assert.Null(list.GetSelectedItem());
			Assert.False(item.IsSelected);
			Assert.Equal(new ListItem[] { item, null }, seen);
		}

		[Fact]
		public void YesNoDialogAnswerReachesTheCaller()
		{
			YesNoDialogForm dialog = new YesNoDialogForm();
			ButtonControl yes = AddButton(dialog, db.StringTable.pae(74344));
			dialog.OnAttached();
			Assert.Equal(YesNoDialogResult.No, dialog.GetAnswer());
			Click(yes);
			Assert.Equal(YesNoDialogResult.Yes, dialog.GetAnswer());
		}
	}
}
