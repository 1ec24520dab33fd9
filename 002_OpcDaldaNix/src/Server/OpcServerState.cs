namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Identifies the state of a <see cref="OpcServer"/> instance.
    /// </summary>
    public enum OpcServerState
    {
        /// <summary>
        /// No explicit values, so None is 0 and is also default(OpcServerState).
        /// </summary>
        None,

        Starting,

        Started,

        Stopping,

        Stopped,

        Suspending,

        Suspended
    }
}
