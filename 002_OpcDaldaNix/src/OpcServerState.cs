namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify the different states a server
    /// can be in.
    /// </summary>
    public enum OpcServerState
    {
        /// <summary>
        /// The server is running.
        /// </summary>
        Running = 0,

        /// <summary>
        /// The server has encountered a failure.
        /// </summary>
        Failed = 1,

        /// <summary>
        /// The server is running but has no configuration information loaded.
        /// </summary>
        NoConfiguration = 2,

        /// <summary>
        /// The server has been temporarily suspended.
        /// </summary>
        Suspended = 3,

        /// <summary>
        /// The server has been shut down.
        /// </summary>
        Shutdown = 4,

        /// <summary>
        /// The server is in a test mode.
        /// </summary>
        Test = 5,

        /// <summary>
        /// The server has lost communication to one or more external resources,
        /// such as device or server.
        /// </summary>
        CommunicationFault = 6,

        /// <summary>
        /// The server state is unknown.
        /// </summary>
        Unknown = 7,
    }
}
