/*
 * Wraps a stack identity token in the matching token class by its runtime type, passing null
 * through and rejecting any other kind with a service error.
 */
using Opc.Ua;

namespace Opc.DaldaNix
{
    public abstract partial class OpcIdentityToken
    {
        /// <summary>
        /// Wraps the identity token of the stack in the token class of its kind; null stays null.
        /// </summary>
        public static explicit operator OpcIdentityToken(UserIdentityToken token)
        {
            // Type patterns also match subclasses, so a token derived from a listed type takes
            // that type's branch.
            switch (token)
            {
                case null:
                    return null;
                case UserNameIdentityToken userName:
                    return new OpcUserNameIdentityToken(userName);
                case X509IdentityToken certificate:
                    return new OpcCertificateIdentityToken(certificate);
                case IssuedIdentityToken issued:
                    return new OpcIssuedIdentityToken(issued);
                case AnonymousIdentityToken anonymous:
                    return new OpcAnonymousIdentityToken(anonymous);
                // Any other token type fails with BadIdentityTokenInvalid instead of being
                // wrapped.
                default:
                    throw new ServiceResultException(StatusCodes.BadIdentityTokenInvalid);
            }
        }
    }
}
