/*
 * Registers GameKit's scene lookup and dialog functions with the shared evaluator, and its node
 * types, textures and profiles with their shared catalogs, once the module's handlers are
 * registered. All of these go through singleton instances, so the additions are seen by every user
 * of those instances.
 */
using App.Modules;
using Catalogs;
using Dialogs;
using Execution;
using GameActions;
using Registry;

namespace GameKit
{
	public class GameKitExtension : ModuleBase
	{
		public const string ExtensionName = "GameKit.Ext";

		public GameKitExtension ()
		{
		}
		public override string GetName ()
		{
			return ExtensionName;
		}
		public override void RegisterHandlers (ModuleCollection modules)
		{
			base.RegisterHandlers (modules);
			StandardEvaluator.Instance.AddModule (new SceneLookup ());
			StandardEvaluator.Instance.AddModule (new DialogFunctions ());
			NodeFactory.Instance.AddModule (new GameKitNodeTypes ());
			TextureCatalog.Instance.AddModule (new GameKitTextures ());
			ProfileCatalog.Instance.AddModule (new GameKitProfiles ());
		}
		public override void ReleaseResources ()
		{
			base.ReleaseResources ();
		}
	}
}
