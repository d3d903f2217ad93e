/*
 * Function library named Gui that registers the three form commands and offers a helper for
 * finding the root widget of the running script.
 */
using App.Widgets;
using Execution;

namespace Forms2
{
    public partial class GuiLibrary : FunctionLibrary
    {
        protected const string GuiKey = "Gui";

        public GuiLibrary() : base(GuiKey)
        {
            TryRegister(new OpenFormFunction());
            TryRegister(new CloseFormFunction());
            TryRegister(new CloseFormExFunction());
        }

        /// <summary>
        /// Starts from the context's frame object. A Widget yields its Root cast to Widget, which
        /// is null if the root is not a Widget; a PageModule yields its Form; anything else yields
        /// null.
        /// </summary>
        static public Widget ResolveGuiTarget(ScriptContext context)
        {
            Widget target = context.GetFrameObject() as Widget;
            if (target != null)
            {
                target = target.Root as Widget;
            }
            else
            {
                PageModule page = context.GetFrameObject() as PageModule;
                if (page == null)
                {
                    return null;
                }

                target = page.Form;
            }

            return target;
        }
    }
}
