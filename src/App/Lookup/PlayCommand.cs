/*
 * Script command that starts a scene object playing forward from a given frame. It returns false
 * when the first argument is not a SceneObject. Otherwise it casts the integer frame argument to
 * uint and passes it to PlayForward.
 */
namespace App.Lookup
{
    using App.Drawing;
    using Execution;

    public class PlayCommand : Function
    {
        public PlayCommand()
        {
            AddArgument("id", ValueType.Object);
            AddArgument("帧", ValueType.Int);
        }

        public override string GetName()
        {
            return "实体播放";
        }

        protected override bool OnExecute(ScriptContext context)
        {
            SceneObject entity = context.GetArgument(0).AsObject() as SceneObject;
            if (entity != null)
            {
                uint frame = (uint) context.GetArgument(1).AsInt();
                entity.PlayForward(frame);
                return true;
            }
            return false;
        }

        public const string CommandName = "EntityPlay";
    }
}
