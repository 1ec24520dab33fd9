using System.Security.Cryptography.X509Certificates;

using Opc.Ua;

namespace Opc.DaldaNix.Server
{
    public abstract partial class OpcServerBase
    {
        #region Internal Properties

        /// <summary>
        /// Gets the message context of the running server instance, if the instance handed it over.
        /// </summary>
        internal ServiceMessageContext MessageContext { get; private set; }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Takes the message context of the server instance, which encodes and decodes the messages of the server.
        /// </summary>
        internal void AcquireMessageContext(ServiceMessageContext messageContext)
        {
            this.MessageContext = messageContext;
        }

        /// <summary>
        /// Takes the application certificate the server instance uses after an update of its security configuration.
        /// </summary>
        internal void RaiseCertificateChanged(X509Certificate2 certificate)
        {
            if (!ReferenceEquals(this.Certificate, certificate))
                this.Certificate = certificate;
        }

        /// <summary>
        /// Refuses the request once the server is disposed or its licence does not allow it.
        /// </summary>
        internal void DenyIfNecessary()
        {
            DenyIfIsDisposed();
            CheckLicense();
        }

        #endregion
    }
}
