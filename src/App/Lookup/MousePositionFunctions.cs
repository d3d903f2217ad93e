/*
 * Two script commands, each pushing one integer coordinate, X or Y, from ModuleHost's current
 * state; neither takes arguments.
 */
using Execution;
using Input;

namespace App.Lookup
{
    public class GetMousePositionYFunction : Function
    {
        public const string GetMousePositionYKey = "GetMousePositionY";

        public GetMousePositionYFunction()
        {
            GetReturnTypes().Add(ValueType.Int);
        }

        public override string GetName()
        {
            return GetMousePositionYKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            // Each call reads the current state anew, so a script that needs both coordinates
            // makes two separate calls.
            context.PushResult().SetInt(ModuleHost.Instance.GetCurrentState().Y);
            return true;
        }
    }

    public class GetMousePositionXFunction : Function
    {
        public const string GetMousePositionXKey = "GetMousePositionX";
        public GetMousePositionXFunction()
        {
            GetReturnTypes().Add(ValueType.Int);
        }

        public override string GetName()
        {
            return GetMousePositionXKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            context.PushResult().SetInt(ModuleHost.Instance.GetCurrentState().X);
            return true;
        }
    }
}
