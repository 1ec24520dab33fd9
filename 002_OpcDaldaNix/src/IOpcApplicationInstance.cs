using System;
using System.Security.Cryptography.X509Certificates;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC UA application (a client or a server).
    /// </summary>
    public interface IOpcApplicationInstance
    {
        /// <summary>
        /// Gets the name of the application.
        /// </summary>
        string ApplicationName { get; }

        /// <summary>
        /// Gets the type of the application.
        /// </summary>
        OpcApplicationType ApplicationType { get; }

        /// <summary>
        /// Gets or sets the URI of the application.
        /// </summary>
        Uri ApplicationUri { get; set; }

        /// <summary>
        /// Gets the configuration of the application.
        /// </summary>
        OpcApplicationConfiguration Configuration { get; }

        /// <summary>
        /// Gets the security of the application.
        /// </summary>
        OpcSecurity Security { get; }

        /// <summary>
        /// Gets the system context of the application.
        /// </summary>
        OpcContext SystemContext { get; }

        /// <summary>
        /// Gets the transport of the application.
        /// </summary>
        OpcTransport Transport { get; }

        /// <summary>
        /// Queries the certificate for the validation result specified.
        /// </summary>
        X509Certificate2 QueryCertificate(OpcCertificateValidationResult validationResult);
    }
}
