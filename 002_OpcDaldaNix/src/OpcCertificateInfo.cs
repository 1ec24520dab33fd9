using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the information for a single certificate in an OPC UA certificate store.
    /// </summary>
    public class OpcCertificateInfo : IOpcContainer<CertificateIdentifier>, IOpcContainer
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly CertificateIdentifier certificateId;

        private readonly Uri applicationUri;

        internal OpcCertificateInfo(OpcCertificateStoreInfo store, CertificateIdentifier certificateId)
        {
            ArgumentGuard.NotNull(store, ResourceStringCache.Lookup(414792302), false);
            ArgumentGuard.NotNull(certificateId, ResourceStringCache.Lookup(414809105), false);

            this.Store = store;
            this.certificateId = certificateId;

            // A missing or relative application URI leaves ApplicationUri null instead of
            // throwing.
            if (Uri.TryCreate(Utils.GetApplicationUriFromCertificate(this.certificateId.Certificate), UriKind.Absolute, out var applicationUri))
            {
                this.applicationUri = applicationUri;
            }
        }

        /// <summary>
        /// Gets the <see cref="Uri"/> value indicating the application URI for the application
        /// to which the certificate is issued.
        /// </summary>
        /// <value>
        /// An <see cref="Uri"/> instance with the application URI of the application
        /// to which the certificate is issued.
        /// </value>
        public Uri ApplicationUri => this.applicationUri;

        /// <summary>
        /// Gets the <see cref="X509Certificate2"/> value of the certificate.
        /// </summary>
        /// <value>
        /// The X.509 certificate version 3.0.
        /// </value>
        public X509Certificate2 Certificate => this.certificateId.Certificate;

        CertificateIdentifier IOpcContainer<CertificateIdentifier>.Content => this.certificateId;

        object IOpcContainer.Content => this.certificateId;

        /// <summary>
        /// Gets a <see cref="OpcCertificateStoreInfo"/> instance indicating the OPC UA certificate store that contains the certificates.
        /// </summary>
        /// <value>
        /// A <see cref="OpcCertificateStoreInfo"/> instance.
        /// </value>
        public OpcCertificateStoreInfo Store { get; }

        /// <summary>
        /// Gets a text representation of this instance.
        /// </summary>
        /// <returns>
        /// The string representation of this instance.
        /// </returns>
        public override string ToString() => this.certificateId.ToString();
    }
}
