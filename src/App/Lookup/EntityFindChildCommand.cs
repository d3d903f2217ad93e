/*
 * Looks up one or more named descendants under an entity and returns each one found as an object
 * result, in name order.
 */
using App.Drawing;
using Execution;
using db;
namespace App.Lookup
{
    public class EntityFindChildCommand : Function
    {
        public const string EntityFindChildName = "EntityFindChild";
        public EntityFindChildCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(12952), ValueType.Object);
            this.AddArgument(StringTable.GetString(12974), ValueType.String);
            this.ReturnTypes.Add(ValueType.Object);
            // Variadic lets the call carry several names after the entity, and each name found
            // adds one result.
            base.Variadic = true;
        }
        public override string GetName()
        {
            return StringTable.GetString(13002);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            int count = argumentList.GetArgumentCount();
            // The entity and at least one name are required; with fewer arguments the call returns
            // false and pushes nothing.
            if (count < 2)
            {
                return false;
            }
            SceneObject entity = argumentList.GetArgument(0).AsObject() as SceneObject;
            if (entity == null)
            {
                return false;
            }
            int i;
            // Names start at index 1 and the loop stops at the first name with no match. With
            // names "a", "b", "c" and "b" missing, only the result for "a" is pushed, and the call
            // still returns true.
            for (i = 1; i < count; ++i)
            {
                SceneObject child = entity.FindDescendantByName<SceneObject>(argumentList.GetArgument(i).ToString());
                if (child == null)
                {
                    break;
                }
                argumentList.PushResult().SetObject((object)child);
            }
            return true;
        }
    }
}
