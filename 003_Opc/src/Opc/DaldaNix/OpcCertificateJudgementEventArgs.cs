/*
 * Event data for a certificate impeachment. It carries the trusted certificate, the impeached
 * certificate, the kind of impeachment and an OpcResult with details. A handler answers through
 * the only writable property, Dismiss. ToString prefers the result's text and uses the impeachment
 * value otherwise.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Opc.DaldaNix
{
    public class OpcCertificateJudgementEventArgs : EventArgs
    {
        /// <summary>
        /// Starts false, so the impeachment stands unless a handler sets Dismiss to true.
        /// </summary>
        private bool dismiss;
        private readonly OpcCertificateImpeachment impeachment;
        private readonly OpcResult impeachmentInfo;
        private readonly X509Certificate2 impeachedCertificate;
        private readonly X509Certificate2 trustedCertificate;

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcCertificateJudgementEventArgs" /> class.
        /// </summary>
        public OpcCertificateJudgementEventArgs(X509Certificate2 trustedCertificate, X509Certificate2 impeachedCertificate, OpcCertificateImpeachment impeachment, OpcResult impeachmentInfo)
        {
            // Only the result details are guarded; either certificate argument may be null and is
            // stored as given.
            Guard.ThrowIfNullDeep(impeachmentInfo, "impeachmentInfo", false);

            this.trustedCertificate = trustedCertificate;
            this.impeachedCertificate = impeachedCertificate;
            this.impeachment = impeachment;
            this.impeachmentInfo = impeachmentInfo;
        }

        /// <summary>
        ///   Gets or sets a value that indicates whether the impeachment of the certificate is to be dismissed.
        /// </summary>
        public bool Dismiss
        {
            get { return this.dismiss; }
            set { this.dismiss = value; }
        }

        public OpcCertificateImpeachment Impeachment
        {
            get { return this.impeachment; }
        }

        public OpcResult ImpeachmentInfo
        {
            get { return this.impeachmentInfo; }
        }

        public X509Certificate2 ImpeachedCertificate
        {
            get { return this.impeachedCertificate; }
        }

        public X509Certificate2 TrustedCertificate
        {
            get { return this.trustedCertificate; }
        }

        /// <summary>
        /// Returns ImpeachmentInfo's text when it is present; otherwise it returns the enum name of
        /// Impeachment.
        /// </summary>
        public override string ToString()
        {
            var ci = this.ImpeachmentInfo;
            return ci == null ? this.Impeachment.ToString() : ci.ToString();
        }
    }
}
