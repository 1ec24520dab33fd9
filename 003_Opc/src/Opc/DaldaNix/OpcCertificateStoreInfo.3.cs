/*
 * Wraps an OPC UA certificate store location behind one object and lets callers list, look up,
 * add, remove and clear its certificates. An application store is backed by a
 * `CertificateIdentifier`; every other store type is backed by a `CertificateStoreIdentifier`.
 * `Path`, `PathType` and each store operation choose between those two fields by the store type
 * fixed at construction. Each operation opens the store through `OpenStore`, blocks on the SDK's
 * asynchronous calls, and disposes the store before returning. `GetCertificates` also folds in the
 * application's own certificate and any trust-list entries, and enumerating the object calls it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides information about a certificate store.
    /// </summary>
    public class OpcCertificateStoreInfo : IOpcContainer<CertificateIdentifier>, IOpcContainer, IOpcContainer<CertificateStoreIdentifier>, IEnumerable<OpcCertificateInfo>, IEnumerable
    {
        /// <summary>
        /// Set once by a constructor and never changed; every member uses it to decide which of the
        /// two identifier fields below is live.
        /// </summary>
        private OpcCertificateStoreType _storeType;
        private OpcCertificateStorePathType _storePathType;
        private CertificateIdentifier _certificateIdentifier;
        private CertificateStoreIdentifier _certificateStoreIdentifier;

        public OpcCertificateStoreInfo(string path, OpcCertificateStoreType type)
        {
            OpcRequire.NotNullOrEmpty(path, nameof(path));
            _storeType = type;
            // `DetermineStoreType` returns only `Directory` or `System`, so one of the branches
            // below always sets the SDK store type to match the path.
            _storePathType = OpcCertificateStoreInfo.DetermineStoreType(path);
            if (_storeType == OpcCertificateStoreType.Application)
            {
                _certificateIdentifier = new CertificateIdentifier
                {
                    StorePath = path
                };
                if (_storePathType == OpcCertificateStorePathType.Directory)
                {
                    _certificateIdentifier.StoreType = CertificateStoreType.Directory;
                    return;
                }
                if (_storePathType == OpcCertificateStorePathType.System)
                {
                    _certificateIdentifier.StoreType = CertificateStoreType.X509Store;
                    return;
                }
            }
            else
            {
                // Every non-application store type, not just one, goes through this branch and is
                // held as a plain store identifier.
                _certificateStoreIdentifier = new CertificateStoreIdentifier
                {
                    StorePath = path
                };
                if (_storePathType == OpcCertificateStorePathType.Directory)
                {
                    _certificateStoreIdentifier.StoreType = CertificateStoreType.Directory;
                    return;
                }
                if (_storePathType == OpcCertificateStorePathType.System)
                {
                    _certificateStoreIdentifier.StoreType = CertificateStoreType.X509Store;
                }
            }
        }

        /// <summary>
        /// Reads or writes the path on whichever identifier matches the store type; setting it
        /// leaves `PathType` and the SDK store type unchanged.
        /// </summary>
        public string Path
        {
            get
            {
                if (_storeType == OpcCertificateStoreType.Application)
                {
                    return _certificateIdentifier.StorePath;
                }
                return _certificateStoreIdentifier.StorePath;
            }
            set
            {
                if (_storeType == OpcCertificateStoreType.Application)
                {
                    _certificateIdentifier.StorePath = value;
                    return;
                }
                _certificateStoreIdentifier.StorePath = value;
            }
        }

        public OpcCertificateStorePathType PathType
        {
            get
            {
                return _storePathType;
            }
            set
            {
                // Only `Directory` and `System` map to SDK store type strings; any other value
                // leaves both the identifier and `_storePathType` as they were.
                string text = null;
                if (value == OpcCertificateStorePathType.Directory)
                {
                    text = CertificateStoreType.Directory;
                }
                else if (value == OpcCertificateStorePathType.System)
                {
                    text = CertificateStoreType.X509Store;
                }
                if (text != null)
                {
                    if (_storeType == OpcCertificateStoreType.Application)
                    {
                        _certificateIdentifier.StoreType = text;
                    }
                    else
                    {
                        _certificateStoreIdentifier.StoreType = text;
                    }
                    _storePathType = value;
                }
            }
        }

        public OpcCertificateStoreType Type
        {
            get
            {
                return _storeType;
            }
        }

        /// <summary>
        /// Returns the raw field, which is null when the other identifier backs this store.
        /// </summary>
        CertificateIdentifier IOpcContainer<CertificateIdentifier>.Content
        {
            get
            {
                return _certificateIdentifier;
            }
        }

        CertificateStoreIdentifier IOpcContainer<CertificateStoreIdentifier>.Content
        {
            get
            {
                return _certificateStoreIdentifier;
            }
        }

        /// <summary>
        /// Returns the identifier that matches the store type, unlike the typed `Content`
        /// properties.
        /// </summary>
        object IOpcContainer.Content
        {
            get
            {
                if (_storeType == OpcCertificateStoreType.Application)
                {
                    return _certificateIdentifier;
                }
                return _certificateStoreIdentifier;
            }
        }

        /// <summary>
        /// Wraps an existing application identifier, keeps the same instance and infers the path
        /// type from its current path.
        /// </summary>
        internal OpcCertificateStoreInfo(CertificateIdentifier certificateIdentifier)
        {
            OpcRequire.NotNull(certificateIdentifier, nameof(certificateIdentifier));
            _certificateIdentifier = certificateIdentifier;
            _storeType = OpcCertificateStoreType.Application;
            _storePathType = OpcCertificateStoreInfo.DetermineStoreType(_certificateIdentifier.StorePath);
        }

        /// <summary>
        /// Keeps the given identifier instance; `type` is stored as passed and decides which field
        /// later members read.
        /// </summary>
        internal OpcCertificateStoreInfo(CertificateStoreIdentifier certificateStoreIdentifier, OpcCertificateStoreType type)
        {
            OpcRequire.NotNull(certificateStoreIdentifier, nameof(certificateStoreIdentifier));
            _certificateStoreIdentifier = certificateStoreIdentifier;
            _storeType = type;
            _storePathType = OpcCertificateStoreInfo.DetermineStoreType(_certificateStoreIdentifier.StorePath);
        }

        public void Add(X509Certificate2 certificate)
        {
            OpcRequire.NotNull(certificate, nameof(certificate));

            // `OpenStore` throws `InvalidOperationException` when no store can be opened; `using`
            // disposes the store even if `Add` fails.
            using (ICertificateStore store = OpenStore())
            {
                store.Add(certificate, null).GetAwaiter().GetResult();
            }
        }

        public void Clear()
        {
            using (ICertificateStore store = OpenStore())
            {
                // The full list is fetched first, and then each certificate is deleted by its
                // thumbprint.
                foreach (var certificate in store.Enumerate().GetAwaiter().GetResult())
                {
                    store.Delete(certificate.Thumbprint).GetAwaiter().GetResult();
                }
            }

            // Trust-list entries held in memory are not removed by the store deletes, so they are
            // cleared separately.
            if (_certificateStoreIdentifier is CertificateTrustList trustList)
            {
                trustList.TrustedCertificates.Clear();
            }
        }

        public bool Contains(X509Certificate2 certificate)
        {
            OpcRequire.NotNull(certificate, nameof(certificate));

            // The check is by thumbprint only, so an equal thumbprint counts as a match even for a
            // different certificate object.
            return Contains(certificate.Thumbprint);
        }

        public bool Contains(string thumbprint)
        {
            OpcRequire.NotNullOrEmpty(thumbprint, nameof(thumbprint));

            using (ICertificateStore store = OpenStore())
            {
                // A null result from the store is treated the same as an empty one.
                var certificates = store.FindByThumbprint(thumbprint).GetAwaiter().GetResult();

                if (certificates != null)
                {
                    return (certificates.Count != 0);
                }
                return false;
            }
        }

        public OpcCertificateInfo GetCertificate(string thumbprint)
        {
            OpcRequire.NotNullOrEmpty(thumbprint, nameof(thumbprint));

            // Options are read before the store is opened, so a returned certificate carries the
            // validation options of this store.
            var certificateValidationOptions = GetCertificateValidationOptions();

            using (ICertificateStore store = OpenStore())
            {
                X509Certificate2 certificate = null;

                var certificates = store.FindByThumbprint(thumbprint).GetAwaiter().GetResult();

                if (certificates != null &&
                    certificates.Count != 0)
                {
                    // When several certificates share the thumbprint, only the first one returned
                    // by the store is used.
                    certificate = certificates[0];
                }

                if (certificate != null)
                {
                    var certificateIdentifier = new CertificateIdentifier(
                        certificate,
                        certificateValidationOptions
                    );

                    return new OpcCertificateInfo(this, certificateIdentifier);
                }
            }

            // Null means no certificate with this thumbprint was found in the opened store;
            // trust-list entries are not searched here.
            return null;
        }

        public OpcCertificateInfo[] GetCertificates()
        {
            var certificateValidationOptions = GetCertificateValidationOptions();

            // Keyed by thumbprint so that each certificate appears once; the first source to add a
            // thumbprint wins. For example, when the application's own certificate is also in the
            // store, the existing identifier from `_certificateIdentifier` is kept and the store
            // copy is skipped.
            var certificatesByThumbprint = new Dictionary<string, OpcCertificateInfo>();

            if (_storeType == OpcCertificateStoreType.Application)
            {
                // An application identifier may have no loaded certificate, in which case only
                // store contents are listed.
                if (_certificateIdentifier.Certificate != null)
                {
                    certificatesByThumbprint.Add(
                        _certificateIdentifier.Thumbprint,
                        new OpcCertificateInfo(this, _certificateIdentifier)
                    );
                }
            }

            using (ICertificateStore store = OpenStore())
            {
                var certificates = store.Enumerate().GetAwaiter().GetResult();

                foreach (var certificate in certificates)
                {
                    if (!certificatesByThumbprint.ContainsKey(certificate.Thumbprint))
                    {
                        var certificateIdentifier = new CertificateIdentifier(
                            certificate,
                            certificateValidationOptions
                        );
                        certificatesByThumbprint.Add(
                            certificate.Thumbprint,
                            new OpcCertificateInfo(this, certificateIdentifier)
                        );
                    }
                }
            }

            // Trust-list entries are already `CertificateIdentifier` objects, so they are wrapped
            // directly without new validation options.
            if (_certificateStoreIdentifier is CertificateTrustList certificateTrustList)
            {
                foreach (var certificate in certificateTrustList.TrustedCertificates)
                {
                    if (!certificatesByThumbprint.ContainsKey(certificate.Thumbprint))
                    {
                        certificatesByThumbprint.Add(
                            certificate.Thumbprint,
                            new OpcCertificateInfo(this, certificate)
                        );
                    }
                }
            }

            return certificatesByThumbprint.Values.ToArray();
        }

        IEnumerator<OpcCertificateInfo> IEnumerable<OpcCertificateInfo>.GetEnumerator()
        {
            // Each enumeration calls `GetCertificates` again, which opens the store, so results
            // reflect the store at that moment.
            return GetCertificates().OfType<OpcCertificateInfo>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<OpcCertificateInfo>)this).GetEnumerator();
        }

        public bool Remove(X509Certificate2 certificate)
        {
            OpcRequire.NotNull(certificate, nameof(certificate));

            return Remove(certificate.Thumbprint);
        }

        public bool Remove(string thumbprint)
        {
            OpcRequire.NotNullOrEmpty(thumbprint, nameof(thumbprint));

            using (ICertificateStore store = OpenStore())
            {
                // The result is whatever the store's `Delete` reports, so false signals that the
                // store did not delete anything.
                return store.Delete(thumbprint).GetAwaiter().GetResult();
            }
        }

        public override string ToString()
        {
            return String.Format(
                "Type={0}; PathType={1}; Path={2}",
                _storeType,
                _storePathType,
                Path
            );
        }

        /// <summary>
        /// Pushes this object's path settings onto `store`; a null target, or one with a different
        /// store type, is left untouched.
        /// </summary>
        internal void CopyProperties(OpcCertificateStoreInfo store)
        {
            if (store != null)
            {
                if (store._storeType == _storeType)
                {
                    // `Path` is copied before `PathType`, and the `PathType` setter then updates
                    // the target's SDK store type string without touching the path just copied.
                    store.Path = Path;
                    store.PathType = PathType;
                }
            }
        }

        /// <summary>
        /// Validation options come from the live identifier, so they follow the same application or
        /// non-application split as the rest of the class.
        /// </summary>
        private CertificateValidationOptions GetCertificateValidationOptions()
        {
            if (_storeType == OpcCertificateStoreType.Application)
            {
                return _certificateIdentifier.ValidationOptions;
            }
            return _certificateStoreIdentifier.ValidationOptions;
        }

        /// <summary>
        /// Centralizes the store choice; each caller owns the returned store and must dispose it.
        /// </summary>
        private ICertificateStore OpenStore()
        {
            ICertificateStore store = null;

            if (_storeType == OpcCertificateStoreType.Application)
            {
                store = _certificateIdentifier.OpenStore();
            }
            else
            {
                store = _certificateStoreIdentifier.OpenStore();
            }

            if (store == null)
            {
                // Raised instead of returning null so callers never call into a missing store.
                throw new InvalidOperationException("$Undefined_TargetStore");
            }

            return store;
        }

        /// <summary>
        /// Maps the SDK's classification of a path to this library's path type; anything the SDK
        /// does not report as an X509 store becomes `Directory`.
        /// </summary>
        private static OpcCertificateStorePathType DetermineStoreType(string path)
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
            // Any store type string that matches neither known type, including null, falls back to
            // `Directory`.
            return OpcCertificateStorePathType.Directory;
        }
    }
}
