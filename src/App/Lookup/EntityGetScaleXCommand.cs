/*
 * Returns the X component of each schematic element's scale, one float result per argument, in
 * argument order.
 */
using App.Drawing;
using Execution;
using db;
namespace App.Lookup
{
    public class EntityGetScaleXCommand : Function
    {
        public const string EntityGetScaleXName = "EntityGetScaleX";
        public EntityGetScaleXCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(14382), ValueType.Object);
            this.ReturnTypes.Add(ValueType.Float);
            base.Variadic = true;
        }
        public override string GetName()
        {
            return StringTable.GetString(14404);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            int count = argumentList.GetArgumentCount();
            // With no arguments the call returns false and pushes nothing.
            if (count > 0)
            {
                for (int i = 0; i < count; ++i)
                {
                    SchematicElement element = argumentList.GetArgument(i).AsObject() as SchematicElement;
                    // Arguments are cast to SchematicElement, not SceneObject. The first argument
                    // that fails the cast returns false, and floats already pushed for earlier
                    // arguments remain.
                    if (element == null)
                    {
                        return false;
                    }
                    argumentList.PushResult().SetFloat(element.GetScale().X);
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
