using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Opc.Ua;

namespace Opc.DaldaNix.Server
{
	/// <summary>
	/// Represents access control list (ACL) that exposes the
	/// UserTokenPolicy.CertificatePolicy.
	/// </summary>
    public class OpcCertificateAcl : OpcAccessControlList
    {
        /// <summary>
        /// When null, Authenticate skips validation and relies only on matching a configured entry.
        /// </summary>
        private OpcCertificateValidator _certificateValidator;

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcCertificateAcl"/> class.
		/// </summary>
        /// <param name="owner">
        /// The <see cref="OpcServerBase"/> object that owns the access control list.
        /// </param>
        public OpcCertificateAcl(OpcServerBase owner)
            : base(owner, OpcAccessControlMode.Whitelist, OpcAccessControlMode.Whitelist) { }

        /// <summary>
        /// Gets or sets the <see cref="OpcCertificateValidator"/> object used to validate the certificates.
        /// </summary>
        /// <value>
        /// The <see cref="OpcCertificateValidator"/> object used to validate the certificates.
        /// </value>
        public OpcCertificateValidator CertificateValidator
        {
            get => _certificateValidator;
            set => _certificateValidator = value;
        }

        /// <summary>
        /// Gets the user token type that this authenticator handles.
        /// </summary>
        internal override int GetUserTokenTypeValue()
        {
            // The base IsConfigured casts this to UserTokenType.Certificate, the same type
            // ConfigureCore looks for.
            return 2;
        }
        
        /// <summary>
        /// Adds an <see cref="OpcAccessControlEntry"/> to the collection of authorization entries.
        /// </summary>
        /// <param name="certificate">
        /// The <see cref="X509Certificate2"/> object that is the username of the
        /// <see cref="OpcAccessControlEntry"/> object.
        /// </param>
        /// <returns>
        /// The <see cref="OpcAccessControlEntry"/> object that has been added.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="certificate"/> is <see langword="null"/>.
        /// </exception>
        public OpcAccessControlEntry AddEntry(X509Certificate2 certificate)
        {
            ArgumentValidator.NotNull(certificate, nameof(certificate), false);
            // A new principal is built around the certificate. AddEntry returns an existing entry
            // instead when the identity token matches one.
            return AddEntry(new OpcPrincipal(new OpcCertificateIdentity(certificate)));
        }

        /// <summary>
        /// Adds an <see cref="OpcAccessControlEntry"/> to the collection of authorization entries.
        /// </summary>
        /// <param name="certificate">
        /// The <see cref="X509Certificate2"/> object that is the username of the
        /// <see cref="OpcAccessControlEntry"/> object.
        /// </param>
        /// <param name="operationAccessMode">
        /// The <see cref="OpcAccessControlMode"/> value that indicates how to handle the configured operation
        /// authorizations.
        /// </param>
        /// <returns>
        /// The <see cref="OpcAccessControlEntry"/> object that has been added.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="certificate"/> is <see langword="null"/>.
        /// </exception>
        public OpcAccessControlEntry AddEntry(X509Certificate2 certificate, OpcAccessControlMode operationAccessMode)
        {
            ArgumentValidator.NotNull(certificate, nameof(certificate), false);
            return AddEntry(new OpcPrincipal(new OpcCertificateIdentity(certificate)), operationAccessMode);
        }

        /// <summary>
        /// Adds an <see cref="OpcAccessControlEntry"/> to the collection of authorization entries.
        /// </summary>
        /// <param name="certificate">
        /// The <see cref="X509Certificate2"/> object that is the username of the
        /// <see cref="OpcAccessControlEntry"/> object.
        /// </param>
        /// <param name="operationAccessMode">
        /// The <see cref="OpcAccessControlMode"/> value that indicates how to handle the configured operation
        /// authorizations.
        /// </param>
        /// <param name="endpointAccessMode">
        /// The <see cref="OpcAccessControlMode"/> value that indicates how to handle the configured endpoint
        /// authorizations.
        /// </param>
        /// <returns>
        /// The <see cref="OpcAccessControlEntry"/> object that has been added.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="certificate"/> is <see langword="null"/>.
        /// </exception>
        public OpcAccessControlEntry AddEntry(
            X509Certificate2 certificate, OpcAccessControlMode operationAccessMode, OpcAccessControlMode endpointAccessMode)
        {
            ArgumentValidator.NotNull(certificate, nameof(certificate), false);
            return AddEntry(new OpcPrincipal(new OpcCertificateIdentity(certificate)), operationAccessMode, endpointAccessMode);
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
            if (identityToken is X509IdentityToken userToken)
            {
                OpcIdentity identity = null;
                if (userToken.Certificate == null)
                {
                    // The decoded certificate is stored back on the token, so later code sees it.
                    userToken.Certificate = OpcCertificateManager.GetCertificateFromRawData(userToken.CertificateData);
                }

                // A failure in validation or in the entry lookup is reported as
                // BadIdentityTokenRejected, with the original exception kept in the service
                // result.
                try
                {
                    var certificateValidator = CertificateValidator;
                    if (certificateValidator != null)
                    {
                        certificateValidator.Validate(userToken.Certificate);
                    }

                    // Check that the user identity has been explicitly accepted
                    identity = GetCertificateIdentity(userToken);
                }
                catch (Exception e)
                {
                    var errorMessage = new TranslationInfo("InvalidCertificate", "en-US", "'{0}' is an invalid user certificate.", userToken.Certificate.Subject);
                    throw new OpcException(Owner.SystemContext, new ServiceResultException(new ServiceResult(e, StatusCodes.BadIdentityTokenRejected, "InvalidCertificate", Namespaces.OpcUa, new LocalizedText(errorMessage))));
                }

                // A certificate that passes validation but matches no entry yields null rather
                // than an error.
                if (identity != null)
                {
                    Utils.Trace("X509 Token Accepted. {0}", identity.DisplayName);
                    // The principal wraps the configured entry's identity, so token lookups
                    // compare against that entry's identity.
                    return new OpcPrincipal(identity);
                }
            }
            return null;
        }

		/// <summary>
		/// Configures the certificate validator of the access control list from the configured
		/// certificate user token policies.
		/// </summary>
		protected override void ConfigureCore()
        {
            var configurationContext = Owner.Configuration;
            var serverConfiguration = configurationContext.ServerConfiguration;
            
            if (serverConfiguration == null)
            {
                return;
            }

            var userTokenPolicies = serverConfiguration.UserTokenPolicies;
            // A validator that is already assigned is kept; configuration never replaces it.
            if (userTokenPolicies == null || CertificateValidator != null)
            {
                return;
            }

            // Each certificate policy with a trust list assigns the validator, so with several
            // such policies the last one wins.
            foreach (var userTokenPolicy in userTokenPolicies)
            {
                if (userTokenPolicy.TokenType == UserTokenType.Certificate)
                {
                    ConfigureCertificateValidator(configurationContext, userTokenPolicy);
                }
            }
        }

        /// <summary>
		/// Returns the entry that is associated with the specified certificate.
		/// </summary>
		private OpcCertificateIdentity GetCertificateIdentity(X509IdentityToken userToken)
		{
			// The first entry whose certificate identity matches wins. Entries with other identity
			// types are skipped.
			foreach (var entry in Entries)
			{
				var identity = entry.Principal.Identity as OpcCertificateIdentity;
				if (identity != null && identity.Matches(userToken.Certificate)) {
					return identity;
				}
			}
			return null;
		}

        /// <summary>
        /// Configurates the <see cref="CertificateValidator"/> property.
        /// </summary>
        private void ConfigureCertificateValidator(OpcApplicationConfiguration configuration, UserTokenPolicy policy)
        {
            // The trust list is read from a configuration extension whose element name is the
            // policy id in the OPC UA namespace.
            var trustListName = new XmlQualifiedName(policy.PolicyId, Namespaces.OpcUa);
            var trustList = configuration.ParseExtension<CertificateTrustList>(trustListName);

            // Without that extension, no validator is assigned for this policy and an error is
            // traced.
            if (trustList == null)
            {
                Utils.Trace(Utils.TraceMasks.Error, "No certificate validator has been assigned to policy '{0}'.", policy.PolicyId);
                return;
            }
            
            var defaultValidator = new Opc.Ua.CertificateValidator();
            defaultValidator.Update(trustList, trustList, null);
            var trustListValidator = defaultValidator.GetChannelValidator();

            CertificateValidator = new OpcCertificateValidator.CertificateValidatorContainer(trustListValidator);
        }
    }
}
