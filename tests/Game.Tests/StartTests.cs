using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using App.Modules;
using App.Widgets;
using Xunit;

namespace Game.Tests
{
	// The start as Unity runs it: Kernel's messages reach UGame.Core, which adds the modules and
	// drives the application manager until the quit.
	public class StartTests
	{
		[Fact]
		public void KernelStartsTheModulesInOrderOpensTheFirstFormAndStopsThemOnQuit()
		{
			// A fresh start, not the one another test left running.
			Play.Quit();
			Play.Boot();
			var field = typeof(ModuleCollection).GetField("modules", BindingFlags.Instance | BindingFlags.NonPublic);
			var modules = ((List<ModuleBase>)field.GetValue(ModuleCollection.Instance)).Select(m => m.GetType()).ToArray();
			Assert.Equal(new[] { typeof(global::Startup.AppStartup), typeof(global::Game.Startup.GameBootstrap), typeof(Plugins.ExtraContentModule),
				typeof(GameKit.GameKitExtension), typeof(Match3.Extension.MatchExtensionPlugin), typeof(GameHost.GameSetup) }, modules);
			Assert.Equal(UnityEngine.Application.persistentDataPath.Replace('\\', '/').TrimEnd('/'),
				Core.ApplicationManager.Instance.GetPersistentPath().TrimEnd('/'));
			// GameSetup launches the first form behind FormLauncher's curtain, with a callback that
			// hands a splash screen the scene it leads to.
			PageModule first = Play.Until(db.StringTable.Get(62048));
			Assert.NotEqual(string.Empty, Assert.IsType<Forms.SplashScreenForm>(first.Form).SceneName);

			Play.Quit();
			Assert.Empty((List<ModuleBase>)field.GetValue(ModuleCollection.Instance));
		}

		// Full screen asked for, as the options dialog's toggles ask, with neither the aspect kept
		// nor the full-screen size chosen, takes the display's listed mode of the window's size
		// (the stand-in lists 640x480 up to a native 1920x1080).
		[Fact]
		public void FullScreenAtAListedWindowSizeTakesThatMode()
		{
			Play.Boot();
			Viewport2.DisplayViewport viewport = Viewport2.DisplayViewport.Instance;
			Geometry.Size window = viewport.GetWindowSize();
			bool fullscreen = viewport.GetFullscreen(), keepAspect = viewport.GetKeepAspect();
			int width = UnityEngine.Screen.width, height = UnityEngine.Screen.height;
			try
			{
				viewport.SetWindowSize(new Geometry.Size(800, 600));
				viewport.SetFullscreen(false);
				viewport.SetKeepAspect(false);
				viewport.SetQuality(Viewport2.ControlScheme.FullScreen);
				Play.Frames(1);
				Assert.Equal("800x600 True", UnityEngine.Screen.width + "x" + UnityEngine.Screen.height + " " + UnityEngine.Screen.fullScreen);
			}
			finally
			{
				viewport.SetQuality(Viewport2.ControlScheme.Windowed);
				viewport.SetWindowSize(window);
				viewport.SetFullscreen(fullscreen);
				viewport.SetKeepAspect(keepAspect);
				Play.Frames(1);
				UnityEngine.Screen.SetResolution(width, height, false);
				Play.Frames(1);
			}
		}

		// The trace file is opened on the first write; when its folder is missing that write fails,
		// and once the folder exists the next message reaches the file.
		[Fact]
		public void TheTraceLogWritesOnceItsFolderExists()
		{
			string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "trace-" + System.IO.Path.GetRandomFileName());
			var log = new Logging2.LogWriter(folder);
			Assert.ThrowsAny<System.IO.IOException>(() => log.Write("lost"));
			System.IO.Directory.CreateDirectory(folder);
			log.Write("kept");
			log.Dispose();
			Assert.Contains("kept", System.IO.File.ReadAllText(System.IO.Path.Combine(folder, "TRACE.txt")));
		}
	}
}
