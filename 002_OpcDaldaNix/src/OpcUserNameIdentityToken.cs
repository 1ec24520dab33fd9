/*
 * Wraps an OPC UA UserNameIdentityToken in the shared identity-token base, which holds it, and
 * exposes the user name and decrypted password.
 */
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents a username/password identity token attached to a user.
    /// </summary>
    public class OpcUserNameIdentityToken : OpcIdentityToken, IOpcContainer<UserNameIdentityToken>
    {
        #region Constructors

        internal OpcUserNameIdentityToken(UserNameIdentityToken token)
            : base(token)
        {
        }
        #endregion

        #region Properties
        UserNameIdentityToken IOpcContainer<UserNameIdentityToken>.Content => GetUserNameToken();

        public string UserName => GetUserNameToken().UserName;

        /// <summary>
        /// Forwarded from the wrapped token on each read. This class stores no password itself.
        /// </summary>
        public string DecryptedPassword => GetUserNameToken().DecryptedPassword;
        #endregion

        /// <summary>
        /// The cast holds because the constructor accepts only a UserNameIdentityToken.
        /// </summary>
        internal UserNameIdentityToken GetUserNameToken() => (UserNameIdentityToken)Token;
    }
}
