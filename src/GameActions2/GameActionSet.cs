/*
 * Gathers the game's script actions into one function library. The constructor passes the key to
 * the base, then creates one instance of each action class and registers it, so the library is
 * full once construction returns.
 */
using Execution;
using ScriptCommands;

namespace GameActions2
{
    /// <summary>
    /// Script library of game actions: inventory, tasks, dialogs, HUD, tutorials, saves and
    /// scenes. The call of a global procedure is registered here too, as no other library that
    /// the game adds takes the ScriptCommands family.
    /// </summary>
    public class GameActionSet : FunctionLibrary
    {
        /// <summary>
        /// Being a protected constant, derived libraries can reach the same key; the base
        /// constructor receives it as the library key.
        /// </summary>
        protected const string GameKey = "Game";

        /// <summary>
        /// No result of TryRegister is checked, so the constructor goes on the same way whether or
        /// not a registration is refused.
        /// </summary>
        public GameActionSet() : base(GameKey)
        {
            // The entries run in alphabetical order of class name up to UnMarkMapPoint, which
            // makes a missing or doubled action easy to spot.
            TryRegister(new AddInventoryItemAction());
            TryRegister(new ChangeHintWidgetStyleAction());
            TryRegister(new CheckTutorialAction());
            TryRegister(new CloseSubsceneAction());
            TryRegister(new CompleteAction());
            TryRegister(new CompleteTaskAction());
            TryRegister(new DeleteSavedSceneAction());
            TryRegister(new GetDifficultyAction());
            TryRegister(new GetSceneAction());
            TryRegister(new HideDialogAction());
            TryRegister(new HideHelpPanelAction());
            TryRegister(new HideSkipPanelAction());
            TryRegister(new HoFindObjectAction());
            TryRegister(new IsDialogNodeEnabledAction());
            TryRegister(new JournalAddPageAction());
            TryRegister(new LoadFromLastSlotAction());
            TryRegister(new MarkMapPointAction());
            TryRegister(new MaskFindObjectAction());
            TryRegister(new RemoveInventoryItemAction());
            TryRegister(new SaveToSlotAction());
            TryRegister(new SetActiveTaskAction());
            TryRegister(new SetDialogActiveNodeAction());
            TryRegister(new SetDialogNodeEnabledAction());
            TryRegister(new SetHudEnabledAction());
            TryRegister(new SetHudVisibilityAction());
            TryRegister(new SetObjectiveAction());
            TryRegister(new SetSceneAutoSaveAction());
            TryRegister(new ShowDialogAction());
            TryRegister(new ShowHelpPanelAction());
            TryRegister(new ShowInformerTextAction());
            TryRegister(new ShowSkipPanelAction());
            TryRegister(new StartParticleEffectAction());
            TryRegister(new StartSceneAction());
            TryRegister(new StartTutorialAction());
            TryRegister(new StopTutorialAction());
            TryRegister(new TakeItemAction());
            // GameScene.HandleRecordEvent takes picked scene items the way this command does, so a
            // change to one should be matched in the other.
            TryRegister(new TakeItemExAction());
            TryRegister(new UnMarkMapPointAction());
            // This entry comes after the alphabetical run instead of under E.
            TryRegister(new ExecuteGlobalProcedureAction());
        }
    }
}
