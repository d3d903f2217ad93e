/*
 * Looks up named descendants of the entity that SceneHelper.FindEntity resolves from the call
 * context, and returns the green channel of each one's tint as a float, one per name.
 */
using App.Drawing;
using Execution;
using db;
namespace App.Lookup
{
    public class GetColorGCommand : Function
    {
        public const string GetColorGName = "GetColorG";
        public GetColorGCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(15616), ValueType.String);
            this.ReturnTypes.Add(ValueType.Float);
            base.Variadic = true;
        }
        public override string GetName()
        {
            return StringTable.GetString(15646);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            SceneObject entity = SceneHelper.FindEntity(argumentList);
            if (entity == null)
            {
                // If no entity is resolved, the call returns false and pushes nothing.
                return false;
            }
            int count = argumentList.GetArgumentCount();
            // Every argument, starting at index 0, is a descendant name.
            for (int i = 0; i < count; ++i)
            {
                SceneObject child = entity.FindDescendantByName<SceneObject>(argumentList.GetArgument(i).ToString());
                // The first name with no match returns false, and floats already pushed remain;
                // with names "a", "x", "b" and "x" missing, only the value for "a" is pushed.
                if (child == null)
                {
                    return false;
                }
                argumentList.PushResult().SetFloat(child.GetTint().GreenFraction());
            }
            return true;
        }
    }
}
