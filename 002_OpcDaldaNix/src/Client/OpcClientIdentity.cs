using System.Linq;
using System.Runtime.CompilerServices;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a user identity for UA client applications.
    /// </summary>
    public class OpcClientIdentity : OpcUserIdentity
    {
        #region Private Fields

        private readonly string password;
        private readonly string userName;

        #endregion
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcClientIdentity"/> class.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="password">The user password.</param>
        public OpcClientIdentity(string userName, string password) : this(new UserIdentity(new UserNameIdentityToken
        {
            UserName = userName,
            DecryptedPassword = password
        }))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcClientIdentity"/> class.
        /// </summary>
        /// <param name="token">The user name identity token.</param>
        internal OpcClientIdentity(UserNameIdentityToken token) : base(token)
        {
            this.userName = token.UserName;
            this.password = token.DecryptedPassword;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcClientIdentity"/> class.
        /// </summary>
        /// <param name="identity">The user identity.</param>
        internal OpcClientIdentity(IUserIdentity identity) : base(identity)
        {
            if (this.Token is UserNameIdentityToken usernameToken)
            {
                this.userName = usernameToken.UserName;
                this.password = usernameToken.DecryptedPassword;
            }
        }

        #endregion
        #region Public Properties

        /// <summary>
        /// Gets the display name for the identity.
        /// </summary>
        /// <value>The display name.</value>
        public override string DisplayName => this.userName;

        /// <summary>
        /// Gets the password if the identity represents a user name.
        /// </summary>
        /// <value>The password.</value>
        public string Password => this.password;

        /// <summary>
        /// Gets the name of the user if the identity represents a user name.
        /// </summary>
        /// <value>The name of the user.</value>
        public string UserName => this.userName;

        #endregion
        #region Public Methods

        /// <summary>
        /// Impersonates the identity.
        /// </summary>
        /// <returns>
        /// An <see cref="OpcImpersonationContext" /> that can be used to undo the impersonation when it's
        /// no longer required.
        /// </returns>
        public override OpcImpersonationContext Impersonate()
        {
            return new OpcDefaultImpersonationContext();
        }

        /// <summary>
        /// Determines whether the specified user name and password matches.
        /// </summary>
        /// <param name="userName">The user name to check.</param>
        /// <param name="password">The password to check.</param>
        /// <returns>
        ///   <c>true</c> if the specified user name and password matches; otherwise, <c>false</c>.
        /// </returns>
        public bool Matches(string userName, string password)
        {
            ArgumentGuard.NotNullOrEmpty(userName, StringResources.Lookup(414794253));
            ArgumentGuard.NotNull(password, StringResources.Lookup(414794300), false);

            return this.userName == userName && MatchPassword(password);
        }

        #endregion
        #region Private Methods

        [MethodImpl(MethodImplOptions.NoOptimization)]
        private bool MatchPassword(string password)
        {
            var mismatch = false;

            if (this.password.Length == password.Length)
            {
                mismatch = true;

                for (var ii = 0; ii < password.Length; ii++)
                {
                    if (this.password[ii] == password[ii])
                    {
                        mismatch = mismatch || false;
                        continue;
                    }

                    mismatch = ((mismatch)? false : false);
                }
            }

            return mismatch;
        }

        #endregion
    }
}
