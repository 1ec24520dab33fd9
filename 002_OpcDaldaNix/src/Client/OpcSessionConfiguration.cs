/*
 * Holds the settings for opening one session. The endpoint is fixed at construction, the locale
 * collection starts empty, and the name, timeout, user identity and domain-check flag are
 * settable. OpcSessionInstance.Create reads them when it opens the session.
 */
using System;

using Opc.Ua;
using Opc.Ua.Client;

namespace Opc.DaldaNix.Client
{
    internal class OpcSessionConfiguration
    {
        #region Private Fields

        private readonly ConfiguredEndpoint endpoint;

        private readonly OpcLocaleCollection locales;

        private String sessionName;

        private Int32 sessionTimeout;

        private Boolean verifyServersCertificateDomains;

        private IUserIdentity userIdentity;

        #endregion

        #region Public Constructors

        public OpcSessionConfiguration(ConfiguredEndpoint endpoint)
        {
            Contract.Requires(
                endpoint != null,
                nameof(endpoint));

            this.endpoint = endpoint;
            locales = new OpcLocaleCollection();
        }

        #endregion

        #region Public Properties

        public ConfiguredEndpoint Endpoint => endpoint;

        public OpcLocaleCollection Locales => locales;

        public String SessionName
        {
            get => sessionName;
            set => sessionName = value;
        }

        /// <summary>
        /// Passed to Session.Open cast to UInt32.
        /// </summary>
        public Int32 SessionTimeout
        {
            get => sessionTimeout;
            set => sessionTimeout = value;
        }

        public IUserIdentity UserIdentity
        {
            get => userIdentity;
            set => userIdentity = value;
        }

        /// <summary>
        /// Read by ValidateServerCertificate for the host-name check, while Create passes
        /// client.Security.VerifyServersCertificateDomains to Open instead.
        /// </summary>
        public Boolean VerifyServersCertificateDomains
        {
            get => verifyServersCertificateDomains;
            set => verifyServersCertificateDomains = value;
        }

        #endregion
    }
}
