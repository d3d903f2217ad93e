/*
 * Script function that takes any number of entity arguments and pushes, for each in order, the
 * object returned by GetChildren as one result. A call with no arguments fails, and the first
 * argument that is not a SceneObject ends the call with failure, keeping the results pushed before
 * it.
 */
using App.Drawing;
using App.Logging2;
using Execution;
using db;
namespace App.Lookup
{
    /// <summary>
    /// Pushes each entity's child collection as one object result per argument.
    /// </summary>
    public class EntityGetChildrenCommand : Function
    {
        public const string EntityGetChildrenName = "EntityGetChildren";
        /// <summary>
        /// Declares one object argument and an object return type; Variadic lets a script pass
        /// several entities in one call.
        /// </summary>
        public EntityGetChildrenCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(13036), ValueType.Object);
            this.ReturnTypes.Add(ValueType.Object);
            base.Variadic = true;
        }
        public override string GetName()
        {
            return StringTable.GetString(13058);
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
                        // A non-entity argument is logged with its text form before the call
                        // fails; results already pushed stay.
                        LogSinkRegistry.WriteFormatToDefault(StringTable.GetString(13096), new object[]
                        {
                            argumentList.GetArgument(i).ToString()
                        });
                        return false;
                    }
                    // The collection is pushed as one object, not item by item, so two entity
                    // arguments give exactly two results.
                    argumentList.PushResult().SetObject((object)entity.GetChildren());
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
