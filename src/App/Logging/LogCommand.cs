/*
 * Script command that joins the text form of every argument it receives, with no separator, and
 * writes the single resulting line to the default log sink. The one declared string argument is
 * marked variadic, so any number of values may be passed.
 */
namespace App.Logging
{
    using App.Logging2;
    using App.Drawing;
    using Components;
    using Execution;
    using System.Text;

    public class LogCommand : Function
    {
        public LogCommand()
        {
            AddArgument("str", ValueType.String);
            this.Variadic = true;
        }

        public override string GetName()
        {
            return "信息";
        }

        protected override bool OnExecute(ScriptContext context)
        {
            StringBuilder builder = new StringBuilder();
            int count = context.GetArgumentCount();
            for (int i = 0; i < count; i++)
            {
                DataValue value = context.GetArgument(i);
                builder.Append(value.ToString());
            }
            LogSinkRegistry.WriteToDefault(builder.ToString());
            return true;
        }

        public const string CommandName = "Log";
    }
}
