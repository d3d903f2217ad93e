/*
 * Script command that returns the smallest of its float arguments as one float result on the
 * context's result stack. The first argument seeds the running minimum, and a later value replaces
 * it only when strictly smaller.
 */
namespace App.Logging
{
    using Components;
    using Execution;

    public class MinFloatCommand : Function
    {
        public MinFloatCommand()
        {
            this.AddArgument("参数1", ValueType.Float);
            this.ReturnTypes.Add(ValueType.Float);
            this.Variadic = true;
        }

        public override string GetName()
        {
            return "最小小数";
        }

        protected override bool OnExecute(ScriptContext context)
        {
            int count = context.GetArgumentCount();
            // Example: for 4.5, 0.5, 2 the result drops to 0.5 at the second argument and stays
            // there, so 0.5 is pushed.
            float result = context.GetArgument(0).AsFloat();
            for (int i = 1; i < count; i++)
            {
                float current = context.GetArgument(i).AsFloat();
                if (result > current)
                {
                    result = current;
                }
            }
            context.PushResult().SetFloat(result);
            return true;
        }

        public const string CommandName = "MinF";
    }
}
