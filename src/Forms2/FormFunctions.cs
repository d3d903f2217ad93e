/*
 * Script commands that open and close named windows through WindowManager. CloseForm closes at
 * once and returns what CloseWindow reports, while CloseFormEx only checks that the window exists
 * now and schedules the close on ActionScheduler. OpenForm opens a FormWidget window and returns
 * the resulting PageModule.
 */
using App.Widgets;
using Components;
using Execution;

namespace Forms2
{
    public partial class CloseFormExFunction : Function
    {
        public const string CloseFormExKey = "CloseFormEx";

        public CloseFormExFunction()
        {
            AddArgument(kFuncParamName, ValueType.String);
            ReturnTypes.Add(ValueType.Boolean);
        }

        public override string GetName()
        {
            return CloseFormExKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            string aFormName = context.GetArgument(0).ToString();
            // The result reflects whether the window existed when the command ran, not whether the
            // later close succeeds.
            context.PushResult().SetBool(WindowManager.Instance.FindWindow(aFormName) != null);
            // The lambda captures the name, so the deferred close looks the window up by name
            // again when the scheduler runs it.
            ActionScheduler.Instance.Schedule(() => WindowManager.Instance.CloseWindow(aFormName));
            return true;
        }
    }

    public partial class CloseFormFunction : Function
    {
        public const string CloseFormKey = "CloseForm";

        public CloseFormFunction()
        {
            AddArgument(kFuncParamName, ValueType.String);
            ReturnTypes.Add(ValueType.Boolean);
        }

        public override string GetName()
        {
            return CloseFormKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            string formName = context.GetArgument(0).ToString();
            // The boolean returned by CloseWindow becomes the script result.
            context.PushResult().SetBool(WindowManager.Instance.CloseWindow(formName));
            return true;
        }
    }

    public partial class OpenFormFunction : Function
    {
        public const string OpenFormKey = "OpenForm";

        public OpenFormFunction()
        {
            AddArgument(kFuncParamName, ValueType.String);
            ReturnTypes.Add(ValueType.Object);
        }

        public override string GetName()
        {
            return OpenFormKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            string formName = context.GetArgument(0).ToString();
            // The window is opened as a FormWidget, and the PageModule returned is pushed as the
            // single Object result.
            PageModule page = WindowManager.Instance.OpenWindow<FormWidget>(formName);
            context.PushResult().SetObject(page);
            return true;
        }
    }
}
