/*
 * Maps the identity token that a client presents, wrapped in an ExtensionObject, to an info object
 * chosen by the runtime type of the token body. User-name and X509 tokens get derived info
 * classes, while anonymous and issued tokens get a base instance tagged with their token type.
 */
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Opc.Ua;
using Opc.DaldaNix.Server;

namespace Opc.DaldaNix
{
    /// <seealso cref="OpcUserNameIdentityTokenInfo"/>
    /// <seealso cref="OpcCertificateIdentityTokenInfo"/>
    public class OpcIdentityTokenInfo
    {
        internal OpcIdentityTokenInfo(OpcAccessControlTokenType tokenType)
        {
            this.TokenType = tokenType;
        }

        public OpcAccessControlTokenType TokenType { get; }

        internal static OpcIdentityTokenInfo Of(ExtensionObject token)
        {
            var identityToken = token?.Body;
            switch (identityToken)
            {
                // A missing token or a missing body is treated as anonymous rather than rejected.
                case null:
                case AnonymousIdentityToken _:
                    return new OpcIdentityTokenInfo(OpcAccessControlTokenType.Anonymous);
                case UserNameIdentityToken userNameIdentityToken:
                    return new OpcUserNameIdentityTokenInfo(userNameIdentityToken.UserName);
                case X509IdentityToken x509IdentityToken:
                    return new OpcCertificateIdentityTokenInfo(TryCreateCertificate(x509IdentityToken.CertificateData));
                case IssuedIdentityToken _:
                    return new OpcIdentityTokenInfo(OpcAccessControlTokenType.IssuedToken);
                // Any other body type yields null, so callers must handle a null result.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the bytes are absent or cannot be parsed as a
        /// certificate, so an X509 token still yields a certificate info, with a null certificate.
        /// </summary>
        private static X509Certificate2 TryCreateCertificate(byte[] data)
        {
            if (data == null) {
                return null;
            }

            try {
                return new X509Certificate2(data);
            }
            catch (CryptographicException) {
                return null;
            }
        }
    }
}
