// Stand-in of the OPC UA stack, written from this project's callers: endpoint descriptions and
// configurations, configured endpoints and the server's product properties.
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization;

namespace Opc.Ua
{
    /// <summary>An endpoint of a server: URL, security and the server's description.</summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public partial class EndpointDescription
    {
        public EndpointDescription()
        {
            Server = new ApplicationDescription();
            UserIdentityTokens = new UserTokenPolicyCollection();
            SecurityMode = MessageSecurityMode.None;
            SecurityPolicyUri = SecurityPolicies.None;
            TransportProfileUri = "http://opcfoundation.org/UA-Profile/Transport/uatcp-uasc-uabinary";
        }

        public EndpointDescription(string url) : this()
        {
            EndpointUrl = url;
        }

        [DataMember(Order = 1)]
        public string EndpointUrl { get; set; }

        [DataMember(Order = 2)]
        public ApplicationDescription Server { get; set; }

        [DataMember(Order = 3)]
        public byte[] ServerCertificate { get; set; }

        [DataMember(Order = 4)]
        public MessageSecurityMode SecurityMode { get; set; }

        [DataMember(Order = 5)]
        public string SecurityPolicyUri { get; set; }

        [DataMember(Order = 6)]
        public UserTokenPolicyCollection UserIdentityTokens { get; set; }

        [DataMember(Order = 7)]
        public string TransportProfileUri { get; set; }

        [DataMember(Order = 8)]
        public byte SecurityLevel { get; set; }

        /// <summary>The URL as the server reported it, before a client rewrote host and port.</summary>
        public string EndpointUrlRaw { get; set; }

        /// <summary>The proxy to reach the endpoint through (none in this stand-in).</summary>
        public Uri ProxyUrl { get; set; }

        public override string ToString()
        {
            return EndpointUrl + " - " + SecurityMode + " - " + SecurityPolicyUri;
        }
    }

    /// <summary>The kind of addresses a server listens on.</summary>
    public enum EndpointAddressScope
    {
        IPvX = 0,
        IPv4 = 1,
        IPv6 = 2
    }

    /// <summary>The channel settings of an endpoint.</summary>
    [DataContract(Namespace = Namespaces.OpcUaConfig)]
    public partial class EndpointConfiguration
    {
        [DataMember(Order = 0)]
        public int OperationTimeout { get; set; }

        [DataMember(Order = 1)]
        public bool UseBinaryEncoding { get; set; }

        [DataMember(Order = 2)]
        public int MaxStringLength { get; set; }

        [DataMember(Order = 3)]
        public int MaxByteStringLength { get; set; }

        [DataMember(Order = 4)]
        public int MaxArrayLength { get; set; }

        [DataMember(Order = 5)]
        public int MaxMessageSize { get; set; }

        [DataMember(Order = 6)]
        public int MaxBufferSize { get; set; }

        [DataMember(Order = 7)]
        public int ChannelLifetime { get; set; }

        [DataMember(Order = 8)]
        public int SecurityTokenLifetime { get; set; }

        /// <summary>The kind of addresses a server listens on.</summary>
        public EndpointAddressScope AddressScope { get; set; }

        /// <summary>The addresses a server listens on (none: every address of its scope).</summary>
        public List<IPAddress> Addresses { get; } = new List<IPAddress>();

        /// <summary>True when a server's sockets take their addresses exclusively.</summary>
        public bool UseExclusiveAddress { get; set; }

        /// <summary>The default settings.</summary>
        public static EndpointConfiguration Create()
        {
            return From(new TransportQuotas());
        }

        /// <summary>The settings of the application's transport quotas.</summary>
        public static EndpointConfiguration Create(ApplicationConfiguration applicationConfiguration)
        {
            return From(applicationConfiguration?.TransportQuotas ?? new TransportQuotas());
        }

        private static EndpointConfiguration From(TransportQuotas quotas)
        {
            return new EndpointConfiguration {
                OperationTimeout = quotas.OperationTimeout,
                UseBinaryEncoding = true,
                MaxStringLength = quotas.MaxStringLength,
                MaxByteStringLength = quotas.MaxByteStringLength,
                MaxArrayLength = quotas.MaxArrayLength,
                MaxMessageSize = quotas.MaxMessageSize,
                MaxBufferSize = quotas.MaxBufferSize,
                ChannelLifetime = quotas.ChannelLifetime,
                SecurityTokenLifetime = quotas.SecurityTokenLifetime
            };
        }
    }

    /// <summary>An endpoint a client connects to: its description and channel settings.</summary>
    [DataContract(Namespace = Namespaces.OpcUaConfig)]
    public partial class ConfiguredEndpoint
    {
        public ConfiguredEndpoint()
        {
            Description = new EndpointDescription();
            Configuration = EndpointConfiguration.Create();
        }

        public ConfiguredEndpoint(ConfiguredEndpointCollection collection, EndpointDescription description, EndpointConfiguration configuration = null)
        {
            Collection = collection;
            Description = description ?? new EndpointDescription();
            Configuration = configuration;
        }

        public ConfiguredEndpointCollection Collection { get; set; }

        [DataMember(Order = 0)]
        public EndpointDescription Description { get; set; }

        [DataMember(Order = 1)]
        public EndpointConfiguration Configuration { get; set; }

        [DataMember(Order = 2)]
        public bool UpdateBeforeConnect { get; set; }

        /// <summary>The URL of the description (null when it has none or it is not a URI).</summary>
        public Uri EndpointUrl
        {
            get
            {
                return Uri.TryCreate(Description?.EndpointUrl, UriKind.Absolute, out Uri url) ? url : null;
            }
            set
            {
                Description.EndpointUrl = value?.ToString();
            }
        }

        /// <summary>The URL of the description as text (the address the client was given).</summary>
        public string EndpointUrlValue
        {
            get { return Description?.EndpointUrl; }
            set { Description.EndpointUrl = value; }
        }

        /// <summary>Replaces the description with the server's endpoint of the same security (or its first one).</summary>
        public void UpdateFromServer()
        {
            var url = EndpointUrl;

            if (url == null)
                throw new ServiceResultException(StatusCodes.BadTcpEndpointUrlInvalid);

            using (var client = DiscoveryClient.Create(url, Configuration))
            {
                var endpoints = client.GetEndpoints(null);
                EndpointDescription match = null;

                foreach (var endpoint in endpoints)
                {
                    if (endpoint.SecurityMode == Description.SecurityMode && endpoint.SecurityPolicyUri == Description.SecurityPolicyUri)
                    {
                        match = endpoint;
                        break;
                    }
                }

                if (match == null && endpoints.Count > 0)
                    match = endpoints[0];

                if (match != null)
                {
                    // keep the address the client used, the server may list another host name.
                    match.EndpointUrl = Description.EndpointUrl;
                    Description = match;
                }
            }
        }

        public override string ToString()
        {
            return Description?.ToString();
        }
    }

    public partial class ConfiguredEndpointCollection : List<ConfiguredEndpoint>
    {
    }

    /// <summary>The product information a server reports in its build info.</summary>
    public partial class ServerProperties
    {
        public ServerProperties()
        {
            BuildDate = DateTime.MinValue;
        }

        public string ProductUri { get; set; }

        public string ManufacturerName { get; set; }

        public string ProductName { get; set; }

        public string SoftwareVersion { get; set; }

        public string BuildNumber { get; set; }

        public DateTime BuildDate { get; set; }
    }
}
