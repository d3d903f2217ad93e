/*
 * Adds a module whose registration first runs the base registration, then adds one node factory to
 * the shared NodeFactory and two modules to the shared StandardEvaluator.
 */
namespace Match3.Extension {
   public class MatchExtensionPlugin : App.Modules.ModuleBase {
      public const System.String ExtensionName = "Match3.Ext";

      /// <summary>
      /// The display name comes from the string table, not from ExtensionName.
      /// </summary>
      public override System.String GetName() { return db.StringTable.Get(80916); }

      public override void RegisterHandlers(App.Modules.ModuleCollection modules) {
         base.RegisterHandlers(modules);
         Registry.NodeFactory.Instance.AddModule(new BoardNodeFactory());
         Execution.StandardEvaluator.Instance.AddModule(new Match3.Plates.SceneResolver());
         Execution.StandardEvaluator.Instance.AddModule(new Match3.ElementActions.ElementActionLibrary());
      }
      public override void ReleaseResources() { base.ReleaseResources(); }
   }
}
