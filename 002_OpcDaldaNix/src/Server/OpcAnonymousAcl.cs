using Opc.Ua;

namespace Opc.DaldaNix.Server
{
	/// <summary>
	/// Represents access control list (ACL) that exposes the
	/// UserTokenPolicy.AnonymousPolicy.
	/// </summary>
    public class OpcAnonymousAcl : OpcAccessControlList
    {
        /// <summary>
        /// One principal is built from the first anonymous token and returned for every later one,
        /// so all anonymous callers share one entry.
        /// </summary>
        private OpcPrincipal _principal;

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcAnonymousAcl"/> class.
		/// </summary>
        /// <param name="owner">
        /// The <see cref="OpcServerBase"/> object that owns the access control list.
        /// </param>
        public OpcAnonymousAcl(OpcServerBase owner)
            : base(owner, OpcAccessControlMode.Whitelist, OpcAccessControlMode.Whitelist) { }

        /// <summary>
        /// Gets a value that indicates whether this access control list is configured.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if this access control list is configured; otherwise <see langword="false"/>.
        /// </value>
        public override bool IsConfigured
        {
            get
            {
                // With no server configuration, or with no user token policies at all, this list
                // counts as configured by default.
                var isConfigured = Owner.Configuration.ServerConfiguration == null;
                if (!isConfigured)
                {
                    var userTokenPolicies = Owner.Configuration.ServerConfiguration.UserTokenPolicies;
                    if (userTokenPolicies == null || userTokenPolicies.Count == 0)
                    {
                        isConfigured = true;
                    }
                }

                if (isConfigured)
                {
                    // The default holds only while no other list is enabled. Evaluating another
                    // list's IsEnabled may evaluate its IsConfigured.
                    foreach (var acl in Owner.Security.AccessControlLists)
                    {
                        if (ReferenceEquals(acl, this)) {
                            continue;
                        }

                        if (!acl.IsEnabled) {
                            continue;
                        }

                        isConfigured = false;
                        break;
                    }
                }

                // An explicit anonymous token policy also makes it configured, through the base
                // check.
                return isConfigured || base.IsConfigured;
            }
        }

        /// <summary>
        /// Gets the user token type that this authenticator handles.
        /// </summary>
        internal override int GetUserTokenTypeValue()
        {
            // The base IsConfigured casts this to UserTokenType.Anonymous.
            return 0;
        }

        /// <summary>
		/// Authenticates the specified user identity token.
		/// </summary>
		/// <param name="identityToken">The validated identity token.</param>
		/// <returns>
		/// A <see cref="OpcPrincipal"/> object containing authentication information or <see langword="null"/> if
		/// the <c>identityToken</c> cannot be validated.
		/// </returns>
		public override OpcPrincipal Authenticate(object identityToken)
        {
            // Any other token type yields null.
            if (identityToken is AnonymousIdentityToken anonymousToken)
            {
                OpcIdentity identity = null;
                if (_principal == null)
                {
                    identity = new OpcUserIdentity(anonymousToken);
                    _principal = new OpcPrincipal(identity);
                }
                else
                {
                    identity = _principal.Identity;
                }
                Utils.Trace("Anonymous Identity Token accepted. {0}", identity.DisplayName);
                return _principal;
            }
            return null;
        }
    }
}
