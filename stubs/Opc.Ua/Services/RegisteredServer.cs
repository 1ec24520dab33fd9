// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification:
// the description a server registers with a discovery server.
namespace Opc.Ua
{
    #region RegisteredServer Class
    /// <summary>A server as it registers itself with a discovery server.</summary>
    public partial class RegisteredServer
    {
        public string ServerUri { get; set; }
        public string ProductUri { get; set; }
        private LocalizedTextCollection m_serverNames = new LocalizedTextCollection();
        public LocalizedTextCollection ServerNames { get => m_serverNames; set => m_serverNames = value ?? new LocalizedTextCollection(); }
        public ApplicationType ServerType { get; set; }
        public string GatewayServerUri { get; set; }
        private StringCollection m_discoveryUrls = new StringCollection();
        public StringCollection DiscoveryUrls { get => m_discoveryUrls; set => m_discoveryUrls = value ?? new StringCollection(); }
        public bool IsOnline { get; set; }
    }
    #endregion
}
