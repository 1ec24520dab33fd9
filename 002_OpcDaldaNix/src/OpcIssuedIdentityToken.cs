using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents an encrypted token containing claims issued to the user by a 3rd party.
    /// </summary>
    public class OpcIssuedIdentityToken : OpcIdentityToken, IOpcContainer<IssuedIdentityToken>
    {
        #region Constructors

        internal OpcIssuedIdentityToken(IssuedIdentityToken token)
            : base(token)
        {
        }
        #endregion

        #region Properties
        IssuedIdentityToken IOpcContainer<IssuedIdentityToken>.Content => GetIssuedToken();

        /// <summary>
        /// Returns the token's decrypted bytes as held by the token, read on each access.
        /// </summary>
        public byte[] DecryptedTokenData => GetIssuedToken().DecryptedTokenData;
        #endregion

        /// <summary>
        /// The constructor only accepts an IssuedIdentityToken, so this cast cannot fail.
        /// </summary>
        internal IssuedIdentityToken GetIssuedToken() => (IssuedIdentityToken)Token;
    }
}
