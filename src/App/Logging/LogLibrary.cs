/*
 * Builds a script function library under the key "Log". The constructor passes the key to
 * FunctionLibrary and then registers seventeen command and function objects, one TryRegister call
 * each, so the set of entries is complete once construction returns.
 */
using Execution;

namespace App.Logging
{
    /// <summary>
    /// Script library of log output, number helpers (min, max, sum, abs, rand), the frame
    /// context and host queries.
    /// </summary>
    public class LogLibrary : FunctionLibrary
    {
        protected const string LogKey = "Log";

        public LogLibrary() : base(LogKey)
        {
            // Each call creates a new object, so two LogLibrary instances never share their
            // command objects.
            TryRegister(new LogCommand());
            TryRegister(new LogFormatCommand());
            TryRegister(new MinIntCommand());
            TryRegister(new MinFloatCommand());
            TryRegister(new MaxIntCommand());
            TryRegister(new MaxFloatCommand());
            TryRegister(new SumIntCommand());
            TryRegister(new SumFloatCommand());
            TryRegister(new AbsIntNode());
            TryRegister(new AbsFloatNode());
            TryRegister(new RandIntNode());
            TryRegister(new RandFloatNode());
            TryRegister(new GetContextNode());
            TryRegister(new SetContextNode());
            TryRegister(new GetViewSizeFunction());
            TryRegister(new IsAppEditorFunction());
            TryRegister(new IsDragOverFunction());
        }
    }
}
