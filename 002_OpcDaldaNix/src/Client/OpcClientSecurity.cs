using Opc.Ua;
using Opc.DaldaNix.Client;
using Opc.DaldaNix.Server;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a security configuration for an <see cref="OpcClient"/>.
    /// </summary>
    public class OpcClientSecurity : OpcSecurity
    {
        private bool autoUpgradeEndpointPolicy;
        private OpcSecurityPolicy endpointPolicy;
        private bool useHighLevelEndpoint;
        private bool useOnlySecureEndpoints;
        private OpcUserIdentity userIdentity;
        private bool verifyServersCertificateDomains;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcClientSecurity"/> class.
        /// </summary>
        /// <param name="client">
        /// The <see cref="OpcClient"/> which owns the <see cref="OpcClientSecurity"/> instance.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="client"/> is <see langword="null"/>.
        /// </exception>
        internal OpcClientSecurity(OpcClient client) : base(client)
        {
        }

        #region Properites

        /// <summary>
        /// Gets or sets a value indicating whether the client will upgrade
        /// its endpoint policy to the most secure supported endpoint.
        /// </summary>
        public bool AutoUpgradeEndpointPolicy
        {
            get { return this.autoUpgradeEndpointPolicy; }
            set { this.autoUpgradeEndpointPolicy = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="OpcSecurityPolicy"/>.
        /// </summary>
        public OpcSecurityPolicy EndpointPolicy
        {
            get { return this.endpointPolicy; }
            set { this.endpointPolicy = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the client will try to
        /// establish a session with the high level endpoint.
        /// </summary>
        public bool UseHighLevelEndpoint
        {
            get { return this.useHighLevelEndpoint; }
            set { this.useHighLevelEndpoint = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether only secure endpoints can be used.
        /// </summary>
        public bool UseOnlySecureEndpoints
        {
            get { return this.useOnlySecureEndpoints; }
            set { this.useOnlySecureEndpoints = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="OpcUserIdentity"/>.
        /// </summary>
        public OpcUserIdentity UserIdentity
        {
            get { return this.userIdentity; }
            set { this.userIdentity = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the client will verify
        /// the <see cref="OpcCertificate"/> against the hostnames of the
        /// <see cref="OpcServer"/>.
        /// </summary>
        public bool VerifyServersCertificateDomains
        {
            get { return this.verifyServersCertificateDomains; }
            set { this.verifyServersCertificateDomains = value; }
        }

        #endregion

        #region Internals

        /// <summary>
        /// Applies the base settings first, then, for a server target, turns a client user name
        /// identity into a user name ACL entry.
        /// </summary>
        internal override void CopySettingsTo(OpcSecurity other)
        {
            base.CopySettingsTo(other);

            var server = other as OpcServerSecurity;
            if (server != null)
            {
                // Only an OpcClientIdentity carries a user name and password; other identities
                // leave the server ACLs untouched.
                var identity = this.UserIdentity as OpcClientIdentity;
                if (identity != null)
                {
                    // Anonymous access is turned off so the copied user name and password become
                    // the way to sign in.
                    server.AnonymousAcl.IsEnabled = false;

                    server.UserNameAcl.IsEnabled = true;
                    // Adds an entry on every call, so copying to the same server security several
                    // times adds the entry again.
                    server.UserNameAcl.AddEntry(identity.UserName, identity.Password);
                }
            }
        }

        #endregion
    }
}
