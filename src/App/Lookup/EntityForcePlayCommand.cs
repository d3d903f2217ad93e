/*
 * Restarts an entity's forward playback from a given frame, halting it first if it is already
 * playing.
 */
using App.Drawing;
using Execution;
using db;
namespace App.Lookup
{
    public class EntityForcePlayCommand : Function
    {
        public const string EntityForcePlayName = "EntityForcePlay";
        public EntityForcePlayCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(12824), ValueType.Object);
            // The frame argument at index 1 is optional in OnExecute; only the entity at index 0
            // is required.
            this.AddArgument(StringTable.GetString(12846), ValueType.Int);
        }
        public override string GetName()
        {
            return StringTable.GetString(12866);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            int count = argumentList.GetArgumentCount();
            // With no arguments at all the call returns false.
            if (count < 1)
            {
                return false;
            }
            SceneObject entity = argumentList.GetArgument(0).AsObject() as SceneObject;
            if (entity == null)
            {
                return false;
            }
            // The frame defaults to 0 when the second argument is omitted. The int is cast to
            // uint, so a negative value wraps; for example -1 becomes 4294967295.
            uint frame = 0;
            if (count > 1)
            {
                frame = (uint)argumentList.GetArgument(1).AsInt();
            }
            // Halting first keeps Play from acting on an animation that is still running.
            if (entity.IsPlay)
            {
                entity.Halt();
            }
            entity.PlayForward(frame);
            return true;
        }
    }
}
