namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents a method that will handle an event that is triggered when
    /// the <see cref="OpcServer"/> processes a service request.
    /// </summary>
    public delegate void OpcRequestProcessedEventHandler(
        object sender, OpcRequestProcessedEventArgs e);
}
