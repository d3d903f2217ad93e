/*
 * Sets the alpha channel of an entity's tint from a fraction, keeps its other channels, and then
 * refreshes the entity.
 */
using App.Drawing;
using Core2;
using Execution;
using db;
namespace App.Lookup
{
    public class EntitySetColorACommand : Function
    {
        public const string EntitySetColorAName = "EntitySetColorA";
        public EntitySetColorACommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(13736), ValueType.Object);
            this.AddArgument(StringTable.GetString(13758), ValueType.Float);
        }
        public override string GetName()
        {
            return StringTable.GetString(13778);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            SceneObject entity = argumentList.GetArgument(0).AsObject() as SceneObject;
            if (entity == null)
            {
                // A missing or non-SceneObject entity returns false and changes nothing.
                return false;
            }
            // The value is clamped to [0, 1] before use: 1.5 becomes 1 and -0.2 becomes 0.
            float value = System.Math.Max(System.Math.Min(argumentList.GetArgument(1).AsFloat(), 1f), 0f);
            // The current tint is read, one channel is changed, and the whole color is written
            // back, so red, green and blue keep their values.
            Color2 color = entity.GetTint();
            color.AlphaFraction(value);
            entity.SetTint(color);
            // ForEachChild and then UpdateState run on the entity after the new tint is set.
            entity.ForEachChild();
            entity.UpdateState();
            return true;
        }
    }
}
