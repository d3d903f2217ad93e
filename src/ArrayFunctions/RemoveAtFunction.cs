/*
 * Script command that removes the item at one position from the ItemCollection given first. It is
 * not variadic, so any arguments after the position are ignored.
 */
using App.Logging2;
using Components;
using Execution;

namespace ArrayFunctions
{
    public partial class RemoveAtFunction : Function
    {
        public const string RemoveAtKey = "RemoveAt";

        public RemoveAtFunction()
        {
            AddArgument(kFuncParamKey, ValueType.Object);
            AddArgument(kFuncParamPosition, ValueType.Int);
        }

        public override string GetName()
        {
            return RemoveAtKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            ItemCollection items = context.GetArgument(0).AsObject() as ItemCollection;
            if (items == null)
            {
                LogSinkRegistry.WriteFormatToDefault("Invalid Function Param object", new object[0]);
                return false;
            }

            DataValue position = context.GetArgument(1);
            // The position goes through AsInt after Validate has already tried to change it to
            // Int.
            int index = position.AsInt();
            items.RemoveItemAt(index);

            return true;
        }
    }
}
