/*
 * Script command that resizes the ItemCollection at argument 0 and can push copies of chosen items
 * afterwards, so a script can grow a list and read the new slots in one call.
 */
using App.Logging2;
using Components;
using Execution;

namespace ArrayFunctions
{
    public partial class ResizeFunction : Function
    {
        public const string ResizeKey = "Resize";

        public ResizeFunction()
        {
            AddArgument(kFuncParamKey, ValueType.Object);
            AddArgument(kFuncParamSize, ValueType.Int);
            Variadic = true;
        }

        public override string GetName()
        {
            return ResizeKey;
        }

        /// <summary>
        /// Argument 1 is the new size; the arguments after it are positions read back. For
        /// example, Resize(list, 3, 0) resizes to 3, then pushes item 0.
        /// </summary>
        protected override bool OnExecute(ScriptContext context)
        {
            ItemCollection items = context.GetArgument(0).AsObject() as ItemCollection;
            if (items == null)
            {
                // If argument 0 is not an ItemCollection, the call logs and fails, and the
                // collection is not resized.
                LogSinkRegistry.WriteFormatToDefault("Invalid Function Param object", new object[0]);
                return false;
            }

            int size = context.GetArgument(1).AsInt();
            // Resize runs before any read, so read positions refer to the resized collection. With
            // Resize(list, 5, 4), the read sees a list of five items.
            items.Resize(size);

            int count = context.GetArgumentCount();
            // Read positions start at argument 2. With only the collection and a size, the call
            // pushes nothing.
            for (int index = 2; index < count; index++)
            {
                DataValue position = context.GetArgument(index);
                context.PushResult().CopyFrom(items.GetItem(position.AsInt()));
            }

            return true;
        }
    }
}
