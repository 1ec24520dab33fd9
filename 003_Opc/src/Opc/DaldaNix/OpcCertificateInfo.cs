/*
 * Wraps an OPC UA certificate identifier together with the store it belongs to, and exposes its
 * certificate and an application URI read from that certificate. The constructor rejects a null
 * store or identifier, then tries to parse the certificate's application URI as an absolute URI.
 * If parsing fails, ApplicationUri stays null instead of throwing. ToString delegates to the
 * wrapped identifier.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;

namespace Opc.DaldaNix
{
    public class OpcCertificateInfo : IOpcContainer<Opc.Ua.CertificateIdentifier>, IOpcContainer
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Opc.Ua.CertificateIdentifier _content;

        private readonly Uri _applicationUri;

        internal OpcCertificateInfo(OpcCertificateStoreInfo store, Opc.Ua.CertificateIdentifier content)
        {
            Guard.ThrowIfNullDeep(store, "store", false);
            Guard.ThrowIfNullDeep(content, "content", false);

            this.Store = store;
            this._content = content;

            // TryCreate fails on a null, empty or relative string, and in that case
            // _applicationUri keeps its default null.
            if (Uri.TryCreate(Opc.Ua.Utils.GetApplicationUriFromCertificate(this._content.Certificate), UriKind.Absolute, out var applicationUri))
                this._applicationUri = applicationUri;
        }

        public Uri ApplicationUri => this._applicationUri;

        public X509Certificate2 Certificate => this._content.Certificate;

        /// <summary>
        /// The explicit interface members hand out the raw identifier only to code that casts to
        /// IOpcContainer, which keeps it off the public surface.
        /// </summary>
        Opc.Ua.CertificateIdentifier IOpcContainer<Opc.Ua.CertificateIdentifier>.Content => this._content;

        object IOpcContainer.Content => this._content;

        public OpcCertificateStoreInfo Store { get; }

        public override string ToString()
        {
            return this._content.ToString();
        }
    }
}
