using Execution;

namespace VariableCommands
{
    /// <summary>
    /// Script library of commands on the game variables.
    /// </summary>
    public class VariableCommandSet : FunctionLibrary
    {
        protected const string VariableKey = "Variable";

        public VariableCommandSet() : base(VariableKey)
        {
            TryRegister(new GetValueAction());
            TryRegister(new SetValueAction());
            TryRegister(new IncValueAction());
            TryRegister(new DecValueAction());
        }
    }
}
