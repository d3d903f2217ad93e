/*
 * Script function that pushes, for each entity argument in order, the string from GetKey as one
 * result. A call with no arguments fails, and so does the first non-SceneObject argument, after
 * the keys of the earlier arguments are already pushed.
 */
using App.Drawing;
using Execution;
using db;
namespace App.Lookup
{
    /// <summary>
    /// Pushes each entity's key as its name, one string per argument.
    /// </summary>
    public class EntityGetNameCommand : Function
    {
        public const string EntityGetNameName = "EntityGetName";
        public EntityGetNameCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(13182), ValueType.Object);
            this.ReturnTypes.Add(ValueType.String);
            base.Variadic = true;
        }
        public override string GetName()
        {
            return StringTable.GetString(13204);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            int count = argumentList.GetArgumentCount();
            if (count > 0)
            {
                for (int i = 0; i < count; ++i)
                {
                    SceneObject entity = argumentList.GetArgument(i).AsObject() as SceneObject;
                    if (entity == null)
                    {
                        return false;
                    }
                    // The key stands in for the name, so three entity arguments give three strings
                    // in argument order.
                    argumentList.PushResult().SetString(entity.GetKey());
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
