using System.Collections.Generic;
using App.Animation;
using App.Widgets;
using App.Windows;
using Forms;
using Game.Saves;
using Geometry;
using Sessions;
using Viewport2;
using Xunit;

namespace Game.Tests
{
	public class FormTests
	{
		// A form that records what its wired sliders report.
		private class RecordingForm : FormWidget
		{
			public readonly List<string> Events = new List<string>();

			protected override void OnChildEnter(Slider slider, PropertyEventKind kind)
			{
				Events.Add("slider:" + slider.GetValue());
			}
		}

		// A toggle of the form's layout, added in code as Play.Add adds the layout's widgets (the
		// views are not part of this source).
		private static CheckBox AddToggle(FormWidget form, string key, int x)
		{
			CheckBox toggle = new CheckBox();
			toggle.SetKey(key);
			toggle.SetBounds(new Rect2(x, 20, 40, 40));
			return Play.Add(form, toggle);
		}

		// Runs the job with a new profile as the current one; the display settings that activating
		// it applies are put back afterwards.
		private static void AsNewPlayer(string name, System.Action<Profile> job)
		{
			DisplayViewport viewport = DisplayViewport.Instance;
			bool fullscreen = viewport.GetFullscreen(), keepAspect = viewport.GetKeepAspect();
			ControlScheme quality = viewport.GetQuality();
			LanguageCode state = AnimationPlayer.Instance.GetState();
			SaveManager.Instance.ActivateProfile(SaveManager.Instance.CreateProfile(name));
			try
			{
				job(SaveManager.Instance.GetCurrentProfile());
			}
			finally
			{
				SaveManager.Instance.DeleteProfile(name);
				viewport.SetQuality(quality);
				viewport.SetFullscreen(fullscreen);
				viewport.SetKeepAspect(keepAspect);
				AnimationPlayer.Instance.SetState(state);
			}
		}

		// GameSetup launches the first splash with OnSceneLoaded on its completion; a press on the
		// splash finishes it, and the chain launches the form of the splash's next scene.
		[Fact]
		public void APressFinishesTheSplashAndItsSceneFormIsLaunched()
		{
			// A fresh start, for the first splash.
			Play.Quit();
			Play.Boot();
			var splash = (SplashScreenForm)Play.Until(db.StringTable.Get(62048)).Form;
			// Under the stand-in table the splash's next scene (id 62156 or 62192) never equals the
			// ids LoadScene compares with; it is set to the one that leads on to form 62216. The
			// splash takes the screen's size, as its layout would give it.
			splash.SceneName = db.StringTable.Get(62000);
			splash.SetBounds(new Rect2(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height));
			Play.Click(splash);
			Assert.IsType<SplashScreenForm>(Play.Until(db.StringTable.Get(62216)).Form);
		}

		// The credits scene, opened as scripts open scenes, launches the intro form from its
		// extra-info button (added in code: the view is not part of this source).
		[Fact]
		public void CreditsExtraInfoButtonLaunchesTheIntroForm()
		{
			Play.Boot();
			Session.Instance.LoadScene(CreditsForm.CreditsFormName, string.Empty);
			PageModule credits = Play.Until(CreditsForm.CreditsFormName);
			Play.Click(Play.AddButton(credits.Form, "ExtraInfoButton", 20, 300));
			Assert.IsType<FormWidget>(Play.Until("IntroForm").Form);
		}

		// A toggle changed in the options dialog (opened behind FormManager's curtain) is read into
		// the current profile, which is saved, when the dialog is confirmed.
		[Fact]
		public void AnOptionChangedInTheDialogIsKeptInTheProfile()
		{
			Play.Boot();
			AsNewPlayer("Optioner", profile =>
			{
				FormManager.Instance.OpenForm(OptionsDialog.OptionsDialogName);
				PageModule options = Play.Until(OptionsDialog.OptionsDialogName);
				// The dialog's layout, whose element names are hidden, is built in code.
				ButtonControl ok = Play.AddButton(options.Form, db.StringTable.pae(58328), 20, 300);
				Play.Click(AddToggle(options.Form, db.StringTable.pae(58528), 20));
				Assert.Equal(LanguageCode.None, profile.Language2);
				Play.Click(ok);
				Play.Frames(60);
				Assert.Null(WindowManager.Instance.FindWindow(OptionsDialog.OptionsDialogName));
				Assert.Equal(LanguageCode.Active, profile.Language2);
			});
		}

		// Checking a level on the difficulty panel and confirming stores it in the current profile.
		[Fact]
		public void TheDifficultyPanelSetsTheProfilesDifficulty()
		{
			Play.Boot();
			AsNewPlayer("Difficult", profile =>
			{
				// The panel's attach checks the toggles of its layout, whose names are hidden: the
				// window is built as OpenWindow builds one, with the layout's widgets added in code
				// before it is entered.
				PageModule page = WindowManager.Instance.OpenWindow<FormWidget>("job_difficulty");
				Assert.True(page.ReplaceForm<DifficultyPanel>(DifficultyPanel.DifficultyForm, DifficultyPanel.DifficultyForm + ".xml"));
				ButtonControl ok = Play.AddButton(page.Form, db.StringTable.Get(53024), 20, 300);
				CheckBox hard = AddToggle(page.Form, db.StringTable.Get(52878), 20);
				AddToggle(page.Form, db.StringTable.Get(52850), 100);
				AddToggle(page.Form, db.StringTable.Get(52910), 180);
				AddToggle(page.Form, db.StringTable.Get(52938), 260);
				page.RaiseEnterEvent();
				try
				{
					Play.Click(hard);
					Play.Click(ok);
					Assert.Equal(Difficulty.Hard, profile.Difficulty2);
				}
				finally
				{
					WindowManager.Instance.CloseWindow(page);
				}
			});
		}

		// The game menu's close button (added in code: its name is hidden) closes the menu.
		[Fact]
		public void TheGameMenuCloseButtonClosesTheMenu()
		{
			Play.Boot();
			FormManager.Instance.OpenForm(GameMenuForm.GameMenuFormName);
			PageModule menu = Play.Until(GameMenuForm.GameMenuFormName);
			Play.Click(Play.AddButton(menu.Form, db.StringTable.pae(58888), 20, 300));
			Play.Frames(60);
			Assert.Null(WindowManager.Instance.FindWindow(GameMenuForm.GameMenuFormName));
		}

		// The skip bar shows a character's progress over the given time, then its skip button,
		// which runs the character's skip script.
		[Fact]
		public void TheSkipBarFillsThenItsButtonRunsTheCharactersSkipScript()
		{
			Play.Boot();
			string bar = db.StringTable.pae(73804);
			var character = new App.Drawing.ScriptNode();
			// The character's skip script, as its scene would hold it: it closes the bar.
			ScriptTests.Proc(character.ScriptModule, db.StringTable.pae(73780), new string[0], new string[0], ScriptTests.Do("Gui", "CloseForm", ScriptTests.C(bar)));
			SkipPanel.ShowFor(character, 0.5f);
			PageModule page = WindowManager.Instance.FindWindow(bar);
			// The bar's layout (hidden names) is added in code once the window is open; the
			// character is then shown again, in the same window, to attach to it.
			ProgressBar progress = new ProgressBar();
			progress.SetKey(db.StringTable.pae(73690));
			Play.Add(page.Form, progress);
			ButtonControl skip = Play.AddButton(page.Form, db.StringTable.pae(73718), 20, 300);
			SkipPanel.ShowFor(character, 0.5f);
			Assert.True(progress.Visible);
			Assert.False(skip.Visible);
			Play.Frames(40);
			Assert.False(progress.Visible);
			Assert.True(skip.Visible);
			Play.Click(skip);
			Assert.Null(WindowManager.Instance.FindWindow(bar));
		}

		// The help panel that the script command shows closes itself when its time is up.
		[Fact]
		public void TheHelpPanelShownByScriptClosesItselfWhenItsTimeIsUp()
		{
			Play.Boot();
			Assert.True(ScriptTests.Act("Game", new GameActions2.ShowHelpPanelAction().GetName(), "hint", 0.5f));
			PageModule help = WindowManager.Instance.FindWindow(db.StringTable.pae(73604));
			Assert.IsType<HelpPanel>(help.Form);
			// The panel closes the window under id 73582: the shipped strings match, the ids
			// don't, so the window takes the closing id here.
			help.SetDescription(db.StringTable.pae(73582));
			Play.Frames(20);
			Assert.True(WindowManager.Instance.ContainsWindow(help));
			Play.Frames(20);
			Assert.False(WindowManager.Instance.ContainsWindow(help));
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

		// A flow panel in an open window lays its children out from the corner its direction
		// names: from the bottom left, side by side along the panel's bottom edge. A first child
		// that is not a widget (a scene node of the layout) is skipped.
		[Fact]
		public void AFlowLayoutStartedFromABottomCornerKeepsItsChildrenInThePanel()
		{
			Play.Boot();
			PageModule page = WindowManager.Instance.OpenWindow<FormWidget>("job_flow");
			try
			{
				FlowLayout flow = Play.Add(page.Form, new FlowLayout());
				flow.SetBounds(new Rect2(0, 0, 300, 200));
				flow.Direction = FlowDirection.BottomLeft;
				flow.AddChild(new Elements.SceneNode());
				Widget first = new Widget(), second = new Widget();
				first.SetBounds(new Rect2(0, 0, 50, 20));
				second.SetBounds(new Rect2(0, 0, 50, 20));
				flow.AddChild(first);
				flow.AddChild(second);
				Play.Frames(1);
				Assert.Equal(new[] { 0, 180, 50, 180 }, new[] { first.X(), first.Y(), second.X(), second.Y() });
			}
			finally
			{
				WindowManager.Instance.CloseWindow(page);
			}
		}

		// A widget stretched across one axis of its panel keeps its margin on that axis: it starts
		// after the top (or left) margin and ends before the bottom (or right) one.
		[Fact]
		public void AWidgetStretchedAcrossItsPanelKeepsItsMargin()
		{
			Play.Boot();
			PageModule page = WindowManager.Instance.OpenWindow<FormWidget>("job_anchor");
			try
			{
				Widget panel = Play.Add(page.Form, new Widget());
				panel.SetBounds(new Rect2(0, 0, 300, 200));
				AnchoredWidget tall = new AnchoredWidget(), wide = new AnchoredWidget();
				panel.AddChild(tall);
				panel.AddChild(wide);
				tall.SetMargin(new Defaults(10));
				tall.SetAnchorMode(App.Widgets.Anchoring.StretchMode.Vertical);
				wide.SetMargin(new Defaults(10));
				wide.SetAnchorMode(App.Widgets.Anchoring.StretchMode.Horizontal);
				Play.Frames(1);
				Assert.Equal(new[] { 10, 190, 10, 290 }, new[] { tall.Y(), tall.Y() + tall.Height(), wide.X(), wide.X() + wide.Width() });
			}
			finally
			{
				WindowManager.Instance.CloseWindow(page);
			}
		}

		// A tool-tip bar spans the screen: when the screen's size changes, its text block is
		// re-measured and takes the new width, though the text stays the same.
		[Fact]
		public void AToolTipBarFollowsTheScreensWidth()
		{
			Play.Boot();
			PageModule page = WindowManager.Instance.OpenWindow<ToolTipBar>(ToolTipBar.ToolTipBarName);
			Geometry.Size size = WindowManager.Instance.GetCurrentSize();
			try
			{
				RichTextBlock content = Play.Add(page.Form, new RichTextBlock());
				ButtonControl owner = new ButtonControl();
				owner.GetCaption().Text = "A hint";
				((ToolTipBar)page.Form).SetModule(owner);
				Play.Frames(1);
				WindowManager.Instance.SetCurrentSize(new Geometry.Size(800, 600));
				Play.Frames(1);
				Assert.Equal(new[] { 800, 800 }, new[] { page.Form.Width(), content.Width() });
			}
			finally
			{
				WindowManager.Instance.SetCurrentSize(size);
				WindowManager.Instance.CloseWindow(page);
			}
		}

		// A press on a combo box of plain items opens its picker below it, listing the items keyed
		// by their index. The picker's list (its layout's, whose view is not part of this source)
		// is added as the window opens.
		[Fact]
		public void AComboBoxOfPlainItemsOpensItsPickerBelowItListingThem()
		{
			Play.Boot();
			PageModule page = WindowManager.Instance.OpenWindow<FormWidget>("job_combo");
			WindowChangedHandler changed = WindowManager.Instance.GetChangedHandler();
			WindowManager.Instance.SetChangedHandler(changed + ((sender, kind) =>
			{
				PageModule opened = sender.FindWindow(PickerForm.PickerFormName);
				if (kind == WindowEvent.Opened && opened != null && opened.Form.GetChildCount() == 0)
				{
					ListBox list = new ListBox();
					list.SetKey("AutoTipLabel");
					list.SetBounds(new Rect2(0, 0, 120, 60));
					opened.Form.AddChild(list);
				}
			}));
			try
			{
				page.Form.SetBounds(new Rect2(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height));
				ComboBox combo = Play.Add(page.Form, new ComboBox());
				combo.SetBounds(new Rect2(100, 100, 150, 30));
				combo.AddItem("Apple");
				combo.AddItem("Pear");
				Play.Click(combo);
				PickerForm picker = (PickerForm)WindowManager.Instance.FindWindow(PickerForm.PickerFormName).Form;
				Rect2 bounds = picker.AbsoluteBounds();
				Assert.Equal(new[] { 100, 130, 220, 190 }, new[] { bounds.Min.X, bounds.Min.Y, bounds.Max.X, bounds.Max.Y });
				var items = new List<string>();
				picker.ForEachChild<ListBox>(list => list.ForEachChild<ListItem>(item => items.Add("[" + item.GetKey() + ":" + item.Text + "]")));
				Assert.Equal("[0:Apple][1:Pear]", string.Concat(items));
			}
			finally
			{
				WindowManager.Instance.SetChangedHandler(changed);
				WindowManager.Instance.CloseWindow(PickerForm.PickerFormName);
				WindowManager.Instance.CloseWindow(page);
			}
		}

		// A wheel turned up over a combo box whose list is empty, still or once cleared, selects
		// nothing. The first press opens its (empty) picker, the second closes it and leaves the
		// wheel with the box.
		[Fact]
		public void TheWheelOverAnEmptyComboBoxSelectsNothing()
		{
			Play.Boot();
			PageModule page = WindowManager.Instance.OpenWindow<FormWidget>("job_wheel");
			try
			{
				page.Form.SetBounds(new Rect2(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height));
				ComboBox combo = Play.Add(page.Form, new ComboBox());
				combo.SetBounds(new Rect2(100, 100, 150, 30));
				Play.Click(combo);
				Play.Click(combo);
				Play.Scroll(1f);
				Assert.Equal(-1, combo.SelectedIndex);

				combo.AddItem("Apple"); combo.AddItem("Pear");
				combo.SelectItem(1);
				combo.ClearItems();
				Play.Scroll(1f);
				Assert.Equal(-1, combo.SelectedIndex);
			}
			finally
			{
				WindowManager.Instance.CloseWindow(PickerForm.PickerFormName);
				WindowManager.Instance.CloseWindow(page);
			}
		}

		// Removing an item of a combo box keeps the selection on the item it was: an item before it
		// moves it up by one, and removing the selected item itself leaves none selected.
		[Fact]
		public void RemovingAComboBoxItemKeepsTheSelectionOnItsItem()
		{
			ComboBox combo = new ComboBox();
			combo.AddItem("Apple"); combo.AddItem("Pear"); combo.AddItem("Plum");
			combo.SelectItem(2);
			combo.RemoveItem(0);
			Assert.Equal(1, combo.SelectedIndex);
			Assert.Equal("Plum", combo.GetSelectedItem().Text);
			combo.RemoveItem(1);
			Assert.Equal(-1, combo.SelectedIndex);
		}

		// A window that closes behind the one in front (a panel whose time is up, say) leaves the
		// keyboard with the front window: typing still reaches the text box clicked there.
		[Fact]
		public void ClosingAWindowBehindLeavesTheKeyboardWithTheFrontWindow()
		{
			Play.Boot();
			PageModule behind = WindowManager.Instance.OpenWindow<FormWidget>("job_behind");
			PageModule front = WindowManager.Instance.OpenWindow<FormWidget>("job_front");
			try
			{
				front.Form.SetBounds(new Rect2(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height));
				TextBox box = Play.Add(front.Form, new TextBox());
				box.SetBounds(new Rect2(100, 100, 200, 30));
				Play.Click(box);
				WindowManager.Instance.CloseWindow(behind);
				Play.Type("ab");
				Assert.Equal("ab", box.Text);
			}
			finally
			{
				WindowManager.Instance.CloseWindow(front);
				WindowManager.Instance.CloseWindow(behind);
			}
		}

		// A text box whose text is set shorter than where its caret stood (a typed name cleared,
		// say) takes typing again.
		[Fact]
		public void ATextBoxSetShorterThanItsCaretTakesTypingAgain()
		{
			Play.Boot();
			PageModule page = WindowManager.Instance.OpenWindow<FormWidget>("job_text");
			try
			{
				page.Form.SetBounds(new Rect2(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height));
				TextBox box = Play.Add(page.Form, new TextBox());
				box.SetBounds(new Rect2(100, 100, 200, 30));
				Play.Click(box);
				Play.Type("Anna");
				box.Text = string.Empty;
				Play.Type("Bo");
				Assert.Equal("Bo", box.Text);
			}
			finally
			{
				WindowManager.Instance.CloseWindow(page);
			}
		}

		[Fact]
		public void SliderChangeReachesTheFormOnlyWhenTheValueMoves()
		{
			RecordingForm form = new RecordingForm();
			Slider slider = new Slider();
			form.AddChild(slider);
			form.OnAttached();
			// Attached again, as a dialog's AttachTo wires the whole form again for each reply.
			form.OnAttached();
			slider.SetValue(0.5f);
			slider.SetValue(0.5f);
			Assert.Equal(new[] { "slider:0.5" }, form.Events);
		}

		// A slider's thumb grabbed off its centre keeps that grab as it is dragged, whichever way
		// the slider runs. The press lands on the slider's centre, 6 pixels short of the thumb's
		// centre along the 180-pixel track (200 less the thumb's 20); dragged 45 pixels back, the
		// thumb's centre stands at 51 pixels from the track's start (61 less the thumb's half),
		// that is 129 from its end. A frame first lays the new slider out.
		[Fact]
		public void ASliderThumbGrabbedOffItsCentreKeepsTheGrabInEachDirection()
		{
			Play.Boot();
			PageModule page = WindowManager.Instance.OpenWindow<FormWidget>("job_slider");
			try
			{
				page.Form.SetBounds(new Rect2(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height));
				Slider slider = Play.Add(page.Form, new Slider());
				slider.SetBounds(new Rect2(100, 100, 200, 200));
				slider.ThumbStyle.SetBounds(new Rect2(0, 0, 20, 20));
				Play.Frames(1);
				var steps = new List<int>();
				foreach (SliderOrientation direction in new[] { SliderOrientation.LeftToRight, SliderOrientation.TopToBottom, SliderOrientation.RightToLeft, SliderOrientation.BottomToTop })
				{
					bool reversed = direction == SliderOrientation.RightToLeft || direction == SliderOrientation.BottomToTop;
					slider.SetFillDirection(direction);
					slider.SetValue((reversed ? 84 : 96) / 180f);
					Play.Drag(slider, slider.AbsoluteBounds().GetCenter() - new Point(45, 45));
					steps.Add((int)System.Math.Round(slider.GetValue() * 180));
				}
				Assert.Equal(new[] { 51, 51, 129, 129 }, steps);
			}
			finally
			{
				WindowManager.Instance.CloseWindow(page);
			}
		}

		// A scroll bar's thumb grabbed off its centre keeps that grab as it is dragged, on every
		// side. The bar is 200 pixels with step buttons and thumb of 20, so a value of the range
		// 0 to 140 is a pixel of the free track; the thumb's centre starts 6 pixels past the
		// bar's centre, where the press lands, and dragged 45 pixels back it stands at 61, give
		// or take the pixel that the bar's rounding of the half pixel may cost.
		[Fact]
		public void AScrollBarThumbGrabbedOffItsCentreKeepsTheGrabOnEachSide()
		{
			Play.Boot();
			PageModule page = WindowManager.Instance.OpenWindow<FormWidget>("job_scroll");
			try
			{
				page.Form.SetBounds(new Rect2(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height));
				ScrollBar bar = Play.Add(page.Form, new ScrollBar());
				bar.SetBounds(new Rect2(100, 100, 200, 200));
				bar.DecreaseControl.SetBounds(new Rect2(0, 0, 20, 20));
				bar.IncreaseControl.SetBounds(new Rect2(0, 0, 20, 20));
				bar.Thumb.SetBounds(new Rect2(0, 0, 20, 20));
				bar.SetRange(0, 140);
				Play.Frames(1);
				var centres = new List<int>();
				foreach (Side side in new[] { Side.Left, Side.Top, Side.Right, Side.Bottom })
				{
					bool horizontal = side == Side.Left || side == Side.Right;
					bar.Side = side;
					bar.Value = side == Side.Left || side == Side.Top ? 76 : 64;
					Play.Drag(bar, bar.AbsoluteBounds().GetCenter() - new Point(45, 45));
					Point centre = bar.Thumb.AbsoluteBounds().GetCenter() - bar.AbsolutePosition();
					centres.Add(horizontal ? centre.X : centre.Y);
				}
				Assert.All(centres, centre => Assert.InRange(centre, 60, 62));
			}
			finally
			{
				WindowManager.Instance.CloseWindow(page);
			}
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
	}
}
