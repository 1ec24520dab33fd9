/*
 * Carries one failed certificate validation to event handlers: the certificate, its classified
 * result and the detailed result, all fixed at construction, plus a writable Accept flag.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Opc.DaldaNix
{
    public class OpcCertificateValidationFailedEventArgs : EventArgs
    {
        /// <summary>
        /// False until a handler sets it.
        /// </summary>
        private bool accept;

        private readonly X509Certificate2 certificate;
        private readonly OpcCertificateValidationResult result;
        private readonly OpcResult resultInfo;

        public OpcCertificateValidationFailedEventArgs(X509Certificate2 certificate, OpcCertificateValidationResult result, OpcResult resultInfo)
        {
            ArgumentGuard.Argument(certificate, nameof(certificate), exceptional: false);
            ArgumentGuard.Argument(resultInfo, nameof(resultInfo), exceptional: false);

            this.certificate = certificate;
            this.result      = result;
            this.resultInfo  = resultInfo;
        }

        public bool Accept
        {
            get { return this.accept; }
            set { this.accept = value; }
        }
        public X509Certificate2 Certificate
        {
            get { return this.certificate; }
        }
        public OpcCertificateValidationResult Result
        {
            get { return this.result; }
        }
        public OpcResult ResultInfo
        {
            get { return this.resultInfo; }
        }

        /// <summary>
        /// Prefers the text of the detailed result and falls back to the enum name when that result
        /// is null.
        /// </summary>
        public override string ToString()
        {
            var resultInfo = this.ResultInfo;
            return resultInfo == null ? this.Result.ToString() : resultInfo.ToString();
        }
    }
}
