namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Identifies the state of a <see cref="OpcServer"/> instance.
    /// </summary>
    public enum OpcServerState
    {
        /// <summary>
        /// No explicit values, so Created is 0 and is also default(OpcServerState).
        /// </summary>
        Created,

        Starting,

        Started,

        Stopping,

        Stopped,

        Suspending,

        Suspended
    }
}
