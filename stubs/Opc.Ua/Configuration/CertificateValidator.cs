// Stand-in of the OPC UA stack, written from this project's callers: the certificate validator
// (trust lists of the security configuration, validation events) and its event arguments.
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Opc.Ua
{
    /// <summary>Validates a certificate (throws a ServiceResultException when it is not trusted).</summary>
    public partial interface ICertificateValidator
    {
        void Validate(X509Certificate2 certificate);
    }

    public delegate void CertificateValidationEventHandler(CertificateValidator sender, CertificateValidationEventArgs e);

    public delegate void CertificateJudgementEventHandler(CertificateValidator sender, CertificateJudgementEventArgs e);

    /// <summary>A certificate that failed validation; a handler may accept it.</summary>
    public partial class CertificateValidationEventArgs : EventArgs
    {
        public CertificateValidationEventArgs(ServiceResult error, X509Certificate2 certificate)
        {
            Error = error;
            Certificate = certificate;
        }

        public ServiceResult Error { get; }

        public X509Certificate2 Certificate { get; }

        public bool Accept { get; set; }
    }

    /// <summary>A certificate (Second) that a trusted certificate (First) calls into question; a handler may dismiss it.</summary>
    public partial class CertificateJudgementEventArgs : EventArgs
    {
        public CertificateJudgementEventArgs(X509Certificate2 first, X509Certificate2 second, int impeachment, ServiceResult error)
        {
            First = first;
            Second = second;
            Impeachment = impeachment;
            Error = error;
        }

        public X509Certificate2 First { get; }

        public X509Certificate2 Second { get; }

        public int Impeachment { get; }

        public ServiceResult Error { get; }

        public bool Dismiss { get; set; }
    }

    /// <summary>The application certificate or the trust lists were changed.</summary>
    public partial class CertificateUpdateEventArgs : EventArgs
    {
        public CertificateUpdateEventArgs(SecurityConfiguration configuration, ICertificateValidator validator)
        {
            SecurityConfiguration = configuration;
            CertificateValidator = validator;
        }

        public SecurityConfiguration SecurityConfiguration { get; }

        public ICertificateValidator CertificateValidator { get; }
    }

    /// <summary>
    /// Trusts the certificates of the trusted peer list and those issued by a certificate of the
    /// trusted issuer list; asks the CertificateValidation handlers about the others.
    /// </summary>
    public partial class CertificateValidator : ICertificateValidator
    {
        private readonly object syncRoot = new object();
        private SecurityConfiguration configuration;

        public event CertificateValidationEventHandler CertificateValidation;

        public event CertificateJudgementEventHandler CertificateJudgement;

        public bool AutoAcceptUntrustedCertificates { get; set; }

        public bool RejectSHA1SignedCertificates { get; set; }

        public ushort MinimumCertificateKeySize { get; set; }

        public Task Update(ApplicationConfiguration configuration)
        {
            if (configuration == null)
                throw new ArgumentNullException(nameof(configuration));

            return Update(configuration.SecurityConfiguration);
        }

        public Task Update(SecurityConfiguration configuration)
        {
            lock (syncRoot)
            {
                this.configuration = configuration;

                if (configuration != null)
                {
                    AutoAcceptUntrustedCertificates = configuration.AutoAcceptUntrustedCertificates;
                    RejectSHA1SignedCertificates = configuration.RejectSHA1SignedCertificates;
                    MinimumCertificateKeySize = configuration.MinimumCertificateKeySize;
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Trusts the given issuer and peer lists; a rejected certificate goes to the given store.
        /// The other settings of this validator stay as they are.
        /// </summary>
        public Task Update(CertificateTrustList issuerStore, CertificateTrustList trustedStore, CertificateStoreIdentifier rejectedCertificateStore)
        {
            lock (syncRoot)
            {
                configuration = new SecurityConfiguration { TrustedIssuerCertificates = issuerStore, TrustedPeerCertificates = trustedStore, RejectedCertificateStore = rejectedCertificateStore };
            }

            return Task.CompletedTask;
        }

        /// <summary>A validator for secure channels: this validator.</summary>
        public ICertificateValidator GetChannelValidator()
        {
            return this;
        }

        /// <summary>Good when the certificate is trusted; otherwise the reason (no handler is asked).</summary>
        public ServiceResult Evaluate(X509Certificate2 certificate, bool checkHostName)
        {
            // The checkHostName argument is ignored, so no host name is compared with the
            // certificate's domain names. The OPC UA stack does that check when the argument is
            // true.
            if (certificate == null)
                return new ServiceResult(StatusCodes.BadCertificateInvalid);

            SecurityConfiguration security;
            lock (syncRoot)
                security = configuration;

            DateTime now = DateTime.Now;
            if (certificate.NotBefore > now || certificate.NotAfter < now)
                return new ServiceResult(StatusCodes.BadCertificateTimeInvalid);

            if (RejectSHA1SignedCertificates && certificate.SignatureAlgorithm.Value == "1.2.840.113549.1.1.5")
                return new ServiceResult(StatusCodes.BadCertificatePolicyCheckFailed);

            if (MinimumCertificateKeySize > 0 && certificate.PublicKey.Key.KeySize < MinimumCertificateKeySize)
                return new ServiceResult(StatusCodes.BadCertificatePolicyCheckFailed);

            if (security != null)
            {
                if (Contains(security.TrustedPeerCertificates, certificate))
                    return ServiceResult.Good;

                // An issuer is taken as trusted when its subject name matches the certificate's
                // issuer name, with no signature or revocation check. The OPC UA stack builds and
                // verifies the whole chain.
                if (security.TrustedIssuerCertificates != null && !IsSelfSigned(certificate))
                {
                    foreach (var issuer in security.TrustedIssuerCertificates.GetCertificates().GetAwaiter().GetResult())
                    {
                        if (Utils.CompareDistinguishedName(issuer.Subject, certificate.Issuer))
                            return ServiceResult.Good;
                    }
                }
            }

            return new ServiceResult(StatusCodes.BadCertificateUntrusted);
        }

        /// <summary>Throws a ServiceResultException unless the certificate is trusted or accepted.</summary>
        public void Validate(X509Certificate2 certificate)
        {
            var error = Evaluate(certificate, false);

            if (ServiceResult.IsGood(error))
                return;

            var e = new CertificateValidationEventArgs(error, certificate);
            CertificateValidation?.Invoke(this, e);

            if (e.Accept)
                return;

            if (AutoAcceptUntrustedCertificates && error.StatusCode == StatusCodes.BadCertificateUntrusted)
                return;

            SaveRejected(certificate);
            throw new ServiceResultException(error);
        }

        /// <summary>Raises CertificateJudgement; true when a handler dismissed the impeachment.</summary>
        protected bool Judge(X509Certificate2 first, X509Certificate2 second, int impeachment, ServiceResult error)
        {
            var e = new CertificateJudgementEventArgs(first, second, impeachment, error);
            CertificateJudgement?.Invoke(this, e);
            return e.Dismiss;
        }

        private static bool IsSelfSigned(X509Certificate2 certificate)
        {
            return Utils.CompareDistinguishedName(certificate.Subject, certificate.Issuer);
        }

        private static bool Contains(CertificateTrustList list, X509Certificate2 certificate)
        {
            if (list == null)
                return false;

            foreach (var trusted in list.GetCertificates().GetAwaiter().GetResult())
            {
                if (string.Equals(trusted.Thumbprint, certificate.Thumbprint, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        private void SaveRejected(X509Certificate2 certificate)
        {
            var store = configuration?.RejectedCertificateStore;

            if (store == null || string.IsNullOrEmpty(store.StorePath) || certificate == null)
                return;

            try
            {
                using (var rejected = store.OpenStore())
                {
                    rejected.Delete(certificate.Thumbprint).GetAwaiter().GetResult();
                    rejected.Add(new X509Certificate2(certificate.RawData)).GetAwaiter().GetResult();
                }
            }
            catch (Exception e)
            {
                Utils.Trace(e, "Could not save the rejected certificate.");
            }
        }
    }
}
