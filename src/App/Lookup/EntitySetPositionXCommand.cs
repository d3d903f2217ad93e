/*
 * Script function that moves a SchematicElement horizontally by replacing only its origin X. It
 * then calls ForEachChild and UpdateState on the element, in that order. An argument that is not a
 * SchematicElement fails the call.
 */
using App.Drawing;
using Execution;
using Geometry;
using db;
namespace App.Lookup
{
    /// <summary>
    /// Sets only the origin X of a SchematicElement.
    /// </summary>
    public class EntitySetPositionXCommand : Function
    {
        public const string EntitySetPositionXName = "EntitySetPositionX";
        public EntitySetPositionXCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(14578), ValueType.Object);
            this.AddArgument(StringTable.GetString(14600), ValueType.Float);
        }
        public override string GetName()
        {
            return StringTable.GetString(14612);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            SchematicElement element = argumentList.GetArgument(0).AsObject() as SchematicElement;
            if (element == null)
            {
                return false;
            }
            // Both fields are filled before SetOrigin; for example an origin of (3, 7) with
            // argument 10 becomes (10, 7).
            Vector22 position;
            position.X = argumentList.GetArgument(1).AsFloat();
            // Y is copied from the current origin so it stays the same.
            position.Y = element.GetOrigin().Y;
            element.SetOrigin(position);
            // ForEachChild comes before UpdateState, the same order as the full position set.
            element.ForEachChild();
            element.UpdateState();
            return true;
        }
    }
}
