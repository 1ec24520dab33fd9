/*
 * Wraps one certificate store for the OPC UA stack, backed either by a CertificateIdentifier
 * (Application type) or by a CertificateStoreIdentifier (every other type), and BackingType
 * decides which backing every member reads and writes. Each store operation opens the store
 * through Open, blocks on the stack's asynchronous store call with GetAwaiter().GetResult(), and
 * disposes the store before returning. GetCertificates merges three sources, the application
 * certificate, the opened store and an attached trust list, into one result keyed by thumbprint.
 */
namespace Opc.DaldaNix
{
    using System;
    using System.Collections.Generic;
    using Opc.Ua;
    using Opc.Ua.Bindings;
    using Opc.DaldaNix;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// No constructor assigns both backing fields, so the field that BackingType does not select
    /// stays null for the life of the instance.
    /// </summary>
    public class OpcCertificateStoreInfo
        : IOpcContainer<CertificateIdentifier>,
          IOpcContainer,
          IOpcContainer<CertificateStoreIdentifier>,
          IEnumerable<OpcCertificateInfo>
    {
        private CertificateIdentifier BackingCertificate;
        private CertificateStoreIdentifier BackingStore;
        /// <summary>
        /// Derived from the path at construction and afterwards changed only by the PathType
        /// setter; it is not re-derived when Path changes.
        /// </summary>
        private OpcCertificateStorePathType BackingPathType;
        private OpcCertificateStoreType BackingType;

        /// <summary>
        /// The path type comes from Resolve, which only returns Directory or System, so exactly one
        /// StoreType branch below runs for either backing. For example, a path that
        /// DetermineStoreType reports as the system name sets StoreType to SystemName.
        /// </summary>
        public OpcCertificateStoreInfo(String path, OpcCertificateStoreType type)
        {
            ArgumentValidator.ValidateRequired(path, nameof(path));

            this.BackingType = type;
            this.BackingPathType = OpcCertificateStoreInfo.Resolve(path);
            // 'Directory' is the default type of a certificate store.
            if (this.BackingType == OpcCertificateStoreType.Application)
            {
                this.BackingCertificate = new CertificateIdentifier();
                this.BackingCertificate.StorePath = path;
                if (this.BackingPathType == OpcCertificateStorePathType.Directory)
                {
                    this.BackingCertificate.StoreType = CertificateStoreIdentifier.DirectoryName;
                }
                else if (this.BackingPathType == OpcCertificateStorePathType.System)
                {
                    this.BackingCertificate.StoreType = CertificateStoreIdentifier.SystemName;
                }
            }
            else
            {
                this.BackingStore = new CertificateStoreIdentifier();
                this.BackingStore.StorePath = path;
                if (this.BackingPathType == OpcCertificateStorePathType.Directory)
                {
                    this.BackingStore.StoreType = CertificateStoreIdentifier.DirectoryName;
                }
                else if (this.BackingPathType == OpcCertificateStorePathType.System)
                {
                    this.BackingStore.StoreType = CertificateStoreIdentifier.SystemName;
                }
            }
        }

        /// <summary>
        /// Wraps an existing identifier as an Application store; the path type is re-derived from
        /// its StorePath and ignores any StoreType already set on it.
        /// </summary>
        internal OpcCertificateStoreInfo(CertificateIdentifier backingInstance)
            : base()
        {
            ArgumentValidator.ValidateRequired(backingInstance, nameof(backingInstance), false);

            this.BackingCertificate = backingInstance;
            this.BackingType = OpcCertificateStoreType.Application;
            this.BackingPathType = OpcCertificateStoreInfo.Resolve(this.BackingCertificate.StorePath);
        }

        /// <summary>
        /// The type should be a non-Application value, since with Application every member reads
        /// BackingCertificate, which this constructor does not assign.
        /// </summary>
        internal OpcCertificateStoreInfo(CertificateStoreIdentifier backingInstance, OpcCertificateStoreType type)
            : base()
        {
            ArgumentValidator.ValidateRequired(backingInstance, nameof(backingInstance), false);

            this.BackingStore = backingInstance;
            this.BackingType = type;
            this.BackingPathType = OpcCertificateStoreInfo.Resolve(this.BackingStore.StorePath);
        }

        /// <summary>
        /// Returns the raw field, which is null when this instance is backed by a store identifier
        /// instead.
        /// </summary>
        CertificateIdentifier
            IOpcContainer<CertificateIdentifier>.Content
                => this.BackingCertificate;

        CertificateStoreIdentifier
            IOpcContainer<CertificateStoreIdentifier>.Content
                => this.BackingStore;

        /// <summary>
        /// Returns whichever backing BackingType marks as live, so untyped callers get the
        /// populated one.
        /// </summary>
        Object IOpcContainer.Content
        {
            get
            {
                if (this.BackingType == OpcCertificateStoreType.Application)
                {
                    return this.BackingCertificate;
                }

                return this.BackingStore;
            }
        }

        public String Path
        {
            get
            {
                if (this.BackingType == OpcCertificateStoreType.Application)
                {
                    return this.BackingCertificate.StorePath;
                }
                return this.BackingStore.StorePath;
            }
            // Only StorePath changes here; StoreType and PathType keep their old values until the
            // PathType setter is called.
            set
            {
                if (this.BackingType == OpcCertificateStoreType.Application)
                {
                    this.BackingCertificate.StorePath = value;
                }
                else {
                    this.BackingStore.StorePath = value;
                }
            }
        }

        public OpcCertificateStorePathType PathType
        {
            get
            {
                return this.BackingPathType;
            }
            // Only Directory and System map to a stack store type; any other value leaves both the
            // backing StoreType and BackingPathType unchanged.
            set
            {
                String type = null;
                // 'Directory' is the default type of a certificate store.
                if (value == OpcCertificateStorePathType.Directory)
                {
                    type = CertificateStoreIdentifier.DirectoryName;
                }
                else if (value == OpcCertificateStorePathType.System)
                {
                    type = CertificateStoreIdentifier.SystemName;
                }

                if (type != null)
                {
                    if (this.BackingType == OpcCertificateStoreType.Application)
                    {
                        this.BackingCertificate.StoreType = type;
                    }
                    else
                    {
                        this.BackingStore.StoreType = type;
                    }
                    this.BackingPathType = value;
                }
            }
        }

        public OpcCertificateStoreType Type
        {
            get
            {
                return this.BackingType;
            }
        }

        /// <summary>
        /// These options are handed to each CertificateIdentifier built in GetCertificate and
        /// GetCertificates.
        /// </summary>
        private CertificateValidationOptions GetValidationOptions()
        {
            if (this.BackingType == OpcCertificateStoreType.Application)
            {
                return (this.BackingCertificate.ValidationOptions);
            }
            return (this.BackingStore.ValidationOptions);
        }

        /// <summary>
        /// Case-insensitive match on the stack's store type name; anything that is not the system
        /// name, including an unrecognised result, falls back to Directory.
        /// </summary>
        private static OpcCertificateStorePathType Resolve(String path)
        {
            // Determine store path type and set the store type accordingly.
            var type = CertificateStoreIdentifier.DetermineStoreType(path);
            // 'Directory' is the default type of a certificate store.
            if (String.Equals(type, CertificateStoreIdentifier.DirectoryName, StringComparison.OrdinalIgnoreCase))
            {
                return OpcCertificateStorePathType.Directory;
            }
            else if (String.Equals(type, CertificateStoreIdentifier.SystemName, StringComparison.OrdinalIgnoreCase))
            {
                return OpcCertificateStorePathType.System;
            }

            return OpcCertificateStorePathType.Directory;
        }

        /// <summary>
        /// Adds with a null password and blocks until the store's add task completes.
        /// </summary>
        public void Add(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
        {
            ArgumentValidator.ValidateRequired(certificate, nameof(certificate), false);

            using (var store = this.Open())
            {
                store.Add(certificate, null).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Deletes each enumerated certificate through the same open store handle, then also
        /// empties an attached trust list's in-memory TrustedCertificates collection, which the
        /// store deletion does not touch.
        /// </summary>
        public void Clear()
        {
            using (var store = this.Open())
            {
                // Enumerate all certificates and delete each of them.
                foreach (var match in store.Enumerate().GetAwaiter().GetResult())
                {
                    store.Delete(match.Thumbprint).GetAwaiter().GetResult();
                }
            }

            // Verify if content is a certificate trust list and perform additional clear
            // on trusted certificates, additionally.
            if (this.BackingStore is CertificateTrustList list)
            {
                list.TrustedCertificates.Clear();
            }
        }

        public Boolean Contains(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
        {
            ArgumentValidator.ValidateRequired(certificate, nameof(certificate), false);

            return this.Contains(certificate.Thumbprint);
        }

        /// <summary>
        /// True only when the lookup returns a non-null, non-empty collection; the application
        /// certificate and trust list entries are not consulted.
        /// </summary>
        public Boolean Contains(System.String thumbprint)
        {
            ArgumentValidator.ValidateRequired(thumbprint, nameof(thumbprint));

            using (var store = this.Open())
            {
                var matches = store.FindByThumbprint(thumbprint).GetAwaiter().GetResult();
                return matches != null && matches.Count > 0;
            }
        }

        /// <summary>
        /// Searches the opened store only and takes the first match; returns null when nothing
        /// matches, and the resulting identifier carries this store's validation options.
        /// </summary>
        public OpcCertificateInfo GetCertificate(System.String thumbprint)
        {
            ArgumentValidator.ValidateRequired(thumbprint, nameof(thumbprint));

            var validation = this.GetValidationOptions();
            using (var store = this.Open())
            {
                X509Certificate2 certificate = null;
                var certificates = store.FindByThumbprint(thumbprint).GetAwaiter().GetResult();
                if (certificates != null && certificates.Count > 0)
                {
                    certificate = certificates[0];
                }
                if (certificate != null)
                {
                    var identifier = new CertificateIdentifier(certificate, validation);
                    return (new OpcCertificateInfo(this, identifier));
                }
            }
            return (null);
        }

        /// <summary>
        /// Sources are added in a fixed order, application certificate, then store contents, then
        /// trust list, and the first entry seen for a thumbprint wins. For example, a certificate
        /// present both in the store and in the trust list yields one entry, the one built from the
        /// store.
        /// </summary>
        public OpcCertificateInfo[] GetCertificates()
        {
            var validation = this.GetValidationOptions();
            var certificates = new Dictionary<String, OpcCertificateInfo>();
            // Include the application certificate of an 'application' certificate store,
            // if the certificate is available.
            if (this.BackingType == OpcCertificateStoreType.Application)
            {
                if (this.BackingCertificate.Certificate != null)
                {
                    // The live application certificate is wrapped as is, so its entry keeps that
                    // identifier's own settings.
                    certificates.Add(this.BackingCertificate.Thumbprint, new OpcCertificateInfo(this, BackingCertificate));
                }
            }

            using (var store = this.Open())
            {
                foreach (var instance in store.Enumerate().GetAwaiter().GetResult())
                {
                    // Prevent duplicate certificates.
                    if (!certificates.ContainsKey(instance.Thumbprint))
                    {
                        var identifier = new CertificateIdentifier(instance, validation);
                        certificates.Add(instance.Thumbprint, new OpcCertificateInfo(this, identifier));
                    }
                }
            }

            // Verify if content is a certificate trust list and perform additional enumeration
            // of the trusted certificates.
            if (this.BackingStore is CertificateTrustList list)
            {
                // Trust list entries are already identifiers and are wrapped directly, without
                // this store's validation options.
                foreach (var instance in list.TrustedCertificates)
                {
                    // Prevent duplicate certificates.
                    if (!certificates.ContainsKey(instance.Thumbprint))
                    {
                        certificates.Add(instance.Thumbprint, new OpcCertificateInfo(this, instance));
                    }
                }
            }
            // Return information for the found certificates in the certificate store.
            return (certificates.Values.ToArray());
        }

        /// <summary>
        /// Each enumeration calls GetCertificates again, opening the store and producing a fresh
        /// snapshot, so changes after enumeration starts are not seen.
        /// </summary>
        IEnumerator<OpcCertificateInfo>
            IEnumerable<OpcCertificateInfo>.GetEnumerator()
            => this.GetCertificates().OfType<OpcCertificateInfo>().GetEnumerator();

        System.Collections.IEnumerator
            System.Collections.IEnumerable.GetEnumerator()
            => ((IEnumerable<OpcCertificateInfo>)this).GetEnumerator();

        public Boolean Remove(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
        {
            ArgumentValidator.ValidateRequired(certificate, nameof(certificate), false);

            return this.Remove(certificate.Thumbprint);
        }

        /// <summary>
        /// Returns the boolean produced by the store's delete task, blocking until it completes.
        /// </summary>
        public Boolean Remove(System.String thumbprint)
        {
            ArgumentValidator.ValidateRequired(thumbprint, nameof(thumbprint));

            using (var store = this.Open())
            {
                var result = store.Delete(thumbprint).GetAwaiter();
                return result.GetResult();
            }
        }

        public override System.String ToString()
            => $"[Type = {this.BackingType}, PathType = {this.BackingPathType}, Path = {this.Path}]";

        /// <summary>
        /// Copies only between stores of the same BackingType, because Path and PathType write into
        /// the backing field that type selects. PathType is set after Path because the Path setter
        /// updates neither StoreType nor the target's BackingPathType.
        /// </summary>
        internal void CopySettingsTo(OpcCertificateStoreInfo info)
        {
            if (info != null && info.BackingType == this.BackingType)
            {
                info.Path = this.Path;
                info.PathType = this.PathType;
            }
        }

        /// <summary>
        ///   Opens a certificate store to interact with and manipulate certificates.
        /// </summary>
        private ICertificateStore Open()
        {
            ICertificateStore store = null;
            if (this.BackingType == OpcCertificateStoreType.Application)
            {
                store = this.BackingCertificate.OpenStore();
            }
            else {
                store = this.BackingStore.OpenStore();
            }

            // A store that fails to open surfaces as InvalidOperationException; callers wrap the
            // returned store in using so it is disposed after each operation.
            if (store == null)
            {
                throw new InvalidOperationException("Unable to open certificate store.");
            }
            return (store);
        }
    }
}
