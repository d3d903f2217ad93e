/*
 * Script command that appends every argument after the first to the ItemCollection given as
 * argument 0, in argument order.
 */
using App.Logging2;
using Execution;

namespace ArrayFunctions
{
    public partial class AddFunction : Function
    {
        public const string AddKey = "Add";

        public AddFunction()
        {
            AddArgument(kFuncParamKey, ValueType.Object);
            Variadic = true;
        }

        public override string GetName()
        {
            return AddKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            ItemCollection items = context.GetArgument(0).AsObject() as ItemCollection;
            if (items == null)
            {
                // If argument 0 is not an ItemCollection, the call logs and fails, and nothing is
                // added.
                LogSinkRegistry.WriteFormatToDefault("Invalid Function Param object", new object[0]);
                return false;
            }

            int count = context.GetArgumentCount();
            // When only the collection is passed, the loop does not run and the call still
            // succeeds.
            for (int index = 1; index < count; index++)
            {
                items.Add(context.GetArgument(index));
            }

            return true;
        }
    }
}
