namespace Opc.DaldaNix {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using Opc.Ua;

    /// <summary>
    /// Provides information about a certificate store and provides interfaces to add, remove,
    /// and read certificates in the certificate store.
    /// </summary>
    public class OpcCertificateStoreInfo : IOpcContainer<CertificateIdentifier>, IOpcContainer, IOpcContainer<CertificateStoreIdentifier>, IEnumerable<OpcCertificateInfo>, IEnumerable {

        /// <summary>
        /// Only one of these two fields is set, chosen by Type: application stores use
        /// applicationCertificate, all other store types use certificateStore.
        /// </summary>
        private CertificateIdentifier applicationCertificate;
        private CertificateStoreIdentifier certificateStore;
        private OpcCertificateStorePathType pathType;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCertificateStoreInfo"/> class.
        /// </summary>
        /// <param name="path">
        /// The store path.
        /// </param>
        /// <param name="type">
        /// The store type.
        /// </param>
        public OpcCertificateStoreInfo(String path, OpcCertificateStoreType type) {
            ArgumentGuard.NotNullOrEmpty(path, nameof(path));

            this.Type = type;
            // The path type is inferred from the path text; see ParsePathType for the fallback
            // rule.
            this.pathType = OpcCertificateStoreInfo.ParsePathType(path);

            if (this.Type == OpcCertificateStoreType.Application) {
                this.applicationCertificate = new CertificateIdentifier();
                this.applicationCertificate.StorePath = path;
                // A path type that is neither Directory nor System leaves StoreType at its
                // default.
                if (this.PathType == OpcCertificateStorePathType.Directory) {
                    this.applicationCertificate.StoreType = CertificateStoreType.Directory;
                } else if (this.PathType == OpcCertificateStorePathType.System) {
                    this.applicationCertificate.StoreType = CertificateStoreType.X509Store;
                }
            } else {
                this.certificateStore = new CertificateStoreIdentifier();
                this.certificateStore.StorePath = path;
                if (this.PathType == OpcCertificateStorePathType.Directory) {
                    this.certificateStore.StoreType = CertificateStoreType.Directory;
                } else if (this.PathType == OpcCertificateStorePathType.System) {
                    this.certificateStore.StoreType = CertificateStoreType.X509Store;
                }
            }
        }

        internal OpcCertificateStoreInfo(CertificateIdentifier certificateId) {
            ArgumentGuard.NotNull(certificateId, nameof(certificateId));

            this.applicationCertificate = certificateId;
            this.Type = OpcCertificateStoreType.Application;
            // Type is fixed to Application here, so applicationCertificate must be non-null for
            // every later member.
            this.pathType = OpcCertificateStoreInfo.ParsePathType(this.applicationCertificate.StorePath);
        }

        internal OpcCertificateStoreInfo(CertificateStoreIdentifier storeId, OpcCertificateStoreType type) {
            ArgumentGuard.NotNull(storeId, nameof(storeId));

            this.certificateStore = storeId;
            this.Type = type;
            this.pathType = OpcCertificateStoreInfo.ParsePathType(this.certificateStore.StorePath);
        }

        /// <inheritdoc />
        CertificateIdentifier IOpcContainer<CertificateIdentifier>.Content {
            // Returns null when this instance wraps a trust store rather than an application
            // certificate.
            get { return this.applicationCertificate; }
        }

        /// <inheritdoc />
        CertificateStoreIdentifier IOpcContainer<CertificateStoreIdentifier>.Content {
            get { return this.certificateStore; }
        }

        /// <inheritdoc />
        Object IOpcContainer.Content {
            get {
                if (this.Type == OpcCertificateStoreType.Application) {
                    return this.applicationCertificate;
                } else {
                    return this.certificateStore;
                }
            }
        }

        /// <summary>
        /// Gets or sets the path that identifies the certificate store.
        /// </summary>
        public String Path {
            get {
                if (this.Type == OpcCertificateStoreType.Application) {
                    return this.applicationCertificate.StorePath;
                } else {
                    return this.certificateStore.StorePath;
                }
            }
            set {
                if (this.Type == OpcCertificateStoreType.Application) {
                    this.applicationCertificate.StorePath = value;
                } else {
                    this.certificateStore.StorePath = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the certificate store path type.
        /// </summary>
        public OpcCertificateStorePathType PathType {
            get { return this.pathType; }
            // Values other than Directory and System are ignored: neither the wrapped StoreType
            // nor the cached path type changes.
            set {
                String pathType = null;
                if (value == OpcCertificateStorePathType.Directory) {
                    pathType = CertificateStoreType.Directory;
                } else if (value == OpcCertificateStorePathType.System) {
                    pathType = CertificateStoreType.X509Store;
                }
                if (pathType != null) {
                    if (this.Type == OpcCertificateStoreType.Application) {
                        this.applicationCertificate.StoreType = pathType;
                    } else {
                        this.certificateStore.StoreType = pathType;
                    }
                    this.pathType = value;
                }
            }
        }

        /// <summary>
        /// Gets the certificate store type.
        /// </summary>
        public OpcCertificateStoreType Type { get; private set; }

        private CertificateValidationOptions GetValidationOptions() {
            if (this.Type == OpcCertificateStoreType.Application) {
                return this.applicationCertificate.ValidationOptions;
            } else {
                return this.certificateStore.ValidationOptions;
            }
        }

        private static OpcCertificateStorePathType ParsePathType(String path) {
            // Any store type other than X509Store, including one not recognised, maps to
            // Directory, so the result is never undefined.
            String pathType = CertificateStoreIdentifier.DetermineStoreType(path);
            if (String.Equals(pathType, CertificateStoreType.Directory, StringComparison.OrdinalIgnoreCase)) {
                return OpcCertificateStorePathType.Directory;
            } else if (String.Equals(pathType, CertificateStoreType.X509Store, StringComparison.OrdinalIgnoreCase)) {
                return OpcCertificateStorePathType.System;
            } else {
                return OpcCertificateStorePathType.Directory;
            }
        }

        /// <summary>
        /// Adds the specified certificate to the certificate store.
        /// </summary>
        /// <param name="certificate">
        /// The certificate to add.
        /// </param>
        /// <exception cref="T:System.ArgumentNullException">
        /// Exception if certificate is null.
        /// </exception>
        public void Add(X509Certificate2 certificate) {
            ArgumentGuard.NotNull(certificate, nameof(certificate));

            using (ICertificateStore store = this.CreateStore()) {
                // Blocks on the asynchronous store call; the store is disposed after each
                // operation, so every call reopens it.
                store.Add(certificate, null).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Removes all certificates from the certificate store.
        /// </summary>
        public void Clear() {
            // Deletes by thumbprint one at a time; the enumerated collection is taken before
            // deletion starts.
            using (ICertificateStore store = this.CreateStore()) {
                X509Certificate2Collection certificates = store.Enumerate().GetAwaiter().GetResult();
                foreach (X509Certificate2 certificate in certificates) {
                    store.Delete(certificate.Thumbprint).GetAwaiter().GetResult();
                }
            }
            // Trust lists also keep certificates in memory, which are cleared too so
            // GetCertificates does not return them afterwards.
            if (this.certificateStore is CertificateTrustList trustList) {
                trustList.TrustedCertificates.Clear();
            }
        }

        /// <summary>
        /// Determines whether the certificate store contains the specified certificate.
        /// </summary>
        /// <param name="certificate">
        /// The certificate to locate.
        /// </param>
        /// <exception cref="T:System.ArgumentNullException">
        /// Exception if certificate is null.
        /// </exception>
        /// <returns>
        /// True if the certificate store contains the certificate; otherwise false.
        /// </returns>
        public Boolean Contains(X509Certificate2 certificate) {
            ArgumentGuard.NotNull(certificate, nameof(certificate));

            return this.Contains(certificate.Thumbprint);
        }

        /// <summary>
        /// Determines whether the certificate store contains the specified certificate thumbprint.
        /// </summary>
        /// <param name="thumbprint">
        /// The certificate thumbprint to locate.
        /// </param>
        /// <returns>
        /// True if the certificate store contains the certificate; otherwise false.
        /// </returns>
        public Boolean Contains(String thumbprint) {
            ArgumentGuard.NotNullOrEmpty(thumbprint, nameof(thumbprint));

            using (ICertificateStore store = this.CreateStore()) {
                X509Certificate2Collection foundCertificates = store.FindByThumbprint(thumbprint).GetAwaiter().GetResult();
                // A null result and an empty result both count as not found.
                return foundCertificates != null && foundCertificates.Count != 0;
            }
        }

        /// <summary>
        /// Gets the specified certificate from the certificate store.
        /// </summary>
        /// <param name="thumbprint">
        /// The certificate thumbprint to locate.
        /// </param>
        /// <returns>
        /// The <see cref="OpcCertificateInfo" /> if the certificate store contains the certificate;
        /// otherwise null.
        /// </returns>
        public OpcCertificateInfo GetCertificate(String thumbprint) {
            ArgumentGuard.NotNullOrEmpty(thumbprint, nameof(thumbprint));

            // Validation options are read before opening the store so found certificates carry the
            // same options as the store.
            CertificateValidationOptions validationOptions = this.GetValidationOptions();
            using (ICertificateStore store = this.CreateStore()) {
                X509Certificate2 foundCertificate = null;
                X509Certificate2Collection foundCertificates = store.FindByThumbprint(thumbprint).GetAwaiter().GetResult();
                if (foundCertificates != null && foundCertificates.Count != 0) {
                    // If several certificates share the thumbprint, only the first is returned.
                    foundCertificate = foundCertificates[0];
                }
                if (foundCertificate != null) {
                    CertificateIdentifier certificateId = new CertificateIdentifier(foundCertificate, validationOptions);
                    return new OpcCertificateInfo(this, certificateId);
                }
            }
            return null;
        }

        /// <summary>
        /// Gets all certificates from the certificate store.
        /// </summary>
        /// <returns>
        /// A collection of the certificates in the certificate store.
        /// </returns>
        public OpcCertificateInfo[] GetCertificates() {
            CertificateValidationOptions validationOptions = this.GetValidationOptions();

            // Keyed by thumbprint so a certificate present in several sources appears once; the
            // first source wins.
            Dictionary<String, OpcCertificateInfo> certificates = new Dictionary<String, OpcCertificateInfo>();
            if (this.Type == OpcCertificateStoreType.Application) {
                // The configured application certificate takes precedence over a store copy with
                // the same thumbprint.
                if (this.applicationCertificate.Certificate != null) {
                    certificates.Add(this.applicationCertificate.Thumbprint, new OpcCertificateInfo(this, this.applicationCertificate));
                }
            }

            using (ICertificateStore store = this.CreateStore()) {
                X509Certificate2Collection foundCertificates = store.Enumerate().GetAwaiter().GetResult();
                foreach (X509Certificate2 foundCertificate in foundCertificates) {
                    if (!certificates.ContainsKey(foundCertificate.Thumbprint)) {
                        CertificateIdentifier certificateId = new CertificateIdentifier(foundCertificate, validationOptions);
                        certificates.Add(foundCertificate.Thumbprint, new OpcCertificateInfo(this, certificateId));
                    }
                }
            }

            // In-memory trusted certificates not already found in the store are added last.
            if (this.certificateStore is CertificateTrustList trustList) {
                foreach (CertificateIdentifier certificateId in trustList.TrustedCertificates) {
                    if (!certificates.ContainsKey(certificateId.Thumbprint)) {
                        certificates.Add(certificateId.Thumbprint, new OpcCertificateInfo(this, certificateId));
                    }
                }
            }

            // Order follows dictionary enumeration, not a guaranteed store order.
            return certificates.Values.ToArray();
        }

        /// <inheritdoc />
        IEnumerator<OpcCertificateInfo> IEnumerable<OpcCertificateInfo>.GetEnumerator()
            => this.GetCertificates().OfType<OpcCertificateInfo>().GetEnumerator();

        /// <inheritdoc />
        IEnumerator IEnumerable.GetEnumerator()
            => ((IEnumerable<OpcCertificateInfo>)this).GetEnumerator();

        /// <summary>
        /// Deletes the specified certificate from the certificate store.
        /// </summary>
        /// <param name="certificate">
        /// The certificate to delete.
        /// </param>
        /// <exception cref="T:System.ArgumentNullException">
        /// Exception if certificate is null.
        /// </exception>
        /// <returns>
        /// True if the certificate store contains and the store deleted the certificate; otherwise false.
        /// </returns>
        public Boolean Remove(X509Certificate2 certificate) {
            ArgumentGuard.NotNull(certificate, nameof(certificate));

            return this.Remove(certificate.Thumbprint);
        }

        /// <summary>
        /// Deletes the specified certificate from the certificate store.
        /// </summary>
        /// <param name="thumbprint">
        /// The certificate thumbprint to delete.
        /// </param>
        /// <returns>
        /// True if the certificate store contains and the store deleted the certificate; otherwise false.
        /// </returns>
        public Boolean Remove(String thumbprint) {
            ArgumentGuard.NotNullOrEmpty(thumbprint, nameof(thumbprint));

            using (ICertificateStore store = this.CreateStore()) {
                // Returns whatever the store reports; a missing thumbprint yields false rather
                // than throwing only if the store does so.
                return store.Delete(thumbprint).GetAwaiter().GetResult();
            }
        }

        /// <inheritdoc />
        public override String ToString()
            => $"{this.Type}.{this.PathType} = {this.Path}";

        /// <summary>
        /// Copies this instance's location onto the given one; a null argument or a different
        /// store Type leaves it unchanged.
        /// </summary>
        internal void CopyLocationTo(OpcCertificateStoreInfo storeInfo) {
            if (storeInfo != null && storeInfo.Type == this.Type) {
                storeInfo.Path = this.Path;
                // PathType is set after Path so the store type matches the new location.
                storeInfo.PathType = this.PathType;
            }
        }

        private ICertificateStore CreateStore() {
            ICertificateStore store = null;
            if (this.Type == OpcCertificateStoreType.Application) {
                store = this.applicationCertificate.OpenStore();
            } else {
                store = this.certificateStore.OpenStore();
            }
            if (store == null) {
                // Callers rely on a non-null store, so a failed open becomes an exception instead
                // of a null dereference later.
                throw new InvalidOperationException("The certificate store could not be opened.");
            }
            return store;
        }

    }

}
