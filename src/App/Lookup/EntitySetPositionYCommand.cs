/*
 * Script function that moves a SchematicElement vertically by replacing only its origin Y. It then
 * calls ForEachChild and UpdateState on the element, in that order. An argument that is not a
 * SchematicElement fails the call.
 */
using App.Drawing;
using Execution;
using Geometry;
using db;
namespace App.Lookup
{
    /// <summary>
    /// Sets only the origin Y of a SchematicElement.
    /// </summary>
    public class EntitySetPositionYCommand : Function
    {
        public const string EntitySetPositionYName = "EntitySetPositionY";
        public EntitySetPositionYCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(14652), ValueType.Object);
            this.AddArgument(StringTable.GetString(14674), ValueType.Float);
        }
        public override string GetName()
        {
            return StringTable.GetString(14686);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            SchematicElement element = argumentList.GetArgument(0).AsObject() as SchematicElement;
            if (element == null)
            {
                return false;
            }
            // Both fields are filled before SetOrigin; for example an origin of (3, 7) with
            // argument 2 becomes (3, 2).
            Vector22 position;
            // X is copied from the current origin so it stays the same.
            position.X = element.GetOrigin().X;
            position.Y = argumentList.GetArgument(1).AsFloat();
            element.SetOrigin(position);
            // ForEachChild comes before UpdateState, the same order as the full position set.
            element.ForEachChild();
            element.UpdateState();
            return true;
        }
    }
}
