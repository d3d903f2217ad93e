/*
 * Script command that moves a scene object to a given frame and refreshes its state. Negative
 * frame numbers are clamped to zero before the uint cast, so -5 goes to frame 0. A first argument
 * that is not a SceneObject makes it return false.
 */
namespace App.Lookup
{
    using App.Drawing;
    using Execution;

    public class SetFrameCommand : Function
    {
        public SetFrameCommand()
        {
            AddArgument("id", ValueType.Object);
            AddArgument("帧", ValueType.Int);
        }

        public override string GetName()
        {
            return "实体置帧";
        }

        protected override bool OnExecute(ScriptContext context)
        {
            SceneObject entity = context.GetArgument(0).AsObject() as SceneObject;
            if (entity == null)
            {
                return false;
            }
            entity.GoToFrame((uint) System.Math.Max(context.GetArgument(1).AsInt(), 0));
            entity.UpdateState(false);
            return true;
        }

        public const string CommandName = "EntitySetFrame";
    }
}
