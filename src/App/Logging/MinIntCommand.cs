/*
 * Script command that returns the smallest of its integer arguments as one integer result on the
 * context's result stack. The first argument seeds the minimum, and each later one replaces it
 * only when strictly smaller.
 */
namespace App.Logging
{
    using Components;
    using Execution;

    public class MinIntCommand : Function
    {
        public MinIntCommand()
        {
            this.AddArgument("参数1", ValueType.Int);
            this.ReturnTypes.Add(ValueType.Int);
            this.Variadic = true;
        }

        public override string GetName()
        {
            return "最小整数";
        }

        protected override bool OnExecute(ScriptContext context)
        {
            int count = context.GetArgumentCount();
            // Example: for 6, 9, -2, 0 the result stays 6, then becomes -2, and -2 is pushed.
            int result = context.GetArgument(0).AsInt();
            for (int i = 1; i < count; i++)
            {
                int current = context.GetArgument(i).AsInt();
                if (result > current)
                {
                    result = current;
                }
            }
            context.PushResult().SetInt(result);
            return true;
        }

        public const string CommandName = "MinI";
    }
}
