namespace Opc.DaldaNix;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Opc.Ua;

/// <summary>
///   Provides access to easy and customizable creation, loading, and storing of X.509
///   certificates for secure communication.
/// </summary>
public static class OpcCertificateManager {

    /// <summary>
    /// Only changed through the lock-free add and remove accessors below, so a read of this field
    /// always sees a complete delegate list.
    /// </summary>
    private static OpcCertificateQueryInstanceEventHandler? queryInstance;



    /// <summary>
    /// Routes every certificate load of the factory through the QueryInstance handlers first. When
    /// no handler supplies one, null is returned.
    /// </summary>
    static OpcCertificateManager() {
        CertificateFactory.QueryCertificate = ((argument) => {
            X509Certificate2? certificate;
            if (TryLoadCertificate(argument, out certificate)) {
                return certificate;
            }

            return null;
        });
    }



    /// <summary>
    ///   Occurs when an X.509 certificate is requested from an source.
    /// </summary>
    public static event OpcCertificateQueryInstanceEventHandler QueryInstance {
        // Lock-free subscribe: combine with the snapshot and publish only if no other thread
        // changed the field meanwhile, otherwise retry with the newer value.
        add {
            var current = queryInstance;
            OpcCertificateQueryInstanceEventHandler? original;
            do {
                original = current;
                var updated = (OpcCertificateQueryInstanceEventHandler) Delegate.Combine(original, value);
                // CompareExchange returns the value it found, so a mismatch with the snapshot
                // means a concurrent add or remove happened and the loop repeats.
                current = Interlocked.CompareExchange(ref queryInstance, updated, original);
            } while (current != original);
        }
        // Same retry loop as add. Removing a handler that is not subscribed leaves the list
        // unchanged.
        remove {
            var current = queryInstance;
            OpcCertificateQueryInstanceEventHandler? original;
            do {
                original = current;
                var updated = (OpcCertificateQueryInstanceEventHandler) Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref queryInstance, updated, original);
            } while (current != original);
        }
    }



    /// <summary>
    ///   Creates an X.509 certificate based on the specified application
    ///   instance with a standard store.
    /// </summary>
    /// <param name="instance">
    ///   An instance of the application.
    /// </param>
    /// <returns>
    ///   An <see cref="X509Certificate2" /> if successfully created; otherwise,
    ///   <see langword="null" />.
    /// </returns>
    [CLSCompliant(false)]
    public static X509Certificate2 CreateCertificate(IOpcApplicationInstance instance) {
        return OpcCertificateManager.CreateCertificate(instance, null);
    }

    /// <summary>
    ///   Creates an X.509 certificate based on the specified application
    ///   instance and custom store.
    /// </summary>
    /// <param name="instance">
    ///   An instance of the application.
    /// </param>
    /// <param name="store">
    ///   Information about the certificate store or <see langword="null" />
    ///   for a standard store.
    /// </param>
    /// <returns>
    ///   An <see cref="X509Certificate2" /> if successfully created; otherwise,
    ///   <see langword="null" />.
    /// </returns>
    [CLSCompliant(false)]
    public static X509Certificate2 CreateCertificate(IOpcApplicationInstance instance, OpcCertificateStoreInfo? store) {
        ArgumentValidator.IsNotNull(instance, nameof(instance));

        var settings = OpcCertificateSettings.Of(instance);
        return OpcCertificateManager.CreateCertificate(settings, store);
    }

    /// <summary>
    ///   Creates an X.509 certificate based on the specified certificate
    ///   settings with a standard store.
    /// </summary>
    /// <param name="settings">
    ///   Settings applicable for the X.509 certificate.
    /// </param>
    /// <returns>
    ///   An <see cref="X509Certificate2" /> if successfully created; otherwise,
    ///   <see langword="null" />.
    /// </returns>
    public static X509Certificate2 CreateCertificate(OpcCertificateSettings settings) {
        return OpcCertificateManager.CreateCertificate(settings, null);
    }

    /// <summary>
    ///   Creates an X.509 certificate based on the specified certificate
    ///   settings and a custom store.
    /// </summary>
    /// <param name="settings">
    ///   Settings applicable for the X.509 certificate.
    /// </param>
    /// <param name="store">
    ///   Information about the certificate store or <see langword="null" />
    ///   for a standard store.
    /// </param>
    /// <returns>
    ///   An <see cref="X509Certificate2" /> if successfully created; otherwise,
    ///   <see langword="null" />.
    /// </returns>
    public static X509Certificate2 CreateCertificate(OpcCertificateSettings settings, OpcCertificateStoreInfo? store) {
        ArgumentValidator.IsNotNull(settings, nameof(settings));

        var applicationUri = settings.ApplicationUri;
        var applicationUriText = (string?) null;
        if (applicationUri != null) {
            applicationUriText = applicationUri.ToString();
        }

        var domainNames = settings.DomainNames;
        // An empty list falls back to the local host name. The host name is added to the caller's
        // settings collection, so the settings object itself changes.
        if (domainNames.Count == 0) {
            domainNames.Add(Dns.GetHostName());
        }

        var type = "Store";
        // Without a store the path is always empty, so the certificate goes to the standard store.
        if (store == null) {
            return CertificateFactory.CreateCertificate(
                "Store",
                store?.Path ?? string.Empty,
                null,
                applicationUriText,
                 settings.ApplicationName,
                 settings.SubjectName,
                domainNames.Cast<string>().ToList<string>(),
                (ushort) settings.KeySize,
                DateTime.Now.Subtract(
                    TimeSpan.FromDays(
                    1.0)),
                (ushort) settings.Lifetime,
                 CertificateFactory.DefaultHashSize,
                false,
                null,
                null,
                0);
        }

        // File stores need their directory resolved and created before the factory writes into it.
        if (store.PathType == OpcCertificateStorePathType.File) {
            type = "File";
            Utils.GetAbsoluteDirectoryPath(store.Path, true, true, true);
        }

        return CertificateFactory.CreateCertificate(
            type,
            store.Path,
            null,
            applicationUriText,
            settings.ApplicationName,
            settings.SubjectName,
            domainNames.Cast<string>().ToList<string>(),
            (ushort)settings.KeySize,
            DateTime.Now.Subtract(
                TimeSpan.FromDays(
                1.0)),
            (ushort)settings.Lifetime,
            CertificateFactory.DefaultHashSize,
            false,
            null,
            null,
            0);
    }

    /// <summary>
    ///   Loads an X.509 certificate from the specified local file path.
    /// </summary>
    /// <param name="filePath">
    ///   The path of the certificate file.
    /// </param>
    /// <returns>
    ///   An <see cref="X509Certificate2" /> if successfully loaded; otherwise,
    ///   <see langword="null" />.
    /// </returns>
    public static X509Certificate2 LoadCertificate(string filePath) {
        return OpcCertificateManager.LoadCertificate(filePath, null);
    }

    /// <summary>
    ///   Loads an X.509 certificate from the specified local file path.
    /// </summary>
    /// <param name="filePath">
    ///   The path of the certificate file.
    /// </param>
    /// <param name="password">
    ///   The in-clear password to open the certificate.
    /// </param>
    /// <returns>
    ///   An <see cref="X509Certificate2" /> if successfully loaded; otherwise,
    ///   <see langword="null" />.
    /// </returns>
    public static X509Certificate2 LoadCertificate(string filePath, string? password) {
        ArgumentValidator.IsNotNull(filePath, nameof(filePath));

        // Exportable lets the loaded key be saved again as PFX. UserKeySet keeps the key in the
        // current user's key store rather than the machine's.
        var keyStorage =
            X509KeyStorageFlags.Exportable |
            X509KeyStorageFlags.UserKeySet;

        return OpcCertificateManager.GetCertificateFromPathWithKeyStorage(filePath, password, keyStorage);
    }

    /// <summary>
    ///   Saves an X.509 certificate to the specified local file path.
    /// </summary>
    /// <param name="filePath">
    ///   The path of the certificate file.
    /// </param>
    /// <param name="certificate">
    ///   The X.509 certificate to save to the specified file path.
    /// </param>
    public static void SaveCertificate(string filePath, X509Certificate2 certificate) {
        ArgumentValidator.IsNotNull(certificate, nameof(certificate));

        var fileContentType = X509ContentType.Cert;
        // Only the extension picks the format: ".pfx" or ".p12" in any case exports with the
        // private key as PFX, any other extension exports the public certificate only.
        var fileExtension = Path.GetExtension(filePath).TrimStart('.').Trim();

        if (String.Equals(fileExtension, "pfx", StringComparison.OrdinalIgnoreCase)) {
            fileContentType = X509ContentType.Pfx;
        }
        else if (String.Equals(fileExtension, "p12", StringComparison.OrdinalIgnoreCase)) {
            fileContentType = X509ContentType.Pfx;
        }

        // An empty password: Mono reads no PKCS#12 back that was exported without one.
        var certificateData = certificate.Export(fileContentType, string.Empty);
        // Overwrites an existing file at that path.
        File.WriteAllBytes(filePath, certificateData);
    }

    internal static X509Certificate2 GetCertificateFromPath(string path) {
        ArgumentValidator.IsNotNullOrEmpty(path, nameof(path));

        return CertificateFactory.Load(path, null, null);
    }

    internal static X509Certificate2 GetCertificateFromPathWithPassword(string path, string? password) {
        ArgumentValidator.IsNotNullOrEmpty(path, nameof(path));

        return CertificateFactory.Load(path, password, null);
    }

    internal static X509Certificate2 GetCertificateFromPathWithKeyStorage(string path, string? password, X509KeyStorageFlags keyStorage) {
        ArgumentValidator.IsNotNullOrEmpty(path, nameof(path));

        return CertificateFactory.Load(path, password, keyStorage);
    }

    internal static X509Certificate2 GetCertificateFromRawData(byte[] rawData) {
        ArgumentValidator.IsNotNull(rawData, nameof(rawData));

        return CertificateFactory.Load(rawData, null, null);
    }

    internal static X509Certificate2 GetCertificateFromRawDataWithPassword(byte[] rawData, string? password) {
        ArgumentValidator.IsNotNull(rawData, nameof(rawData));

        return CertificateFactory.Load(rawData, password, null);
    }

    internal static X509Certificate2 GetCertificateFromRawDataWithKeyStorage(byte[] rawData, string? password, X509KeyStorageFlags keyStorage) {
        ArgumentValidator.IsNotNull(rawData, nameof(rawData));

        return CertificateFactory.Load(rawData, password, keyStorage);
    }



    /// <summary>
    /// Turns a load request from the certificate factory into event args. A source that is neither
    /// a byte array nor a string creates no args, so no handler runs and false is returned.
    /// </summary>
    private static Boolean TryLoadCertificate((Object source, String? password, X509KeyStorageFlags? keyStorage) argument, out X509Certificate2? output) {
        output = null;

        OpcCertificateQueryInstanceEventArgs? e = null;
        var password = argument.password;
        var keyStorage = argument.keyStorage;
        if (argument.source is Byte[] rawData) {
            // The args constructor is chosen by which of password and key storage are set. A key
            // storage without a password takes the three-argument path with a null password.
            if (password == null && !keyStorage.HasValue) {
                e = new OpcCertificateQueryInstanceEventArgs(rawData);
            }
            else if (password != null && !keyStorage.HasValue) {
                e = new OpcCertificateQueryInstanceEventArgs(rawData, password);
            }
            else {
                e = new OpcCertificateQueryInstanceEventArgs(rawData, password!, keyStorage!.Value);
            }
        }
        else if (argument.source is String path) {
            if (password == null && !keyStorage.HasValue) {
                e = new OpcCertificateQueryInstanceEventArgs(path);
            }
            else if (password != null && !keyStorage.HasValue) {
                e = new OpcCertificateQueryInstanceEventArgs(path, password);
            }
            else {
                e = new OpcCertificateQueryInstanceEventArgs(path, password!, keyStorage!.Value);
            }
        }

        if (e != null) {
            // Reads the field once, so handlers that subscribe or unsubscribe during the loop do
            // not affect this call.
            var handler = OpcCertificateManager.queryInstance;
            var handlers = handler?.GetInvocationList();
            if (handlers != null) {
                for (var index = 0; index < handlers.Length; index++) {
                    // Handlers run in subscription order on the same args object. The first one
                    // that sets Certificate wins and the rest are skipped.
                    _ = handlers[index].DynamicInvoke(null, e);
                    output = e.Certificate;

                    if (output != null) {
                        break;
                    }
                }
            }
        }

        return output != null;
    }

}
