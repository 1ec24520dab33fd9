using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Opc.Ua;
using Opc.DaldaNix;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains settings about the location of the certificate store.
    /// </summary>
    public class OpcCertificateStoreInfo : IOpcContainer<CertificateIdentifier>, IOpcContainer,
        IOpcContainer<CertificateStoreIdentifier>, System.Collections.Generic.IEnumerable<OpcCertificateInfo>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCertificateStoreInfo"/> class.
        /// </summary>
        public OpcCertificateStoreInfo(string path, OpcCertificateStoreType type)
        {
            // Path type is derived from the path text before either content object is built,
            // because the store type set below depends on it.
            Guard.ThrowIfNullOrEmpty(path, nameof(path));

            this.Type = type;
            this.PathTypeCore = GetStorePathType(path);

            #pragma warning disable 0618

            // Application stores use the older CertificateIdentifier; all other types use
            // CertificateStoreIdentifier, so exactly one of Content and ContentV2 is non-null.
            if (this.Type == OpcCertificateStoreType.Application)
            {
                this.Content = new CertificateIdentifier
                {
                    StorePath = path
                };

                // Any path type other than Directory or System leaves StoreType as the stack
                // assigns it.
                if (this.PathType == OpcCertificateStorePathType.Directory)
                {
                    this.Content.StoreType = CertificateStoreType.Directory;
                }
                else if (this.PathType == OpcCertificateStorePathType.System)
                {
                    this.Content.StoreType = CertificateStoreType.X509Store;
                }
            }
            else
            {
                this.ContentV2 = new CertificateStoreIdentifier
                {
                    StorePath = path
                };

                if (this.PathType == OpcCertificateStorePathType.Directory)
                {
                    this.ContentV2.StoreType = CertificateStoreType.Directory;
                }
                else if (this.PathType == OpcCertificateStorePathType.System)
                {
                    this.ContentV2.StoreType = CertificateStoreType.X509Store;
                }
            }

            #pragma warning restore 0618
        }

        /// <summary>
        /// Wraps an existing identifier as an Application store; the path type is read from its
        /// stored path.
        /// </summary>
        internal OpcCertificateStoreInfo(CertificateIdentifier content)
        {
            Guard.ThrowIfNullDeep(content, nameof(content), false);

            #pragma warning disable 0618
            this.Content = content;
            #pragma warning restore 0618
            this.Type = OpcCertificateStoreType.Application;
            this.PathTypeCore = GetStorePathType(this.Content.StorePath);
        }

        internal OpcCertificateStoreInfo(CertificateStoreIdentifier content, OpcCertificateStoreType type)
        {
            Guard.ThrowIfNullDeep(content, nameof(content), false);

            this.ContentV2 = content;
            this.Type = type;
            this.PathTypeCore = GetStorePathType(this.ContentV2.StorePath);
        }

        #pragma warning disable 0618
        CertificateIdentifier IOpcContainer<CertificateIdentifier>.Content => this.Content;
        #pragma warning restore 0618

        CertificateStoreIdentifier IOpcContainer<CertificateStoreIdentifier>.Content => this.ContentV2;

        /// <summary>
        /// Returns whichever content object matches Type, which is the only one that is set.
        /// </summary>
        object IOpcContainer.Content
        {
            #pragma warning disable 0618
            get => this.Type == OpcCertificateStoreType.Application
                ? this.Content as object
                #pragma warning restore 0618
                : this.ContentV2;
        }

        /// <summary>
        /// Gets or sets the file path or type specific name of the store.
        /// </summary>
        /// <value>
        /// The store path.
        /// </value>
        public string Path
        {
            #pragma warning disable 0618
            get => this.Type == OpcCertificateStoreType.Application
                ? this.Content.StorePath
                #pragma warning restore 0618
                : this.ContentV2.StorePath;
            // Changing the path does not recompute PathType; set PathType separately if the new
            // path is of another kind.
            set
            {
                #pragma warning disable 0618
                if (this.Type == OpcCertificateStoreType.Application)
                {
                    this.Content.StorePath = value;
                }
                #pragma warning restore 0618
                else
                {
                    this.ContentV2.StorePath = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of the store path.
        /// </summary>
        /// <value>
        /// The store path type.
        /// </value>
        public OpcCertificateStorePathType PathType
        {
            get => this.PathTypeCore;
            // Values other than Directory or System are ignored and leave the current path type
            // unchanged.
            set => this.SetStoreType(value);
        }

        /// <summary>
        /// Gets the type of the store.
        /// </summary>
        public OpcCertificateStoreType Type { get; }

        /// <summary>
        /// Copies path and path type only between stores of the same Type; a null or mismatched
        /// destination is left untouched.
        /// </summary>
        internal void CopyLocationTo(OpcCertificateStoreInfo destination)
        {
            if (destination == null ||
                destination.Type != this.Type)
            {
                return;
            }

            // Path is set before PathType so the explicit store type is not based on the old path.
            destination.Path = this.Path;
            destination.PathType = this.PathType;
        }

        /// <summary>
        /// Adds the specified certificate to the store.
        /// </summary>
        /// <param name="certificate">The certificate to add to the store.</param>
        /// <exception cref="System.ArgumentNullException">
        ///     If <paramref name="certificate"/> is <see langword="null"/>.
        /// </exception>
        public void Add(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
        {
            Guard.ThrowIfNullDeep(certificate, nameof(certificate), false);

            // Each operation opens its own store and disposes it afterwards; OpenStoreOrThrow
            // throws InvalidOperationException when the store cannot be opened.
            using (var store = this.OpenStoreOrThrow())
            {
                // Asynchronous store calls are awaited synchronously; the second argument passes
                // no password.
                store.Add(certificate, null).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Removes all certificates from the store.
        /// </summary>
        public void Clear()
        {
            using (var store = this.OpenStoreOrThrow())
            {
                var certificates = store.Enumerate().GetAwaiter().GetResult();

                // Certificates are deleted one by one by thumbprint; a failure stops the loop and
                // leaves the rest in place.
                foreach (var certificate in certificates)
                {
                    store.Delete(certificate.Thumbprint).GetAwaiter().GetResult();
                }
            }

            // A trust list also keeps identifiers in memory; these are cleared too so
            // GetCertificates does not still report them.
            if (this.ContentV2 is CertificateTrustList list)
            {
                list.TrustedCertificates.Clear();
            }
        }

        /// <summary>
        /// Determines whether the store contains the specified certificate.
        /// </summary>
        /// <param name="certificate">The certificate to locate in the store.</param>
        /// <returns>
        ///     <see langword="true" /> if the store contains the certificate; otherwise, <see langword="false" />.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        ///     If <paramref name="certificate"/> is <see langword="null"/>.
        /// </exception>
        public bool Contains(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
        {
            Guard.ThrowIfNullDeep(certificate, nameof(certificate), false);

            // Only the opened store is searched, so a certificate held solely in Content or a
            // trust list is reported as absent.
            return this.Contains(certificate.Thumbprint);
        }

        /// <summary>
        /// Gets the certificate with the specified thumbprint from the store.
        /// </summary>
        /// <param name="thumbprint">The thumbprint of the certificate to return.</param>
        /// <returns>
        /// Returns the certificate container with the certificate with the specified thumbprint.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        ///     If <paramref name="thumbprint"/> is <see langword="null"/>.
        /// </exception>
        public OpcCertificateInfo GetCertificate(string thumbprint)
        {
            Guard.ThrowIfNullOrEmpty(thumbprint, nameof(thumbprint));

            var options = this.GetValidationOptions();

            #pragma warning disable 0612
            using (var store = this.OpenStoreOrThrow())
                #pragma warning restore 0612
            {
                var certificate = default(System.Security.Cryptography.X509Certificates.X509Certificate2);

                var certificates = store.FindByThumbprint(thumbprint).GetAwaiter().GetResult();

                // When several certificates share the thumbprint, the first one found is returned;
                // null is returned when none match.
                if (certificates != null && certificates.Count > 0)
                {
                    certificate = certificates[0];
                }

                if (certificate != null)
                {
                    #pragma warning disable 0612
                    var identifier = new CertificateIdentifier(certificate, options);
                    #pragma warning restore 0612
                    return new OpcCertificateInfo(this, identifier);
                }
            }

            return null;
        }

        /// <summary>
        /// Gets all certificates from the store.
        /// </summary>
        /// <returns>
        /// Returns the all certificate containers with the certificates from the store.
        /// </returns>
        public OpcCertificateInfo[] GetCertificates()
        {
            var options = this.GetValidationOptions();
            // Keyed by thumbprint so a certificate present in several sources appears once; the
            // first source added wins.
            var certificates = new System.Collections.Generic.Dictionary<string, OpcCertificateInfo>();

            #pragma warning disable 0618
            // The application's own certificate is added first, so it takes precedence over the
            // stored copy with the same thumbprint.
            if (this.Type == OpcCertificateStoreType.Application &&
                this.Content.Certificate != null)
            {
                certificates.Add(this.Content.Thumbprint, new OpcCertificateInfo(this, this.Content));
            }
            #pragma warning restore 0618

            #pragma warning disable 0612
            using (var store = this.OpenStoreOrThrow())
                #pragma warning restore 0612
            {
                var storedCertificates = store.Enumerate().GetAwaiter().GetResult();

                foreach (var certificate in storedCertificates)
                {
                    // Skips thumbprints already taken, which also keeps Dictionary.Add from
                    // throwing on duplicates.
                    if (!certificates.ContainsKey(certificate.Thumbprint))
                    {
                        var identifier = new CertificateIdentifier(certificate, options);

                        certificates.Add(certificate.Thumbprint, new OpcCertificateInfo(this, identifier));
                    }
                }
            }

            // Trusted identifiers held only in the trust list are added last, after those found in
            // the store.
            if (this.ContentV2 is CertificateTrustList list)
            {
                foreach (var identifier in list.TrustedCertificates)
                {
                    if (!certificates.ContainsKey(identifier.Thumbprint))
                    {
                        certificates.Add(identifier.Thumbprint, new OpcCertificateInfo(this, identifier));
                    }
                }
            }

            // Dictionary order is not guaranteed, so callers should not depend on the order of the
            // returned array.
            return certificates.Values.ToArray();
        }

        /// <summary>
        /// Determines whether the store contains the specified certificate.
        /// </summary>
        /// <param name="thumbprint">The thumbprint of the certificate to locate in the store.</param>
        /// <returns>
        ///     <see langword="true" /> if the store contains the certificate; otherwise, <see langword="false" />.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        ///     If <paramref name="thumbprint"/> is <see langword="null"/>.
        /// </exception>
        public bool Contains(string thumbprint)
        {
            Guard.ThrowIfNullOrEmpty(thumbprint, nameof(thumbprint));

            #pragma warning disable 0612
            using (var store = this.OpenStoreOrThrow())
                #pragma warning restore 0612
            {
                var certificates = store.FindByThumbprint(thumbprint).GetAwaiter().GetResult();
                return certificates != null && certificates.Count > 0;
            }
        }

        /// <summary>
        /// Removes the specified certificate the store.
        /// </summary>
        /// <param name="certificate">The certificate to locate and remove from the store.</param>
        /// <returns>
        ///     <see langword="true" /> if the certificate was successfully removed from the store; otherwise, <see langword="false" />.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        ///     If <paramref name="certificate"/> is <see langword="null"/>.
        /// </exception>
        public bool Remove(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
        {
            Guard.ThrowIfNullDeep(certificate, nameof(certificate), false);

            return Remove(certificate.Thumbprint);
        }

        /// <summary>
        /// Removes the specified certificate from the store.
        /// </summary>
        /// <param name="thumbprint">The thumbprint of the certificate to locate in the store.</param>
        /// <returns>
        ///     <see langword="true" /> if the certificate was successfully removed from the store; otherwise, <see langword="false" />.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        ///     If <paramref name="thumbprint"/> is <see langword="null"/>.
        /// </exception>
        public bool Remove(string thumbprint)
        {
            Guard.ThrowIfNullOrEmpty(thumbprint, nameof(thumbprint));

            using (var store = this.OpenStoreOrThrow())
            {
                // Returns the store's own result, so false is expected when no certificate with
                // the thumbprint was deleted.
                return store.Delete(thumbprint).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Returns a string that represents the store type, path type and path.
        /// </summary>
        /// <returns>
        /// A string that represents this store.
        /// </returns>
        public override string ToString()
        {
            return string.Format("{0}, [{1}]='{2}'", this.Type, this.PathType, this.Path);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// An enumerator that can be used to iterate through the collection.
        /// </returns>
        System.Collections.Generic.IEnumerator<OpcCertificateInfo> System.Collections.Generic.IEnumerable<OpcCertificateInfo>.GetEnumerator()
            => GetCertificates().OfType<OpcCertificateInfo>().GetEnumerator();

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// An enumerator that can be used to iterate through the collection.
        /// </returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            => ((System.Collections.Generic.IEnumerable<OpcCertificateInfo>)this).GetEnumerator();

        private OpcCertificateStorePathType PathTypeCore { get; set; }

        #pragma warning disable CS0618 // Type or member is obsolete
        private CertificateIdentifier Content { get; }
        #pragma warning restore CS0618 // Type or member is obsolete

        private CertificateStoreIdentifier ContentV2 { get; }

        private CertificateValidationOptions GetValidationOptions()
        {
            if (this.Type == OpcCertificateStoreType.Application)
            {
                return this.Content.ValidationOptions;
            }

            return this.ContentV2.ValidationOptions;
        }

        private static OpcCertificateStorePathType GetStorePathType(string path)
        {
            // The stack infers the store type from the path text; the result is compared
            // case-insensitively.
            var type = CertificateStoreIdentifier.DetermineStoreType(path);

            if (string.Equals(type, "Directory", StringComparison.OrdinalIgnoreCase))
            {
                return OpcCertificateStorePathType.Directory;
            }

            if (string.Equals(type, "X509Store", StringComparison.OrdinalIgnoreCase))
            {
                return OpcCertificateStorePathType.System;
            }

            // An unrecognized type falls back to Directory rather than failing.
            return OpcCertificateStorePathType.Directory;
        }

        private void SetStoreType(OpcCertificateStorePathType type)
        {
            var typename = default(string);

            switch (type)
            {
                case OpcCertificateStorePathType.Directory:
                    typename = "Directory";
                    break;

                case OpcCertificateStorePathType.System:
                    typename = "X509Store";
                    break;
            }

            // The cached path type is updated only together with the content's StoreType, so the
            // two stay consistent.
            if (typename != null)
            {
                #pragma warning disable 0618
                if (this.Type == OpcCertificateStoreType.Application)
                {
                    this.Content.StoreType = typename;
                }
                #pragma warning restore 0618
                else
                {
                    this.ContentV2.StoreType = typename;
                }

                this.PathTypeCore = type;
            }
        }

        private Opc.Ua.ICertificateStore OpenStoreOrThrow()
        {
            var store = default(Opc.Ua.ICertificateStore);

            #pragma warning disable 0612
            if (this.Type == OpcCertificateStoreType.Application)
            {
                store = this.Content.OpenStore();
            }
            else
            {
                store = this.ContentV2.OpenStore();
            }
            #pragma warning restore 0612

            // A null store is turned into an exception so callers never need a null check before
            // using it.
            if (store == null)
            {
                throw new InvalidOperationException("The certificate store could not opened.");
            }

            return store;
        }
    }
}
