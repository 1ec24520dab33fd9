/*
 * Wraps an OPC UA AnonymousIdentityToken in the shared identity-token base, which holds it, and
 * exposes it through the typed container interface.
 */
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents an anonymous identity token attached to a user.
    /// </summary>
    public class OpcAnonymousIdentityToken : OpcIdentityToken, IOpcContainer<AnonymousIdentityToken>
    {
        #region Constructors

        internal OpcAnonymousIdentityToken(AnonymousIdentityToken token)
            : base(token)
        {
        }
        #endregion

        #region Explicit IOpcContainer Members
        AnonymousIdentityToken IOpcContainer<AnonymousIdentityToken>.Content => GetAnonymousToken();
        #endregion

        /// <summary>
        /// The cast succeeds because the class's only constructor accepts just an
        /// AnonymousIdentityToken and hands it to the base.
        /// </summary>
        internal AnonymousIdentityToken GetAnonymousToken() => (AnonymousIdentityToken)Token;
    }
}
