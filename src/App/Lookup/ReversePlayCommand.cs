/*
 * Plays named descendants of the entity resolved by SceneHelper.FindEntity backward, all from one
 * shared frame.
 */
using App.Drawing;
using Execution;
using db;
namespace App.Lookup
{
    public class ReversePlayCommand : Function
    {
        public const string ReversePlayName = "ReversePlay";
        public ReversePlayCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            // The frame comes first so that any number of names can follow it.
            this.AddArgument(StringTable.GetString(13400), ValueType.Int);
            this.AddArgument(StringTable.GetString(13420), ValueType.String);
            base.Variadic = true;
        }
        public override string GetName()
        {
            return StringTable.GetString(13450);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            SceneObject entity = SceneHelper.FindEntity(argumentList);
            if (entity == null)
            {
                // If no entity is resolved, the call returns false before the frame is read.
                return false;
            }
            // The same frame is used for every child. A negative int wraps on the cast to uint;
            // for example -1 becomes 4294967295.
            uint frame = (uint)argumentList.GetArgument(0).AsInt();
            int count = argumentList.GetArgumentCount();
            SceneObject child = null;
            // Names start at index 1. Unmatched names are skipped, and the call still returns
            // true.
            for (int i = 1; i < count; ++i)
            {
                child = entity.FindDescendantByName<SceneObject>(argumentList.GetArgument(i).ToString());
                if (child != null)
                {
                    child.PlayBackward(frame);
                }
            }
            return true;
        }
    }
}
