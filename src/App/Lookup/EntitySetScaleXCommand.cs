/*
 * Script function that changes only the X scale of a SchematicElement. It then calls ForEachChild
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
    /// Sets only the scale X of a SchematicElement.
    /// </summary>
    public class EntitySetScaleXCommand : Function
    {
        public const string EntitySetScaleXName = "EntitySetScaleX";
        public EntitySetScaleXCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(14808), ValueType.Object);
            this.AddArgument(StringTable.GetString(14830), ValueType.Float);
        }
        public override string GetName()
        {
            return StringTable.GetString(14844);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            SchematicElement element = argumentList.GetArgument(0).AsObject() as SchematicElement;
            if (element == null)
            {
                return false;
            }
            // Both fields are filled before SetScale; for example a scale of (2, 4) with argument
            // 0.5 becomes (0.5, 4).
            Vector22 scale;
            scale.X = argumentList.GetArgument(1).AsFloat();
            // Y is copied from the current scale so it stays the same.
            scale.Y = element.GetScale().Y;
            element.SetScale(scale);
            // ForEachChild comes before UpdateState, the same order as the two-axis scale set.
            element.ForEachChild();
            element.UpdateState();
            return true;
        }
    }
}
