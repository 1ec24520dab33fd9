using System;

using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Builds the configuration of a session of a client (the same as <see cref="OpcSessionConfiguration"/>,
    /// with the setters its callers call).
    /// </summary>
    internal sealed class ConfiguredSessionBuilder : OpcSessionConfiguration
    {
        public ConfiguredSessionBuilder(ConfiguredEndpoint endpoint)
            : base(endpoint)
        {
        }

        /// <summary>
        /// Sets the timeout of the session in milliseconds.
        /// </summary>
        public void a(int sessionTimeout) => this.SessionTimeout = sessionTimeout;

        /// <summary>
        /// Sets whether the domains of the certificate of the server are verified.
        /// </summary>
        public void a(bool verifyServersCertificateDomains) => this.VerifyServersCertificateDomains = verifyServersCertificateDomains;

        /// <summary>
        /// Sets the identity of the user of the session.
        /// </summary>
        public void a(IUserIdentity userIdentity) => this.UserIdentity = userIdentity;

        /// <summary>
        /// Sets the name of the session.
        /// </summary>
        public void a(string sessionName) => this.SessionName = sessionName;

        /// <summary>
        /// Gets the preferred locales of the session.
        /// </summary>
        public OpcLocaleCollection ezc() => this.Locales;
    }

    /// <summary>
    /// Creates the sessions of clients (see <see cref="OpcSessionInstance.Create"/>).
    /// </summary>
    internal static class SessionFactory
    {
        public static OpcSessionInstance a(OpcClient client, OpcSessionConfiguration configuration)
            => OpcSessionInstance.Create(client, configuration);
    }

    /// <summary>
    /// Keeps the endpoints whose URL has the scheme of the address of the server.
    /// </summary>
    internal sealed class EndpointSchemeFilter
    {
        /// <summary>
        /// Gets or sets the address of the server.
        /// </summary>
        public Uri ServerUri { get; set; }

        /// <summary>
        /// Gets a value indicating whether the URL of the endpoint specified has the scheme of <see cref="ServerUri"/>.
        /// </summary>
        public bool MatchesScheme(OpcEndpointDescription endpoint)
        {
            var url = endpoint?.Url;
            return url != null && this.ServerUri != null
                && string.Equals(url.Scheme, this.ServerUri.Scheme, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Provides the keys endpoints are sorted by.
    /// </summary>
    internal sealed class DelegateCache
    {
        public static DelegateCache Instance { get; } = new DelegateCache();

        /// <summary>
        /// Gets the security level of the policy of the endpoint specified.
        /// </summary>
        public int GetSecurityLevel(OpcEndpointDescription endpoint) => endpoint?.Policy?.Level ?? 0;
    }
}
