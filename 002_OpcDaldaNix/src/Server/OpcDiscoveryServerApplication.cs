/*
 * Application wrapper for a discovery server; the address constructors create the
 * OpcDiscoveryServer and chain to the constructor that hands it to the generic server application
 * base.
 */
using System;

namespace Opc.DaldaNix.Server
{
    [CLSCompliant(false)]
    public class OpcDiscoveryServerApplication : OpcServerApplication<OpcDiscoveryServer>
    {
        public OpcDiscoveryServerApplication(OpcDiscoveryServer server)
        : base(server)
        {
        }

        public OpcDiscoveryServerApplication(string address)
        : this(new OpcDiscoveryServer(address))
        {
        }

        public OpcDiscoveryServerApplication(Uri address)
        : this(new OpcDiscoveryServer(address))
        {
        }
    }
}
