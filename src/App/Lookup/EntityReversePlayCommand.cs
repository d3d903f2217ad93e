/*
 * Starts one entity playing backward from an explicitly given frame.
 */
using App.Drawing;
using Execution;
using db;
namespace App.Lookup
{
    public class EntityReversePlayCommand : Function
    {
        public const string EntityReversePlayName = "EntityReversePlay";
        public EntityReversePlayCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(13476), ValueType.Object);
            // This command is not variadic: it takes exactly the entity and the frame.
            this.AddArgument(StringTable.GetString(13498), ValueType.Int);
        }
        public override string GetName()
        {
            return StringTable.GetString(13518);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            SceneObject entity = argumentList.GetArgument(0).AsObject() as SceneObject;
            if (entity == null)
            {
                return false;
            }
            // The int is cast to uint, so a negative frame wraps to a large unsigned value; for
            // example -1 becomes 4294967295.
            uint frame = (uint)argumentList.GetArgument(1).AsInt();
            entity.PlayBackward(frame);
            return true;
        }
    }
}
