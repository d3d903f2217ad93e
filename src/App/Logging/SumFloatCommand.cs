/*
 * Script command that adds all its float arguments in order into one float result, starting from
 * zero, so a call with no arguments pushes 0. The sum is accumulated in single precision.
 */
namespace App.Logging
{
    using Components;
    using Execution;

    public class SumFloatCommand : Function
    {
        public SumFloatCommand()
        {
            this.AddArgument("参数1", ValueType.Float);
            this.ReturnTypes.Add(ValueType.Float);
            this.Variadic = true;
        }

        public override string GetName()
        {
            return "小数之和";
        }

        protected override bool OnExecute(ScriptContext context)
        {
            float sum = 0f;
            int count = context.GetArgumentCount();
            for (int i = 0; i < count; i++)
            {
                sum += context.GetArgument(i).AsFloat();
            }
            context.PushResult().SetFloat(sum);
            return true;
        }

        public const string CommandName = "SumF";
    }
}
