/*
 * Abstract base that holds one OPC UA user identity token, which each derived class casts back to
 * its concrete token type.
 */
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents an identity token attached to a user.
    /// </summary>
    public abstract partial class OpcIdentityToken : IOpcContainer<UserIdentityToken>
    {
        /// <summary>
        /// Set once in the constructor and never replaced.
        /// </summary>
        private protected readonly UserIdentityToken Token;

        private protected OpcIdentityToken(UserIdentityToken token) => this.Token = token;

        #region Explicit IOpcContainer Members

        UserIdentityToken IOpcContainer<UserIdentityToken>.Content => Token;
        /// <summary>
        /// The non-generic Content returns the same object as the generic one.
        /// </summary>
        object IOpcContainer.Content => Token;
        #endregion
    }
}
