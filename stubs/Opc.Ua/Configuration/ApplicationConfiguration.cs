// Stand-in of the OPC UA stack, written from this project's callers: the application configuration
// and its sections (security, transport quotas, server, client and discovery server sections).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml;

namespace Opc.Ua
{
    /// <summary>
    /// The configuration of an application: its names, its sections and its certificate validator.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaConfig)]
    public partial class ApplicationConfiguration
    {
        #region Constructors

        public ApplicationConfiguration()
        {
            SecurityConfiguration = new SecurityConfiguration();
            TransportQuotas = new TransportQuotas();
            TransportConfigurations = new TransportConfigurationCollection();
        }

        #endregion

        #region Public Properties

        [DataMember(Order = 0)]
        public string ApplicationName { get; set; }

        [DataMember(Order = 1)]
        public string ApplicationUri { get; set; }

        [DataMember(Order = 2)]
        public string ProductUri { get; set; }

        [DataMember(Order = 3)]
        public ApplicationType ApplicationType { get; set; }

        [DataMember(Order = 4)]
        public SecurityConfiguration SecurityConfiguration { get; set; }

        [DataMember(Order = 5)]
        public TransportConfigurationCollection TransportConfigurations { get; set; }

        [DataMember(Order = 6)]
        public TransportQuotas TransportQuotas { get; set; }

        [DataMember(Order = 7)]
        public ServerConfiguration ServerConfiguration { get; set; }

        [DataMember(Order = 8)]
        public ClientConfiguration ClientConfiguration { get; set; }

        [DataMember(Order = 9)]
        public DiscoveryServerConfiguration DiscoveryServerConfiguration { get; set; }

        [DataMember(Order = 10)]
        public TraceConfiguration TraceConfiguration { get; set; }

        [DataMember(Order = 11)]
        public bool DisableHiResClock { get; set; }

        [DataMember(Order = 12)]
        public XmlElementCollection Extensions { get; set; }

        /// <summary>The file the configuration was loaded from (null when built in code).</summary>
        public string SourceFilePath { get; private set; }

        public CertificateValidator CertificateValidator { get; set; }

        #endregion

        #region Public Methods

        /// <summary>A message context with the configured limits and the global namespace tables.</summary>
        public ServiceMessageContext CreateMessageContext(bool clonedFactory = false)
        {
            var context = new ServiceMessageContext();
            var quotas = TransportQuotas;

            if (quotas != null)
            {
                context.MaxArrayLength = quotas.MaxArrayLength;
                context.MaxByteStringLength = quotas.MaxByteStringLength;
                context.MaxMessageSize = quotas.MaxMessageSize;
                context.MaxStringLength = quotas.MaxStringLength;
            }

            context.NamespaceUris = new NamespaceTable();
            context.ServerUris = new StringTable();
            context.Factory = clonedFactory ? new EncodeableFactory(EncodeableFactory.GlobalFactory) : EncodeableFactory.GlobalFactory;
            return context;
        }

        /// <summary>Loads a configuration file (the data contract XML of systemType) and validates it.</summary>
        public static async Task<ApplicationConfiguration> Load(FileInfo file, ApplicationType applicationType, Type systemType, bool applyTraceSettings)
        {
            if (file == null || !file.Exists)
            {
                throw new ServiceResultException(StatusCodes.BadConfigurationError, "Configuration file not found: " + file?.FullName);
            }

            ApplicationConfiguration configuration;

            try
            {
                using (var stream = file.OpenRead())
                {
                    var serializer = new DataContractSerializer(systemType ?? typeof(ApplicationConfiguration));
                    configuration = (ApplicationConfiguration)serializer.ReadObject(stream);
                }
            }
            catch (Exception e)
            {
                throw new ServiceResultException(StatusCodes.BadConfigurationError, "Configuration file could not be read: " + file.FullName, e);
            }

            configuration.SourceFilePath = file.FullName;

            if (configuration.SecurityConfiguration == null)
                configuration.SecurityConfiguration = new SecurityConfiguration();

            if (configuration.TransportQuotas == null)
                configuration.TransportQuotas = new TransportQuotas();

            // The applyTraceSettings argument is never read in this stub, so the file's
            // TraceConfiguration section has no effect when loading. The OPC UA stack's Load
            // applies that section when the argument is true.
            await configuration.Validate(applicationType).ConfigureAwait(false);
            return configuration;
        }

        /// <summary>The file path in the appSettings entry of the section name (or the name itself when it names a file).</summary>
        public static string GetFilePathFromAppConfig(string sectionName)
        {
            string path = null;
            string appConfig = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;

            if (!string.IsNullOrEmpty(appConfig) && File.Exists(appConfig))
            {
                var document = new XmlDocument();
                document.Load(appConfig);

                foreach (XmlElement setting in document.SelectNodes("/configuration/appSettings/add"))
                {
                    if (setting.GetAttribute("key") == sectionName)
                        path = setting.GetAttribute("value");
                }
            }

            if (string.IsNullOrEmpty(path))
            {
                path = sectionName;
            }

            path = Environment.ExpandEnvironmentVariables(path);

            if (!Path.IsPathRooted(path))
            {
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            }

            if (!File.Exists(path))
            {
                throw new ServiceResultException(StatusCodes.BadConfigurationError, "Configuration file not found: " + path);
            }

            return path;
        }

        /// <summary>Checks the names and fills in the application URI and the missing sections.</summary>
        public virtual Task Validate(ApplicationType applicationType)
        {
            if (string.IsNullOrEmpty(ApplicationName))
            {
                throw new ServiceResultException(StatusCodes.BadConfigurationError, "ApplicationName must be specified.");
            }

            if (SecurityConfiguration == null)
            {
                throw new ServiceResultException(StatusCodes.BadConfigurationError, "SecurityConfiguration must be specified.");
            }

            // This stub checks only that the security section is present. The stack's Validate
            // also validates that section, which throws BadConfigurationError when no
            // ApplicationCertificate is set.
            if (string.IsNullOrEmpty(ApplicationUri))
            {
                ApplicationUri = "urn:" + Dns.GetHostName() + ":" + ApplicationName;
            }

            // When a section that the application type needs is missing, this stub creates an
            // empty one. The stack's Validate throws BadConfigurationError instead, then validates
            // each section it requires, which this stub does not do.
            if ((applicationType == ApplicationType.Client || applicationType == ApplicationType.ClientAndServer) && ClientConfiguration == null)
            {
                ClientConfiguration = new ClientConfiguration();
            }

            if (applicationType != ApplicationType.Client && ServerConfiguration == null)
            {
                ServerConfiguration = new ServerConfiguration();
            }

            if (applicationType == ApplicationType.DiscoveryServer && DiscoveryServerConfiguration == null)
            {
                DiscoveryServerConfiguration = new DiscoveryServerConfiguration();
            }

            if (TransportQuotas == null)
            {
                TransportQuotas = new TransportQuotas();
            }

            // DisableHiResClock is not applied here. The stack's Validate sets the high-resolution
            // clock from it before updating the certificate validator.
            if (CertificateValidator == null)
            {
                CertificateValidator = new CertificateValidator();
            }

            return CertificateValidator.Update(this);
        }

        /// <summary>The host names of the server's base addresses (localhost as this machine's name).</summary>
        public IList<string> GetServerDomainNames()
        {
            var names = new List<string>();
            var addresses = ServerConfiguration?.BaseAddresses ?? DiscoveryServerConfiguration?.BaseAddresses;

            if (addresses == null)
                return names;

            foreach (var address in addresses)
            {
                if (!Uri.TryCreate(address, UriKind.Absolute, out Uri url))
                    continue;

                string name = url.DnsSafeHost;

                if (string.Equals(name, "localhost", StringComparison.OrdinalIgnoreCase))
                    name = Dns.GetHostName();

                if (!names.Exists(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)))
                    names.Add(name);
            }

            return names;
        }

        /// <summary>The first extension whose element name is the type's name (or the given name), decoded.</summary>
        public T ParseExtension<T>()
        {
            return ParseExtension<T>((XmlQualifiedName)null);
        }

        public T ParseExtension<T>(XmlQualifiedName elementName)
        {
            if (Extensions == null)
                return default(T);

            string name = elementName?.Name ?? typeof(T).Name;

            foreach (XmlElement element in Extensions)
            {
                if (element == null || element.LocalName != name)
                    continue;

                if (elementName != null && !string.IsNullOrEmpty(elementName.Namespace) && element.NamespaceURI != elementName.Namespace)
                    continue;

                // read from the element's text (it declares its namespaces), so that type names resolve.
                using (var reader = XmlReader.Create(new StringReader(element.OuterXml)))
                {
                    var serializer = new DataContractSerializer(typeof(T), element.LocalName, element.NamespaceURI);
                    return (T)serializer.ReadObject(reader);
                }
            }

            return default(T);
        }

        public T ParseExtension<T>(string elementName)
        {
            return ParseExtension<T>(elementName == null ? null : new XmlQualifiedName(elementName));
        }

        /// <summary>Replaces (or adds) the extension of that element name with the encoded value.</summary>
        public void UpdateExtension<T>(XmlQualifiedName elementName, T value)
        {
            if (elementName == null)
                elementName = new XmlQualifiedName(typeof(T).Name, Namespaces.OpcUaConfig);

            if (Extensions == null)
                Extensions = new XmlElementCollection();

            Extensions.RemoveAll(e => e != null && e.LocalName == elementName.Name && e.NamespaceURI == elementName.Namespace);

            if (value == null)
                return;

            var document = new XmlDocument();

            using (var buffer = new MemoryStream())
            {
                var serializer = new DataContractSerializer(typeof(T), elementName.Name, elementName.Namespace);
                serializer.WriteObject(buffer, value);
                buffer.Position = 0;
                document.Load(buffer);
            }

            Extensions.Add(document.DocumentElement);
        }

        #endregion
    }

    /// <summary>The application certificate and the trust lists.</summary>
    [DataContract(Namespace = Namespaces.OpcUaConfig)]
    public partial class SecurityConfiguration
    {
        public SecurityConfiguration()
        {
            TrustedIssuerCertificates = new CertificateTrustList();
            TrustedPeerCertificates = new CertificateTrustList();
            MinimumCertificateKeySize = 1024;
        }

        [DataMember(Order = 0)]
        public CertificateIdentifier ApplicationCertificate { get; set; }

        [DataMember(Order = 1)]
        public CertificateTrustList TrustedIssuerCertificates { get; set; }

        [DataMember(Order = 2)]
        public CertificateTrustList TrustedPeerCertificates { get; set; }

        [DataMember(Order = 3)]
        public CertificateStoreIdentifier RejectedCertificateStore { get; set; }

        [DataMember(Order = 4)]
        public bool AutoAcceptUntrustedCertificates { get; set; }

        [DataMember(Order = 5)]
        public bool RejectSHA1SignedCertificates { get; set; }

        [DataMember(Order = 6)]
        public ushort MinimumCertificateKeySize { get; set; }
    }

    /// <summary>The limits of messages and channels.</summary>
    [DataContract(Namespace = Namespaces.OpcUaConfig)]
    public partial class TransportQuotas
    {
        [DataMember(Order = 0)]
        public int OperationTimeout { get; set; } = 120000;

        [DataMember(Order = 1)]
        public int MaxStringLength { get; set; } = ushort.MaxValue;

        [DataMember(Order = 2)]
        public int MaxByteStringLength { get; set; } = ushort.MaxValue * 16;

        [DataMember(Order = 3)]
        public int MaxArrayLength { get; set; } = ushort.MaxValue;

        [DataMember(Order = 4)]
        public int MaxMessageSize { get; set; } = ushort.MaxValue * 64;

        [DataMember(Order = 5)]
        public int MaxBufferSize { get; set; } = ushort.MaxValue;

        [DataMember(Order = 6)]
        public int ChannelLifetime { get; set; } = 600000;

        [DataMember(Order = 7)]
        public int SecurityTokenLifetime { get; set; } = 3600000;
    }

    /// <summary>A transport binding of the configuration (URI scheme and type name).</summary>
    [DataContract(Namespace = Namespaces.OpcUaConfig)]
    public partial class TransportConfiguration
    {
        [DataMember(Order = 0)]
        public string UriScheme { get; set; }

        [DataMember(Order = 1)]
        public string TypeName { get; set; }
    }

    [CollectionDataContract(Name = "ListOfTransportConfiguration", Namespace = Namespaces.OpcUaConfig, ItemName = "TransportConfiguration")]
    public partial class TransportConfigurationCollection : List<TransportConfiguration>
    {
    }

    /// <summary>The trace settings (kept for the configuration file; tracing goes to Utils.Trace).</summary>
    [DataContract(Namespace = Namespaces.OpcUaConfig)]
    public partial class TraceConfiguration
    {
        [DataMember(Order = 0)]
        public string OutputFilePath { get; set; }

        [DataMember(Order = 1)]
        public bool DeleteOnLoad { get; set; }

        [DataMember(Order = 2)]
        public int TraceMasks { get; set; }
    }

    /// <summary>A security policy and mode a server offers.</summary>
    [DataContract(Namespace = Namespaces.OpcUaConfig)]
    public partial class ServerSecurityPolicy
    {
        public ServerSecurityPolicy()
        {
            SecurityMode = MessageSecurityMode.None;
            SecurityPolicyUri = SecurityPolicies.None;
        }

        [DataMember(Order = 0)]
        public MessageSecurityMode SecurityMode { get; set; }

        [DataMember(Order = 1)]
        public string SecurityPolicyUri { get; set; }

        /// <summary>A relative security level: higher for signing and encrypting and for stronger policies.</summary>
        public static byte CalculateSecurityLevel(MessageSecurityMode mode, string policyUri)
        {
            if (mode == MessageSecurityMode.Invalid || string.IsNullOrEmpty(policyUri))
                return 0;

            byte level = 0;
            int hash = policyUri.LastIndexOf('#');
            string policy = hash >= 0 ? policyUri.Substring(hash + 1) : policyUri;

            switch (policy)
            {
                case "None": return 0;
                case "Basic128Rsa15": level = 2; break;
                case "Basic256": level = 4; break;
                case "Basic256Sha256": level = 6; break;
                case "Aes128_Sha256_RsaOaep": level = 8; break;
                case "Aes256_Sha256_RsaPss": level = 10; break;
                default: level = 1; break;
            }

            if (mode == MessageSecurityMode.SignAndEncrypt)
                level += 100;

            return level;
        }
    }

    [CollectionDataContract(Name = "ListOfServerSecurityPolicy", Namespace = Namespaces.OpcUaConfig, ItemName = "ServerSecurityPolicy")]
    public partial class ServerSecurityPolicyCollection : List<ServerSecurityPolicy>
    {
        public ServerSecurityPolicyCollection() { }

        public ServerSecurityPolicyCollection(IEnumerable<ServerSecurityPolicy> policies) : base(policies) { }
    }

    /// <summary>What servers and discovery servers share: the base addresses and security policies.</summary>
    [DataContract(Namespace = Namespaces.OpcUaConfig)]
    public partial class ServerBaseConfiguration
    {
        public ServerBaseConfiguration()
        {
            BaseAddresses = new StringCollection();
            SecurityPolicies = new ServerSecurityPolicyCollection();
            MinRequestThreadCount = 10;
            MaxRequestThreadCount = 100;
            MaxQueuedRequestCount = 2000;
        }

        [DataMember(Order = 0)]
        public StringCollection BaseAddresses { get; set; }

        [DataMember(Order = 1)]
        public ServerSecurityPolicyCollection SecurityPolicies { get; set; }

        [DataMember(Order = 2)]
        public int MinRequestThreadCount { get; set; }

        [DataMember(Order = 3)]
        public int MaxRequestThreadCount { get; set; }

        [DataMember(Order = 4)]
        public int MaxQueuedRequestCount { get; set; }
    }

    /// <summary>The server section.</summary>
    [DataContract(Namespace = Namespaces.OpcUaConfig)]
    public partial class ServerConfiguration : ServerBaseConfiguration
    {
        public ServerConfiguration()
        {
            UserTokenPolicies = new UserTokenPolicyCollection();
        }

        [DataMember(Order = 10)]
        public UserTokenPolicyCollection UserTokenPolicies { get; set; }
    }

    /// <summary>The discovery server section.</summary>
    [DataContract(Namespace = Namespaces.OpcUaConfig)]
    public partial class DiscoveryServerConfiguration : ServerBaseConfiguration
    {
    }

    /// <summary>The client section.</summary>
    [DataContract(Namespace = Namespaces.OpcUaConfig)]
    public partial class ClientConfiguration
    {
        public ClientConfiguration()
        {
            DefaultSessionTimeout = 60000;
            WellKnownDiscoveryUrls = new StringCollection();
        }

        [DataMember(Order = 0)]
        public int DefaultSessionTimeout { get; set; }

        [DataMember(Order = 1)]
        public StringCollection WellKnownDiscoveryUrls { get; set; }
    }
}
