/*
 * Exposes two certificate settings of an application instance's configuration as plain properties.
 * Each access reads or writes the SecurityConfiguration of instance.Configuration directly, and
 * nothing is cached. Getters tolerate a missing configuration or security section and fall back to
 * defaults. Setters create the security section when it is missing, but Configuration itself must
 * already be present. CopySettingsTo moves both settings from one wrapper to another.
 */
namespace Opc.DaldaNix
{
    public class OpcSecurity
    {
        private readonly IOpcApplicationInstance instance;

        internal OpcSecurity(IOpcApplicationInstance instance)
        {
            // The instance is required, because every property below reads its Configuration on
            // each access.
            ArgumentValidator.ValidateArgument(instance, nameof(instance), false);

            this.instance = instance;
        }

        public bool AutoAcceptUntrustedCertificates
        {
            get {
                var configuration = instance.Configuration;

                var security = configuration?.SecurityConfiguration;
                var auto     = security?.AutoAcceptUntrustedCertificates;

                // A missing configuration or security section reads as false.
                return auto ?? false;
            }
            set {
                var configuration = instance.Configuration;

                var securityConfiguration = configuration.SecurityConfiguration;
                // Setting a value creates an empty security section when none exists, so the flag
                // is written into a fresh section.
                if (securityConfiguration == null) {
                    configuration.SecurityConfiguration = securityConfiguration = new Opc.Ua.SecurityConfiguration();
                }

                securityConfiguration.AutoAcceptUntrustedCertificates = value;
            }
        }

        public OpcCertificateValidationRules CertificateValidationRules
        {
            get {
                var configuration = instance.Configuration;

                var security = configuration?.SecurityConfiguration;
                var reject   = security?.RejectSHA1SignedCertificates;

                // Only an explicit true maps to RejectSHA1Signed. False or a missing section both
                // give Default.
                if (reject == true) {
                    return OpcCertificateValidationRules.RejectSHA1Signed;
                }
                
                return OpcCertificateValidationRules.Default;
            }
            set {
                var configuration = instance.Configuration;

                var securityConfiguration = configuration.SecurityConfiguration;
                if (securityConfiguration == null) {
                    configuration.SecurityConfiguration = securityConfiguration = new Opc.Ua.SecurityConfiguration();
                }

                // Only the RejectSHA1Signed flag is tested and any other flags in value are
                // ignored, so a value without that flag stores false.
                securityConfiguration.RejectSHA1SignedCertificates = (value & OpcCertificateValidationRules.RejectSHA1Signed) == OpcCertificateValidationRules.RejectSHA1Signed;
            }
        }

        internal virtual void CopySettingsTo(OpcSecurity instance)
        {
            // A null target is ignored. Both settings go through the target's setters, so the
            // target's security section is created if needed.
            if (instance != null) {
                instance.AutoAcceptUntrustedCertificates = this.AutoAcceptUntrustedCertificates;
                instance.CertificateValidationRules = this.CertificateValidationRules;
            }
        }
    }
}
