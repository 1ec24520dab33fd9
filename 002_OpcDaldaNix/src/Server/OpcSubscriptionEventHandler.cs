namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents the method that will handle subscription related event
    /// notifications of the <see cref="OpcSubscriptionManager"/> class.
    /// </summary>
    public delegate void OpcSubscriptionEventHandler(
        object sender, OpcSubscriptionEventArgs e);
}
