/*
 * Defines the library's abstract certificate validator and two bridges to the OPC UA stack's
 * ICertificateValidator. CertificateValidatorContainer wraps a stack validator so it can be used
 * wherever an OpcCertificateValidator is expected. CertificateValidatorAdapter wraps an
 * OpcCertificateValidator so that the stack can call it. Both forward Validate unchanged to the
 * wrapped object, so any exception it throws passes straight through.
 */
using System.Security.Cryptography.X509Certificates;

namespace Opc.DaldaNix
{
    public abstract class OpcCertificateValidator
    {
        public abstract void Validate(X509Certificate2 certificate);

        /// <summary>
        /// Protected, so only derived types such as the two nested bridges can be constructed.
        /// </summary>
        protected OpcCertificateValidator() { }

        /// <summary>
        /// Exposes the wrapped validator through both container interfaces, so typed and untyped
        /// callers get the same object.
        /// </summary>
        internal sealed class CertificateValidatorContainer : OpcCertificateValidator,
            IOpcContainer<Opc.Ua.ICertificateValidator>, IOpcContainer
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private readonly Opc.Ua.ICertificateValidator content;

            public CertificateValidatorContainer(Opc.Ua.ICertificateValidator content)
            {
                ArgumentGuard.Argument(content, nameof(content), exceptional: false);

                this.content = content;
            }

            Opc.Ua.ICertificateValidator IOpcContainer<Opc.Ua.ICertificateValidator>.Content
            {
                get { return this.content; }
            }
            object IOpcContainer.Content
            {
                get { return this.content; }
            }

            public override void Validate(X509Certificate2 certificate)
            {
                this.content.Validate(certificate);
            }
        }

        internal sealed class CertificateValidatorAdapter
            : Opc.Ua.ICertificateValidator
        {
            private readonly OpcCertificateValidator content;

            public CertificateValidatorAdapter(OpcCertificateValidator content)
            {
                ArgumentGuard.Argument(content, nameof(content), exceptional: false);

                this.content = content;
            }

            /// <summary>
            /// Lets code that holds only the stack interface get back the wrapped validator.
            /// </summary>
            public OpcCertificateValidator GetOpcValidator()
            {
                return this.content;
            }

            public void Validate(X509Certificate2 certificate)
            {
                this.GetOpcValidator().Validate(certificate);
            }
        }
    }
}
