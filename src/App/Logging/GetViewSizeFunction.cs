/*
 * Script command with no arguments that pushes the X and then the Y of the current display
 * viewport size, matching its two Float return types.
 */
using Execution;
using Geometry;
using Viewport2;

// 窗口处理
namespace App.Logging
{
    public class GetViewSizeFunction : Function
    {
        public const string GetViewSizeKey = "GetViewSize";

        public GetViewSizeFunction()
        {
            // Two declared return types make Validate require at least two pushed results, in this
            // order.
            GetReturnTypes().Add(ValueType.Float);
            GetReturnTypes().Add(ValueType.Float);

        }

        public override string GetName()
        {
            return GetViewSizeKey;
        }

        protected override bool OnExecute(ScriptContext context)
        {
            Size size = DisplayViewport.Instance.GetCurrentSize();
            context.PushResult().SetFloat(size.GetX());
            context.PushResult().SetFloat(size.GetY());

            return true;
        }

    }
}
