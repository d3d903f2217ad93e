/*
 * Returns the value held by an entity's first child node as an object result, or a null object
 * when the entity has no children.
 */
using App.Drawing;
using Execution;
using db;
namespace App.Lookup
{
    public class EntityGetFirstChildCommand : Function
    {
        public const string EntityGetFirstChildName = "EntityGetFirstChild";
        public EntityGetFirstChildCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(12628), ValueType.Object);
            this.ReturnTypes.Add(ValueType.Object);
            base.Variadic = true;
        }
        public override string GetName()
        {
            return StringTable.GetString(12650);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            argumentList.GetArgumentCount();
            SceneObject entity = argumentList.GetArgument(0).AsObject() as SceneObject;
            // A missing or non-SceneObject first argument returns false with nothing pushed.
            if (entity == null)
            {
                return false;
            }
            // Having no child is not a failure: a null object is pushed and the call returns true,
            // so "no child" shows up in the result, not in the return value.
            if (entity.GetFirstChildNode() == null)
            {
                argumentList.PushResult().SetObject((object)null);
                return true;
            }
            // The node's Value is pushed, not the node itself.
            argumentList.PushResult().SetObject(entity.GetFirstChildNode().Value);
            return true;
        }
    }
}
