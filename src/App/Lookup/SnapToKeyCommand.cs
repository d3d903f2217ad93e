/*
 * Snaps each named descendant of the entity resolved by SceneHelper.FindEntity to its nearest
 * frame. Each name is first looked up as a MovableObject and, only if that finds nothing, looked
 * up again as a RotatableObject. Names that match neither are skipped, and the call returns true.
 */
using App.Drawing;
using Execution;
using db;
namespace App.Lookup
{
    public class SnapToKeyCommand : Function
    {
        public const string SnapToKeyName = "SnapToKey";
        public SnapToKeyCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(13556), ValueType.String);
            base.Variadic = true;
        }
        public override string GetName()
        {
            return StringTable.GetString(13586);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            SceneObject entity = SceneHelper.FindEntity(argumentList);
            if (entity == null)
            {
                // If no entity is resolved, the call returns false and nothing is snapped.
                return false;
            }
            int count = argumentList.GetArgumentCount();
            // All arguments, from index 0, are names.
            for (int i = 0; i < count; ++i)
            {
                MovableObject movable = entity.FindDescendantByName<MovableObject>(argumentList.GetArgument(i).ToString());
                if (movable != null)
                {
                    movable.SnapToNearestFrame();
                }
                else
                {
                    // This second lookup by the same name runs only when no MovableObject matched,
                    // so a descendant found as a MovableObject is not snapped again as a
                    // RotatableObject.
                    RotatableObject rotatable = entity.FindDescendantByName<RotatableObject>(argumentList.GetArgument(i).ToString());
                    if (rotatable != null)
                    {
                        rotatable.SnapToNearestFrame();
                    }
                }
            }
            return true;
        }
    }
}
