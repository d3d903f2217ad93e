/*
 * Script command that takes one object argument and calls Halt on it when it is a SceneObject. It
 * returns false for any other argument, and true once Halt has been called.
 */
namespace App.Lookup
{
    using App.Drawing;
    using Execution;

    public class StopCommand : Function
    {
        public StopCommand()
        {
            AddArgument("id", ValueType.Object);
        }

        public override string GetName()
        {
            return "实体停止";
        }

        protected override bool OnExecute(ScriptContext context)
        {
            SceneObject entity = context.GetArgument(0).AsObject() as SceneObject;
            if (entity == null)
            {
                return false;
            }
            entity.Halt();
            return true;
        }

        public const string CommandName = "EntityStop";
    }
}
