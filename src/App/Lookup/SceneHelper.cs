/*
 * Groups the entity script commands into one library named by SceneName, and gives commands two
 * static helpers that work out where a script is running. Both helpers read
 * ScriptContext.GetFrameObject, which is the value of the innermost execution frame, or null when
 * no frame is on the stack. FindEntity turns that object into a root SceneObject, going through
 * the module for an entity and through GetRoot for a sequence. FindScene turns it into a Sequence
 * instead. Neither helper keeps state, so each call reflects whichever frame is on top of the
 * context's frame stack at that moment.
 */
namespace App.Lookup
{
    using App.Drawing;
    using Model;
    using Execution;

    /// <summary>
    /// Resolves the scene root or sequence from whatever object the current frame runs on.
    /// </summary>
    public class SceneHelper : FunctionLibrary
    {
        /// <summary>
        /// Passed to the base constructor as the library's name.
        /// </summary>
        protected const string SceneName = "Scene";

        /// <summary>
        /// Registers every entity command. The commands named Xxx act on children of the scene
        /// root found by name, and those named EntityXxx act on the entity objects passed in.
        /// </summary>
        public SceneHelper() : base(SceneName)
        {
            // One instance of each command is created here and handed to TryRegister. The list is
            // kept in alphabetical order of class name, and each numbered variant sits right after
            // its unnumbered name.
            TryRegister(new ActivateCommand());
            // ContinueCommand, like PlayCommand, SetFrameCommand and StopCommand, reads
            // SceneObject arguments from the context's argument stack rather than looking an
            // entity up by name.
            TryRegister(new ContinueCommand());
            TryRegister(new ContinueCommand2());
            TryRegister(new DeactivateCommand());
            TryRegister(new EntityActivateCommand());
            TryRegister(new EntityDeactivateCommand());
            TryRegister(new EntityExecuteProcedureCommand());
            TryRegister(new EntityFindChildCommand());
            TryRegister(new EntityForcePlayCommand());
            TryRegister(new EntityGetAngleCommand());
            TryRegister(new EntityGetChildrenCommand());
            TryRegister(new EntityGetColorACommand());
            TryRegister(new EntityGetColorBCommand());
            TryRegister(new EntityGetColorGCommand());
            TryRegister(new EntityGetColorRCommand());
            TryRegister(new EntityGetEnableCommand());
            TryRegister(new EntityGetFirstChildCommand());
            TryRegister(new EntityGetFrameCommand());
            TryRegister(new EntityGetFrigidCommand());
            TryRegister(new EntityGetModuleFunction());
            TryRegister(new EntityGetNameCommand());
            TryRegister(new EntityGetParentCommand());
            TryRegister(new EntityGetPositionXCommand());
            TryRegister(new EntityGetPositionYCommand());
            TryRegister(new EntityGetRelationPositionFunction());
            TryRegister(new EntityGetRootCommand());
            TryRegister(new EntityGetScaleXCommand());
            TryRegister(new EntityGetScaleYCommand());
            TryRegister(new EntityGetSlaveCommand());
            TryRegister(new EntityGetUserAttrCommand());
            TryRegister(new EntityGetVisibleCommand());
            TryRegister(new EntityGetWorldPositionFunction());
            TryRegister(new EntityIncUserAttrCommand());
            TryRegister(new EntityIsPlayCommand());
            TryRegister(new EntityReverseContinueCommand());
            TryRegister(new EntityReversePlayCommand());
            TryRegister(new EntitySetAngleCommand());
            TryRegister(new EntitySetColorACommand());
            TryRegister(new EntitySetColorBCommand());
            TryRegister(new EntitySetColorCommand());
            TryRegister(new EntitySetColorGCommand());
            TryRegister(new EntitySetColorRCommand());
            TryRegister(new EntitySetFpsFunction());
            TryRegister(new EntitySetPositionCommand());
            TryRegister(new EntitySetPositionXCommand());
            TryRegister(new EntitySetPositionYCommand());
            TryRegister(new EntitySetRelationPositionFunction());
            TryRegister(new EntitySetScaleCommand());
            TryRegister(new EntitySetScaleXCommand());
            TryRegister(new EntitySetScaleYCommand());
            TryRegister(new EntitySetUserAttrCommand());
            TryRegister(new EntityUpdateStateCommand());
            TryRegister(new ExecuteProcedureCommand());
            TryRegister(new ExecuteSceneProcedureCommand());
            TryRegister(new FindEntityNode());
            TryRegister(new ForcePlayCommand());
            TryRegister(new FormatTextCommand());
            TryRegister(new GetAngleCommand());
            TryRegister(new GetColorACommand());
            TryRegister(new GetColorBCommand());
            TryRegister(new GetColorGCommand());
            TryRegister(new GetColorRCommand());
            TryRegister(new GetEnableCommand());
            TryRegister(new GetFrameCommand());
            TryRegister(new GetFrigidCommand());
            TryRegister(new GetMousePositionXFunction());
            TryRegister(new GetMousePositionYFunction());
            TryRegister(new GetPositionXCommand());
            TryRegister(new GetPositionYCommand());
            TryRegister(new GetScaleXCommand());
            TryRegister(new GetScaleYCommand());
            TryRegister(new GetSlaveCommand());
            TryRegister(new GetVisibleCommand());
            TryRegister(new GetWorldPositionFunction());
            TryRegister(new IsPlayCommand());
            // PlayCommand passes its frame argument to PlayForward without clamping it.
            // SetFrameCommand, registered further down, clamps negative frames to 0 instead.
            TryRegister(new PlayCommand());
            TryRegister(new PlayCommand2());
            TryRegister(new ReverseContinueCommand());
            TryRegister(new ReversePlayCommand());
            TryRegister(new SetAngleCommand());
            TryRegister(new SetColorACommand());
            TryRegister(new SetColorBCommand());
            TryRegister(new SetColorCommand());
            TryRegister(new SetColorGCommand());
            TryRegister(new SetColorRCommand());
            TryRegister(new SetEnableCommand());
            TryRegister(new SetEnableCommand2());
            // SetFrameCommand moves the entity with GoToFrame and then calls UpdateState(false) in
            // the same execution.
            TryRegister(new SetFrameCommand());
            TryRegister(new SetFrameCommand2());
            TryRegister(new SetFrigidCommand());
            TryRegister(new SetFrigidCommand2());
            TryRegister(new SetPositionCommand());
            TryRegister(new SetPositionXCommand());
            TryRegister(new SetPositionYCommand());
            TryRegister(new SetScaleCommand());
            TryRegister(new SetScaleXCommand());
            TryRegister(new SetScaleYCommand());
            TryRegister(new SetSlaveCommand());
            TryRegister(new SetSlaveCommand2());
            TryRegister(new SetVisibleCommand());
            TryRegister(new SetVisibleCommand2());
            TryRegister(new SnapToKeyCommand());
            // StopCommand returns false for an argument that is not a SceneObject. ContinueCommand
            // instead stops at such an argument and still returns true.
            TryRegister(new StopCommand());
            TryRegister(new StopCommand2());
            TryRegister(new UpdateStateCommand());
        }

        /// <summary>
        /// For a SceneObject the module's root is returned, not the object itself. Null is returned
        /// when there is no frame, no module, or an unknown frame object.
        /// </summary>
        public static SceneObject FindEntity(ScriptContext context)
        {
            // A SceneObject frame object is resolved first. A Sequence is only tried when this
            // cast fails.
            SceneObject entity = context.GetFrameObject() as SceneObject;
            if (entity != null)
            {
                // An entity outside any module gives null here rather than falling back to the
                // entity itself.
                if (entity.Module == null)
                {
                    return null;
                }
                // The as cast gives null when the module's root is not a SceneObject. The entity
                // itself comes back only when it is that root.
                return (entity.Module.Root as SceneObject);
            }
            // The second read sees the same frame, because nothing between the two calls pushes or
            // pops a frame.
            Sequence sequence = context.GetFrameObject() as Sequence;
            if (sequence == null)
            {
                return null;
            }
            // The sequence supplies its own root through GetRoot.
            return sequence.GetRoot();
        }

        /// <summary>
        /// The sequence is checked before the entity's module. Null is returned when neither
        /// applies.
        /// </summary>
        public static Sequence FindScene(ScriptContext context)
        {
            // The order is the reverse of FindEntity's, so a Sequence frame object is returned as
            // it is.
            Sequence sequence = context.GetFrameObject() as Sequence;
            if (sequence != null)
            {
                return sequence;
            }
            SceneObject entity = context.GetFrameObject() as SceneObject;
            if (entity != null)
            {
                // The as cast returns null both when the entity has no module and when its module
                // is not a Sequence, so callers must check for null.
                return (entity.Module as Sequence);
            }
            return null;
        }
    }
}
