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
        protected const string SceneName = "Scene";

        /// <summary>
        /// For a SceneObject the module's root is returned, not the object itself. Null is returned
        /// when there is no frame, no module, or an unknown frame object.
        /// </summary>
        public static SceneObject FindEntity(ScriptContext context)
        {
            SceneObject entity = context.GetFrameObject() as SceneObject;
            if (entity != null)
            {
                if (entity.Module == null)
                {
                    return null;
                }
                return (entity.Module.Root as SceneObject);
            }
            Sequence sequence = context.GetFrameObject() as Sequence;
            if (sequence == null)
            {
                return null;
            }
            return sequence.GetRoot();
        }

        /// <summary>
        /// The sequence is checked before the entity's module. Null is returned when neither
        /// applies.
        /// </summary>
        public static Sequence FindScene(ScriptContext context)
        {
            Sequence sequence = context.GetFrameObject() as Sequence;
            if (sequence != null)
            {
                return sequence;
            }
            SceneObject entity = context.GetFrameObject() as SceneObject;
            if (entity != null)
            {
                return (entity.Module as Sequence);
            }
            return null;
        }
    }
}
