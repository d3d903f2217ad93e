/*
 * Script command that pushes whether ApplicationManager reports the app as paused; it declares no
 * arguments and ignores any that are passed.
 */
using Core;
using Execution;

namespace App.Logging
{
    public class IsAppEditorFunction : Function
    {
        public const string IsAppEditorKey = "IsAppEditor";

        public IsAppEditorFunction()
        {
            ReturnTypes.Add(ValueType.Boolean);
            Variadic = true;
        }

        public override string GetName()
        {
            return IsAppEditorKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            // This is the same paused flag the attribute setters check before skipping a write.
            context.PushResult().SetBool(ApplicationManager.Instance.IsPaused());
            return true;
        }
    }
}
