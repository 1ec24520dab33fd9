/*
 * Holds the settings that OpcSessionInstance.Create reads when it opens a session: the endpoint,
 * locales, session name, timeout, user identity and the domain-check flag.
 */
using Opc.Ua;
using X509CertificateStore = System.Security.Cryptography.X509Certificates.X509Store;

namespace Opc.DaldaNix.Client
{
    internal class OpcSessionConfiguration
    {
        private ConfiguredEndpoint endpoint;
        private OpcLocaleCollection locales;
        private string sessionName;
        /// <summary>
        /// Create casts this to uint for Session.Open, so a negative value wraps to a large
        /// unsigned timeout.
        /// </summary>
        private int sessionTimeout;
        private bool verifyServersCertificateDomains;
        private IUserIdentity userIdentity;

        /// <summary>
        /// The endpoint is fixed here and has no setter. Locales start as an empty collection that
        /// callers fill through the Locales property.
        /// </summary>
        public OpcSessionConfiguration(ConfiguredEndpoint endpoint)
        {
            Assert.NotNull(endpoint, nameof(endpoint), false);

            this.endpoint = endpoint;
            this.locales = new OpcLocaleCollection();
        }

        public ConfiguredEndpoint Endpoint => endpoint;

        public OpcLocaleCollection Locales => locales;

        public string SessionName
        {
            get => sessionName;
            set => sessionName = value;
        }

        public int SessionTimeout
        {
            get => sessionTimeout;
            set => sessionTimeout = value;
        }

        public IUserIdentity UserIdentity
        {
            get => userIdentity;
            set => userIdentity = value;
        }

        public bool VerifyServersCertificateDomains
        {
            get => verifyServersCertificateDomains;
            set => verifyServersCertificateDomains = value;
        }
    }
}
