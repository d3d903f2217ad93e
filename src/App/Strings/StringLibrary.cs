using Execution;

namespace App.Strings
{
    /// <summary>
    /// Script library of text commands: split, format, join and localized text lookup.
    /// </summary>
    public class StringLibrary : FunctionLibrary
    {
        protected const string StringKey = "String";

        public StringLibrary() : base(StringKey)
        {
            TryRegister(new SplitCommand());
            TryRegister(new FormatCommand());
            TryRegister(new SumCommand());
            TryRegister(new GetStringFunction());
        }
    }
}
