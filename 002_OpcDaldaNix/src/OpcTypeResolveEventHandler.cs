namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a method that handles any unresolved type so that the handler may
    /// decide to resolve the type.
    /// </summary>
    /// <param name="sender">
    /// The sender object that raised the event.
    /// </param>
    /// <param name="e">
    /// The event data passed to the event handler.
    /// </param>
    public delegate void OpcTypeResolveEventHandler(object sender, OpcTypeResolveEventArgs e);
}
