/*
 * Script command that sets a scene object's own visibility flag from a boolean argument, then
 * calls UpdateState(false) so the object's state reflects the change. A first argument that is not
 * a SceneObject makes it return false.
 */
namespace App.Lookup
{
    using App.Drawing;
    using Execution;

    public class SetVisibleCommand : Function
    {
        public SetVisibleCommand()
        {
            AddArgument("id", ValueType.Object);
            AddArgument("可视", ValueType.Boolean);
        }

        public override string GetName()
        {
            return "实体置可视";
        }

        protected override bool OnExecute(ScriptContext context)
        {
            SceneObject entity = context.GetArgument(0).AsObject() as SceneObject;
            if (entity == null)
            {
                return false;
            }
            entity.SetSelfVisible(context.GetArgument(1).AsBool());
            entity.UpdateState(false);
            return true;
        }

        public const string CommandName = "EntitySetVisible";
    }
}
