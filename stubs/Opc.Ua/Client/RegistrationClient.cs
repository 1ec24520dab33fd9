// Stand-in of the OPC UA stack, written from this project's callers: the client a server registers
// itself with a discovery server through. Like every channel of the stand-in, it reaches the server
// that registered the endpoint URL in InProcessServers.
using System;
using System.Security.Cryptography.X509Certificates;

namespace Opc.Ua
{
    /// <summary>Registers a server with a discovery server.</summary>
    public partial class RegistrationClient : ClientBase
    {
        protected RegistrationClient(ITransportChannel channel) : base(channel)
        {
        }

        /// <summary>Opens a channel to the discovery server; throws BadNotConnected when none is started there.</summary>
        public static RegistrationClient Create(ApplicationConfiguration configuration, EndpointDescription description, EndpointConfiguration endpointConfiguration, X509Certificate2 instanceCertificate)
        {
            if (description == null)
                throw new ArgumentNullException(nameof(description));

            return new RegistrationClient(SessionChannel.Create(configuration, description, endpointConfiguration, instanceCertificate, null));
        }

        public virtual ResponseHeader RegisterServer(RequestHeader requestHeader, RegisteredServer server)
        {
            return Invoke(requestHeader, (discoveryServer, header) => discoveryServer.RegisterServer(header, server));
        }
    }
}
