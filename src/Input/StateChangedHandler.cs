namespace Input
{
    /// <summary>
    /// Raised by ModuleHost when its current state, a position, changes.
    /// </summary>
    public delegate void StateChangedHandler(Geometry.Point value);
}
