/*
 * Moves a schematic element's origin to the given X and Y, then refreshes it.
 */
using App.Drawing;
using Execution;
using Geometry;
using db;
namespace App.Lookup
{
    public class EntitySetPositionCommand : Function
    {
        public const string EntitySetPositionName = "EntitySetPosition";
        public EntitySetPositionCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(14494), ValueType.Object);
            this.AddArgument(StringTable.GetString(14516), ValueType.Float);
            this.AddArgument(StringTable.GetString(14528), ValueType.Float);
        }
        public override string GetName()
        {
            return StringTable.GetString(14540);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            SchematicElement element = argumentList.GetArgument(0).AsObject() as SchematicElement;
            if (element == null)
            {
                // Anything other than a SchematicElement at index 0 returns false and moves
                // nothing.
                return false;
            }
            Vector22 position;
            // Coordinates are used as given, with no clamping. Both fields are assigned before the
            // struct is passed on, because C# requires that for a struct declared without new.
            position.X = argumentList.GetArgument(1).AsFloat();
            position.Y = argumentList.GetArgument(2).AsFloat();
            element.SetOrigin(position);
            // ForEachChild and then UpdateState follow SetOrigin on the same element.
            element.ForEachChild();
            element.UpdateState();
            return true;
        }
    }
}
