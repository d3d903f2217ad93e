/*
 * Script command that passes a boolean argument to a scene object's selectable override, with no
 * state refresh after it. It returns false and does nothing when the first argument is not a
 * SceneObject, and true otherwise.
 */
namespace App.Lookup
{
    using App.Drawing;
    using Execution;

    public class SetSlaveCommand : Function
    {
        public SetSlaveCommand()
        {
            AddArgument("id", ValueType.Object);
            AddArgument("开启", ValueType.Boolean);
        }

        public override string GetName()
        {
            return "实体置跟随";
        }

        protected override bool OnExecute(ScriptContext context)
        {
            SceneObject entity = context.GetArgument(0).AsObject() as SceneObject;
            if (entity == null)
            {
                return false;
            }
            entity.SetSelectableOverride(context.GetArgument(1).AsBool());
            return true;
        }

        public const string CommandName = "EntitySetSlave";
    }
}
