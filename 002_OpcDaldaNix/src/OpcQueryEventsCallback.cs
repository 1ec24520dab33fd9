namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a method that provides historical event notifications from
    /// an OPC UA address space.
    /// </summary>
    /// <param name="context">
    /// The context of the node that specifies the start of a node tree to be
    /// browsed.
    /// </param>
    /// <param name="events">
    /// A collection of event values to be filled.
    /// </param>
    public delegate void OpcQueryEventsCallback(OpcNodeContext context, OpcEventCollection events);
}
