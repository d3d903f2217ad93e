using App.Modules;

namespace UGame
{
	/// <summary>
	/// The start that Kernel calls: it adds the program's modules to the module collection in
	/// their dependency order and drives the application manager from Unity's messages.
	/// </summary>
	public static class Core
	{
		public static void Init()
		{
			ModuleCollection modules = ModuleCollection.Instance;
			// Paths, logging and file systems come first; every later module reads them.
			modules.AddModule(new Startup.AppStartup());
			// Display, input, renderer and loaders.
			modules.AddModule(new Game.Startup.GameBootstrap());
			modules.AddModule(new Plugins.ExtraContentModule());
			modules.AddModule(new GameKit.GameKitExtension());
			modules.AddModule(new Match3.Extension.MatchExtensionPlugin());
			// Last: it hooks the manager's Started event and loads the game's data once every
			// registry above is filled.
			modules.AddModule(new GameHost.GameSetup());
			global::Core.ApplicationManager.Instance.Start();
		}

		public static void Update(float dt)
		{
			global::Core.ApplicationManager.Instance.Update(dt);
			global::Core.ApplicationManager.Instance.LateUpdate(dt);
		}

		public static void FixedUpdate(float dt)
		{
			ModuleCollection.Instance.FixedUpdateModules(dt);
		}

		public static void Draw()
		{
			global::Core.ApplicationManager.Instance.Render();
		}

		public static void ApplicationPause(bool paused)
		{
			// The asset manager's voice groups pause and resume their sounds.
			if (paused)
			{
				Assets.AssetManager.Instance.DeactivateAll();
			}
			else
			{
				Assets.AssetManager.Instance.ActivateAll();
			}
		}

		public static void ApplicationFocus(bool focused)
		{
			// The animated cursor plays only while the window has the focus; without it the
			// cursor's owner shows the system cursor again.
			App.Animation.AnimationPlayer.Instance.SetIsPlaying(focused);
		}

		public static bool ApplicationConfirmQuit()
		{
			return global::Core.ApplicationManager.Instance.CanExit();
		}

		public static void Finit()
		{
			global::Core.ApplicationManager.Instance.Stop();
		}
	}
}
