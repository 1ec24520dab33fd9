namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents a method that will handle an event that is triggered when
    /// the <see cref="OpcServer"/> validates a service request.
    /// </summary>
    public delegate void OpcRequestValidatedEventHandler(
        object sender, OpcRequestValidatedEventArgs e);
}
