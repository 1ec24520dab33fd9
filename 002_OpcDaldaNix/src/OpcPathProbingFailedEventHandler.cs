namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a method that handles paths that could not be successfully
    /// resolved because the target node does not exist.
    /// </summary>
    /// <param name="sender">
    /// The sender object that raised the event.
    /// </param>
    /// <param name="e">
    /// The event data passed to the event handler.
    /// </param>
    public delegate void OpcPathProbingFailedEventHandler(object sender, OpcPathProbingFailedEventArgs e);
}
