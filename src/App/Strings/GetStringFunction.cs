/*
 * Script command that looks up each argument as a key in LocalizationCatalog and pushes the
 * returned text, one result per argument in order.
 */
using Execution;
using Hierarchy;

namespace App.Strings
{

    public partial class GetStringFunction : Function
    {

        public const string GetStringKey = "GetString";
        public GetStringFunction()
        {
            AddArgument(kFuncParamObject, ValueType.String);
            ReturnTypes.Add(ValueType.String);
            Variadic = true;
        }

        public override string GetName()
        {
            return GetStringKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            int count = context.GetArgumentCount();
            for (int index = 0; index < count; index++)
            {
                // The argument is turned into a string by an explicit cast and used as the lookup
                // key; Validate has already tried to change argument 0 to String.
                context.PushResult().SetString(LocalizationCatalog.Instance.LookupText((string)context.GetArgument(index)));
            }

            return true;
        }

    }
}
