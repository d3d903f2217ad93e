using Execution;

namespace ArrayFunctions
{
    /// <summary>
    /// Script library of commands on the collections that array literals create.
    /// </summary>
    public class ArrayLibrary : FunctionLibrary
    {
        protected const string ArrayKey = "Array";

        public ArrayLibrary() : base(ArrayKey)
        {
            TryRegister(new AddFunction());
            TryRegister(new AtFunction());
            TryRegister(new ClearFunction());
            TryRegister(new InsertFunction());
            TryRegister(new LengthFunction());
            TryRegister(new RemoveAtFunction());
            TryRegister(new ResizeFunction());
            TryRegister(new SetFunction());
        }
    }
}
