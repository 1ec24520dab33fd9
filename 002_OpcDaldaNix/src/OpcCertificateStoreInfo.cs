namespace Opc.DaldaNix {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using Opc.Ua;

    using StringComparison = System.StringComparison;

    /// <summary>
    /// Contains the certificate store information for a certificate identifier.
    /// </summary>
    public class OpcCertificateStoreInfo
        : IOpcContainer<CertificateIdentifier>, IOpcContainer
        , IOpcContainer<CertificateStoreIdentifier>
        , IEnumerable<OpcCertificateInfo>, IEnumerable {
        private CertificateIdentifier app;
        private CertificateStoreIdentifier trust;
        private OpcCertificateStorePathType pathType;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCertificateStoreInfo"/> class for use by clients.
        /// </summary>
        /// <param name="path">The storage path of the store.</param>
        /// <param name="type">The type of store to use, i.e. application or trust list.</param>
        public OpcCertificateStoreInfo(string path, OpcCertificateStoreType type) {
            ArgumentCheck.NotNull(path, "path cannot be null.");

            this.Type = type;
            // The path type is derived from the path before the identifier exists. The branches
            // below use it to set StoreType so that the stack opens the same kind of store the
            // path implies.
            this.pathType = DeterminePathType(path);

            // Only one of app and trust is ever created, chosen by Type. Every member below
            // branches on Type to pick the field that is set.
            if (Type == OpcCertificateStoreType.Application) {
                this.app = new CertificateIdentifier();
                this.app.StorePath = path;

                if (PathType == OpcCertificateStorePathType.Directory) {
                    this.app.StoreType = CertificateStoreType.Directory;
                }
                else if (PathType == OpcCertificateStorePathType.System) {
                    this.app.StoreType = CertificateStoreType.X509Store;
                }
            }
            else {
                this.trust = new CertificateStoreIdentifier();
                this.trust.StorePath = path;

                if (PathType == OpcCertificateStorePathType.Directory) {
                    this.trust.StoreType = CertificateStoreType.Directory;
                }
                else if (PathType == OpcCertificateStorePathType.System) {
                    this.trust.StoreType = CertificateStoreType.X509Store;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCertificateStoreInfo"/> class for use by providers.
        /// </summary>
        /// <param name="certificateIdentifier">A certificate identifier that contains the certificate store information.</param>
        internal OpcCertificateStoreInfo(CertificateIdentifier certificateIdentifier) {
            ArgumentCheck.NotNull(certificateIdentifier, "certificateStoreInfo cannot be null.", false);

            this.app = certificateIdentifier;
            this.Type = OpcCertificateStoreType.Application;
            // The path type follows the StorePath already held by the identifier, while its
            // StoreType is left unchanged.
            this.pathType = DeterminePathType(app.StorePath);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCertificateStoreInfo"/> class for use by providers.
        /// </summary>
        /// <param name="certificateStoreInfo">A certificate store identifier that contains the certificate store information.</param>
        /// <param name="type">The type of store that is represented by the certificate store identifier.</param>
        internal OpcCertificateStoreInfo(CertificateStoreIdentifier certificateStoreInfo, OpcCertificateStoreType type) {
            // The identifier is always stored as trust, whatever type is passed, so Type only says
            // which kind of trust store it stands for.
            ArgumentCheck.NotNull(certificateStoreInfo, "certificateStoreInfo cannot be null.", false);

            this.trust = certificateStoreInfo;
            this.Type = type;
            this.pathType = DeterminePathType(trust.StorePath);
        }

        CertificateIdentifier IOpcContainer<CertificateIdentifier>.Content => this.app;
        CertificateStoreIdentifier IOpcContainer<CertificateStoreIdentifier>.Content => this.trust;
        /// <summary>
        /// The untyped content returns whichever of the two identifiers Type selects.
        /// </summary>
        object IOpcContainer.Content => Type == OpcCertificateStoreType.Application ? app : trust;

        /// <summary>
        /// Gets or sets the base storage path of the certificate store.
        /// </summary>
        public string Path {
            get {
                return Type == OpcCertificateStoreType.Application ? this.app.StorePath : this.trust.StorePath;
            }

            set {
                if (Type == OpcCertificateStoreType.Application) {
                    this.app.StorePath = value;
                }
                else {
                    this.trust.StorePath = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the path type of the certificate store.
        /// </summary>
        public OpcCertificateStorePathType PathType {
            get => this.pathType;

            // Only Directory and System are mapped. Any other value leaves both the identifier's
            // StoreType and the cached path type unchanged, so the getter never reports a type the
            // identifier does not carry.
            set {
                string pathType = null;

                if (value == OpcCertificateStorePathType.Directory) {
                    pathType = CertificateStoreType.Directory;
                }
                else if (value == OpcCertificateStorePathType.System) {
                    pathType = CertificateStoreType.X509Store;
                }

                if (pathType != null) {
                    if (Type == OpcCertificateStoreType.Application) {
                        this.app.StoreType = pathType;
                    }
                    else {
                        this.trust.StoreType = pathType;
                    }

                    // The cached value is updated only after the identifier has been changed, so
                    // the two stay in step.
                    this.pathType = value;
                }
            }
        }

        /// <summary>
        /// Gets the type of certificate store.
        /// </summary>
        public OpcCertificateStoreType Type { get; }

        private CertificateValidationOptions GetValidationOptions() {
            if (Type == OpcCertificateStoreType.Application) {
                return this.app.ValidationOptions;
            }
            else {
                return this.trust.ValidationOptions;
            }
        }

        /// <summary>
        /// Maps the store type that the stack derives from the path onto the two path types.
        /// Anything the stack does not report as a system store, including an unrecognized type,
        /// falls back to Directory, so the result is always Directory or System.
        /// </summary>
        private static OpcCertificateStorePathType DeterminePathType(string path) {
            string storeType = CertificateStoreIdentifier.DetermineStoreType(path);

            if (string.Equals(storeType, CertificateStoreType.Directory, StringComparison.OrdinalIgnoreCase)) {
                return OpcCertificateStorePathType.Directory;
            }
            else if (string.Equals(storeType, CertificateStoreType.X509Store, StringComparison.OrdinalIgnoreCase)) {
                return OpcCertificateStorePathType.System;
            }
            else {
                return OpcCertificateStorePathType.Directory;
            }
        }

        /// <summary>
        /// Adds a X.509 certificate to the store.
        /// </summary>
        /// <param name="certificate">The X.509 certificate to add to the store.</param>
        /// <exception cref="ArgumentNullException"><paramref name="certificate"/> is a <see langword="null"/> reference.</exception>
        /// <exception cref="InvalidOperationException">The certificate store could not be opened.</exception>
        public void Add(X509Certificate2 certificate) {
            ArgumentCheck.NotNull(certificate, "certificate cannot be null.", false);

            using (ICertificateStore store = OpenStore()) {
                // GetAwaiter().GetResult() blocks until the store operation finishes and rethrows
                // its exception directly instead of wrapping it in an AggregateException.
                store.Add(certificate, null).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Removes all certificates from the store.
        /// </summary>
        /// <exception cref="InvalidOperationException">The certificate store could not be opened.</exception>
        public void Clear() {
            using (ICertificateStore store = OpenStore()) {
                // The full collection is read before anything is deleted, so the loop does not
                // iterate over a store it is changing.
                X509Certificate2Collection certificateCollection = store.Enumerate().GetAwaiter().GetResult();

                foreach (X509Certificate2 certificate in certificateCollection) {
                    store.Delete(certificate.Thumbprint).GetAwaiter().GetResult();
                }
            }

            // Clearing the store alone would leave the in-memory trusted certificates of a trust
            // list, and GetCertificates would still return them.
            if (this.trust is CertificateTrustList trustList) {
                trustList.TrustedCertificates.Clear();
            }
        }

        /// <summary>
        /// Determines whether a certificate is contained in the certificate store.
        /// </summary>
        /// <param name="certificate">The X.509 certificate to find in the store.</param>
        /// <returns>
        /// <c>true</c> if the certificate was found in the store; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="certificate"/> is a <see langword="null"/> reference.</exception>
        /// <exception cref="InvalidOperationException">The certificate store could not be opened.</exception>
        public bool Contains(X509Certificate2 certificate) {
            ArgumentCheck.NotNull(certificate, "certificate cannot be null.", false);

            return Contains(certificate.Thumbprint);
        }

        /// <summary>
        /// Determines whether a certificate is contained in the certificate store.
        /// </summary>
        /// <param name="thumbprint">The thumbprint of the certificate to find in the store.</param>
        /// <returns>
        /// <c>true</c> if the certificate was found in the store; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="thumbprint"/> is a <see langword="null"/> reference.</exception>
        /// <exception cref="InvalidOperationException">The certificate store could not be opened.</exception>
        public bool Contains(string thumbprint) {
            ArgumentCheck.NotNull(thumbprint, "thumbprint cannot be null.");

            using (ICertificateStore store = OpenStore()) {
                X509Certificate2Collection certificates = store.FindByThumbprint(thumbprint).GetAwaiter().GetResult();
                // A null result from the store counts as not found instead of failing.
                return certificates != null && certificates.Count > 0;
            }
        }

        /// <summary>
        /// Gets a certificate by the thumbprint from the store.
        /// </summary>
        /// <param name="thumbprint">The thumbprint of the certificate to get from the store.</param>
        /// <returns>
        /// An instance of <see cref="OpcCertificateInfo"/> if the thumbprint of certificate was found in the store; otherwise, <c>null</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="thumbprint"/> is a <see langword="null"/> reference.</exception>
        /// <exception cref="InvalidOperationException">The certificate store could not be opened.</exception>
        public OpcCertificateInfo GetCertificate(string thumbprint) {
            ArgumentCheck.NotNull(thumbprint, "thumbprint cannot be null.");

            // Certificates read from the store take the validation options of this store's
            // identifier.
            CertificateValidationOptions validationOptions = GetValidationOptions();

            using (ICertificateStore store = OpenStore()) {
                X509Certificate2 certificate = null;

                X509Certificate2Collection certificateCollection = store.FindByThumbprint(thumbprint).GetAwaiter().GetResult();
                // If several certificates match the thumbprint, only the first one is returned.
                if (certificateCollection != null && certificateCollection.Count > 0) {
                    certificate = certificateCollection[0];
                }

                // Returns null when nothing matched, so callers must check the result.
                if (certificate != null) {
                    CertificateIdentifier certificateIdentifier = new CertificateIdentifier(certificate, validationOptions);
                    return new OpcCertificateInfo(this, certificateIdentifier);
                }
            }

            return null;
        }

        /// <summary>
        /// Gets all certificates from the store.
        /// </summary>
        /// <returns>An array of <see cref="OpcCertificateInfo"/> instances.</returns>
        /// <exception cref="InvalidOperationException">The certificate store could not be opened.</exception>
        public OpcCertificateInfo[] GetCertificates() {
            // Certificates are keyed by thumbprint, so one certificate found in several sources is
            // listed once. The first source wins: the application's own certificate, then the
            // store contents, then the in-memory trust list.
            var validationOptions = GetValidationOptions();
            var certificates = new Dictionary<string, OpcCertificateInfo>();
            // An application store with an assigned certificate lists it even when the store on
            // disk or in the system does not hold it.
            if (Type == OpcCertificateStoreType.Application && this.app.Certificate != null) {
                certificates.Add(app.Thumbprint, new OpcCertificateInfo(this, app));
            }

            using (ICertificateStore store = OpenStore()) {
                X509Certificate2Collection certificateCollection = store.Enumerate().GetAwaiter().GetResult();
                foreach (X509Certificate2 certificate in certificateCollection) {
                    if (!certificates.ContainsKey(certificate.Thumbprint)) {
                        var certificateIdentifier = new CertificateIdentifier(certificate, validationOptions);

                        certificates.Add(certificate.Thumbprint,
                            new OpcCertificateInfo(this, certificateIdentifier));
                    }
                }
            }

            // A trust list can carry certificates in memory that are not in the backing store, so
            // they are merged after the store entries.
            if (this.trust is CertificateTrustList trustList) {
                foreach (var certificateIdentifier in trustList.TrustedCertificates) {
                    if (!certificates.ContainsKey(certificateIdentifier.Thumbprint)) {
                        certificates.Add(certificateIdentifier.Thumbprint,
                            new OpcCertificateInfo(this, certificateIdentifier));
                    }
                }
            }

            return certificates.Values.ToArray();
        }

        /// <summary>
        /// Each enumeration opens the store and takes a fresh snapshot through GetCertificates, so
        /// later changes to the store do not affect an enumeration already in progress.
        /// </summary>
        IEnumerator<OpcCertificateInfo> IEnumerable<OpcCertificateInfo>.GetEnumerator()
            => GetCertificates().OfType<OpcCertificateInfo>().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator()
            => ((IEnumerable<OpcCertificateInfo>)this).GetEnumerator();

        /// <summary>
        /// Removes a X.509 certificate from the store.
        /// </summary>
        /// <param name="certificate">The X.509 certificate to remove from the store.</param>
        /// <returns>
        /// <c>true</c> if the X.509 certificate was successfully removed from the store, or if the certificate does not exist
        /// in the store; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="certificate"/> is a <see langword="null"/> reference.</exception>
        /// <exception cref="InvalidOperationException">The certificate store could not be opened.</exception>
        public bool Remove(X509Certificate2 certificate) {
            ArgumentCheck.NotNull(certificate, "certificate cannot be null.", false);

            return Remove(certificate.Thumbprint);
        }

        /// <summary>
        /// Removes a X.509 certificate from the store.
        /// </summary>
        /// <param name="thumbprint">The thumbprint of the X.509 certificate to remove from the store.</param>
        /// <returns>
        /// <c>true</c> if the X.509 certificate was successfully removed from the store, or if the certificate does not exist
        /// in the store; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="thumbprint"/> is a <see langword="null"/> reference.</exception>
        /// <exception cref="InvalidOperationException">The certificate store could not be opened.</exception>
        public bool Remove(string thumbprint) {
            ArgumentCheck.NotNull(thumbprint, "thumbprint cannot be null.");

            using (ICertificateStore store = OpenStore()) {
                // The result is whatever the store's Delete reports for the thumbprint.
                return store.Delete(thumbprint).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Returns a string that represents the certificate store information.
        /// </summary>
        /// <returns>The string that represents the certificate store information.</returns>
        public override string ToString()
            => $"[Type:{Type}, PathType:{PathType}, Path:{Path}]";

        /// <summary>
        /// Copies only between stores of the same Type, because Path and PathType write to the
        /// field that Type selects. A null target or one of another type is ignored.
        /// </summary>
        internal void CopyPathTo(OpcCertificateStoreInfo target) {
            if (target != null && target.Type == this.Type) {
                // Setting Path does not touch StoreType. Setting PathType afterwards makes the
                // target's StoreType match the source instead of one derived from the new path.
                target.Path = this.Path;
                target.PathType = this.PathType;
            }
        }

        /// <summary>
        /// Loads the settings of the given store into this one (see CopyPathTo): only from a store
        /// of the same Type; a null source is ignored.
        /// </summary>
        internal void LoadCertificates(OpcCertificateStoreInfo source) {
            source?.CopyPathTo(this);
        }

        /// <summary>
        /// Opens the store of whichever identifier Type selects. Callers dispose the store after
        /// each operation, so no store stays open between calls.
        /// </summary>
        private ICertificateStore OpenStore() {
            ICertificateStore store = null;

            if (Type == OpcCertificateStoreType.Application) {
                store = this.app.OpenStore();
            }
            else {
                store = this.trust.OpenStore();
            }

            // A null store becomes the InvalidOperationException that the public members document,
            // instead of a NullReferenceException at the first use.
            if (store == null) {
                throw new InvalidOperationException("The certificate store could not be opened.");
            }

            return store;
        }
    }
}
