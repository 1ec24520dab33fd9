/*
 * Server states. Running is zero, so an uninitialized value reads as Running.
 */
namespace Opc.DaldaNix
{
    public enum OpcServerState
    {
        Running = 0,
        Failed = 1,
        NoConfiguration = 2,
        Suspended = 3,
        Shutdown = 4,
        Test = 5,
        CommunicationFault = 6,
        Unknown = 7,
    }
}
