/*
 * Script command that resumes one or more scene objects from the frame each is currently on. It
 * fails when given no arguments. It stops at the first argument that is not a SceneObject and
 * still reports success for the objects handled before that.
 */
namespace App.Lookup
{
    using App.Drawing;
    using Execution;

    public class ContinueCommand : Function
    {
        public ContinueCommand()
        {
            AddArgument("id", ValueType.Object);
            this.Variadic = true;
        }

        public override string GetName()
        {
            return "实体继续";
        }

        protected override bool OnExecute(ScriptContext context)
        {
            int count = context.GetArgumentCount();
            if (count < 1)
            {
                return false;
            }
            for (int i = 0; i < count; i++)
            {
                SceneObject entity = context.GetArgument(i).AsObject() as SceneObject;
                if (entity == null)
                {
                    break;
                }
                entity.PlayForward(entity.GetPlayback().Frame);
            }
            return true;
        }

        public const string CommandName = "EntityContinue";
    }
}
