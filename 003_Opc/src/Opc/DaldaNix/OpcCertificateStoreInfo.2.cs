using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the information for a certificate store.
    /// </summary>
    public class OpcCertificateStoreInfo : IOpcContainer<CertificateIdentifier>, IOpcContainer, IOpcContainer<CertificateStoreIdentifier>, IEnumerable<OpcCertificateInfo>, IEnumerable
    {
        /// <summary>
        /// Exactly one of content and storeContent is in use: content for Application stores,
        /// storeContent for every other type, and every accessor branches on type to pick it.
        /// </summary>
        private CertificateIdentifier content;
        private OpcCertificateStorePathType pathType;
        private CertificateStoreIdentifier storeContent;
        private OpcCertificateStoreType type;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCertificateStoreInfo"/> class.
        /// </summary>
        /// <param name="path">the path of the certificate store.</param>
        /// <param name="type">The type of the certificate store.</param>
        public OpcCertificateStoreInfo(string path, OpcCertificateStoreType type)
        {
            OpcValidate.Begin()
                .Argument(nameof(path), path).NotNull()
                .End();

            this.type = type;
            // The path type is worked out from the path text itself, before the store type is set
            // from it.
            pathType = DeterminePathType(path);

            if (this.type == OpcCertificateStoreType.Application)
            {
                content = new CertificateIdentifier();
                content.StorePath = path;

                // DeterminePathType returns only Directory or System, so one of these two branches
                // always sets StoreType.
                if (pathType == OpcCertificateStorePathType.Directory)
                {
                    content.StoreType = CertificateStoreType.Directory;
                }
                else if (pathType == OpcCertificateStorePathType.System)
                {
                    content.StoreType = CertificateStoreType.X509Store;
                }
            }
            else
            {
                storeContent = new CertificateStoreIdentifier();
                storeContent.StorePath = path;

                if (pathType == OpcCertificateStorePathType.Directory)
                {
                    storeContent.StoreType = CertificateStoreType.Directory;
                }
                else if (pathType == OpcCertificateStorePathType.System)
                {
                    storeContent.StoreType = CertificateStoreType.X509Store;
                }
            }
        }
        /// <summary>
        /// A CertificateIdentifier always describes an Application store, so the type is fixed
        /// here.
        /// </summary>
        internal OpcCertificateStoreInfo(CertificateIdentifier content)
        {
            OpcValidate.Begin()
                .Argument(nameof(content), content).NotNull()
                .End();

            this.content = content;
            this.type = OpcCertificateStoreType.Application;
            this.pathType = DeterminePathType(this.content.StorePath);
        }
        internal OpcCertificateStoreInfo(CertificateStoreIdentifier content, OpcCertificateStoreType type)
        {
            OpcValidate.Begin()
                .Argument(nameof(content), content).NotNull()
                .End();

            this.storeContent = content;
            this.type = type;
            pathType = DeterminePathType(this.storeContent.StorePath);
        }

        /// <summary>
        /// Returns null when this instance wraps a CertificateStoreIdentifier.
        /// </summary>
        CertificateIdentifier IOpcContainer<CertificateIdentifier>.Content
        {
            get
            {
                return this.content;
            }
        }
        /// <summary>
        /// Returns null when this instance wraps a CertificateIdentifier for an Application store.
        /// </summary>
        CertificateStoreIdentifier IOpcContainer<CertificateStoreIdentifier>.Content
        {
            get
            {
                return this.storeContent;
            }
        }
        object IOpcContainer.Content
        {
            get
            {
                if (this.type == OpcCertificateStoreType.Application)
                {
                    return this.content;
                }

                return this.storeContent;
            }
        }
        /// <summary>
        /// Gets the path of the certificate store.
        /// </summary>
        public string Path
        {
            get
            {
                if (this.type == OpcCertificateStoreType.Application)
                {
                    return this.content.StorePath;
                }

                return this.storeContent.StorePath;
            }
            set
            {
                if (this.type == OpcCertificateStoreType.Application)
                {
                    this.content.StorePath = value;
                }
                else
                {
                    this.storeContent.StorePath = value;
                }
            }
        }
        /// <summary>
        /// Gets the path type of the certificate store.
        /// </summary>
        public OpcCertificateStorePathType PathType
        {
            get
            {
                return this.pathType;
            }
            // Values other than Directory and System are ignored and leave both the path type and
            // the store type unchanged.
            set
            {
                String storeType = null;
                if (value == OpcCertificateStorePathType.Directory)
                {
                    storeType = CertificateStoreType.Directory;
                }
                else if (value == OpcCertificateStorePathType.System)
                {
                    storeType = CertificateStoreType.X509Store;
                }

                if (storeType != null)
                {
                    if (this.type == OpcCertificateStoreType.Application)
                    {
                        this.content.StoreType = storeType;
                    }
                    else
                    {
                        this.storeContent.StoreType = storeType;
                    }

                    this.pathType = value;
                }
            }
        }
        /// <summary>
        /// Gets the type of the certificate store.
        /// </summary>
        public OpcCertificateStoreType Type
        {
            get
            {
                return this.type;
            }
        }
        private CertificateValidationOptions ValidationOptions
        {
            get
            {
                if (this.type == OpcCertificateStoreType.Application)
                {
                    return this.content.ValidationOptions;
                }

                return this.storeContent.ValidationOptions;
            }
        }

        /// <summary>
        /// Any store type that is not recognised falls back to Directory.
        /// </summary>
        private static OpcCertificateStorePathType DeterminePathType(String path)
        {
            var storeType = CertificateStoreIdentifier.DetermineStoreType(path);

            if (String.Equals(storeType, CertificateStoreType.Directory, StringComparison.OrdinalIgnoreCase))
            {
                return OpcCertificateStorePathType.Directory;
            }
            if (String.Equals(storeType, CertificateStoreType.X509Store, StringComparison.OrdinalIgnoreCase))
            {
                return OpcCertificateStorePathType.System;
            }

            return OpcCertificateStorePathType.Directory;
        }
        /// <summary>
        /// Adds the specified certificate to the certificate store.
        /// </summary>
        /// <param name="certificate">A certificate to add to the certificate store.</param>
        public void Add(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
        {
            OpcValidate.Begin()
                .Argument(nameof(certificate), certificate).NotNull()
                .End();

            using (var store = this.OpenStore())
            {
                // Blocks on the async store call, so this method runs synchronously.
                store.Add(certificate, null).GetAwaiter().GetResult();
            }
        }
        /// <summary>
        /// Removes all certificates from the certificate store.
        /// </summary>
        public void Clear()
        {
            // Certificates are deleted one by one by thumbprint, each call blocking until it
            // finishes.
            using (var store = this.OpenStore())
            {
                foreach (var certificate in store.Enumerate().GetAwaiter().GetResult())
                {
                    store.Delete(certificate.Thumbprint).GetAwaiter().GetResult();
                }
            }

            // A trust list also keeps certificates in memory, so those are cleared as well as the
            // store contents.
            if (this.storeContent is CertificateTrustList list)
            {
                list.TrustedCertificates.Clear();
            }
        }
        /// <summary>
        /// Determines whether the certificate store contains the specified certificate.
        /// </summary>
        /// <param name="certificate">A certificate to find in the certificate store.</param>
        /// <returns>
        /// <c>true</c> if the <paramref name="certificate"/> is found in the certificate store;
        /// otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
        {
            OpcValidate.Begin()
                .Argument(nameof(certificate), certificate).NotNull()
                .End();

            return this.Contains(certificate.Thumbprint);
        }
        /// <summary>
        /// Determines whether the certificate store contains the specified certificate.
        /// </summary>
        /// <param name="thumbprint">A certificate thumbprint to find in the certificate store.</param>
        /// <returns>
        /// <c>true</c> if the <paramref name="thumbprint"/> is found in the certificate store;
        /// otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(String thumbprint)
        {
            OpcValidate.Begin()
                .Argument(nameof(thumbprint), thumbprint).NotNullOrEmpty()
                .End();

            using (var store = this.OpenStore())
            {
                var certificates = store.FindByThumbprint(thumbprint).GetAwaiter().GetResult();
                // A null result and an empty result both count as not found.
                return certificates != null && certificates.Count != 0;
            }
        }
        /// <summary>
        /// Gets a certificate with the given thumbprint identifier from the certificate store.
        /// </summary>
        /// <param name="thumbprint">A thumbprint of the certificate to get from the certificate store.</param>
        /// <returns>
        /// A <see cref="OpcCertificateInfo"/> instance that represents the certificate information
        /// with the given thumbprint; otherwise, <c>null</c> if the certificate is not in the
        /// certificate store.
        /// </returns>
        public OpcCertificateInfo GetCertificate(String thumbprint)
        {
            OpcValidate.Begin()
                .Argument(nameof(thumbprint), thumbprint).NotNullOrEmpty()
                .End();

            var validationOptions = this.ValidationOptions;

            using (var store = this.OpenStore())
            {
                System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = null;

                var certificates = store.FindByThumbprint(thumbprint).GetAwaiter().GetResult();
                // When several certificates share the thumbprint, only the first is returned.
                if (certificates != null && certificates.Count != 0)
                {
                    certificate = certificates[0];
                }

                if (certificate != null)
                {
                    var certificateIdentifier = new CertificateIdentifier(certificate, validationOptions);
                    return new OpcCertificateInfo(this, certificateIdentifier);
                }
            }

            return null;
        }
        /// <summary>
        /// Gets all certificates within the certificate store.
        /// </summary>
        /// <returns>
        /// An array of <see cref="OpcCertificateInfo"/> instances that represent information about
        /// each certificate in the certificate store.
        /// </returns>
        public OpcCertificateInfo[] GetCertificates()
        {
            // Keyed by thumbprint so that a certificate seen in more than one source is listed
            // once; the first source wins.
            var certificateList = new Dictionary<String, OpcCertificateInfo>();

            var validationOptions = this.ValidationOptions;

            // For an Application store, the identifier's own certificate is added first, ahead of
            // anything in the store.
            if (type == OpcCertificateStoreType.Application)
            {
                if (content.Certificate != null)
                {
                    certificateList.Add(content.Thumbprint, new OpcCertificateInfo(this, content));
                }
            }

            using (var store = this.OpenStore())
            {
                foreach (var certificate in store.Enumerate().GetAwaiter().GetResult())
                {
                    if (!certificateList.ContainsKey(certificate.Thumbprint))
                    {
                        var certificateId = new CertificateIdentifier(certificate, validationOptions);

                        var info = new OpcCertificateInfo(this, certificateId);
                        certificateList.Add(certificate.Thumbprint, info);
                    }
                }
            }

            // Trust-list entries come last and only add thumbprints not already seen in the store.
            if (this.storeContent is CertificateTrustList list)
            {
                foreach (var identifier in list.TrustedCertificates)
                {
                    if (!certificateList.ContainsKey(identifier.Thumbprint))
                    {
                        certificateList.Add(identifier.Thumbprint, new OpcCertificateInfo(this, identifier));
                    }
                }
            }

            return certificateList.Values.ToArray();
        }

        /// <summary>
        /// Each enumeration rebuilds the array, opening the store again.
        /// </summary>
        IEnumerator<OpcCertificateInfo> IEnumerable<OpcCertificateInfo>.GetEnumerator()
        {
            return this.GetCertificates().OfType<OpcCertificateInfo>().GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)this.GetCertificates()).GetEnumerator();
        }

        /// <summary>
        /// Removes the specified certificate from the certificate store.
        /// </summary>
        /// <param name="certificate">A certificate to remove from the certificate store.</param>
        /// <returns>
        /// <c>true</c> if <paramref name="certificate"/> is successfully found and removed;
        /// otherwise, <c>false</c>. This method also returns <c>false</c> if
        /// <paramref name="certificate"/> was not found in the certificate store.
        /// </returns>
        public Boolean Remove(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
        {
            OpcValidate.Begin()
                .Argument(nameof(certificate), certificate).NotNull()
                .End();

            return this.Remove(certificate.Thumbprint);
        }
        /// <summary>
        /// Removes the specified certificate from the certificate store.
        /// </summary>
        /// <param name="thumbprint">A certificate thumbprint of the certificate to remove from the certificate store.</param>
        /// <returns>
        /// <c>true</c> if <paramref name="thumbprint"/> is successfully found and removed;
        /// otherwise, <c>false</c>. This method also returns <c>false</c> if
        /// <paramref name="thumbprint"/> was not found in the certificate store.
        /// </returns>
        public Boolean Remove(String thumbprint)
        {
            OpcValidate.Begin()
                .Argument(nameof(thumbprint), thumbprint).NotNullOrEmpty()
                .End();

            using (var store = this.OpenStore())
            {
                // Returns the store's own result, which is false when the thumbprint is not found.
                return store.Delete(thumbprint).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Converts this instance to its equivalent string representation.
        /// </summary>
        /// <returns>
        /// A string that contains the type and path of the certificate.
        /// </returns>
        public override String ToString()
        {
            return String.Format("{0}, [{1}]='{2}'", this.type, this.pathType, Path);
        }

        /// <summary>
        /// Copies only between stores of the same type; otherwise this does nothing.
        /// </summary>
        internal void TransferTo(OpcCertificateStoreInfo other)
        {
            if (other != null && other.type == this.type)
            {
                other.Path = this.Path;
                // Path is copied before PathType, so the store type set from PathType wins over
                // anything the path would suggest.
                other.PathType = this.PathType;
            }
        }

        /// <summary>
        /// Callers own the returned store and must dispose it; a null store is turned into an
        /// exception so callers never see null.
        /// </summary>
        private ICertificateStore OpenStore()
        {
            ICertificateStore store = null;

            if (this.type == OpcCertificateStoreType.Application)
            {
                store = this.content.OpenStore();
            }
            else
            {
                store = this.storeContent.OpenStore();
            }

            if (store == null)
            {
                throw new InvalidOperationException("The certificate store could not opened.");
            }

            return store;
        }
    }
}
