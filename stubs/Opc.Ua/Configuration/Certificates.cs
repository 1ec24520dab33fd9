// Stand-in of the OPC UA stack, written from this project's callers: certificate identifiers,
// certificate stores (a directory store and the system X509 store) and trust lists.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Opc.Ua
{
    /// <summary>The names of the certificate store types.</summary>
    public static partial class CertificateStoreType
    {
        public const string Directory = "Directory";

        public const string X509Store = "X509Store";
    }

    /// <summary>Checks a certificate validation may skip.</summary>
    [Flags]
    [DataContract(Namespace = Namespaces.OpcUaConfig)]
    public enum CertificateValidationOptions
    {
        [EnumMember] Default = 0x0,
        [EnumMember] SuppressCertificateExpired = 0x1,
        [EnumMember] SuppressHostNameInvalid = 0x2,
        [EnumMember] SuppressRevocationStatusUnknown = 0x8,
        [EnumMember] CheckRevocationStatusOnline = 0x10,
        [EnumMember] CheckRevocationStatusOffine = 0x20,
        [EnumMember] TreatAsInvalid = 0x40
    }

    /// <summary>A store of certificates.</summary>
    public partial interface ICertificateStore : IDisposable
    {
        /// <summary>
        /// This stub's store interface has no revocation list members, while the stack's
        /// ICertificateStore also declares ones such as SupportsCRLs, EnumerateCRLs, AddCRL,
        /// DeleteCRL and IsRevoked.
        /// </summary>
        void Open(string location);

        void Close();

        Task<X509Certificate2Collection> Enumerate();

        Task Add(X509Certificate2 certificate, string password = null);

        Task<bool> Delete(string thumbprint);

        Task<X509Certificate2Collection> FindByThumbprint(string thumbprint);
    }

    /// <summary>
    /// A certificate store in a directory: public certificates in "certs" (DER), certificates with
    /// their private keys in "private" (PFX, no password).
    /// </summary>
    public partial class DirectoryCertificateStore : ICertificateStore
    {
        private string directory;

        public string Directory => directory;

        public void Open(string location)
        {
            directory = CertificateStoreIdentifier.LocalPath(location);
        }

        public void Close()
        {
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Only the "certs" and "private" subfolders are used here, while the stack's directory
        /// store also keeps revocation lists in a "crl" subfolder.
        /// </summary>
        private string Folder(string name, bool create)
        {
            string path = Path.Combine(directory ?? string.Empty, name);
            if (create)
                System.IO.Directory.CreateDirectory(path);
            return path;
        }

        private IEnumerable<string> Files(string name)
        {
            string path = Folder(name, false);
            return System.IO.Directory.Exists(path) ? System.IO.Directory.GetFiles(path) : new string[0];
        }

        private static X509Certificate2 TryLoad(string file, bool withKey)
        {
            try
            {
                return withKey
                    ? new X509Certificate2(file, string.Empty, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet)
                    : new X509Certificate2(File.ReadAllBytes(file));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public Task<X509Certificate2Collection> Enumerate()
        {
            var result = new X509Certificate2Collection();
            foreach (var file in Files("certs"))
            {
                var certificate = TryLoad(file, false);
                if (certificate != null)
                    result.Add(certificate);
            }
            return Task.FromResult(result);
        }

        public Task Add(X509Certificate2 certificate, string password = null)
        {
            if (certificate == null)
                throw new ArgumentNullException(nameof(certificate));

            string name = FileName(certificate);
            File.WriteAllBytes(Path.Combine(Folder("certs", true), name + ".der"), certificate.RawData);

            if (certificate.HasPrivateKey)
            {
                File.WriteAllBytes(Path.Combine(Folder("private", true), name + ".pfx"), certificate.Export(X509ContentType.Pfx, password ?? string.Empty));
            }
            return Task.CompletedTask;
        }

        public Task<bool> Delete(string thumbprint)
        {
            bool found = false;
            foreach (var file in Files("certs").Concat(Files("private")))
            {
                if (Path.GetFileNameWithoutExtension(file).EndsWith("[" + thumbprint + "]", StringComparison.OrdinalIgnoreCase))
                {
                    File.Delete(file);
                    found = true;
                }
            }
            return Task.FromResult(found);
        }

        public Task<X509Certificate2Collection> FindByThumbprint(string thumbprint)
        {
            var result = new X509Certificate2Collection();
            foreach (var file in Files("certs"))
            {
                if (Path.GetFileNameWithoutExtension(file).EndsWith("[" + thumbprint + "]", StringComparison.OrdinalIgnoreCase))
                {
                    var certificate = TryLoad(file, false);
                    if (certificate != null)
                        result.Add(certificate);
                }
            }
            return Task.FromResult(result);
        }

        /// <summary>The certificate with its private key, or null when the store holds no key for it.</summary>
        public X509Certificate2 LoadPrivateKey(string thumbprint, string subjectName, string password)
        {
            foreach (var file in Files("private"))
            {
                var certificate = TryLoad(file, true);
                if (certificate == null || !certificate.HasPrivateKey)
                {
                    try
                    {
                        certificate = new X509Certificate2(file, password ?? string.Empty, X509KeyStorageFlags.Exportable);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }

                if (CertificateIdentifier.Matches(certificate, thumbprint, subjectName))
                    return certificate;
            }
            return null;
        }

        private static string FileName(X509Certificate2 certificate)
        {
            string name = certificate.GetNameInfo(X509NameType.SimpleName, false) ?? "certificate";
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return name + " [" + certificate.Thumbprint + "]";
        }
    }

    /// <summary>A store of the system (X509Store), path "CurrentUser\Name" or "LocalMachine\Name".</summary>
    public partial class X509CertificateStore : ICertificateStore
    {
        private StoreLocation location = StoreLocation.CurrentUser;
        private string name = "My";

        public void Open(string path)
        {
            path = path ?? string.Empty;
            int separator = path.IndexOfAny(new[] { '\\', '/' });
            string first = separator >= 0 ? path.Substring(0, separator) : path;
            location = string.Equals(first, "LocalMachine", StringComparison.OrdinalIgnoreCase) ? StoreLocation.LocalMachine : StoreLocation.CurrentUser;
            if (separator >= 0 && separator < path.Length - 1)
                name = path.Substring(separator + 1);
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }

        private X509Store OpenSystemStore(OpenFlags flags)
        {
            var store = new X509Store(name, location);
            store.Open(flags);
            return store;
        }

        public Task<X509Certificate2Collection> Enumerate()
        {
            var store = OpenSystemStore(OpenFlags.ReadOnly);
            try
            {
                return Task.FromResult(new X509Certificate2Collection(store.Certificates));
            }
            finally
            {
                store.Close();
            }
        }

        public Task Add(X509Certificate2 certificate, string password = null)
        {
            var store = OpenSystemStore(OpenFlags.ReadWrite);
            try
            {
                store.Add(certificate);
            }
            finally
            {
                store.Close();
            }
            return Task.CompletedTask;
        }

        public Task<bool> Delete(string thumbprint)
        {
            var store = OpenSystemStore(OpenFlags.ReadWrite);
            try
            {
                var found = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
                foreach (var certificate in found)
                    store.Remove(certificate);
                return Task.FromResult(found.Count > 0);
            }
            finally
            {
                store.Close();
            }
        }

        public Task<X509Certificate2Collection> FindByThumbprint(string thumbprint)
        {
            var store = OpenSystemStore(OpenFlags.ReadOnly);
            try
            {
                return Task.FromResult(store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint ?? string.Empty, false));
            }
            finally
            {
                store.Close();
            }
        }
    }

    /// <summary>Names a certificate store by type and path.</summary>
    [DataContract(Namespace = Namespaces.OpcUaConfig)]
    public partial class CertificateStoreIdentifier
    {
        [DataMember(Order = 0)]
        public string StoreType { get; set; }

        [DataMember(Order = 1)]
        public string StorePath { get; set; }

        [DataMember(Order = 2)]
        public CertificateValidationOptions ValidationOptions { get; set; }

        /// <summary>X509Store for "CurrentUser\..." and "LocalMachine\..." paths, else Directory.</summary>
        public static string DetermineStoreType(string storePath)
        {
            if (!string.IsNullOrEmpty(storePath) &&
                (storePath.StartsWith("CurrentUser", StringComparison.OrdinalIgnoreCase) ||
                 storePath.StartsWith("LocalMachine", StringComparison.OrdinalIgnoreCase)))
            {
                return CertificateStoreType.X509Store;
            }
            return CertificateStoreType.Directory;
        }

        /// <summary>A store of the type (a type this stand-in does not know is told from the path).</summary>
        public static ICertificateStore CreateStore(string storeType, string storePath = null)
        {
            if (!string.Equals(storeType, CertificateStoreType.X509Store, StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(storeType, CertificateStoreType.Directory, StringComparison.OrdinalIgnoreCase))
            {
                storeType = DetermineStoreType(storePath);
            }

            if (string.Equals(storeType, CertificateStoreType.X509Store, StringComparison.OrdinalIgnoreCase))
                return new X509CertificateStore();

            return new DirectoryCertificateStore();
        }

        public ICertificateStore OpenStore()
        {
            var store = CreateStore(StoreType, StorePath);
            store.Open(StorePath);
            return store;
        }

        /// <summary>The store path as a local directory: special folders and environment variables expanded, separators of this platform.</summary>
        internal static string LocalPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return path;

            if (path.StartsWith("%CurrentDirectory%", StringComparison.OrdinalIgnoreCase))
                path = System.IO.Directory.GetCurrentDirectory() + path.Substring("%CurrentDirectory%".Length);

            path = Environment.ExpandEnvironmentVariables(Utils.ReplaceSpecialFolderNames(path));

            if (Path.DirectorySeparatorChar != '\\')
                path = path.Replace('\\', Path.DirectorySeparatorChar);

            if (!Path.IsPathRooted(path))
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);

            return path;
        }

        public override string ToString()
        {
            return StoreType + ":" + StorePath;
        }
    }

    /// <summary>Names a certificate: by thumbprint or subject in a store, or the certificate itself.</summary>
    [DataContract(Namespace = Namespaces.OpcUaConfig)]
    public partial class CertificateIdentifier
    {
        private X509Certificate2 certificate;

        public CertificateIdentifier()
        {
        }

        public CertificateIdentifier(X509Certificate2 certificate)
        {
            Certificate = certificate;
        }

        public CertificateIdentifier(X509Certificate2 certificate, CertificateValidationOptions validationOptions)
        {
            Certificate = certificate;
            ValidationOptions = validationOptions;
        }

        public CertificateIdentifier(byte[] rawData)
        {
            Certificate = new X509Certificate2(rawData);
        }

        [DataMember(Order = 0)]
        public string StoreType { get; set; }

        [DataMember(Order = 1)]
        public string StorePath { get; set; }

        [DataMember(Order = 2)]
        public string SubjectName { get; set; }

        [DataMember(Order = 3)]
        public string Thumbprint { get; set; }

        [DataMember(Order = 4)]
        public CertificateValidationOptions ValidationOptions { get; set; }

        [DataMember(Order = 5)]
        public byte[] RawData
        {
            get { return certificate?.RawData; }
            set { Certificate = value == null ? null : new X509Certificate2(value); }
        }

        public X509Certificate2 Certificate
        {
            get
            {
                return certificate;
            }
            set
            {
                certificate = value;
                if (value != null)
                {
                    Thumbprint = value.Thumbprint;
                    SubjectName = value.Subject;
                }
            }
        }

        /// <summary>True when the certificate has the thumbprint, or (no thumbprint given) the subject name or common name.</summary>
        internal static bool Matches(X509Certificate2 certificate, string thumbprint, string subjectName)
        {
            if (certificate == null)
                return false;

            if (!string.IsNullOrEmpty(thumbprint))
                return string.Equals(certificate.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase);

            if (string.IsNullOrEmpty(subjectName))
                return true;

            if (subjectName.Contains("="))
                return Utils.CompareDistinguishedName(certificate.Subject, subjectName);

            return string.Equals(certificate.GetNameInfo(X509NameType.SimpleName, false), subjectName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Finds the certificate in its store (with its private key when asked).</summary>
        public Task<X509Certificate2> Find()
        {
            return Find(false);
        }

        public Task<X509Certificate2> Find(bool needPrivateKey)
        {
            if (certificate != null && (!needPrivateKey || certificate.HasPrivateKey))
                return Task.FromResult(certificate);

            if (string.IsNullOrEmpty(StorePath))
                return Task.FromResult(needPrivateKey ? null : certificate);

            X509Certificate2 found = null;

            using (var store = OpenStore())
            {
                if (needPrivateKey && store is DirectoryCertificateStore directory)
                {
                    found = directory.LoadPrivateKey(Thumbprint, SubjectName, null);
                }
                else
                {
                    foreach (var candidate in store.Enumerate().GetAwaiter().GetResult())
                    {
                        if (Matches(candidate, Thumbprint, SubjectName) && (!needPrivateKey || candidate.HasPrivateKey))
                        {
                            found = candidate;
                            break;
                        }
                    }
                }
            }

            if (found != null)
                certificate = found;

            return Task.FromResult(found);
        }

        /// <summary>The certificate with its private key.</summary>
        public Task<X509Certificate2> LoadPrivateKey(string password)
        {
            if (certificate != null && certificate.HasPrivateKey)
                return Task.FromResult(certificate);

            if (string.IsNullOrEmpty(StorePath))
                return Task.FromResult<X509Certificate2>(null);

            using (var store = OpenStore())
            {
                if (store is DirectoryCertificateStore directory)
                    return Task.FromResult(directory.LoadPrivateKey(Thumbprint ?? certificate?.Thumbprint, SubjectName, password));
            }

            return Find(true);
        }

        public ICertificateStore OpenStore()
        {
            var store = CertificateStoreIdentifier.CreateStore(StoreType, StorePath);
            store.Open(StorePath);
            return store;
        }

        public override string ToString()
        {
            return SubjectName ?? Thumbprint ?? base.ToString();
        }
    }

    [CollectionDataContract(Name = "ListOfCertificateIdentifier", Namespace = Namespaces.OpcUaConfig, ItemName = "CertificateIdentifier")]
    public partial class CertificateIdentifierCollection : List<CertificateIdentifier>
    {
        public CertificateIdentifierCollection() { }

        public CertificateIdentifierCollection(IEnumerable<CertificateIdentifier> identifiers) : base(identifiers) { }
    }

    /// <summary>A store of trusted certificates plus certificates listed in the configuration.</summary>
    [DataContract(Namespace = Namespaces.OpcUaConfig)]
    public partial class CertificateTrustList : CertificateStoreIdentifier
    {
        public CertificateTrustList()
        {
            TrustedCertificates = new CertificateIdentifierCollection();
        }

        [DataMember(Order = 10)]
        public CertificateIdentifierCollection TrustedCertificates { get; set; }

        /// <summary>The certificates of the store and of the list.</summary>
        public Task<X509Certificate2Collection> GetCertificates()
        {
            var result = new X509Certificate2Collection();

            if (!string.IsNullOrEmpty(StorePath))
            {
                using (var store = OpenStore())
                    result.AddRange(store.Enumerate().GetAwaiter().GetResult());
            }

            if (TrustedCertificates != null)
            {
                foreach (var identifier in TrustedCertificates)
                {
                    var certificate = identifier?.Find().GetAwaiter().GetResult();
                    if (certificate != null)
                        result.Add(certificate);
                }
            }

            return Task.FromResult(result);
        }
    }
}
