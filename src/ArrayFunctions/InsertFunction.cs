/*
 * Script command that inserts every argument from index 2 onward into the ItemCollection at
 * argument 0, all at the single position given by argument 1.
 */
using App.Logging2;
using Execution;

namespace ArrayFunctions
{
    public partial class InsertFunction : Function
    {
        public const string InsertKey = "Insert";

        public InsertFunction()
        {
            AddArgument(kFuncParamKey, ValueType.Object);
            AddArgument(kFuncParamPosition, ValueType.Int);
            Variadic = true;
        }

        public override string GetName()
        {
            return InsertKey;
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

            int count = context.GetArgumentCount();
            // Every value goes in at the same position, so if InsertItem shifts existing items
            // right, Insert(list, 0, a, b) leaves b before a at the front.
            for (int index = 2; index < count; index++)
            {
                items.InsertItem(position, context.GetArgument(index));
            }

            return true;
        }
    }
}
