/*
 * Reads the green channel of each given entity's tint and returns it as a float, one result per
 * argument, in argument order.
 */
using App.Drawing;
using Execution;
using db;
namespace App.Lookup
{
    public class EntityGetColorGCommand : Function
    {
        public const string EntityGetColorGName = "EntityGetColorG";
        public EntityGetColorGCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(14146), ValueType.Object);
            this.ReturnTypes.Add(ValueType.Float);
            // Variadic lets several entities be passed in one call, and each adds one float to the
            // results.
            base.Variadic = true;
        }
        public override string GetName()
        {
            return StringTable.GetString(14168);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            int count = argumentList.GetArgumentCount();
            // With no arguments the call returns false and pushes nothing.
            if (count > 0)
            {
                for (int i = 0; i < count; ++i)
                {
                    SceneObject entity = argumentList.GetArgument(i).AsObject() as SceneObject;
                    // The first argument that is not a SceneObject ends the call with false, but
                    // floats already pushed for earlier arguments stay; entity, 5, entity pushes
                    // one value before failing.
                    if (entity == null)
                    {
                        return false;
                    }
                    argumentList.PushResult().SetFloat(entity.GetTint().GreenFraction());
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
