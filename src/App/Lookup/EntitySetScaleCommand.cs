/*
 * Sets both components of a schematic element's scale to the given X and Y, then refreshes it.
 */
using App.Drawing;
using Execution;
using Geometry;
using db;
namespace App.Lookup
{
    public class EntitySetScaleCommand : Function
    {
        public const string EntitySetScaleName = "EntitySetScale";
        public EntitySetScaleCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(14726), ValueType.Object);
            this.AddArgument(StringTable.GetString(14748), ValueType.Float);
            this.AddArgument(StringTable.GetString(14762), ValueType.Float);
        }
        public override string GetName()
        {
            return StringTable.GetString(14776);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            SchematicElement element = argumentList.GetArgument(0).AsObject() as SchematicElement;
            if (element == null)
            {
                // Anything other than a SchematicElement at index 0 returns false and changes
                // nothing.
                return false;
            }
            Vector22 scale;
            // Scale values are used as given, with no clamping. Both fields are assigned before
            // the struct is passed on, because C# requires that for a struct declared without new.
            scale.X = argumentList.GetArgument(1).AsFloat();
            scale.Y = argumentList.GetArgument(2).AsFloat();
            element.SetScale(scale);
            // ForEachChild and then UpdateState follow SetScale on the same element.
            element.ForEachChild();
            element.UpdateState();
            return true;
        }
    }
}
