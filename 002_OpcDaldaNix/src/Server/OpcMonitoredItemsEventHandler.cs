namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents the method that will handle monitored item related event
    /// notifications of the <see cref="OpcSubscription"/> class.
    /// </summary>
    public delegate void OpcMonitoredItemsEventHandler(
        object sender, OpcMonitoredItemsEventArgs e);
}
