/*
 * Sets the blue channel on the tint of each named descendant of the entity resolved by
 * SceneHelper.FindEntity, leaving the other channels alone. The value comes first, is clamped once
 * to [0, 1], and is applied to every matching child. Each child's tint is read, changed, and
 * written back, and then the child is refreshed with ForEachChild and UpdateState.
 */
using App.Drawing;
using Core2;
using Execution;
using db;
namespace App.Lookup
{
    public class SetColorBCommand : Function
    {
        public const string SetColorBName = "SetColorB";
        public SetColorBCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(15374), ValueType.Float);
            this.AddArgument(StringTable.GetString(15392), ValueType.String);
            base.Variadic = true;
        }
        public override string GetName()
        {
            return StringTable.GetString(15422);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            SceneObject entity = SceneHelper.FindEntity(argumentList);
            if (entity == null)
            {
                // If no entity is resolved, the call returns false and no child is changed.
                return false;
            }
            Color2 color = Color2.White;
            // One clamp serves all children: 2.0 becomes 1 and -0.5 becomes 0.
            float value = System.Math.Max(System.Math.Min(argumentList.GetArgument(0).AsFloat(), 1f), 0f);
            int count = argumentList.GetArgumentCount();
            SceneObject child = null;
            // Names start at index 1, right after the blue value; names with no match
            // are skipped.
            for (int i = 1; i < count; ++i)
            {
                child = entity.FindDescendantByName<SceneObject>(argumentList.GetArgument(i).ToString());
                if (child != null)
                {
                    // The White start value is replaced here by the child's own tint, so only blue
                    // changes on that child.
                    color = child.GetTint();
                    color.BlueFraction(value);
                    child.SetTint(color);
                    child.ForEachChild();
                    child.UpdateState();
                }
            }
            return true;
        }
    }
}
