/*
 * Event data for replacing a certificate that failed validation. It carries the original
 * certificate, the validation result as the reason and an auto-create flag, all read-only. A
 * handler may assign a different AlternativeCertificate.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Opc.DaldaNix
{
    public class OpcCertificateRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// The only mutable state; every other field is fixed at construction.
        /// </summary>
        X509Certificate2 alternativeCertificate;
        private readonly Boolean autoCreateCertificate;
        private readonly X509Certificate2 originalCertificate;
        private readonly OpcCertificateValidationResult reason;

        public OpcCertificateRequestedEventArgs(X509Certificate2 originalCertificate, OpcCertificateValidationResult reason, Boolean autoCreateCertificate)
        {
            this.originalCertificate = originalCertificate;
            // Seeded with the original, so if no handler changes it, reading
            // AlternativeCertificate returns the original certificate.
            this.AlternativeCertificate = originalCertificate;
            this.reason = reason;
            this.autoCreateCertificate = autoCreateCertificate;
        }

        public X509Certificate2 AlternativeCertificate
        {
            get { return this.alternativeCertificate; }
            set { this.alternativeCertificate = value; }
        }

        public Boolean AutoCreateCertificate
        {
            get { return this.autoCreateCertificate; }
        }

        public X509Certificate2 OriginalCertificate
        {
            get { return this.originalCertificate; }
        }

        public OpcCertificateValidationResult Reason
        {
            get { return this.reason; }
        }
    }
}
