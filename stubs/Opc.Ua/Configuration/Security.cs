// Stand-in of the OPC UA stack, written from this project's callers: the security configuration
// manager of other applications' configuration files, and the transport binding types the project
// names (there is no wire protocol here: clients reach servers in process).
using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Serialization;

namespace Opc.Ua.Security
{
    /// <summary>A certificate named in another application's configuration file.</summary>
    public partial class SecuredCertificateIdentifier
    {
        public string StoreType { get; set; }

        public string StorePath { get; set; }

        public string SubjectName { get; set; }

        public string Thumbprint { get; set; }
    }

    /// <summary>A certificate store named in another application's configuration file.</summary>
    public partial class SecuredStoreIdentifier
    {
        public string StoreType { get; set; }

        public string StorePath { get; set; }
    }

    /// <summary>The security settings of an application's configuration file.</summary>
    public partial class SecuredApplication
    {
        public string ApplicationName { get; set; }

        public string ApplicationUri { get; set; }

        public string ConfigurationFile { get; set; }

        public SecuredCertificateIdentifier ApplicationCertificate { get; set; }

        public SecuredStoreIdentifier TrustedCertificateStore { get; set; }

        public SecuredStoreIdentifier IssuerCertificateStore { get; set; }

        public SecuredStoreIdentifier RejectedCertificatesStore { get; set; }

        public static Opc.Ua.CertificateIdentifier FromCertificateIdentifier(SecuredCertificateIdentifier input)
        {
            if (input == null)
                return null;

            return new Opc.Ua.CertificateIdentifier {
                StoreType = input.StoreType,
                StorePath = input.StorePath,
                SubjectName = input.SubjectName,
                Thumbprint = input.Thumbprint
            };
        }

        public static Opc.Ua.CertificateStoreIdentifier FromCertificateStoreIdentifier(SecuredStoreIdentifier input)
        {
            if (input == null)
                return null;

            return new Opc.Ua.CertificateStoreIdentifier {
                StoreType = input.StoreType,
                StorePath = input.StorePath
            };
        }

        internal static SecuredStoreIdentifier ToStore(Opc.Ua.CertificateStoreIdentifier input)
        {
            return input == null ? null : new SecuredStoreIdentifier { StoreType = input.StoreType, StorePath = input.StorePath };
        }
    }

    public partial interface ISecurityConfigurationManager
    {
        SecuredApplication ReadConfiguration(string filePath);
    }

    /// <summary>Reads the security settings of an application configuration file.</summary>
    public partial class SecurityConfigurationManager : ISecurityConfigurationManager
    {
        public SecuredApplication ReadConfiguration(string filePath)
        {
            if (!File.Exists(filePath))
                throw new ServiceResultException(StatusCodes.BadConfigurationError, "Configuration file not found: " + filePath);

            ApplicationConfiguration configuration;

            using (var stream = File.OpenRead(filePath))
            {
                try
                {
                    configuration = (ApplicationConfiguration)new DataContractSerializer(typeof(ApplicationConfiguration)).ReadObject(stream);
                }
                catch (SerializationException e)
                {
                    throw new ServiceResultException(StatusCodes.BadConfigurationError, "Configuration file could not be read: " + filePath, e);
                }
            }

            var security = configuration.SecurityConfiguration ?? new SecurityConfiguration();
            var certificate = security.ApplicationCertificate;

            return new SecuredApplication {
                ApplicationName = configuration.ApplicationName,
                ApplicationUri = configuration.ApplicationUri,
                ConfigurationFile = filePath,
                ApplicationCertificate = certificate == null ? null : new SecuredCertificateIdentifier {
                    StoreType = certificate.StoreType,
                    StorePath = certificate.StorePath,
                    SubjectName = certificate.SubjectName,
                    Thumbprint = certificate.Thumbprint
                },
                TrustedCertificateStore = SecuredApplication.ToStore(security.TrustedPeerCertificates),
                IssuerCertificateStore = SecuredApplication.ToStore(security.TrustedIssuerCertificates),
                RejectedCertificatesStore = SecuredApplication.ToStore(security.RejectedCertificateStore)
            };
        }
    }
}

namespace Opc.Ua.Bindings
{
    /// <summary>Receives the messages of a channel.</summary>
    public partial interface IMessageSink
    {
    }

    /// <summary>A socket messages travel over.</summary>
    public partial interface IMessageSocket
    {
    }

    /// <summary>A TCP socket of a channel.</summary>
    public partial class TcpMessageSocket : IMessageSocket
    {
        public Socket InnerSocket { get; protected set; }
    }

    public enum TcpChannelState
    {
        Closed,
        Connecting,
        Connected,
        Opening,
        Open,
        Faulted
    }

    public delegate void TcpChannelStateEventHandler(UaSCUaBinaryChannel channel, TcpChannelState state, ServiceResult reason);

    /// <summary>A binary secure channel (none is opened in process; the type is named by callers).</summary>
    public partial class UaSCUaBinaryChannel : IMessageSink
    {
        private TcpChannelStateEventHandler stateChanged;

        public IMessageSocket Socket { get; protected set; }

        public void SetStateChangedCallback(TcpChannelStateEventHandler callback)
        {
            stateChanged = callback;
        }
    }
}

namespace Opc.Ua
{
    /// <summary>The endpoint of a session service.</summary>
    public partial class SessionEndpoint
    {
        /// <summary>Processes the requests of the endpoint: hears of each request before the service runs and of its response after.</summary>
        public partial interface IRequestProcessor
        {
            void Process(IServiceRequest request, params object[] data);

            void ProcessCompleted(IServiceRequest request, IServiceResponse response, Exception exception, params object[] data);
        }
    }
}
