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
			modules.AddModule(new Plugins.ExtraContentModule());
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
