/*
 * Script function that pushes the object returned by GetParent for each entity argument, one
 * result per argument in argument order. The count is checked first, so a call with no arguments
 * fails before any argument is read.
 */
using App.Drawing;
using Execution;
using db;
namespace App.Lookup
{
    /// <summary>
    /// Pushes each entity's parent, one result per argument, in order.
    /// </summary>
    public class EntityGetParentCommand : Function
    {
        public const string EntityGetParentName = "EntityGetParent";
        public EntityGetParentCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(14948), ValueType.Object);
            this.ReturnTypes.Add(ValueType.Object);
            base.Variadic = true;
        }
        public override string GetName()
        {
            return StringTable.GetString(14970);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            int count = argumentList.GetArgumentCount();
            if (count > 0)
            {
                for (int i = 0; i < count; ++i)
                {
                    SceneObject entity = argumentList.GetArgument(i).AsObject() as SceneObject;
                    // A non-entity argument fails the call after results for earlier arguments are
                    // already pushed.
                    if (entity == null)
                    {
                        return false;
                    }
                    // Whatever GetParent returns, null included, is pushed as an object result;
                    // only the argument itself is checked.
                    argumentList.PushResult().SetObject((object)entity.GetParent());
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
