/*
 * Server role values: Server is 0 and DiscoveryServer is 3.
 */
namespace Opc.DaldaNix.Server
{
    public enum OpcServerType
    {
        Server = 0,
        DiscoveryServer = 3,
    }
}
