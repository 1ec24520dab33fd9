namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a method that handles notifiable changes made to an OPC UA
    /// address space node and its subnodes.
    /// </summary>
    /// <param name="sender">
    /// The sender object that raised the event.
    /// </param>
    /// <param name="e">
    /// The event data passed to the event handler.
    /// </param>
    public delegate void OpcNodeChangesEventHandler(object sender, OpcNodeChangesEventArgs e);
}
