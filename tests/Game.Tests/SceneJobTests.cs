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
	}
}
