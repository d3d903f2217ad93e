/*
 * Script command that empties every ItemCollection passed to it, one collection per argument.
 */
using App.Logging2;
using Execution;

namespace ArrayFunctions
{
    public partial class ClearFunction : Function
    {
        public const string ClearKey = "Clear";

        public ClearFunction()
        {
            AddArgument(kFuncParamKey, ValueType.Object);
            Variadic = true;
        }

        public override string GetName()
        {
            return ClearKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            int count = context.GetArgumentCount();
            // Collections are cleared in order. If a later argument is not a collection, the call
            // fails after the earlier ones have already been cleared.
            for (int index = 0; index < count; index++)
            {
                ItemCollection items = context.GetArgument(index).AsObject() as ItemCollection;
                if (items == null)
                {
                    LogSinkRegistry.WriteFormatToDefault("Invalid Function Param object", new object[0]);
                    return false;
                }

                items.Clear();
            }

            return true;
        }
    }
}
