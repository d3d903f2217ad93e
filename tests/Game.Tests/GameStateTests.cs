using System;
using System.IO;
using App.DialogTree;
using App.FileSystem;
using App.Modules;
using Camera.Motion;
using Dialogue;
using Flow;
using GameHost;
using Game.Saves;
using Guidance;
using Singletons;
using Storage;
using Serialization2;
using Tracking;
using Xunit;

namespace Game.Tests
{
	// The game state that the script actions change, through the shared instances the actions
	// use, in the game as it boots.
	public class GameStateTests
	{
		static readonly string Root = Path.Combine(Path.GetTempPath(), "gamestate-" + Guid.NewGuid().ToString("N"));

		public GameStateTests()
		{
			Play.Boot();
		}

		static GameStateTests()
		{
			Directory.CreateDirectory(Root);
			// The profile folders are hidden strings without a scheme, so they resolve to the
			// default scheme, itself a hidden id; it gets a temporary folder here.
			ResourceRegistry.Instance.RegisterHandler(ResourceRegistry.Instance.GetScheme("profile"), new SubDirectoryFileSystem(new LocalFileSystem(), Root));
			// The profile file's name is a hidden string without an extension, so it takes the
			// default format, a hidden id that names no serializer; the JSON one stands in for it.
			FormatRegistry.Instance.Register(new TextTreeFormat(FormatRegistry.Instance.DefaultPath));
		}

		[Fact]
		public void ProfilesAreCreatedSelectedAndDeletedOnDisk()
		{
			SaveManager saves = SaveManager.Instance;
			Profile anna = saves.CreateProfile("Anna");
			Assert.NotNull(anna);
			Assert.True(Directory.Exists(Path.Combine(Root, anna.FolderPath2)));
			Assert.True(Directory.Exists(Path.Combine(Root, anna.SlotPath)));
			Assert.Null(saves.CreateProfile("Anna"));
			Profile ben = saves.CreateProfile("Ben");
			Assert.NotEqual(anna.SortOrder2, ben.SortOrder2);
			Assert.Same(ben, saves.FindProfileByIndex(ben.SortOrder2));

			Assert.True(saves.ActivateProfileNamed("Ben"));
			Assert.Same(ben, saves.GetCurrentProfile());
			Assert.False(saves.ActivateProfileNamed("Ben"));
			Assert.False(saves.ActivateProfileNamed("Nobody"));

			// Deleting the active profile removes its folder and activates the first one left.
			Assert.True(saves.DeleteProfile("Ben"));
			Assert.False(Directory.Exists(Path.Combine(Root, ben.FolderPath2)));
			Assert.Same(anna, saves.GetCurrentProfile());
			Assert.False(saves.DeleteProfile("Ben"));
			Assert.True(saves.DeleteProfile("Anna"));
			Assert.Null(saves.GetCurrentProfile());
		}

		// The new-player form refuses an empty name: its submit button stays disabled until a name
		// is typed. Its layout file is not in the tree, so the form gets its controls by key here.
		[Fact]
		public void TheNewPlayerFormRefusesAnEmptyName()
		{
			var form = new Forms.ProfileForm();
			var name = new App.Widgets.TextBox();
			name.SetKey("PlayerNameTextBox");
			form.AddChild(name);
			foreach (string key in new[] { "NewMaleToggle", "NewFemaleToggle", "NewDefaultProfileToggle", "FacebookToggle" })
			{
				var toggle = new App.Widgets.CheckBox();
				toggle.SetKey(key);
				form.AddChild(toggle);
			}
			var submit = new App.Widgets.ButtonControl();
			submit.SetKey(db.StringTable.Get(57216));
			form.AddChild(submit);
			form.OnAttached();
			Assert.False(submit.Enabled());
			name.Text = "Anna";
			Assert.True(submit.Enabled());
		}

		[Fact]
		public void SavingToASlotAndLoadingTheLastSlot()
		{
			SaveManager saves = SaveManager.Instance;
			Assert.False(saves.SaveProfileAs("none"));
			Assert.False(saves.ResetCurrentLevel());
			Profile carl = saves.CreateProfile("Carl");
			Assert.True(saves.ActivateProfile(carl));

			// Slot folders are named from a hidden format without placeholders, so every slot would
			// share slot 0's folder; the checkpoint slot gets its own folder here.
			SaveSlot slot = carl.CreateEntry("checkpoint");
			slot.WriteDescription(carl.FolderPath2 + "/checkpoint");
			string live = Path.Combine(Root, carl.SlotPath, "scene.txt");
			File.WriteAllText(live, "saved");

			Assert.True(saves.SaveProfileAs("checkpoint"));
			Assert.Equal("saved", File.ReadAllText(Path.Combine(Root, slot.ReadDescription(), "scene.txt")));
			Assert.Same(slot, carl.GetMostRecentEntry());
			// Saving again under the same text reuses the slot.
			Assert.True(saves.SaveProfileAs("checkpoint"));
			Assert.Equal(2, carl.Count);

			// Loading the last slot brings the saved state back into the live folder.
			File.WriteAllText(live, "changed");
			Assert.True(saves.ResetCurrentLevel());
			Assert.Equal("saved", File.ReadAllText(live));
			// It loads the session's scene, which the running game opens; it is closed again.
			App.Widgets.WindowManager.Instance.CloseWindow(Play.Until(db.StringTable.Get(68806)));
			Assert.False(carl.RestoreSlot(99));
			Assert.True(saves.DeleteProfile("Carl"));
		}

		// Slot 0 is the live folder itself: saving under its text, or loading it as the last slot,
		// leaves the live state as it is.
		[Fact]
		public void SavingOrLoadingSlotZeroKeepsTheLiveState()
		{
			SaveManager saves = SaveManager.Instance;
			Profile erin = saves.CreateProfile("Erin");
			Assert.True(saves.ActivateProfile(erin));
			Assert.True(erin.TryGetItem(0, out SaveSlot live));
			string scene = Path.Combine(Root, erin.SlotPath, "scene.txt");
			File.WriteAllText(scene, "saved");

			Assert.True(saves.SaveProfileAs(live.ReadDisplayText()));
			Assert.Equal("saved", File.ReadAllText(scene));
			Assert.True(saves.ResetCurrentLevel());
			App.Widgets.WindowManager.Instance.CloseWindow(Play.Until(db.StringTable.Get(68806)));
			Assert.Equal("saved", File.ReadAllText(scene));
			Assert.True(saves.DeleteProfile("Erin"));
		}

		// The profile file is written under one hidden name and read under another, and the text
		// format writes the type key under one id (47132) and matches it under another (47028):
		// the written file is copied to the name read, with the key it matches, and read back.
		static Profile LoadWritten(Profile saved)
		{
			string written = FormatRegistry.Instance.ResolveFullPath(Path.Combine(Root, saved.FolderPath2, db.StringTable.Get(68320)));
			File.WriteAllText(written.Replace("68320", db.StringTable.Get(68294)), File.ReadAllText(written).Replace("\"47132\"", "\"47028\""));
			var loaded = new Profile();
			loaded.FolderPath2 = saved.FolderPath2;
			Assert.True(loaded.LoadFromFile());
			return loaded;
		}

		// The writer skips a volume at its default, so a profile read back must start from the
		// defaults.
		[Fact]
		public void AProfileSavedAtTheDefaultVolumesKeepsThem()
		{
			Profile dana = SaveManager.Instance.CreateProfile("Dana");
			dana.SoundVolume = 0.7f; dana.MusicVolume = 0.2f; dana.EffectsVolume = 0.7f; dana.AmbientVolume = 0.7f;
			Assert.True(dana.SaveToFile());
			Profile loaded = LoadWritten(dana);
			Assert.Equal("Dana", loaded.Name);
			Assert.Equal("0.7 0.2 0.7 0.7", string.Join(" ", loaded.SoundVolume, loaded.MusicVolume, loaded.EffectsVolume, loaded.AmbientVolume));
			Assert.True(SaveManager.Instance.DeleteProfile("Dana"));
		}

		// A profile saved on a device whose numbers use a decimal comma keeps a volume set apart
		// from the default.
		[Fact]
		public void AProfileSavedWhereNumbersUseADecimalCommaKeepsItsVolume()
		{
			Profile eve = SaveManager.Instance.CreateProfile("Eve");
			eve.MusicVolume = 0.5f;
			var culture = System.Globalization.CultureInfo.CurrentCulture;
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try { Assert.True(eve.SaveToFile()); }
			finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
			Profile loaded = LoadWritten(eve);
			Assert.Equal(0.5f, loaded.MusicVolume);
			Assert.True(SaveManager.Instance.DeleteProfile("Eve"));
		}

		// The text format writes each type key under one id (47132) and reads it under others
		// (46988, 47008, 47028), and the scene keeps those it finds on itself as attributes that it
		// writes back: the written scene file gets the keys read, once.
		static void GiveReadKeys(string path)
		{
			string file = FormatRegistry.Instance.ResolveFullPath(Path.Combine(Root, path));
			string text = System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(file), "\\s*\"(46988|47008|47028)\":\"[^\"]*\",", "");
			File.WriteAllText(file, System.Text.RegularExpressions.Regex.Replace(text, "\"47132\":(\"[^\"]*\")", "\"46988\":$1,\"47008\":$1,\"47028\":$1"));
		}

		// A close-up the player changed is saved into the profile as it is hidden, under the name
		// its next opening reads: the seal taken out of the letter stays out.
		[Fact]
		public void AChangedCloseUpIsKeptInTheProfile()
		{
			Profile fay = SaveManager.Instance.CreateProfile("Fay");
			Assert.True(SaveManager.Instance.ActivateProfile(fay));
			Sessions.Session.Instance.LoadScene(Forms.MainGameScreen.MainGameName, "hall");
			App.Widgets.PageModule page = Play.Until(Forms.MainGameScreen.MainGameName);
			var screen = (Forms.MainGameScreen)page.Form;
			try
			{
				// The close-up view of the screen's layout (not part of this source), and the
				// shared letter with its seal, written by the scene's own save.
				var view = new App.Widgets.SceneWidget();
				view.SetKey(db.StringTable.Get(53176));
				view.Visible = false;
				Play.Add(screen, view);
				var seal = new Game.Switches.ScriptObject();
				seal.SetKey("seal");
				view.Scene.GetRoot().AddChild(seal);
				string name = "letter" + db.StringTable.Get(54062);
				FileSystemHelper.CreateDirectory(screen.GetSubsceneFolder());
				Assert.True(view.Scene.Save(PathUtil.CombineNormalized(screen.GetSubsceneFolder(), name)));
				GiveReadKeys(PathUtil.CombineNormalized(screen.GetSubsceneFolder(), name));

				// The screen shows and hides the close-up on the next frame.
				Assert.True(screen.TryOpenSubScene("Letter"));
				Play.Frames(1);
				App.Drawing.SceneObject taken = view.FindElement("seal");
				taken.GetParent().RemoveChild(taken);
				screen.HideSubScene();
				Play.Frames(1);
				Assert.False(view.Visible);
				GiveReadKeys(PathUtil.CombineNormalized(PathUtil.CombineNormalized(fay.SlotPath, screen.GetSubsceneFolder()), name));
				Assert.True(screen.TryOpenSubScene("Letter"));
				Assert.Null(view.FindElement("seal"));
			}
			finally
			{
				App.Widgets.WindowManager.Instance.CloseWindow(page);
				Assert.True(SaveManager.Instance.DeleteProfile("Fay"));
			}
		}

		[Fact]
		public void AddingRemovingAndTakingInventoryItems()
		{
			Inventory.InventoryContainer inventory = Inventory.InventoryContainer.Default;
			// Actions whose GetName() is a hidden string register under that id.
			string add = new GameActions2.AddInventoryItemAction().GetName();
			string remove = new GameActions2.RemoveInventoryItemAction().GetName();
			try
			{
				// pack, item, amount: a second grant of the same item stacks on its slot.
				Assert.True(ScriptTests.Act("Game", add, 0, 7, 2));
				Assert.True(ScriptTests.Act("Game", add, 0, 7, 1));
				Assert.True(ScriptTests.Act("Game", add, 0, 8, 1));
				Inventory.SlotState seven = inventory.GetReservedItem(0, 7);
				Assert.Equal(3u, seven.GetAmount());
				Assert.Equal(2, inventory.GetSlot(0).CountOccupied());
				Assert.False(ScriptTests.Act("Game", add, 9, 7, 1));

				Assert.True(ScriptTests.Act("Game", remove, 0, 7, 1));
				Assert.Equal(2u, seven.GetAmount());
				// Removing the rest empties the slot, which no longer holds the item.
				Assert.True(ScriptTests.Act("Game", remove, 0, 7, 2));
				Assert.Null(inventory.GetReservedItem(0, 7));
				Assert.False(ScriptTests.Act("Game", remove, 0, 7, 1));
				Assert.False(ScriptTests.Act("Game", remove, 9, 8, 1));

				// Taking a scene item needs the quest screen open: without it the action fails.
				Assert.False(ScriptTests.Act("Game", new GameActions2.TakeItemAction().GetName(), "key"));
				// QuestScreen.TryEnterGame also needs the slot widgets of the screen's layout, so its
				// take rule is tested on the inventory: one item into pack 0, stacking on the item's
				// slot, else into the first empty slot (here the one emptied above).
				Inventory.InventorySlot pack = inventory.GetSlot(0);
				Assert.Same(inventory.GetReservedItem(0, 8), pack.AddItem(8, 1));
				Assert.Same(seven, pack.AddItem(9, 1));
				Assert.Equal(2u, inventory.GetReservedItem(0, 8).GetAmount());
				Assert.Equal(1u, seven.GetAmount());
			}
			finally
			{
				inventory.Reconstruct();
			}
		}

		[Fact]
		public void AddingAJournalPage()
		{
			global::Items.JournalBook journal = global::Items.JournalBook.Default;
			int before = journal.EntryCount();
			Assert.True(ScriptTests.Act("Game", new GameActions2.JournalAddPageAction().GetName(), "page-1"));
			Assert.Equal(before + 1, journal.EntryCount());
			Assert.Equal("page-1", journal.GetEntryText(before));
		}

		[Fact]
		public void CompletingATaskAndSettingTheActiveTask()
		{
			TaskTracker tracker = DefaultTaskTracker.Instance;
			foreach (string key in new[] { "a", "b", "c" })
			{
				var entry = new Tasks.TaskEntry();
				entry.SetKey(key);
				tracker.GetTaskList().Add(entry);
			}
			int changes = 0;
			TaskChangedHandler onChanged = (sender, state) => changes++;
			tracker.Changed += onChanged;
			try
			{
				Assert.False(tracker.CompleteTask("zzz"));
				Assert.True(tracker.CompleteTask("b"));
				Assert.Equal("a", tracker.GetNextTask().GetKey());
				Assert.Equal(0, changes);
				// Completing "a" moves past the already completed "b".
				Assert.True(tracker.CompleteTask("a"));
				Assert.Equal("c", tracker.GetNextTask().GetKey());
				Assert.Equal(1, changes);

				// Making "b" active drops its progress and everything after it.
				Assert.False(tracker.JumpToTask("zzz"));
				Assert.True(tracker.JumpToTask("b"));
				Assert.False(tracker.IsTaskCompleted("b"));
				Assert.True(tracker.IsTaskCompleted("a"));
				Assert.Equal("b", tracker.GetNextTask().GetKey());
			}
			finally
			{
				tracker.Changed -= onChanged;
				tracker.Reset();
			}
		}

		[Fact]
		public void MarkingAndUnmarkingAMapPoint()
		{
			ObjectiveTracker tracker = SharedObjectiveTracker.Instance;
			var point = new Game.Maps.MapPoint();
			point.SetKey(5u);
			point.SetName("hall");
			point.SceneName = "house";
			tracker.GetObjectives().Add(point);
			try
			{
				Assert.False(tracker.CompleteAndRemoveObjective("cellar", "house"));
				Assert.True(tracker.CompleteAndRemoveObjective("hall", "house"));
				Assert.True(tracker.IsCompleted(5u));
				Assert.Equal(5u, tracker.GetActiveId());
				Assert.True(tracker.MarkIncomplete("hall", "house"));
				Assert.False(tracker.IsCompleted(5u));
				Assert.False(tracker.ResetObjective(6u));
			}
			finally
			{
				tracker.DisposeAll();
			}
		}

		// The quest hint's route on the map, from the current scene to the task's scene. The hall
		// leads to the garden and the yard, which lead to each other; only the yard leads on to the
		// cellar.
		[Fact]
		public void TheMapRouteGoesThroughTheNeighbourThatLeadsOn()
		{
			ObjectiveTracker tracker = SharedObjectiveTracker.Instance;
			string[] names = { "map_from", "garden", "yard", "map_to" };
			string[] scenes = { "hall", "garden", "yard", "cellar" };
			uint[][] links = { new uint[] { 2, 3 }, new uint[] { 3, 1 }, new uint[] { 2, 1, 4 }, new uint[] { 3 } };
			for (int i = 0; i < 4; i++)
			{
				var point = new Game.Maps.MapPoint();
				point.SetKey((uint)i + 1);
				point.SetName(names[i]);
				point.SceneName = scenes[i];
				foreach (uint target in links[i])
				{
					var link = new Game.Maps.MapLink();
					link.WriteTargetId(target);
					point.Add(link);
				}
				tracker.GetObjectives().Add(point);
			}
			try
			{
				var route = tracker.FindObjectives("map_from", "hall", "map_to", "cellar");
				Assert.NotNull(route);
				Assert.Equal(new[] { "cellar", "yard", "hall" }, route.ConvertAll(point => point.SceneName));
			}
			finally
			{
				tracker.DisposeAll();
			}
		}

		[Fact]
		public void EnablingADialogNodeAndChoosingIt()
		{
			DialogManager dialogs = DefaultState.Instance;
			var record = new DialogRecord();
			record.SetKeyValue("d1");
			record.SetSpeaker("guide");
			foreach (string key in new[] { "n1", "n2" })
			{
				var node = new App.DialogTree.DialogNode();
				node.SetKey(key);
				record.Nodes.Add(node);
			}
			dialogs.GetModels().Add(record);
			try
			{
				Assert.True(dialogs.IsNodeEnabled("d1", "n2"));
				dialogs.SetNodeEnabled("d1", "n2", false);
				Assert.False(dialogs.IsNodeEnabled("d1", "n2"));
				Assert.True(dialogs.IsNodeEnabled("d1", "n1"));
				Assert.False(dialogs.IsNodeEnabled("d1", "n9"));
				Assert.Equal("guide", dialogs.GetDialogTitle("d1"));

				Assert.False(dialogs.SetDialogTitle("d1", "n9"));
				Assert.True(dialogs.SetDialogTitle("d1", "n2"));
				Assert.Equal("n2", dialogs.GetDialogTitle("d1"));
				Assert.False(dialogs.SetDialogTitle("d9", "n1"));
			}
			finally
			{
				dialogs.DisposeAll();
			}
		}

		[Fact]
		public void StartingCheckingAndStoppingATutorial()
		{
			GuidanceController guidance = DefaultGuidanceController.Instance;
			var tutorial = new Lessons2.Tutorial();
			tutorial.SetKeyValue("intro");
			tutorial.Add(new Lessons2.Lesson());
			guidance.GetLessons().Add(tutorial);
			try
			{
				Assert.False(guidance.Start("nope"));
				Assert.True(guidance.Start("intro"));
				// A check for another tutorial or step is refused; the step itself has no targets.
				Assert.False(guidance.Advance("other", 0));
				Assert.False(guidance.Advance("intro", 1));
				Assert.False(guidance.Advance("intro", 0));
				Assert.True(guidance.Stop());
				Assert.False(guidance.Stop());
				// A stopped tutorial does not start again.
				Assert.False(guidance.Start("intro"));
			}
			finally
			{
				guidance.Reset();
			}
		}

		// The cheat codes, typed as the host's text: the map and autoplay codes do nothing until
		// the heater code is typed; then the map code marks every objective and autoplay starts
		// the camera's playback.
		[Fact]
		public void TypedCheatsWorkOnlyAfterTheHeaterCode()
		{
			ObjectiveTracker tracker = SharedObjectiveTracker.Instance;
			foreach (uint key in new[] { 1u, 2u })
			{
				var point = new Game.Maps.MapPoint();
				point.SetKey(key);
				tracker.GetObjectives().Add(point);
			}
			try
			{
				Play.Type(GameSetup.WholeMapFeature + GameSetup.AutoPlayFeature);
				Assert.False(tracker.IsCompleted(1u));
				Assert.False(CameraDirector.Instance.IsPlay);
				Play.Type(GameSetup.HeaterFeature + GameSetup.WholeMapFeature);
				Assert.True(tracker.IsCompleted(1u) && tracker.IsCompleted(2u));
				Assert.False(CameraDirector.Instance.IsPlay);
				Play.Type(GameSetup.AutoPlayFeature);
				Assert.True(CameraDirector.Instance.IsPlay);
			}
			finally
			{
				CameraDirector.Instance.StopPlayback();
				ModuleCollection.Instance.FindModule<GameSetup>().WriteActive(false);
				tracker.DisposeAll();
			}
		}

		// A tutorial file that names a lesson's key "lesson_key" (the older name of "key") loads the
		// lesson with that key and its time limit.
		[Fact]
		public void ALessonStoredUnderTheOlderKeyNameLoadsItsKey()
		{
			var tutorial = new Lessons2.Tutorial();
			tutorial.SetKeyValue("intro");
			var lesson = new Lessons2.Lesson();
			lesson.SetName("intro_1");
			lesson.SetDuration(2f);
			tutorial.Add(lesson);
			var stream = new MemoryStream();
			Assert.True(FormatRegistry.Save(stream, TextTreeFormat.FileExtension, tutorial));
			string text = System.Text.Encoding.UTF8.GetString(stream.ToArray()).Replace("\"key\"", "\"lesson_key\"");
			// The stand-in StringTable's type-name keys, as in SerializationTests.
			text = System.Text.RegularExpressions.Regex.Replace(text, "\"47132\"\\s*:\\s*(\"[^\"]*\")", "\"46988\":$1,\"47028\":$1");

			var loaded = new Lessons2.Tutorial();
			Assert.True(FormatRegistry.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text)), TextTreeFormat.FileExtension, loaded));
			Assert.Equal("intro_1", loaded.GetItem(0).GetName());
			Assert.Equal(2f, loaded.GetItem(0).GetDuration());
		}
	}
}
