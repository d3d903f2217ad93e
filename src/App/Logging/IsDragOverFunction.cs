/*
 * Script command that reports, for each argument, whether that argument is a DropTarget with a
 * drag currently over it.
 */
using Components;
using Execution;
using Presentation;

namespace App.Logging
{
    public partial class IsDragOverFunction : Function
    {
        public const string IsDragOverKey = "IsDragOver";
        public IsDragOverFunction()
        {
            AddArgument(kFuncParamObject, ValueType.Object);
            GetReturnTypes().Add(ValueType.Boolean);
            Variadic = true;
        }

        public override string GetName()
        {
            return IsDragOverKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            int count = context.GetArgumentCount();

            // One boolean is pushed per argument, in order. Anything that is not a DropTarget,
            // including null, yields false instead of failing, so the result count always equals
            // the argument count.
            for (int index = 0; index < count; index++)
            {
                DataValue value = context.GetArgument(index);

                DropTarget target = value.AsObject() as DropTarget;
                if (target != null)
                {
                    context.PushResult().SetBool(target.IsDragOver());
                }
                else
                {
                    context.PushResult().SetBool(false);
                }
            }

            return true;

        }

    }



}
