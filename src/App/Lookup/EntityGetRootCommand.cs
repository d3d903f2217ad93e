/*
 * Script function that pushes each entity argument's Root property as one object result, in
 * argument order. A call with no arguments fails before any lookup.
 */
using App.Drawing;
using Execution;
using db;
namespace App.Lookup
{
    /// <summary>
    /// Pushes the Root of each entity argument, one result per argument, in order.
    /// </summary>
    public class EntityGetRootCommand : Function
    {
        public const string EntityGetRootName = "EntityGetRoot";
        public EntityGetRootCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(12900), ValueType.Object);
            this.ReturnTypes.Add(ValueType.Object);
            base.Variadic = true;
        }
        public override string GetName()
        {
            return StringTable.GetString(12922);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            int count = argumentList.GetArgumentCount();
            if (count > 0)
            {
                for (int i = 0; i < count; ++i)
                {
                    SceneObject entity = argumentList.GetArgument(i).AsObject() as SceneObject;
                    // The first argument that is not a SceneObject fails the call; results for
                    // earlier arguments stay pushed.
                    if (entity == null)
                    {
                        return false;
                    }
                    // Root is pushed as read, with no null check, so each valid argument adds
                    // exactly one result.
                    argumentList.PushResult().SetObject((object)entity.Root);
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
