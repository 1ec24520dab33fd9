/*
 * Wraps one OPC UA certificate store, backed either by a CertificateIdentifier when the store type
 * is Application or by a CertificateStoreIdentifier for any other type. The _type value decides
 * which backing object every member reads or writes, so it has to match the one that was set. Path
 * and PathType change the backing object in place. Each certificate operation opens the store
 * through OpenCertificateStore, blocks on the store's async calls and disposes the store before
 * returning. GetCertificates merges three sources by thumbprint: the identifier's own certificate,
 * the store contents and, for a CertificateTrustList, its TrustedCertificates entries.
 */
namespace Opc.DaldaNix
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Opc.Ua;
    using X509 = System.Security.Cryptography.X509Certificates.X509Certificate2;
    using X509Collection = System.Security.Cryptography.X509Certificates.X509Certificate2Collection;
    using X509CollectionEnumerator = System.Security.Cryptography.X509Certificates.X509Certificate2Enumerator;

    /// <summary>
    ///   Represents a certificate store of an OPC UA application.
    /// </summary>
    public partial class OpcCertificateStoreInfo : IOpcContainer<CertificateIdentifier>, IOpcContainer, IOpcContainer<CertificateStoreIdentifier>,
                                                   IEnumerable<OpcCertificateInfo>
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcCertificateStoreInfo"/> class.
        /// </summary>

        public OpcCertificateStoreInfo(string path, OpcCertificateStoreType type)
        {
            // The path must be non-blank, because its form decides the path type before any
            // identifier is built.
            ArgumentGuard.NotNullOrWhiteSpace(path, nameof(path));

            this._type = type;
            // DetermineStorePathType maps the library's store type for this path to Directory or
            // System, with Directory as the default.
            this._pathType = OpcCertificateStoreInfo.DetermineStorePathType(path);

            // Application stores get a CertificateIdentifier and every other type gets a
            // CertificateStoreIdentifier; the other backing field stays null.
            if (this._type == OpcCertificateStoreType.Application)
            {
                this._identifier = new CertificateIdentifier
                {
                    StorePath = path
                };

                // DetermineStorePathType only returns Directory or System, so one of these
                // branches always sets StoreType.
                if (this._pathType == OpcCertificateStorePathType.Directory)
                {
                    this._identifier.StoreType = CertificateStoreType.Directory;
                }
                else if (this._pathType == OpcCertificateStorePathType.System)
                {
                    this._identifier.StoreType = CertificateStoreType.X509Store;
                }
            }
            else
            {
                this._trustlist = new CertificateStoreIdentifier
                {
                    StorePath = path
                };

                if (this._pathType == OpcCertificateStorePathType.Directory)
                {
                    this._trustlist.StoreType = CertificateStoreType.Directory;
                }
                else if (this._pathType == OpcCertificateStorePathType.System)
                {
                    this._trustlist.StoreType = CertificateStoreType.X509Store;
                }
            }
        }

        /// <summary>
        /// Wraps an existing application identifier; the path type is derived again from its
        /// StorePath, not read from its StoreType.
        /// </summary>
        internal OpcCertificateStoreInfo(CertificateIdentifier identifier)
        {
            ArgumentGuard.NotNull(identifier, nameof(identifier), allowNull: false);

            this._identifier = identifier;
            this._type = OpcCertificateStoreType.Application;
            this._pathType = OpcCertificateStoreInfo.DetermineStorePathType(this._identifier.StorePath);
        }

        /// <summary>
        /// The type is stored as given, and members read _trustlist only while it is not
        /// Application.
        /// </summary>
        internal OpcCertificateStoreInfo(CertificateStoreIdentifier identifier, OpcCertificateStoreType type)
        {
            ArgumentGuard.NotNull(identifier, nameof(identifier), allowNull: false);

            this._trustlist = identifier;
            this._type = type;
            this._pathType = OpcCertificateStoreInfo.DetermineStorePathType(this._trustlist.StorePath);
        }
        CertificateIdentifier IOpcContainer<CertificateIdentifier>.Content => this._identifier;
        CertificateStoreIdentifier IOpcContainer<CertificateStoreIdentifier>.Content => this._trustlist;
        /// <summary>
        /// The non-generic Content returns whichever backing object the store type selects.
        /// </summary>
        object IOpcContainer.Content => this._type == OpcCertificateStoreType.Application ? (object)this._identifier
                                                                                          : this._trustlist;

        /// <summary>
        ///   Gets or sets the path of the certificate store.
        /// </summary>
        /// <value>
        ///   A <see cref="string"/> object representing the path of the store.
        /// </value>
        public string Path
        {
            get
            {
                return this._type == OpcCertificateStoreType.Application ? this._identifier.StorePath
                                                                         : this._trustlist.StorePath;
            }
            // Only the path is written; PathType and StoreType are not recomputed, so set PathType
            // as well when the new path has a different form.
            set
            {
                if (this._type == OpcCertificateStoreType.Application)
                {
                    this._identifier.StorePath = value;
                    return;
                }

                this._trustlist.StorePath = value;
            }
        }

        public OpcCertificateStorePathType PathType
        {
            get => this._pathType;
            set
            {
                // storeType stays null for any value other than Directory or System, and then
                // nothing changes, not even _pathType.
                string storeType = null;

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
                    if (this._type == OpcCertificateStoreType.Application)
                    {
                        this._identifier.StoreType = storeType;
                    }
                    else
                    {
                        this._trustlist.StoreType = storeType;
                    }

                    // _pathType is updated only after the backing StoreType, so the two always
                    // agree.
                    this._pathType = value;
                }
            }
        }

        /// <summary>
        ///   Gets the type of the certificate store.
        /// </summary>
        /// <value>
        ///   One of the <see cref="OpcCertificateStoreType"/> values.
        /// </value>
        public OpcCertificateStoreType Type => this._type;

        /// <summary>
        /// GetCertificate and GetCertificates attach these options to each identifier they create
        /// for a store certificate.
        /// </summary>
        private CertificateValidationOptions GetValidationOptions()
        {
            if (this._type == OpcCertificateStoreType.Application)
            {
                return this._identifier.ValidationOptions;
            }
            return this._trustlist.ValidationOptions;
        }

        private static OpcCertificateStorePathType DetermineStorePathType(string path)
        {
            string storeType = CertificateStoreIdentifier.DetermineStoreType(path);

            if (String.Equals(storeType, CertificateStoreType.Directory, StringComparison.OrdinalIgnoreCase))
            {
                return OpcCertificateStorePathType.Directory;
            }
            if (String.Equals(storeType, CertificateStoreType.X509Store, StringComparison.OrdinalIgnoreCase))
            {
                return OpcCertificateStorePathType.System;
            }

            // Any store type other than the two recognized ones falls back to Directory.
            return OpcCertificateStorePathType.Directory;
        }

        public void Add(X509 certificate)
        {
            ArgumentGuard.NotNull(certificate, nameof(certificate), allowNull: false);

            // Each operation opens its own store and the using block disposes it;
            // GetAwaiter().GetResult() blocks on the async call and rethrows its exception
            // unwrapped.
            using (var store = this.OpenCertificateStore())
            {
                store.Add(certificate, null).GetAwaiter().GetResult();
            }
        }

        public void Clear()
        {
            using (var store = this.OpenCertificateStore())
            {
                X509CollectionEnumerator enumerator;
                // The whole store is enumerated first, and then each certificate is deleted by its
                // thumbprint.
                X509Collection certificates = store.Enumerate().GetAwaiter().GetResult();

                enumerator = certificates.GetEnumerator();

                X509 certificate;

                while (enumerator.MoveNext())
                {
                    certificate = enumerator.Current;
                    store.Delete(certificate.Thumbprint).GetAwaiter().GetResult();
                }
            }

            // A CertificateTrustList also keeps certificates in memory, so they are cleared too;
            // otherwise GetCertificates would still report them.
            if (this._trustlist is CertificateTrustList trustlist)
            {
                trustlist.TrustedCertificates.Clear();
            }
        }

        public bool Contains(X509 certificate)
        {
            ArgumentGuard.NotNull(certificate, nameof(certificate), allowNull: false);

            // Membership is judged by thumbprint only, so a different object with the same
            // thumbprint counts as contained.
            return this.Contains(certificate.Thumbprint);
        }

        public bool Contains(string thumbprint)
        {
            ArgumentGuard.NotNullOrWhiteSpace(thumbprint, nameof(thumbprint));

            using (var store = this.OpenCertificateStore())
            {
                X509Collection certificates = store.FindByThumbprint(thumbprint).GetAwaiter().GetResult();
                // A null result and an empty result both mean not found.
                return certificates != null && certificates.Count != 0;
            }
        }

        public OpcCertificateInfo GetCertificate(string thumbprint)
        {
            ArgumentGuard.NotNullOrWhiteSpace(thumbprint, nameof(thumbprint));

            var validationOptions = this.GetValidationOptions();

            using (var store = this.OpenCertificateStore())
            {
                X509 storeCertificate = null;
                X509Collection certificates = store.FindByThumbprint(thumbprint).GetAwaiter().GetResult();

                if (certificates != null && certificates.Count != 0)
                {
                    // When several certificates match, only the first is used.
                    storeCertificate = certificates[0];
                }

                if (storeCertificate != null)
                {
                    var rawIdentifier = new CertificateIdentifier(storeCertificate, validationOptions);
                    return new OpcCertificateInfo(this, rawIdentifier);
                }
            }
            // Returns null rather than throwing when no certificate matches.
            return null;
        }

        public OpcCertificateInfo[] GetCertificates()
        {
            var validationOptions = this.GetValidationOptions();
            // Keying by thumbprint removes duplicates, and the first source to add a thumbprint
            // wins. For example, a certificate in both the store and the trust list appears once,
            // wrapping the identifier built from the store.
            var certificates = new Dictionary<string, OpcCertificateInfo>();

            // Only an Application store whose identifier has a loaded certificate adds that
            // identifier itself.
            if (this._type == OpcCertificateStoreType.Application &&
                this._identifier.Certificate != null)
            {
                certificates.Add(this._identifier.Thumbprint, new OpcCertificateInfo(this, this._identifier));
            }

            using (var store = this.OpenCertificateStore())
            {
                X509CollectionEnumerator enumerator;
                X509Collection storeCertificates = store.Enumerate().GetAwaiter().GetResult();

                enumerator = storeCertificates.GetEnumerator();

                X509 storeCertificate;
                while (enumerator.MoveNext())
                {
                    storeCertificate = enumerator.Current;
                    if (!certificates.ContainsKey(storeCertificate.Thumbprint))
                    {
                        var rawIdentifier = new CertificateIdentifier(storeCertificate, validationOptions);
                        certificates.Add(storeCertificate.Thumbprint, new OpcCertificateInfo(this, rawIdentifier));
                    }
                }
            }

            if (this._trustlist is CertificateTrustList trustlist)
            {
                // Trust list entries are added only if their thumbprint was not already seen in
                // the earlier sources.
                foreach (CertificateIdentifier identifier in trustlist.TrustedCertificates)
                {
                    if (!certificates.ContainsKey(identifier.Thumbprint))
                    {
                        certificates.Add(identifier.Thumbprint, new OpcCertificateInfo(this, identifier));
                    }
                }
            }

            // Dictionary gives no order guarantee, so callers should not rely on the order of the
            // array.
            return certificates.Values.ToArray();
        }

        IEnumerator<OpcCertificateInfo> IEnumerable<OpcCertificateInfo>.GetEnumerator()
        {
            // Every enumeration calls GetCertificates again, reopening the store and reflecting
            // its current contents.
            return ((IEnumerable)this.GetCertificates()).OfType<OpcCertificateInfo>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<OpcCertificateInfo>)this).GetEnumerator();
        }

        public bool Remove(X509 certificate)
        {
            ArgumentGuard.NotNull(certificate, nameof(certificate), allowNull: false);

            return this.Remove(certificate.Thumbprint);
        }

        public bool Remove(string thumbprint)
        {
            ArgumentGuard.NotNullOrWhiteSpace(thumbprint, nameof(thumbprint));

            using (var store = this.OpenCertificateStore())
            {
                // The result of the store's Delete is returned as is.
                return store.Delete(thumbprint).GetAwaiter().GetResult();
            }
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return String.Format("Type = {0}, PathType = {1}, Path = {2}", this._type, this._pathType, this.Path);
        }

        internal void CopySettingsTo(OpcCertificateStoreInfo storeInfo)
        {
            // Settings are copied only to a non-null store of the same type; in any other case
            // nothing happens. Path is copied before PathType, so the StoreType that PathType sets
            // belongs to the new path.
            if (storeInfo != null &&
                storeInfo._type == this._type)
            {
                storeInfo.Path = this.Path;
                storeInfo.PathType = this.PathType;
            }
        }

        private ICertificateStore OpenCertificateStore()
        {
            ICertificateStore store = null;
            if (this._type == OpcCertificateStoreType.Application)
            {
                store = this._identifier.OpenStore();
            }
            else
            {
                store = this._trustlist.OpenStore();
            }

            // A null store is turned into InvalidOperationException, so callers never get a null
            // store.
            if (store == null)
            {
                throw new InvalidOperationException("The specified certificate store cannot be opened.");
            }
            return store;
        }
    }
}
