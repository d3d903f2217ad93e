/*
 * Registers the log, cosine and sine functions in a script library under the key "Math".
 */
using Execution;

namespace MathFunctions
{
    /// <summary>
    /// Script library of math functions.
    /// </summary>
    public class MathLibrary : FunctionLibrary
    {
        protected const string MathKey = "Math";

        public MathLibrary() : base(MathKey)
        {
            TryRegister(new LogFunction());
            TryRegister(new CosFunction());
            TryRegister(new SinFunction());
        }
    }
}
