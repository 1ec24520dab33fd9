using System;
using System.Security.Principal;
using System.ServiceModel;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the method used by a client to authenticate its identity.
    /// </summary>
    /// <category>Security</category>
    public abstract class OpcIdentity
    {
        #region Fields

        /// <summary>
        /// The token is stored as given and exposed through Token. The constructor ensures it is
        /// never null.
        /// </summary>
        private readonly object token;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the object.
        /// </summary>
        /// <param name="token">
        /// The authentication credentials used to identity the current client.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="token"/> is <see langword="null"/>.
        /// </exception>
        protected OpcIdentity(object token)
        {
            // A null token is rejected, so derived identities always carry credentials.
            ArgumentValidator.NotNull(token, StringTable.Lookup(414781369), false);

            this.token = token;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// When implemented in a derived class, gets a display string that 
        /// identifies the authentication credentials clients can specify
        /// to authenticate themselves to the server.
        /// </summary>
        /// <returns>
        /// A display string that identifies the authentication credentials.
        /// </returns>
        public abstract string DisplayName { get; }

        /// <summary>
        /// Gets the authentication token representing the current client's
        /// identity.
        /// </summary>
        /// <returns>
        /// The authentication credentials used to identity the current client.
        /// </returns>
        public object Token { get { return token; } }

        #endregion

        #region Public Methods

        /// <summary>
        /// When implemented in a derived class, begins a new impersonation
        /// context for the identity.
        /// </summary>
        /// <returns>
        /// The new instance of the <see cref="OpcImpersonationContext"/>
        /// class.
        /// </returns>
        public abstract OpcImpersonationContext Impersonate();

        #endregion
    }
}
