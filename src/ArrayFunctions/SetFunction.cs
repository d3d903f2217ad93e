/*
 * Script command that overwrites the item at a position in an ItemCollection with the value
 * argument. The value's declared kind is Dynamic, so Validate does not convert it.
 */
using App.Logging2;
using Components;
using Execution;

namespace ArrayFunctions
{
    public partial class SetFunction : Function
    {
        public const string SetKey = "Set";

        public SetFunction()
        {
            AddArgument(kFuncParamKey, ValueType.Object);
            AddArgument(kFuncParamPosition, ValueType.Int);
            AddArgument(kFuncParamValue, ValueType.Dynamic);
        }

        public override string GetName()
        {
            return SetKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            ItemCollection items = context.GetArgument(0).AsObject() as ItemCollection;
            if (items == null)
            {
                LogSinkRegistry.WriteFormatToDefault("Invalid Function Param object", new object[0]);
                return false;
            }

            int position = context.GetArgument(1).AsInt();
            // The value is copied into whatever DataValue GetItem returns for that position, and
            // no result is pushed.
            DataValue item = items.GetItem(position);
            item.CopyFrom(context.GetArgument(2));

            return true;
        }
    }
}
