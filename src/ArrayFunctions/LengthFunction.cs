/*
 * Script command that pushes the item count of each ItemCollection argument, one integer per
 * argument in order.
 */
using App.Logging2;
using Execution;

namespace ArrayFunctions
{
    public partial class LengthFunction : Function
    {
        public const string LengthKey = "Length";

        public LengthFunction()
        {
            AddArgument(kFuncParamKey, ValueType.Object);
            GetReturnTypes().Add(ValueType.Int);
            Variadic = true;
        }

        public override string GetName()
        {
            return LengthKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            int count = context.GetArgumentCount();
            // A non-collection argument logs and fails the call; counts already pushed for earlier
            // arguments are not removed here.
            for (int index = 0; index < count; index++)
            {
                ItemCollection items = context.GetArgument(index).AsObject() as ItemCollection;
                if (items == null)
                {
                    LogSinkRegistry.WriteFormatToDefault("Invalid Function Param object", new object[0]);
                    return false;
                }

                context.PushResult().SetInt(items.GetCount());
            }

            return true;
        }
    }
}
