/*
 * Plugs Unity-backed implementations into the engine's singletons during handler registration.
 * These cover display mode, input, platform info, cursor visibility, rendering, and audio, texture
 * and video loading. The base registration runs first.
 */
using App.Animation;
using App.Input;
using App.Modules;
using App.Rendering;
using Assets;
using Audio2;
using Core;
using Core2;
using Display;
using Display2;
using Viewport2;
using Input;
using Platform;
using db;
namespace Game.Startup {
	public class GameBootstrap : BaseModule {
		public const string DefaultEngineName = "UEngine";
		
		public GameBootstrap() {
		}
		
		public override string GetName()
		{
			return StringTable.Get(50696);
		}
		
		public override void RegisterHandlers(ModuleCollection modules)
		{
			base.RegisterHandlers(modules);
			DisplayViewport.Instance.SetModule(new DisplayModeController());
			ModuleHost.Instance.AttachModule(new InputForwarder());
			ApplicationManager.Instance.SetModule(new PlatformInfo());
			AnimationPlayer.Instance.SetOwner(new CursorVisibility());
			// The renderer is built on DisplayViewport.Instance after its display module has been
			// set.
			ApplicationManager.Instance.SetRenderer(new QuadBatchRenderer(DisplayViewport.Instance));
			AssetManager.Instance.SetResolver(new AudioClipLoader());
			SurfaceManager.Instance.SetLoader(new Texture2DLoader());
			ResourceManager.Instance.SetProvider(new VideoLoader());
		}
	}
}
