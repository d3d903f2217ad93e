/*
 * Script command that returns the largest of its integer arguments as one integer result on the
 * context's result stack. The first argument seeds the maximum, and each later one replaces it
 * only when strictly greater.
 */
namespace App.Logging
{
    using Components;
    using Execution;

    public class MaxIntCommand : Function
    {
        public const string CommandName = "MaxI";

        public MaxIntCommand()
        {
            this.AddArgument("参数1", ValueType.Int);
            this.ReturnTypes.Add(ValueType.Int);
            this.Variadic = true;
        }

        public override string GetName()
        {
            return "最大整数";
        }

        protected override bool OnExecute(ScriptContext context)
        {
            int count = context.GetArgumentCount();
            // Example: for 3, -8, 12, 5 the result stays 3, then becomes 12, and 12 is pushed.
            int result = context.GetArgument(0).AsInt();
            for (int i = 1; i < count; i++)
            {
                int current = context.GetArgument(i).AsInt();
                if (result < current)
                {
                    result = current;
                }
            }
            context.PushResult().SetInt(result);
            return true;
        }
    }
}
