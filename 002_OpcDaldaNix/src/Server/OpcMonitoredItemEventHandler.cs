namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents the method that will handle monitored item related event
    /// notifications of the <see cref="OpcNamespace"/> class.
    /// </summary>
    public delegate void OpcMonitoredItemEventHandler(
        object sender, OpcMonitoredItemEventArgs e);
}
