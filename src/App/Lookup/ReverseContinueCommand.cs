/*
 * For each descendant name under the entity resolved by SceneHelper.FindEntity, turns that child's
 * playback backward from the frame it is currently on.
 */
using App.Drawing;
using Execution;
using db;
namespace App.Lookup
{
    public class ReverseContinueCommand : Function
    {
        public const string ReverseContinueName = "ReverseContinue";
        public ReverseContinueCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(12692), ValueType.String);
            base.Variadic = true;
        }
        public override string GetName()
        {
            return StringTable.GetString(12722);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            SceneObject entity = SceneHelper.FindEntity(argumentList);
            if (entity == null)
            {
                // If no entity is resolved, the call returns false and no child is touched.
                return false;
            }
            int count = argumentList.GetArgumentCount();
            SceneObject child = null;
            int i;
            // Names start at index 0. Unmatched names are skipped, and the call returns true even
            // when no name matches.
            for (i = 0; i < count; ++i)
            {
                child = entity.FindDescendantByName<SceneObject>(argumentList.GetArgument(i).ToString());
                if (child != null)
                {
                    // Passing the child's own current frame makes it reverse from where it is
                    // rather than jump to a fixed frame.
                    child.PlayBackward(child.GetPlayback().Frame);
                }
            }
            return true;
        }
    }
}
