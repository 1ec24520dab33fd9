/*
 * Lifecycle states of a client connection, with separate states for reconnection.
 */
namespace Opc.DaldaNix.Client
{
    public enum OpcClientState
    {
        Created = 0,
        Connecting = 1,
        Connected = 2,
        Disconnecting = 3,
        Disconnected = 4,
        Reconnecting = 5,
        Reconnected = 6,
    }
}
