using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the OPC application security options.
    /// </summary>
    public class OpcSecurity
    {
        /// <summary>
        /// The application instance whose configuration these properties read and write; every get
        /// and set goes through it.
        /// </summary>
        private readonly IOpcApplicationInstance _owner;

        internal OpcSecurity(IOpcApplicationInstance owner)
        {
            Guard.ThrowIfNullDeep(owner, nameof(owner), false);

            _owner = owner;
        }

        /// <summary>
        /// Indicates whether an OPC client shall automatically accept or
        /// reject untrusted certificates.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if an OPC client shall automatically
        /// accept untrusted certificates; otherwise, <see langword="false" />.
        /// </value>
        public bool AutoAcceptUntrustedCertificates
        {
            // Reading never creates anything: a missing configuration or security section reports
            // false.
            get { return _owner.Configuration?.SecurityConfiguration?.AutoAcceptUntrustedCertificates ?? false; }
            set
            {
                // Writing needs a configuration and creates only the security section on demand; a
                // null configuration throws here.
                if (_owner.Configuration.SecurityConfiguration == null)
                    _owner.Configuration.SecurityConfiguration = new SecurityConfiguration();

                _owner.Configuration.SecurityConfiguration.AutoAcceptUntrustedCertificates = value;
            }
        }

        /// <summary>
        /// When an OPC client receives a certificate, these rules validate the
        /// certificate format, content and rejects the use of certificates
        /// with weak signatures.
        /// </summary>
        /// <value>
        /// Certificate validation rules.
        /// </value>
        public OpcCertificateValidationRules CertificateValidationRules
        {
            get
            {
                // Only the SHA1 rule is stored, so any other combination reads back as Default.
                return (_owner.Configuration?.SecurityConfiguration?.RejectSHA1SignedCertificates == true)
                    ? OpcCertificateValidationRules.RejectSHA1Signed
                    : OpcCertificateValidationRules.Default;
            }
            set
            {
                if (_owner.Configuration.SecurityConfiguration == null)
                    _owner.Configuration.SecurityConfiguration = new SecurityConfiguration();

                // Only the RejectSHA1Signed flag is kept; all other flags in the value are
                // dropped.
                _owner.Configuration.SecurityConfiguration.RejectSHA1SignedCertificates =
                    (value & OpcCertificateValidationRules.RejectSHA1Signed) == OpcCertificateValidationRules.RejectSHA1Signed;
            }
        }

        /// <summary>
        /// Copies through the public setters, so the target's security section is created if it is
        /// missing; a null target is ignored.
        /// </summary>
        internal virtual void CopySettingsTo(OpcSecurity subject)
        {
            if (subject != null)
            {
                subject.AutoAcceptUntrustedCertificates = AutoAcceptUntrustedCertificates;
                subject.CertificateValidationRules = CertificateValidationRules;
            }
        }
    }
}
