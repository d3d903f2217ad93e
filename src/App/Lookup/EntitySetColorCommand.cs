/*
 * Replaces an entity's whole tint with four fractions for red, green, blue and alpha, and then
 * refreshes the entity.
 */
using App.Drawing;
using Core2;
using Execution;
using db;
namespace App.Lookup
{
    public class EntitySetColorCommand : Function
    {
        public const string EntitySetColorName = "EntitySetColor";
        public EntitySetColorCommand()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.AddArgument(StringTable.GetString(13608), ValueType.Object);
            // After the entity, the four channel values follow at indices 1 to 4, in the order
            // red, green, blue, alpha.
            this.AddArgument(StringTable.GetString(13630), ValueType.Float);
            this.AddArgument(StringTable.GetString(13646), ValueType.Float);
            this.AddArgument(StringTable.GetString(13666), ValueType.Float);
            this.AddArgument(StringTable.GetString(13684), ValueType.Float);
        }
        public override string GetName()
        {
            return StringTable.GetString(13704);
        }
        protected override bool OnExecute(ScriptContext argumentList)
        {
            SceneObject entity = argumentList.GetArgument(0).AsObject() as SceneObject;
            if (entity == null)
            {
                return false;
            }
            // Starting from White and overwriting all four channels makes the result independent
            // of the entity's previous tint.
            Color2 color = Color2.White;
            // Each channel is clamped to [0, 1] on its own; for example the inputs (1.2, 0.5, -1,
            // 0.8) give 1, 0.5, 0 and 0.8.
            color.RedFraction(System.Math.Max(System.Math.Min(argumentList.GetArgument(1).AsFloat(), 1f), 0f));
            color.GreenFraction(System.Math.Max(System.Math.Min(argumentList.GetArgument(2).AsFloat(), 1f), 0f));
            color.BlueFraction(System.Math.Max(System.Math.Min(argumentList.GetArgument(3).AsFloat(), 1f), 0f));
            color.AlphaFraction(System.Math.Max(System.Math.Min(argumentList.GetArgument(4).AsFloat(), 1f), 0f));
            entity.SetTint(color);
            // ForEachChild and then UpdateState run on the entity after SetTint, in the same order
            // as the single-channel setters.
            entity.ForEachChild();
            entity.UpdateState();
            return true;
        }
    }
}
