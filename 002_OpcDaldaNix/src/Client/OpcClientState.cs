namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Identifies the state of an <see cref="OpcClient"/> instance.
    /// </summary>
    public enum OpcClientState
    {
        /// <summary>
        /// No explicit values, so Created is 0 and is also default(OpcClientState).
        /// </summary>
        Created,

        Connecting,

        Connected,

        Disconnecting,

        Disconnected,

        Reconnecting,

        Reconnected
    }
}
