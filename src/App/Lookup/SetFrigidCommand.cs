/*
 * Script command that applies a boolean to a scene object's locked override. Unlike the enable,
 * frame and visibility commands, it calls no UpdateState afterwards. It returns false when the
 * first argument is not a SceneObject.
 */
namespace App.Lookup
{
    using App.Drawing;
    using Execution;

    public class SetFrigidCommand : Function
    {
        public SetFrigidCommand()
        {
            AddArgument("id", ValueType.Object);
            AddArgument("冻结", ValueType.Boolean);
        }

        public override string GetName()
        {
            return "实体置冻结";
        }

        protected override bool OnExecute(ScriptContext context)
        {
            SceneObject entity = context.GetArgument(0).AsObject() as SceneObject;
            if (entity == null)
            {
                return false;
            }
            entity.SetLockedOverride(context.GetArgument(1).AsBool());
            return true;
        }

        public const string CommandName = "EntitySetFrigid";
    }
}
