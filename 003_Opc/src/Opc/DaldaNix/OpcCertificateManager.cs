/*
 * Static entry point for certificate work built on the OPC UA CertificateFactory. The
 * CreateCertificate overloads all narrow down to the (settings, store) overload, which picks the
 * store type and path and then calls the factory. The Load methods pass through to
 * CertificateFactory.Find with different combinations of password and key storage flags.
 * SaveCertificate exports a certificate to a file. The static constructor installs a factory
 * callback that forwards lookups to the QueryInstance event, so handlers can supply certificates
 * the factory would otherwise not return.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Opc.Ua;

namespace Opc.DaldaNix
{
    public static class OpcCertificateManager
    {
        /// <summary>
        /// Runs before the first use of any member, including subscribing to QueryInstance, so the
        /// factory hook is in place before any handler can be attached.
        /// </summary>
        static OpcCertificateManager()
        {
            // Turns the bool-plus-out result into the factory's expected shape: the certificate on
            // success, null otherwise.
            CertificateFactory.QueryInstanceCallback = context => OpcCertificateManager.Fallback_QueryInstance(context, out var certificate) ? certificate : null;
        }

        /// <summary>
        /// Subscribers are asked one at a time in invocation order, and the first one that sets
        /// Certificate ends the query.
        /// </summary>
        public static event OpcCertificateQueryInstanceEventHandler QueryInstance;

        [CLSCompliant(false)]
        public static X509Certificate2 CreateCertificate(IOpcApplicationInstance instance)
        {
            // A null store selects the default path in the main overload: store type X509Store
            // with an empty path.
            return OpcCertificateManager.CreateCertificate(instance, (OpcCertificateStoreInfo)null);
        }

        [CLSCompliant(false)]
        public static X509Certificate2 CreateCertificate(IOpcApplicationInstance instance, OpcCertificateStoreInfo store)
        {
            Guard.ThrowIfNullDeep(instance, "instance", false);
            // The settings take the application name, the URI and the server domain names from the
            // instance, and use the host name if no domain names are configured.
            return OpcCertificateManager.CreateCertificate(OpcCertificateSettings.Of(instance), store);
        }

        public static X509Certificate2 CreateCertificate(OpcCertificateSettings settings)
        {
            return OpcCertificateManager.CreateCertificate(settings, (OpcCertificateStoreInfo)null);
        }

        public static X509Certificate2 CreateCertificate(OpcCertificateSettings settings, OpcCertificateStoreInfo store)
        {
            Guard.ThrowIfNullDeep(settings, "settings", false);

            // Prepare parameters
            var applicationUri = settings.ApplicationUri;
            // A null ApplicationUri reaches the factory as null.
            var applicationUriAbsolute = (string)null;

            if (applicationUri != null)
                applicationUriAbsolute = applicationUri.ToString();

            var applicationDomains = settings.DomainNames;

            // The host name is added into the caller's own settings.DomainNames collection, so the
            // settings object still contains it after this call returns.
            if (applicationDomains.Count == 0)
                applicationDomains.Add(System.Net.Dns.GetHostName());

            // Prepare storage
            var storeType = "X509Store";

            // Both factory calls set the validity start to one day before the current local time.
            // KeySize and Lifetime are cast to ushort in the default unchecked context, so only
            // the low 16 bits survive; for example, a key size of 65544 becomes 8.
            if (store == null)
            {
                // Invoke factory
                return Opc.Ua.CertificateFactory.CreateCertificate(storeType, store?.Path ?? String.Empty, null, applicationUriAbsolute, settings.ApplicationName, settings.SubjectName, applicationDomains.Cast<String>().ToList(), (ushort)settings.KeySize, DateTime.Now.Subtract(TimeSpan.FromDays(1)), (ushort)settings.Lifetime, Opc.Ua.CertificateFactory.DefaultHashSize, false, null, null);
            }

            // Any other path type keeps the store type X509Store and passes store.Path unchanged.
            if (store.PathType == OpcCertificateStorePathType.Directory)
            {
                // Ensure the directory exists
                storeType = "Directory";
                // Only the side effect of creating the directory matters here; the returned
                // absolute path is ignored, and the factory receives store.Path as given.
                Opc.Ua.Utils.GetAbsoluteDirectoryPath(store.Path, true, true, true);
            }


            // Invoke factory
            return Opc.Ua.CertificateFactory.CreateCertificate(storeType, store.Path, null, applicationUriAbsolute, settings.ApplicationName, settings.SubjectName, applicationDomains.Cast<String>().ToList(), (ushort)settings.KeySize, DateTime.Now.Subtract(TimeSpan.FromDays(1)), (ushort)settings.Lifetime, Opc.Ua.CertificateFactory.DefaultHashSize, false, null, null);
        }

        public static X509Certificate2 LoadCertificate(String filePath)
        {
            return OpcCertificateManager.LoadCertificate(filePath, (String)null);
        }

        /// <summary>
        /// Loads through the factory with Exportable and UserKeySet flags. Exportable lets the
        /// private key be exported later, for example by SaveCertificate to a .pfx file. UserKeySet
        /// places the key in the current user's key store instead of the machine store.
        /// </summary>
        public static X509Certificate2 LoadCertificate(String filePath, String password)
        {
            Guard.ThrowIfNullDeep(filePath, "filePath", false);
            var keyStorage = X509KeyStorageFlags.Exportable | X509KeyStorageFlags.UserKeySet;
            var certificate = OpcCertificateManager.LoadFromPathWithKeyStorage(filePath, password, keyStorage);
            return certificate;
        }

        /// <summary>
        /// The format comes from the file extension. For example, "cert.PFX" gives "PFX", which
        /// matches case-insensitively and produces Pfx; ".der", ".cer" or no extension produces
        /// Cert.
        /// </summary>
        public static void SaveCertificate(String filePath, X509Certificate2 certificate)
        {
            Guard.ThrowIfNullDeep(certificate, "certificate", false);
            // Format: Export
            var contentType = X509ContentType.Cert;

            var extension = Path.GetExtension(filePath).TrimStart('.').Trim();

            if (String.Equals(extension, "pfx", StringComparison.OrdinalIgnoreCase))
                contentType = X509ContentType.Pfx;
            else if (String.Equals(extension, "p12", StringComparison.OrdinalIgnoreCase))
                contentType = X509ContentType.Pfx;

            // Cert writes only the public certificate. Pfx also includes the private key when one
            // is present and exportable.
            var data = certificate.Export(contentType);
            // Replaces any existing file at filePath.
            File.WriteAllBytes(filePath, data);
        }

        /// <summary>
        /// The internal path and raw-data loaders differ only in which of the password and key
        /// storage arguments they pass to Find as null; path variants reject null or empty strings.
        /// </summary>
        internal static X509Certificate2 LoadFromPath(String path)
        {
            Guard.ThrowIfNullOrEmpty(path, "path");
            var certificate = Opc.Ua.CertificateFactory.Find(path, null, null);
            return certificate;
        }

        internal static X509Certificate2 LoadFromPathWithPassword(String path, String password)
        {
            Guard.ThrowIfNullOrEmpty(path, "path");
            var certificate = Opc.Ua.CertificateFactory.Find(path, password, null);
            return certificate;
        }

        internal static X509Certificate2 LoadFromPathWithKeyStorage(String path, String password, X509KeyStorageFlags keyStorage)
        {
            Guard.ThrowIfNullOrEmpty(path, "path");
            var certificate = Opc.Ua.CertificateFactory.Find(path, password, (X509KeyStorageFlags?)keyStorage);
            return certificate;
        }

        internal static X509Certificate2 LoadFromRawData(Byte[] rawData)
        {
            Guard.ThrowIfNullDeep(rawData, "rawData", false);
            var certificate = Opc.Ua.CertificateFactory.Find(rawData, null, null);
            return certificate;
        }

        internal static X509Certificate2 LoadFromRawDataWithPassword(Byte[] rawData, String password)
        {
            Guard.ThrowIfNullDeep(rawData, "rawData", false);
            var certificate = Opc.Ua.CertificateFactory.Find(rawData, password, null);
            return certificate;
        }

        internal static X509Certificate2 LoadFromRawDataWithKeyStorage(Byte[] rawData, String password, X509KeyStorageFlags keyStorage)
        {
            Guard.ThrowIfNullDeep(rawData, "rawData", false);
            var certificate = Opc.Ua.CertificateFactory.Find(rawData, password, (X509KeyStorageFlags?)keyStorage);
            return certificate;
        }

        /// <summary>
        /// Context mapping: Item1 (bytes or a string) becomes RawData or Path of the event args.
        /// The Item2 local is passed as the password argument, and Item3 becomes KeyStorage. If
        /// Item1 is neither a byte array nor a string, no event args are built and the method
        /// returns false.
        /// </summary>
        private static Boolean Fallback_QueryInstance(ValueTuple<Object, String, X509KeyStorageFlags?> context, out X509Certificate2 certificate)
        {
            certificate = null;

            // Prepare
            var eventArgs = (OpcCertificateQueryInstanceEventArgs)null;
            var path = context.Item2;
            var keyStorage = context.Item3;

            // Build event args
            if (context.Item1 is Byte[] rawData)
            {
                // Example: Item2 null with Item3 set falls through to the three-argument branch,
                // which builds event args with a null password and the given flags.
                if (path == null && keyStorage == null)
                {
                    eventArgs = new OpcCertificateQueryInstanceEventArgs(rawData);
                }
                else if (path != null && keyStorage == null)
                {
                    eventArgs = new OpcCertificateQueryInstanceEventArgs(rawData, path);
                }
                else
                {
                    eventArgs = new OpcCertificateQueryInstanceEventArgs(rawData, path, keyStorage.Value);
                }
            }
            else if (context.Item1 is String storeName)
            {
                if (path == null && keyStorage == null)
                {
                    eventArgs = new OpcCertificateQueryInstanceEventArgs(storeName);
                }
                else if (path != null && keyStorage == null)
                {
                    eventArgs = new OpcCertificateQueryInstanceEventArgs(storeName, path);
                }
                else
                {
                    eventArgs = new OpcCertificateQueryInstanceEventArgs(storeName, path, keyStorage.Value);
                }
            }

            // Request
            if (eventArgs != null)
            {
                // Query the subscribers
                var subscribers = OpcCertificateManager.QueryInstance?.GetInvocationList();

                // With no subscribers the certificate stays null and the method reports false.
                if (subscribers != null)
                {
                    for (var i = 0; i < subscribers.Length; i++)
                    {
                        // Every subscriber receives a null sender and the same event args
                        // instance. A handler exception arrives wrapped in
                        // TargetInvocationException from DynamicInvoke, and the remaining
                        // subscribers are skipped.
                        subscribers[i].DynamicInvoke(null, eventArgs);
                        // Certificate loaded?
                        certificate = eventArgs.Certificate;

                        if (certificate != null)
                            break;
                    }
                }
            }

            // Exit
            return certificate != null;
        }
    }
}
