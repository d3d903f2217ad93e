/*
 * Delegate types for ModuleHost's pointer, key, scroll, text and lifecycle events.
 */
namespace Input
{
    // The handlers of ModuleHost's events.
    public delegate void StateHandler(PointerEvent button, Geometry.Point position);
    /// <summary>
    /// An exit carries the same button and position as a state change.
    /// </summary>
    public delegate void ObjectExitedHandler(PointerEvent button, Geometry.Point position);
    /// <summary>
    /// A move also passes a count along with the button and position.
    /// </summary>
    public delegate void ObjectMovedHandler(PointerEvent button, Geometry.Point position, int count);
    public delegate void UpdatedHandler(float scroll);
    public delegate void ObjectSelectedHandler(PointerEvent key);
    public delegate void ObjectDeselectedHandler(PointerEvent key);
    public delegate void ObjectHiddenHandler(PointerEvent key);
    public delegate void CharTypedHandler(char character);
    public delegate void MessageSentHandler(string text);
    public delegate void LifecycleHandler();
}
