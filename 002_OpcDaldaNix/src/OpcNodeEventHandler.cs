namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a method that handles OPC UA address space node events.
    /// </summary>
    /// <param name="sender">
    /// The sender object that raised the event.
    /// </param>
    /// <param name="e">
    /// The event data passed to the event handler.
    /// </param>
    public delegate void OpcNodeEventHandler(object sender, OpcNodeEventArgs e);
}
