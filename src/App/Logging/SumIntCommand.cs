/*
 * Script command that adds all its integer arguments in order into one integer result, starting
 * from zero, so a call with no arguments pushes 0.
 */
namespace App.Logging
{
    using Components;
    using Execution;

    public class SumIntCommand : Function
    {
        public SumIntCommand()
        {
            this.AddArgument("参数1", ValueType.Int);
            this.ReturnTypes.Add(ValueType.Int);
            this.Variadic = true;
        }

        public override string GetName()
        {
            return "整数之和";
        }

        protected override bool OnExecute(ScriptContext context)
        {
            int sum = 0;
            int count = context.GetArgumentCount();
            for (int i = 0; i < count; i++)
            {
                // In the default unchecked context, a total past int.MaxValue wraps around to a
                // negative number.
                sum += context.GetArgument(i).AsInt();
            }
            context.PushResult().SetInt(sum);
            return true;
        }

        public const string CommandName = "SumI";
    }
}
