using System.Security.Cryptography.X509Certificates;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a security certificate used by an OPC UA session for authentication within the OPC UA address space.
    /// </summary>
    public class OpcCertificateIdentity : OpcUserIdentity
    {
        private X509Certificate2 certificate;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCertificateIdentity"/> class.
        /// </summary>
        /// <param name="certificate">
        /// The <see cref="X509Certificate2"/> instance that represents an authenticate certificate.
        /// </param>
        public OpcCertificateIdentity(X509Certificate2 certificate)
            : base(new UserIdentity(certificate))
        {
            ArgumentGuard.NotNull(certificate, ResourceStringCache.Lookup(415065160), false);

            this.certificate = certificate;
        }

        /// <summary>
        /// The certificate comes from the token as is and may be null.
        /// </summary>
        internal OpcCertificateIdentity(X509IdentityToken token)
            : base(token)
        {
            this.certificate = token.Certificate;
        }

        internal OpcCertificateIdentity(IUserIdentity identity)
            : base(identity)
        {
            // Only X509 tokens give a certificate; any other token leaves Certificate null.
            if (Token is X509IdentityToken token)
            {
                this.certificate = token.Certificate;
            }
        }

        /// <summary>
        /// Gets the <see cref="X509Certificate2"/> value indicating the user certificate to use for validation.
        /// </summary>
        /// <value>
        /// A <see cref="X509Certificate2"/> instance or <see langword="null"/> reference.
        /// </value>
        public X509Certificate2 Certificate => this.certificate;

        /// <summary>
        /// Gets an <see cref="OpcImpersonationContext"/> value indicating the identity of the impersonated user.
        /// </summary>
        /// <returns>
        /// An <see cref="OpcImpersonationContext"/> instance with information about the impersonated account.
        /// </returns>
        public override OpcImpersonationContext Impersonate() => new OpcDefaultImpersonationContext();

        /// <summary>
        /// Gets a value indicating whether the certificate matches the specified X509 certificate.
        /// </summary>
        /// <param name="certificate">
        /// The certificate to match in comparison.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the certificates match, or else <see langword="false"/>.
        /// </returns>
        public bool Matches(X509Certificate2 certificate)
        {
            ArgumentGuard.NotNull(certificate, ResourceStringCache.Lookup(415065160), false);

            // Certificates are compared by thumbprint; with no stored certificate the result is
            // false, since the argument is never null here.
            return this.certificate?.Thumbprint == certificate.Thumbprint;
        }
    }
}
