// Stand-in of the OPC UA stack, written from the callers in this project.
namespace Opc.Ua
{
    public partial class ServerConfiguration
    {
        /// <summary>The longest interval, in milliseconds, between two registrations with a discovery server; 0 turns registration off.</summary>
        public int MaxRegistrationInterval { get; set; } = 30000;

        /// <summary>The discovery server a server registers with; null for the well-known local discovery address (<see cref="Utils.DiscoveryUrls"/>).</summary>
        public EndpointDescription RegistrationEndpoint { get; set; }
    }
}
