using System;
using System.Security.Cryptography.X509Certificates;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides data for the <see cref="IOpcClient.ConnectionFailed"/>, <see cref="IOpcServer.ConnectionFailed"/> and
    /// <see cref="IOpcServer.ConnectionRequested"/> events.
    /// </summary>
    public class OpcCertificateValidationFailedEventArgs : EventArgs
    {
        /// <summary>
        /// False by default. A handler sets it to true to accept the certificate despite the failed
        /// validation.
        /// </summary>
        private bool accept;
        private readonly X509Certificate2 certificate;
        private readonly OpcCertificateValidationResult result;
        private readonly OpcResult resultInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCertificateValidationFailedEventArgs"/> class
        /// </summary>
        /// <param name="certificate">
        /// The certificate, whose validation was failed.
        /// </param>
        /// <param name="result">
        /// The result, which indicates why the certificate validation has failed.
        /// </param>
        /// <param name="resultInfo">
        /// The status code and additional information, which indicate why the certificate validation has failed.
        /// </param>
        public OpcCertificateValidationFailedEventArgs(X509Certificate2 certificate, OpcCertificateValidationResult result, OpcResult resultInfo)
        {
            // The certificate and the result info must not be null. The result value itself is not
            // checked.
            Guard.ThrowIfNullDeep(certificate, nameof(certificate), false);
            Guard.ThrowIfNullDeep(resultInfo, nameof(resultInfo), false);

            this.certificate = certificate;
            this.result = result;
            this.resultInfo = resultInfo;
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the certificate has to be accepted anyway.
        /// </summary>
        /// <value>
        /// <c>true</c> to accept the certificate; otherwise, <c>false</c> to follow the result.
        /// <c>false</c> by default.
        /// </value>
        public bool Accept
        {
            get => accept;
            set => accept = value;
        }
        
        /// <summary>
        /// Gets the certificate, whose validation was failed.
        /// </summary>
        public X509Certificate2 Certificate
        {
            get => certificate;
        }
        
        /// <summary>
        /// Gets the result, which indicates why the certificate validation has failed
        /// </summary>
        public OpcCertificateValidationResult Result
        {
            get => result;
        }
        
        /// <summary>
        /// Gets the status code and additional information, which indicate why the certificate validation has failed.
        /// </summary>
        public OpcResult ResultInfo
        {
            get => resultInfo;
        }

        /// <summary>
        /// Prefers the detailed result info and falls back to the bare result name.
        /// </summary>
        public override string ToString()
        {
            OpcResult resultInfo = ResultInfo;
            if (resultInfo == null)
            {
                return Result.ToString();
            }
            
            return resultInfo.ToString();
        }
    }
}
