/*
 * Shows a dialog form for an ITextOwner after a delay and closes it again. ScheduleRefresh and
 * ScheduleDelayed queue ShowDelayed on ActionScheduler with the owner and a form name. When the
 * delay ends, ShowDelayed opens a DialogForm through FormManager. The OwnerContext callback stores
 * the new module on the owner's caption, and ShowHint later closes that module.
 */
namespace App.Widgets
{
    public static class Tooltips
    {
        public static void ScheduleRefresh(ITextOwner owner, string formName, float delay)
        {
            // && binds tighter than ||, so this returns when there is no owner, or when the
            // caption has neither text nor format arguments.
            if (owner == null || string.IsNullOrEmpty(owner.GetCaption().Text) && owner.GetCaption().GetFormatArgs() == null)
            {
                return;
            }
            ScheduleDelayed(owner, formName, delay);
        }

        public static void ScheduleDelayed(ITextOwner owner, string formName, float delay)
        {
            if (owner == null)
            {
                return;
            }
            Components.ActionScheduler.Instance.Schedule(delay, owner, formName, ShowDelayed);
        }

        private static void ShowDelayed(
            object owner,
            object formName)
        {
            if (owner == null || formName == null)
            {
                return;
            }
            OwnerContext context = new OwnerContext();
            context.aOwner = owner as ITextOwner;
            // The dialog opens only if the owner still reports IsTextEditing when the delay ends;
            // otherwise nothing happens.
            if (context.aOwner == null || !context.aOwner.IsTextEditing())
            {
                return;
            }
            PageModule module = FormManager.Instance.OpenForm<DialogForm>(
                string.IsNullOrEmpty(formName.ToString()) ? "MessageBox" : formName.ToString(),
                false,
                true,
                context.ShowForm);
            if (module != null)
            {
                module.Flush();
            }
        }

        public static void ShowHint(ITextOwner owner)
        {
            if (owner == null)
            {
                return;
            }
            if (owner.GetCaption() == null)
            {
                return;
            }
            if (owner.GetCaption().Module == null)
            {
                return;
            }
            FormManager.Instance.CloseForm(owner.GetCaption().Module);
        }

        private sealed class OwnerContext
        {
            public ITextOwner aOwner;

            public void ShowForm(DialogForm theForm)
            {
                // Storing the module on the caption is what lets ShowHint find and close this
                // dialog.
                aOwner.GetCaption().Module = (PageModule)theForm.Module;
                theForm.SetModule(aOwner);
                theForm.SetAnchor(aOwner.GetTextBounds());
            }
        }
    }
}
