/*
 * Script function that changes only the Y scale of a SchematicElement. It then calls ForEachChild
 * and UpdateState, in that order. The value is not clamped, and an argument that is not a
 * SchematicElement fails the call.
 */
using App.Drawing;
using Execution;
using Geometry;
using db;
namespace App.Lookup
{
    /// <summary>
    /// Sets only the scale Y of a SchematicElement.
    /// </summary>
    public class EntitySetScaleYCommand : Function
    {
        public const string EntitySetScaleYName = "EntitySetScaleY";
        public EntitySetScaleYCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(14878), ValueType.Object);
            this.AddArgument(StringTable.GetString(14900), ValueType.Float);
        }
        public override string GetName()
        {
            return StringTable.GetString(14914);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            SchematicElement element = argumentList.GetArgument(0).AsObject() as SchematicElement;
            if (element == null)
            {
                return false;
            }
            // Both fields are filled before SetScale; for example a scale of (2, 4) with argument
            // 3 becomes (2, 3).
            Vector22 scale;
            // X is copied from the current scale so it stays the same.
            scale.X = element.GetScale().X;
            scale.Y = argumentList.GetArgument(1).AsFloat();
            element.SetScale(scale);
            // ForEachChild comes before UpdateState, the same order as the two-axis scale set.
            element.ForEachChild();
            element.UpdateState();
            return true;
        }
    }
}
