using Execution;

namespace App.Attributes
{
    /// <summary>
    /// Script library that reads and writes the user attributes of an object as text, int or float.
    /// </summary>
    public class AttributeLibrary : FunctionLibrary
    {
        protected const string AttributeKey = "Attribute";

        public AttributeLibrary() : base(AttributeKey)
        {
            TryRegister(new GetStringCommand());
            TryRegister(new SetStringCommand());
            TryRegister(new GetIntFunction());
            TryRegister(new SetIntFunction());
            TryRegister(new GetFloatFunction());
            TryRegister(new SetFloatFunction());
        }
    }
}
