using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using App.Modules;
using Xunit;

namespace Game.Tests
{
	// The start as Unity runs it: Kernel's messages reach UGame.Core, which adds the modules and
	// drives the application manager until the quit.
	public class StartTests
	{
		private static void Send(object kernel, string message, params object[] args)
		{
			kernel.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(kernel, args);
		}

		[Fact]
		public void KernelStartsTheModulesInOrderRunsFramesAndStopsThemOnQuit()
		{
			string root = Path.Combine(Path.GetTempPath(), "start-" + Path.GetRandomFileName());
			UnityEngine.Application.dataPath = Path.Combine(root, "data");
			UnityEngine.Application.persistentDataPath = Path.Combine(root, "persistent");
			Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
			UnityEngine.Event.current.type = UnityEngine.EventType.Repaint;
			UnityEngine.Time.deltaTime = UnityEngine.Time.fixedDeltaTime = 1f / 60f;

			Kernel kernel = new UnityEngine.GameObject("kernel").AddComponent<Kernel>();
			Send(kernel, "Awake");
			var field = typeof(ModuleCollection).GetField("modules", BindingFlags.Instance | BindingFlags.NonPublic);
			var modules = ((List<ModuleBase>)field.GetValue(ModuleCollection.Instance)).Select(m => m.GetType()).ToArray();
			Assert.Equal(new[] { typeof(global::Startup.AppStartup), typeof(global::Game.Startup.GameBootstrap), typeof(Plugins.ExtraContentModule),
				typeof(GameKit.GameKitExtension), typeof(Match3.Extension.MatchExtensionPlugin), typeof(GameHost.GameSetup) }, modules);
			Assert.Equal(UnityEngine.Application.persistentDataPath.Replace('\\', '/').TrimEnd('/'),
				Core.ApplicationManager.Instance.GetPersistentPath().TrimEnd('/'));

			for (int frame = 0; frame < 3; frame++)
			{
				Send(kernel, "Update");
				Send(kernel, "FixedUpdate");
				Send(kernel, "OnGUI");
			}
			Send(kernel, "OnApplicationQuit");
			Assert.Empty((List<ModuleBase>)field.GetValue(ModuleCollection.Instance));
		}
	}
}
