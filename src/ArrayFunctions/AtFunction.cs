/*
 * Script command that reads items from an ItemCollection. Argument 0 is the collection, and each
 * later argument is a position whose item is copied into a new result.
 */
using App.Logging2;
using Components;
using Execution;

namespace ArrayFunctions
{
    public partial class AtFunction : Function
    {
        public const string AtKey = "At";

        public AtFunction()
        {
            AddArgument(kFuncParamKey, ValueType.Object);
            AddArgument(kFuncParamPosition, ValueType.Int);
            Variadic = true;
        }

        public override string GetName()
        {
            return AtKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            ItemCollection items = context.GetArgument(0).AsObject() as ItemCollection;
            if (items == null)
            {
                LogSinkRegistry.WriteFormatToDefault("Invalid Function Param object", new object[0]);
                return false;
            }

            int count = context.GetArgumentCount();
            // Positions start at argument 1. At(list, 2, 0) pushes item 2 and then item 0.
            for (int index = 1; index < count; index++)
            {
                DataValue position = context.GetArgument(index);
                // CopyFrom fills the freshly pushed result from the item, so the result follows
                // the item's kind.
                context.PushResult().CopyFrom(items.GetItem(position.AsInt()));
            }

            return true;
        }
    }
}
