/// <summary>
/// Specifies the states of the life cycle of a component.
/// </summary>
internal enum ConnectionState
{
    /// <summary>
    /// The component has not been started.
    /// </summary>
    Idle = 0,
    /// <summary>
    /// The component is starting.
    /// </summary>
    Starting = 1,
    /// <summary>
    /// The component has started.
    /// </summary>
    Started = 2,
    /// <summary>
    /// The component is stopping.
    /// </summary>
    Stopping = 3,
    /// <summary>
    /// The component has stopped.
    /// </summary>
    Stopped = 4
}
