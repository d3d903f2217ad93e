/*
 * Script command that passes a name, a type name and two floats to AssetManager.GetAssetScaled,
 * with the third argument fixed to false.
 */
using Assets;
using Execution;

#region Function
namespace Audio
{
    public partial class PlaySoundFunction : Function
    {
        public const string PlaySoundKey = "PlaySound";

        public PlaySoundFunction()
        {
            AddArgument(kFuncParamName, ValueType.String);
            AddArgument(kFuncParamTypeName, ValueType.String);
            AddArgument(kFuncParamX, ValueType.Float);
            AddArgument(kFuncParamY, ValueType.Float);
        }

        public override string GetName()
        {
            return PlaySoundKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            string name = context.GetArgument(0).ToString();
            string typeName = context.GetArgument(1).ToString();
            float x = context.GetArgument(2).AsFloat();
            float y = context.GetArgument(3).AsFloat();

            // The call's return value is discarded, so the command reports success whatever
            // GetAssetScaled returns.
            AssetManager.Instance.GetAssetScaled(name, typeName, false, x, y);
            return true;
        }
    }

}
#endregion
