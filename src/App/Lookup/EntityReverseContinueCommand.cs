/*
 * Makes each given entity play backward starting from the frame its playback is currently on, so
 * playback turns around instead of restarting.
 */
using App.Drawing;
using Execution;
using db;
namespace App.Lookup
{
    public class EntityReverseContinueCommand : Function
    {
        public const string EntityReverseContinueName = "EntityReverseContinue";
        public EntityReverseContinueCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(12756), ValueType.Object);
            base.Variadic = true;
        }
        public override string GetName()
        {
            return StringTable.GetString(12778);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            int count = argumentList.GetArgumentCount();
            // With no arguments the call returns false.
            if (count > 0)
            {
                for (int i = 0; i < count; ++i)
                {
                    SceneObject entity = argumentList.GetArgument(i).AsObject() as SceneObject;
                    // Entities before the first non-SceneObject argument have already been
                    // switched to reverse when this returns false.
                    if (entity == null)
                    {
                        return false;
                    }
                    entity.PlayBackward(entity.GetPlayback().Frame);
                }
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
