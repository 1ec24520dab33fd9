using System;
using System.Security.Cryptography.X509Certificates;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the event data for a judgement made by a <see cref="OpcCertificateValidator"/> instance.
    /// </summary>
    public class OpcCertificateJudgementEventArgs : EventArgs
    {
        private bool dismiss;
        private readonly OpcCertificateImpeachment impeachment;
        private readonly OpcResult impeachmentInfo;
        private readonly X509Certificate2 impeachedCertificate;
        private readonly X509Certificate2 trustedCertificate;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCertificateJudgementEventArgs"/> class.
        /// </summary>
        public OpcCertificateJudgementEventArgs(X509Certificate2 trustedCertificate, X509Certificate2 impeachedCertificate, OpcCertificateImpeachment impeachment, OpcResult impeachmentInfo)
        {
            // Only the result is required; either certificate may be null.
            ArgumentGuard.NotNull(impeachmentInfo, ResourceStringCache.Lookup(414792218), false);

            this.trustedCertificate = trustedCertificate;
            this.impeachedCertificate = impeachedCertificate;
            this.impeachment = impeachment;
            this.impeachmentInfo = impeachmentInfo;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the judgement be dismissed.
        /// </summary>
        /// <para>
        /// A value of <see langword="true"/> to dismiss the judgement; otherwise,
        /// <see langword="false"/> to not.
        /// </para>
        /// <value>
        /// The default is <see langword="false"/>.
        /// </value>
        public bool Dismiss
        {
            get => this.dismiss;
            set => this.dismiss = value;
        }

        /// <summary>
        /// Gets the <see cref="OpcCertificateImpeachment"/> value indicating
        /// the reason for a judgement on the impeached certificate.
        /// </summary>
        /// <value>
        /// An <see cref="OpcCertificateImpeachment"/> value.
        /// </value>
        public OpcCertificateImpeachment Impeachment => this.impeachment;

        /// <summary>
        /// Gets the <see cref="OpcResult"/> that represents the cause of the status result.
        /// </summary>
        /// <value>
        /// An <see cref="OpcResult"/> instance indicating the validation result.
        /// </value>
        public OpcResult ImpeachmentInfo => this.impeachmentInfo;

        /// <summary>
        /// Gets the <see cref="X509Certificate2"/> value indicating the certificate being impeached.
        /// </summary>
        /// <value>
        /// A <see cref="X509Certificate2"/> instance.
        /// </value>
        public X509Certificate2 ImpeachedCertificate => this.impeachedCertificate;

        /// <summary>
        /// Gets the <see cref="X509Certificate2"/> value indicating the certificate being trusted.
        /// </summary>
        /// <value>
        /// A <see cref="X509Certificate2"/> instance.
        /// </value>
        public X509Certificate2 TrustedCertificate => this.trustedCertificate;

        /// <summary>
        /// Gets a text representation of this instance.
        /// </summary>
        /// <returns>
        /// A string representation of this instance.
        /// </returns>
        public override string ToString()
        {
            // The result is preferred for text; falling back to the impeachment covers a null
            // result.
            return (ImpeachmentInfo == null) ? Impeachment.ToString() : ImpeachmentInfo.ToString();
        }
    }
}
