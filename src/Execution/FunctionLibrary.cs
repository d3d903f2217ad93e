/*
 * Named collection of Function objects keyed by each function's GetName. Subclasses fill it
 * through TryRegister in their constructors, and callers look functions up by name with
 * FindFunction; enumerating it yields the registered functions.
 */
using System.Collections.Generic;

namespace Execution
{
    public class FunctionLibrary : IEnumerable<Function>
    {
        protected string LibraryName;
        protected Dictionary<string, Function> Functions;

        public FunctionLibrary(string libraryName)
        {
            LibraryName = string.Empty;
            Functions = new Dictionary<string, Function>();

            LibraryName = libraryName;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string GetLibraryName()
        {
            return LibraryName;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int GetFunctionCount()
        {
            return Functions.Count;
        }


        System.Collections.Generic.IEnumerator<Function> System.Collections.Generic.IEnumerable<Function>.GetEnumerator()
        {
            return Functions.Values.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Functions.Values.GetEnumerator();
        }


        /// <summary>
        /// The first function registered under a name is kept. A second one with the same name is
        /// rejected and false is returned, a result the library constructors shown here ignore.
        /// </summary>
        protected bool TryRegister(Function function)
        {
            if (Functions.ContainsKey(function.GetName()))
            {
                return false;
            }

            Functions.Add(function.GetName(), function);
            return true;
        }


        /// <summary>
        /// Returns null when no function has that name; lookup uses the dictionary's default
        /// comparer, so it is case-sensitive.
        /// </summary>
        public Function FindFunction(string name)
        {
            Function function = null;
            Functions.TryGetValue(name, out function);
            return function;
        }
    }
}
