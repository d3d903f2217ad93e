/*
 * Variadic math commands that map each argument to one result: natural logarithm, cosine and sine.
 * Each pushes one result per argument in order, and Validate checks the first result against
 * Float.
 */
using Components;
using Execution;

namespace MathFunctions
{
    public partial class LogFunction : Function
    {
        public const string LogKey = "Log";

        public LogFunction()
        {
            AddArgument(kFuncParamValue, ValueType.Float);
            ReturnTypes.Add(ValueType.Float);
            Variadic = true;
        }

        public override string GetName()
        {
            return LogKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            int count = context.GetArgumentCount();
            for (int index = 0; index < count; index++)
            {
                DataValue value = context.GetArgument(index);
                // System.Math.Log returns a double, which is pushed through SetObject; Validate
                // then tries to change it to Float. Log(1) gives 0, zero gives negative infinity,
                // and negative input gives NaN.
                context.PushResult().SetObject(System.Math.Log(value.AsFloat()));
            }

            return true;
        }
    }

    public partial class CosFunction : Function
    {
        public const string CosKey = "Cos";

        public CosFunction()
        {
            AddArgument(kFuncParamValue, ValueType.Float);
            ReturnTypes.Add(ValueType.Float);
            Variadic = true;
        }

        public override string GetName()
        {
            return CosKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            int count = context.GetArgumentCount();
            for (int index = 0; index < count; index++)
            {
                DataValue value = context.GetArgument(index);
                // Each argument is read with AsFloat and passed to MathUtil.Cos, pushing one float
                // per argument.
                context.PushResult().SetFloat(MathUtil.Cos(value.AsFloat()));
            }

            return true;
        }
    }

    public partial class SinFunction : Function
    {
        public const string SinKey = "Sin";

        public SinFunction()
        {
            AddArgument(kFuncParamValue, ValueType.Float);
            ReturnTypes.Add(ValueType.Float);
            Variadic = true;
        }

        public override string GetName()
        {
            return SinKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            int count = context.GetArgumentCount();
            for (int index = 0; index < count; index++)
            {
                DataValue value = context.GetArgument(index);
                // Each argument is read with AsFloat and passed to MathUtil.Sin, pushing one float
                // per argument.
                context.PushResult().SetFloat(MathUtil.Sin(value.AsFloat()));
            }

            return true;
        }
    }
}
