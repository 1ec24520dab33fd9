/*
 * Wraps an OPC UA X509IdentityToken in the shared identity-token base, which holds it, and exposes
 * both the token and its certificate.
 */
using System.Security.Cryptography.X509Certificates;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents a certificate identity token attached to a user.
    /// </summary>
    public class OpcCertificateIdentityToken : OpcIdentityToken, IOpcContainer<X509IdentityToken>
    {
        #region Constructors

        internal OpcCertificateIdentityToken(X509IdentityToken token)
            : base(token)
        {
        }
        #endregion

        #region Properties
        X509IdentityToken IOpcContainer<X509IdentityToken>.Content => GetCertificateToken();

        /// <summary>
        /// Reads the certificate from the wrapped token on every access. This class keeps no copy
        /// of its own.
        /// </summary>
        public X509Certificate2 Certificate => GetCertificateToken().Certificate;
        #endregion

        /// <summary>
        /// The cast holds because the constructor accepts only an X509IdentityToken.
        /// </summary>
        internal X509IdentityToken GetCertificateToken() => (X509IdentityToken)Token;
    }
}
