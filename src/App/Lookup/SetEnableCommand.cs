/*
 * Script command that sets a scene object's enabled override from a boolean argument, then
 * refreshes the object through UpdateState(false). It returns false, changing nothing, when the
 * first argument is not a SceneObject.
 */
namespace App.Lookup
{
    using App.Drawing;
    using Execution;

    public class SetEnableCommand : Function
    {
        public SetEnableCommand()
        {
            AddArgument("id", ValueType.Object);
            AddArgument("启用", ValueType.Boolean);
        }

        public override string GetName()
        {
            return "实体置禁用";
        }

        protected override bool OnExecute(ScriptContext context)
        {
            SceneObject entity = context.GetArgument(0).AsObject() as SceneObject;
            if (entity == null)
            {
                return false;
            }
            entity.SetEnabledOverride(context.GetArgument(1).AsBool());
            entity.UpdateState(false);
            return true;
        }

        public const string CommandName = "EntitySetEnable";
    }
}
