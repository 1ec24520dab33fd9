namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents the method that will handle session related event
    /// notifications of the <see cref="OpcSubscriptionManager"/> class.
    /// </summary>
    public delegate void OpcSessionEventHandler(
        object sender, OpcSessionEventArgs e);
}
