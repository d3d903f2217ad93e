/*
 * Sets only the Y component of the scale on named descendants of the entity resolved by
 * SceneHelper.FindEntity. The Y value comes first and is used as given, with no clamping. For each
 * matching SchematicElement, the element's current X scale is copied into the vector before
 * SetScale, and then the element is refreshed with ForEachChild and UpdateState.
 */
using App.Drawing;
using Execution;
using Geometry;
using db;
namespace App.Lookup
{
    public class SetScaleYCommand : Function
    {
        public const string SetScaleYName = "SetScaleY";
        public SetScaleYCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(15720), ValueType.Float);
            this.AddArgument(StringTable.GetString(15734), ValueType.String);
            base.Variadic = true;
        }
        public override string GetName()
        {
            return StringTable.GetString(15764);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            SceneObject entity = SceneHelper.FindEntity(argumentList);
            if (entity == null)
            {
                // If no entity is resolved, the call returns false and nothing is rescaled.
                return false;
            }
            Vector22 scale;
            // Only Y is set here; scale.X is filled in per element inside the loop, before the
            // vector reaches SetScale.
            scale.Y = argumentList.GetArgument(0).AsFloat();
            int count = argumentList.GetArgumentCount();
            SchematicElement element = null;
            // Names start at index 1; names with no match
            // are skipped.
            for (int i = 1; i < count; ++i)
            {
                // Descendants are looked up as SchematicElement, so a name that matches only some
                // other type is skipped.
                element = entity.FindDescendantByName<SchematicElement>(argumentList.GetArgument(i).ToString());
                if (element != null)
                {
                    // Copying the element's own X keeps its horizontal scale; an element at (2, 3)
                    // given 0.5 ends at (2, 0.5).
                    scale.X = element.GetScale().X;
                    element.SetScale(scale);
                    element.ForEachChild();
                    element.UpdateState();
                }
            }
            return true;
        }
    }
}
