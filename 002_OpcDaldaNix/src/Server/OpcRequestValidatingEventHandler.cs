namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents a method that will handle an event that is fired when
    /// the <see cref="OpcServer"/> validates a service request.
    /// </summary>
    public delegate void OpcRequestValidatingEventHandler(
        object sender, OpcRequestValidatingEventArgs e);
}
