/*
 * Resolves and maintains the certificate stores of one OPC UA application instance, and makes sure
 * that instance ends up with a usable application certificate. The public store properties read
 * the instance's SecurityConfiguration, fill in any missing section with default directory paths
 * from the static path helpers, and cache one wrapper per store. EnsureApplicationCertificateCore
 * drives the certificate check. ValidateApplicationCertificate and FetchCertificate search the
 * configured store, the instance may supply a replacement through QueryCertificate, and otherwise
 * a new certificate can be created. A resulting certificate is copied into the trusted peer store
 * and, for servers, into the discovery server's trust list. Default paths come from one shared
 * static probing collection chosen once, with a Unity fallback when that collection is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Opc.Ua;
using Opc.Ua.Security;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Manages the certificates and stores of an application instance.
    /// </summary>
    /// <seealso cref="IOpcApplicationInstance"/>
    public partial class OpcCertificateStores
    {
        /// <summary>
        /// The owning application instance; its Configuration holds every store identifier this
        /// class reads and writes.
        /// </summary>
        private IOpcApplicationInstance instance;

        /// <summary>
        /// Shared by all instances of this class and filled once by the static constructor.
        /// </summary>
        private static readonly OpcPathProbingCollection pathProbings;

        private bool autoCreateCertificate;
        /// <summary>
        /// Picks the process-wide probing list once. When UnityEngine.Application can be resolved,
        /// the list is left empty so that GetDefaultCertificateStoresPath switches to Unity's
        /// persistentDataPath. Otherwise it probes the current directory, the common application
        /// data folder and the per-user application data folder.
        /// </summary>
        static OpcCertificateStores()
        {
            if (IsRunningInsideUnity())
            {
                // unity detected, we use its special auto detection instead
                pathProbings = new OpcPathProbingCollection();
            }
            else
            {
                // unity not detected, do default probing
                pathProbings = new OpcPathProbingCollection
                {
                    new OpcDirectoryPathProbing("."),
                    new OpcSpecialFolderPathProbing(Environment.SpecialFolder.CommonApplicationData),
                    new OpcSpecialFolderPathProbing(Environment.SpecialFolder.ApplicationData)
                };
            }
        }

        /// <summary>
        /// Guard rejects a null instance before anything else is stored.
        /// </summary>
        internal OpcCertificateStores(IOpcApplicationInstance instance)
        {
            Guard.ThrowIfNullDeep(instance, nameof(instance), false);

            this.instance = instance;
            // Creation is on by default; EnsureApplicationCertificateCore only creates a
            // certificate when this is true and QueryCertificate returned nothing.
            AutoCreateCertificate = true;
        }

        /// <summary>
        /// Gets the collection of path probings that are used to scan for a valid certificate store.
        /// </summary>
        public static OpcPathProbingCollection PathProbings
        {
            // Every caller gets the same static collection, so entries added here change the
            // defaults for all instances and, once the list is non-empty, also disable the Unity
            // lookup.
            get => pathProbings;
        }

        /// <summary>
        /// Gets the information about the store for private keys (i.e. the instance certificate) of the application instance.
        /// </summary>
        /// <returns>
        /// The information about the store, if the application certificate has been configured;
        /// otherwise, a new store with default paths.
        /// </returns>
        public OpcCertificateStoreInfo ApplicationStore
        {
            // Reading this property can modify the configuration. A missing SecurityConfiguration
            // or ApplicationCertificate is created and stored back, the latter pointing at a
            // Directory store under GetDefaultApplicationStorePath when that path can be
            // determined. The cached wrapper is reset in those cases, and it is also rebuilt
            // whenever its content differs from the identifier currently in the configuration, for
            // example after EnsureApplicationCertificateCore replaced the identifier.
            get {
                var security = instance.Configuration.SecurityConfiguration;
                if (security == null)
                {
                    security = new SecurityConfiguration();
                    instance.Configuration.SecurityConfiguration = security;

                    // A fresh configuration invalidates any wrapper built over the previous one.
                    applicationStoreInfo = null;
                }

                var identifier = security.ApplicationCertificate;
                if (identifier == null)
                {
                    identifier = new CertificateIdentifier();

                    string storePath = GetDefaultApplicationStorePath();
                    // When no default path can be resolved, the identifier stays without store
                    // type and path.
                    if (!string.IsNullOrEmpty(storePath))
                    {
                        identifier.StoreType = CertificateStoreType.Directory;
                        identifier.StorePath = storePath;
                    }

                    security.ApplicationCertificate = identifier;
                    applicationStoreInfo = null;
                }

                // GetContent yields the identifier the wrapper was built over, so this comparison
                // catches identifiers that were replaced directly in the configuration.
                if (applicationStoreInfo == null || ContainerExtensions.GetContent(applicationStoreInfo) != identifier)
                {
                    applicationStoreInfo = new OpcCertificateStoreInfo(identifier);
                }

                return applicationStoreInfo;
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether a missing instance certificate should be automatically created.
        /// </summary>
        public bool AutoCreateCertificate { get => autoCreateCertificate; set => autoCreateCertificate = value; }

        /// <summary>
        /// Gets the information about the store for invalid certificates of the application instance.
        /// </summary>
        /// <returns>
        /// The information about the store, if the rejected certificate store has been configured;
        /// otherwise, a new store with default paths.
        /// </returns>
        public OpcCertificateStoreInfo RejectedStore
        {
            // Uses the same lazy-default and caching pattern as ApplicationStore, but with a
            // CertificateStoreIdentifier, GetDefaultRejectedStorePath and a wrapper tagged as
            // Rejected.
            get
            {
                var security = instance.Configuration.SecurityConfiguration;
                if (security == null)
                {
                    security = new SecurityConfiguration();
                    instance.Configuration.SecurityConfiguration = security;

                    rejectedStoreInfo = null;
                }

                var identifier = security.RejectedCertificateStore;
                if (identifier == null)
                {
                    identifier = new CertificateStoreIdentifier();

                    string storePath = GetDefaultRejectedStorePath();
                    if (!string.IsNullOrEmpty(storePath))
                    {
                        identifier.StoreType = CertificateStoreType.Directory;
                        identifier.StorePath = storePath;
                    }

                    security.RejectedCertificateStore = identifier;
                    rejectedStoreInfo = null;
                }

                if (rejectedStoreInfo == null || ContainerExtensions.GetContent(rejectedStoreInfo) != identifier)
                {
                    rejectedStoreInfo = new OpcCertificateStoreInfo(identifier, OpcCertificateStoreType.Rejected);
                }

                return rejectedStoreInfo;
            }
        }

        /// <summary>
        /// Gets the information about the store for trusted issuer certificates of the application instance.
        /// </summary>
        /// <returns>
        /// The information about the store, if a trusted issuer certificate store has been configured;
        /// otherwise, a new store with default paths.
        /// </returns>
        public OpcCertificateStoreInfo TrustedIssuerStore
        {
            // Same pattern with a CertificateTrustList. Because both default path helpers append
            // "Trusted", a defaulted issuer store points at the same directory as a defaulted peer
            // store.
            get
            {
                var security = instance.Configuration.SecurityConfiguration;
                if (security == null)
                {
                    security = new SecurityConfiguration();
                    instance.Configuration.SecurityConfiguration = security;

                    trustedIssuerStoreInfo = null;
                }

                var identifier = security.TrustedIssuerCertificates;
                if (identifier == null)
                {
                    identifier = new CertificateTrustList();

                    string storePath = GetDefaultTrustedIssuerStorePath();
                    if (!string.IsNullOrEmpty(storePath))
                    {
                        identifier.StoreType = CertificateStoreType.Directory;
                        identifier.StorePath = storePath;
                    }

                    security.TrustedIssuerCertificates = identifier;
                    trustedIssuerStoreInfo = null;
                }

                if (trustedIssuerStoreInfo == null || ContainerExtensions.GetContent(trustedIssuerStoreInfo) != identifier)
                {
                    trustedIssuerStoreInfo = new OpcCertificateStoreInfo(identifier, OpcCertificateStoreType.TrustedIssuer);
                }

                return trustedIssuerStoreInfo;
            }
        }

        /// <summary>
        /// Gets the information about the store for trusted peer certificates of the application instance.
        /// </summary>
        /// <returns>
        /// The information about the store, if a trusted peer certificate store has been configured;
        /// otherwise, a new store with default paths.
        /// </returns>
        public OpcCertificateStoreInfo TrustedPeerStore
        {
            // Same pattern for the peer trust list; CheckAsTrustedPeer writes into the store
            // configured here.
            get
            {
                var security = instance.Configuration.SecurityConfiguration;
                if (security == null)
                {
                    security = new SecurityConfiguration();
                    instance.Configuration.SecurityConfiguration = security;

                    trustedPeerStoreInfo = null;
                }

                var identifier = security.TrustedPeerCertificates;
                if (identifier == null)
                {
                    identifier = new CertificateTrustList();

                    string storePath = GetDefaultTrustedPeerStorePath();
                    if (!string.IsNullOrEmpty(storePath))
                    {
                        identifier.StoreType = CertificateStoreType.Directory;
                        identifier.StorePath = storePath;
                    }

                    security.TrustedPeerCertificates = identifier;
                    trustedPeerStoreInfo = null;
                }

                if (trustedPeerStoreInfo == null || ContainerExtensions.GetContent(trustedPeerStoreInfo) != identifier)
                {
                    trustedPeerStoreInfo = new OpcCertificateStoreInfo(identifier, OpcCertificateStoreType.TrustedPeer);
                }

                return trustedPeerStoreInfo;
            }
        }

        /// <summary>
        /// Unlike the public store properties, these private accessors read the configuration
        /// directly and create nothing. The setter replaces the whole identifier, which makes
        /// ApplicationStore rebuild its cached wrapper on its next read.
        /// </summary>
        private CertificateIdentifier ApplicationCertificate
        {
            get => instance.Configuration.SecurityConfiguration.ApplicationCertificate;
            set => instance.Configuration.SecurityConfiguration.ApplicationCertificate = value;
        }

        /// <summary>
        /// May be null; ValidateCertificate then treats every certificate as valid, and
        /// EnsureApplicationCertificateCore skips the validator update.
        /// </summary>
        private CertificateValidator CertificateValidator
        {
            get => instance.Configuration.CertificateValidator;
        }

        /// <summary>
        /// False when no identifier is configured; validation then reports MissingIdentifier, while
        /// EnsureApplicationCertificateCore and DeleteApplicationCertificate throw
        /// InvalidOperationException.
        /// </summary>
        private bool HasApplicationCertificate
        {
            get => ApplicationCertificate != null;
        }

        private SecurityConfiguration SecurityConfiguration
        {
            get => instance.Configuration.SecurityConfiguration;
        }

        /// <summary>
        /// Gets the default store path of the application certificate.
        /// </summary>
        public static string GetDefaultApplicationStorePath()
        {
            // The base path already ends in a separator, so plain concatenation works. Example:
            // C:\ProgramData\OPC Foundation\CertificateStores\ becomes ...\CertificateStores\App.
            // The result is null when no base path was found.
            var storesPath = GetDefaultCertificateStoresPath();
            if (!string.IsNullOrEmpty(storesPath))
            {
                return storesPath + "App";
            }

            return null;
        }

        /// <summary>
        /// Gets the default store path of the certificate stores.
        /// </summary>
        public static string GetDefaultCertificateStoresPath()
        {
            // Computes the base directory, ending in a separator, that every default store path is
            // appended to. Example on Windows: a probed C:\ProgramData becomes C:\ProgramData\OPC
            // Foundation\CertificateStores\, while a probed current directory D:\app becomes
            // D:\app\CertificateStores\.
            var probings = PathProbings;
            // A local list is built here so the Unity lookup never modifies the shared static
            // collection.
            if (probings.Count == 0 && IsRunningInsideUnity())
            {
                // special problem with unity,
                // Application.persistentDataPath behaves different on mac/linux/windows
                // http://forum.unity3d.com/threads/persistentdatapath-split-into-two-paths.378834/
                //
                // See what unity easily detects if we are nearby and not query UnityEngine.dll
                // directly since this would result in a early dependency exception on load...
                var type = DetectUnityApplication();
                // Reflection keeps UnityEngine optional. A null type, or a member that is not a
                // property, leaves probings empty; the property is static, hence GetValue(null).
                if (type?.GetMember("persistentDataPath").FirstOrDefault() is PropertyInfo prop)
                {
                    var p = prop.GetValue(null) as string;
                    if (!string.IsNullOrEmpty(p))
                    {
                        // doesn't work with subpath, so we need the exact path
                        probings = new OpcPathProbingCollection {
                            new OpcDirectoryPathProbing(p)
                        };
                    }
                }
            }

            // Only a non-empty evaluation gets subfolders appended; a null or empty result is
            // returned as it is.
            var storesPath = probings.Evaluate();
            if (!string.IsNullOrEmpty(storesPath))
            {
                // evaluates for a called "OPC Foundation" within the result path of path probings.
                // files are placed inside a additional folder so we dont polute the base appserv directory.
                if (storesPath != Path.GetFullPath("."))
                {
                    storesPath = Path.Combine(storesPath, "OPC Foundation");
                }

                // The trailing separator lets the per-store helpers append App, Rejected or
                // Trusted directly.
                storesPath = $@"{storesPath}{Path.DirectorySeparatorChar}CertificateStores{Path.DirectorySeparatorChar}";
            }

            return storesPath;
        }

        /// <summary>
        /// Gets the default store path of the rejected certificates.
        /// </summary>
        public static string GetDefaultRejectedStorePath()
        {
            // Same pattern as GetDefaultApplicationStorePath, using the Rejected suffix; null when
            // no base path exists.
            var storesPath = GetDefaultCertificateStoresPath();
            if (!string.IsNullOrEmpty(storesPath))
            {
                return storesPath + "Rejected";
            }

            return null;
        }

        /// <summary>
        /// Gets the default store path of the trusted issuer certificates.
        /// </summary>
        public static string GetDefaultTrustedIssuerStorePath()
        {
            // Appends "Trusted", the same suffix GetDefaultTrustedPeerStorePath uses, so issuer
            // and peer certificates default to one directory.
            var storesPath = GetDefaultCertificateStoresPath();
            if (!string.IsNullOrEmpty(storesPath))
            {
                return storesPath + "Trusted";
            }

            return null;
        }

        /// <summary>
        /// Gets the default store path of the trusted peer certificates.
        /// </summary>
        public static string GetDefaultTrustedPeerStorePath()
        {
            // Returns the same directory as the issuer store default.
            var storesPath = GetDefaultCertificateStoresPath();
            if (!string.IsNullOrEmpty(storesPath))
            {
                return storesPath + "Trusted";
            }

            return null;
        }

        /// <summary>
        /// Translates certificate-related OPC UA status codes one to one into the library's result
        /// enum through a chain of equality checks. Any other code, including a good one, falls
        /// back to Invalid. ValidateCertificate calls it only with codes that are not good.
        /// </summary>
        internal static OpcCertificateValidationResult MapCertificateValidationResult(StatusCode statusCode)
        {
            if (statusCode == StatusCodes.BadCertificateInvalid)
            {
                return OpcCertificateValidationResult.Invalid;
            }

            if (statusCode == StatusCodes.BadCertificateUntrusted)
            {
                return OpcCertificateValidationResult.Untrusted;
            }

            if (statusCode == StatusCodes.BadCertificateChainIncomplete)
            {
                return OpcCertificateValidationResult.ChainIncomplete;
            }

            if (statusCode == StatusCodes.BadCertificateUriInvalid)
            {
                return OpcCertificateValidationResult.UriInvalid;
            }

            if (statusCode == StatusCodes.BadCertificateHostNameInvalid)
            {
                return OpcCertificateValidationResult.HostNameInvalid;
            }

            if (statusCode == StatusCodes.BadCertificateUseNotAllowed)
            {
                return OpcCertificateValidationResult.UseNotAllowed;
            }

            if (statusCode == StatusCodes.BadCertificateRevocationUnknown)
            {
                return OpcCertificateValidationResult.RevocationUnknown;
            }

            if (statusCode == StatusCodes.BadCertificateRevoked)
            {
                return OpcCertificateValidationResult.Revoked;
            }

            if (statusCode == StatusCodes.BadCertificateTimeInvalid)
            {
                return OpcCertificateValidationResult.TimeInvalid;
            }

            if (statusCode == StatusCodes.BadCertificateIssuerUseNotAllowed)
            {
                return OpcCertificateValidationResult.IssuerUseNotAllowed;
            }

            if (statusCode == StatusCodes.BadCertificateIssuerRevocationUnknown)
            {
                return OpcCertificateValidationResult.IssuerRevocationUnknown;
            }

            if (statusCode == StatusCodes.BadCertificateIssuerRevoked)
            {
                return OpcCertificateValidationResult.IssuerRevoked;
            }

            if (statusCode == StatusCodes.BadCertificateIssuerTimeInvalid)
            {
                return OpcCertificateValidationResult.IssuerTimeInvalid;
            }

            return OpcCertificateValidationResult.Invalid;
        }

        /// <summary>
        /// Looks up UnityEngine.Application by assembly-qualified name, so no compile-time
        /// reference to UnityEngine is needed. Type.GetType returns null when the type is not
        /// found, and any exception thrown while loading is turned into null as well.
        /// </summary>
        private static Type DetectUnityApplication()
        {
            string assemblyQualifiedName = "UnityEngine.Application, UnityEngine.CoreModule, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null";
            try
            {
                return Type.GetType(assemblyQualifiedName);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Called from the static constructor and from GetDefaultCertificateStoresPath; each call
        /// repeats the type lookup.
        /// </summary>
        private static bool IsRunningInsideUnity()
        {
            return DetectUnityApplication() != null;
        }

        /// <summary>
        /// Copies settings into another instance's stores: the auto-create flag and, through
        /// CopyLocationTo, the location of each of the four stores. Both sides are read through the
        /// public properties, so missing security sections on either instance are first created
        /// with defaults. A null target is ignored.
        /// </summary>
        internal void CopyTo(OpcCertificateStores store)
        {
            if (store == null)
            {
                return;
            }

            store.AutoCreateCertificate = AutoCreateCertificate;
            ApplicationStore.CopyLocationTo(store.ApplicationStore);
            RejectedStore.CopyLocationTo(store.RejectedStore);
            TrustedIssuerStore.CopyLocationTo(store.TrustedIssuerStore);
            TrustedPeerStore.CopyLocationTo(store.TrustedPeerStore);
        }

        /// <summary>
        /// Makes sure the instance ends up with a usable application certificate. A valid
        /// certificate is re-added to the trusted peer store. Otherwise QueryCertificate receives
        /// the failure reason and may return a certificate; if it returns null and
        /// AutoCreateCertificate is set, the old certificate is deleted and a new one is created.
        /// When a certificate results, servers push it to the discovery server, ApplicationUri is
        /// taken from it, and it is stored on the identifier.
        /// </summary>
        internal void EnsureApplicationCertificateCore()
        {
            // A configured identifier is a precondition here, even though
            // ValidateApplicationCertificate could report its absence as MissingIdentifier.
            if (!HasApplicationCertificate)
            {
                throw new InvalidOperationException();
            }

            // check if the application has an certificate matching the given criterias.
            var validationResult = ValidateApplicationCertificate();
            X509Certificate2 certificate = null;

            if (validationResult == OpcCertificateValidationResult.Valid)
            {
                // Repeats the Default search that validation used, so the same lookup supplies the
                // certificate that is kept.
                certificate = FetchCertificateFromIdentifier();
                CheckAsTrustedPeer(certificate);
            }
            else
            {
                // try to query with specified result code
                certificate = instance.QueryCertificate(validationResult);

                // if no certificate has been returned, create a new certificate
                if (certificate == null && AutoCreateCertificate)
                {
                    Utils.Trace(Utils.TraceMasks.Information, "Creating application certificate.");

                    // The previous certificate is removed from the trusted issuer store and the
                    // application store before a replacement is created.
                    DeleteApplicationCertificate();

                    // Set only when the certificate object itself was placed into a new
                    // identifier; it tells the last step not to reload the private key from the
                    // store.
                    bool hasApplicationCertificate = false;

                    try
                    {
                        certificate = CreateApplicationCertificate();
                        ApplicationCertificate.Certificate = certificate;
                    }
                    catch (ServiceResultException ex)
                    {
                        // if storing of private keys is not supported this will fail. try without storing the private key.
                        if (ex.Result.Code == StatusCodes.BadNotSupported)
                        {
                            // Fallback: the certificate is read from, or saved to, a PFX file in
                            // the working directory. It replaces the whole identifier, so
                            // ApplicationStore rebuilds its wrapper on its next access.
                            certificate = CreateApplicationCertificateWithoutPrivateKey();
                            ApplicationCertificate = new CertificateIdentifier(certificate);

                            hasApplicationCertificate = true;
                        }
                        else
                        {
                            // Any other failure is wrapped with the instance's system context and
                            // propagates to the caller.
                            throw new OpcException(instance.SystemContext, ex);
                        }
                    }

                    CheckAsTrustedPeer(certificate);

                    // update the certificate validator
                    var security = SecurityConfiguration;
                    var hook = CertificateValidator;
                    // Update is asynchronous but is waited on synchronously, so the validator
                    // holds the new configuration before the method continues; it is skipped when
                    // no validator is configured.
                    hook?.Update(security).GetAwaiter().GetResult();

                    // load the stored private key if the identifier doesnt got a preloaded certificate instance.
                    if (!hasApplicationCertificate)
                    {
                        // Replaces the freshly created object with the one loaded from the store,
                        // passing no password, so the stored copy is the one used below.
                        certificate = security.ApplicationCertificate.LoadPrivateKey(null).GetAwaiter().GetResult();
                    }
                }
            }

            // set as application certificate and update application uri.
            if (certificate != null)
            {
                // Only server and client-and-server applications register with the local discovery
                // server; pure clients skip this.
                if (instance.ApplicationType == OpcApplicationType.ClientAndServer ||
                    instance.ApplicationType == OpcApplicationType.Server)
                {
                    AddToDiscoveryServerTrustList(certificate);
                }

                // get the uri from certificates san field.
                var uri = Utils.GetApplicationUriFromCertificate(certificate);
                // If the certificate has no URI, or the URI is not absolute, TryCreate leaves x
                // null and ApplicationUri is cleared.
                Uri.TryCreate(uri, UriKind.Absolute, out var x);

                instance.ApplicationUri = x;

                // Written through SecurityConfiguration again, because the identifier may have
                // been replaced above.
                SecurityConfiguration.ApplicationCertificate.Certificate = certificate;
            }
        }

        /// <summary>
        /// Writes into the trust store of a locally installed discovery server, found through its
        /// configuration file under the common application data folder. This application's
        /// certificate and, when it can be found, the discovery server's own certificate are both
        /// added to that one store. Every exception is traced and swallowed, so a missing or
        /// unreadable discovery server never stops certificate setup.
        /// </summary>
        private void AddToDiscoveryServerTrustList(X509Certificate2 certificate)
        {
            Utils.Trace(Utils.TraceMasks.Information, "Adding certificate to discovery server trust list.");

            try
            {
                string path = Utils.GetAbsoluteFilePath(@"%CommonApplicationData%\OPC Foundation\Config\Opc.Ua.DiscoveryServer.Config.xml", true, false, false, false);
                // A null path is treated as the server not being installed; the method returns
                // without touching any store.
                if (path == null)
                {
                    Utils.Trace(Utils.TraceMasks.Information, "Could not find the discovery server configuration file. Please confirm that it is installed.");
                    return;
                }

                Utils.Trace(Utils.TraceMasks.Information, "Adding certificate to discovery server trust list.");

                var configurationManager = new SecurityConfigurationManager();
                var securedApplication = configurationManager.ReadConfiguration(path);

                // get the certificate store
                CertificateStoreIdentifier identifier = SecuredApplication.FromCertificateStoreIdentifier(securedApplication.TrustedCertificateStore);

                AddCertificateToStore(certificate, identifier);

                // Looks up the discovery server's certificate from its configured identifier; a
                // null result skips the second add.
                certificate = SecuredApplication.FromCertificateIdentifier(securedApplication.ApplicationCertificate).Find(false).GetAwaiter().GetResult();

                if (certificate != null)
                {
                    AddCertificateToStore(certificate, identifier);
                }
            }
            catch (Exception ex)
            {
                Utils.Trace(ex, "Could not add certificate to discovery server trust list.");
            }
        }

        /// <summary>
        /// Adds the certificate to this application's trusted peer store. A missing configuration,
        /// a missing trusted peer list or an empty store path end the call early, the last with a
        /// trace. A store that cannot be opened, or a failed add, is only traced and never thrown.
        /// </summary>
        private void CheckAsTrustedPeer(X509Certificate2 certificate)
        {
            var security = SecurityConfiguration;
            if (security == null)
            {
                return;
            }

            var store = security.TrustedPeerCertificates;
            if (store == null)
            {
                return;
            }

            var storePath = store.StorePath;
            if (string.IsNullOrEmpty(storePath))
            {
                Utils.Trace(Utils.TraceMasks.Information, "WARNING: Trusted peer store not specified.");
                return;
            }

            // This method opens, owns and disposes the store; the ICertificateStore overload of
            // AddCertificateToStore does not dispose it.
            using (var storeOpen = store.OpenStore())
            {
                if (storeOpen == null)
                {
                    Utils.Trace("Could not open trusted peer store. StorePath={0}", storePath);
                    return;
                }

                try
                {
                    Utils.Trace(
                        Utils.TraceMasks.Information,
                        "Adding certificate to trusted peer store. StorePath={0}",
                        storePath);

                    AddCertificateToStore(certificate, storeOpen);
                }
                catch (Exception ex)
                {
                    Utils.Trace(
                        ex,
                        "Could not add certificate to trusted peer store. StorePath={0}",
                        storePath);
                }
            }
        }

        /// <summary>
        /// Opens, uses and disposes the store itself. Nothing happens if the thumbprint is already
        /// present. Otherwise every entry whose subject distinguished name and application URI both
        /// match the new certificate is deleted first, so the new certificate replaces earlier ones
        /// for the same subject and URI.
        /// </summary>
        private void AddCertificateToStore(X509Certificate2 certificate, CertificateStoreIdentifier identfier)
        {
            using (var storePath = identfier.OpenStore())
            {
                // A count of zero means this exact certificate is not stored yet.
                if (storePath.FindByThumbprint(certificate.Thumbprint).GetAwaiter().GetResult().Count == 0)
                {
                    string applicationUri = Utils.GetApplicationUriFromCertificate(certificate);

                    // delete any expired certificates with the same name.
                    var certificates = storePath.Enumerate().GetAwaiter().GetResult();
                    foreach (var system in certificates)
                    {
                        if (Utils.CompareDistinguishedName(system.Subject, certificate.Subject) &&
                            Utils.GetApplicationUriFromCertificate(system) == applicationUri)
                        {
                            storePath.Delete(system.Thumbprint).GetAwaiter().GetResult();
                        }
                    }

                    // copy the certificate without the private key.
                    var publicKey = OpcCertificateManager.LoadFromRawDataWithKeyStorage(
                        certificate.RawData,
                        null,
                        X509KeyStorageFlags.Exportable | X509KeyStorageFlags.UserKeySet);

                    // add to the store.
                    try
                    {
                        // RawData holds only the encoded certificate, so the added copy carries
                        // the public key only; that copy is disposed in finally whether or not Add
                        // throws.
                        storePath.Add(publicKey, null);
                    }
                    finally
                    {
                        publicKey?.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Works on a store the caller has opened and will dispose. Unlike the identifier overload,
        /// it compares subject distinguished names only, ignores the application URI, and stops at
        /// the first match. A match with the same thumbprint sets alreadyExists; any other match is
        /// deleted and the loop ends, so at most one entry is removed per call.
        /// </summary>
        private void AddCertificateToStore(X509Certificate2 certificate, ICertificateStore store)
        {
            if (store.FindByThumbprint(certificate.Thumbprint).GetAwaiter().GetResult().Count == 0)
            {
                List<string> distinguishedNames = Utils.ParseDistinguishedName(certificate.Subject);

                // delete any existing certificate with the same display name to prevent duplicates.
                bool alreadyExists = false;
                var certificates = store.Enumerate().GetAwaiter().GetResult();
                foreach (var system in certificates)
                {
                    if (Utils.CompareDistinguishedName(system, distinguishedNames))
                    {
                        if (system.Thumbprint == certificate.Thumbprint)
                        {
                            alreadyExists = true;
                            break;
                        }
                        store.Delete(system.Thumbprint);
                        break;
                    }
                }

                // add the certificate
                if (!alreadyExists)
                {
                    // copy the certificate without the private key.
                    var publicKey = OpcCertificateManager.LoadFromRawDataWithKeyStorage(
                        certificate.RawData,
                        null,
                        X509KeyStorageFlags.Exportable | X509KeyStorageFlags.UserKeySet);

                    // add to the store.
                    try
                    {
                        // As in the other overload, a public-key-only copy built from RawData is
                        // added and then disposed in finally.
                        store.Add(publicKey, null);
                    }
                    finally
                    {
                        publicKey?.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Creates the certificate for the instance in the ApplicationStore location; reading
        /// ApplicationStore may first fill in a default location.
        /// </summary>
        private X509Certificate2 CreateApplicationCertificate()
        {
            return OpcCertificateManager.CreateCertificate(instance, ApplicationStore);
        }

        private X509Certificate2 CreateApplicationCertificateWithoutPrivateKey()
        {
            // Used when the store cannot keep private keys. It reuses a PFX file in the working
            // directory, for example Demo.Temp.Certificate.pfx for an ApplicationName of Demo, or
            // creates a new certificate and tries to save it there.
            X509Certificate2 certificate = null;

            string filePath = Path.Combine(Environment.CurrentDirectory, instance.ApplicationName + ".Temp.Certificate.pfx");
            if (File.Exists(filePath))
            {
                certificate = OpcCertificateManager.LoadCertificate(filePath);
            }
            else
            {
                certificate = OpcCertificateManager.CreateCertificate(instance);

                try
                {
                    var export = certificate.Export(X509ContentType.Pfx);
                    // If the export throws NotSupportedException, the certificate is still
                    // returned but no file is written, so the next call creates another one.
                    File.WriteAllBytes(filePath, export);
                }
                catch (NotSupportedException)
                {
                    // .NET Core does not seem to allow export of keys.
                }
            }

            return certificate;
        }

        private void DeleteApplicationCertificate()
        {
            // Removes the current application certificate from the trusted issuer store and, when
            // it could be loaded, from the application store; a configured identifier is required.
            if (!HasApplicationCertificate)
            {
                throw new InvalidOperationException();
            }

            Utils.Trace(Utils.TraceMasks.Information, "Deleting application certificate.");

            /* CertificateIdentifer#Find will load the certificate if not already loaded */
            var certificate = ApplicationCertificate.Find()
                .GetAwaiter().GetResult();
            {
                // delete the certificate and private key from the application store.
                var security = SecurityConfiguration;
                if (security != null)
                {
                    var trusted = security.TrustedIssuerCertificates;
                    if (trusted != null)
                    {
                        // The configured thumbprint is the fallback and a certificate loaded by
                        // Find overrides it, so deletion from the issuer store is attempted with
                        // whatever thumbprint is known.
                        var thumbprint = ApplicationCertificate.Thumbprint;
                        if (certificate != null)
                        {
                            thumbprint = certificate.Thumbprint;
                        }

                        using (var store = trusted.OpenStore())
                        {
                            store.Delete(thumbprint)
                                .GetAwaiter()
                                .GetResult();
                        }
                    }
                }

                // Without a loaded certificate the application store is left untouched.
                if (certificate != null)
                {
                    using (var store = ApplicationCertificate.OpenStore())
                    {
                        store.Delete(certificate.Thumbprint)
                            .GetAwaiter()
                            .GetResult();
                    }
                }
            }
        }

        private OpcCertificateValidationResult ValidateApplicationCertificate()
        {
            // Classifies the configured certificate through a fixed cascade. No identifier gives
            // MissingIdentifier. A hit from the Default search is checked by the validator and, if
            // valid, by the domain and application URI checks. Otherwise the
            // FirstAvailableWithPrivateKey and then FirstAvailable searches decide between
            // MissingPrivateKey, InvalidThumbrint and Missing. EnsureApplicationCertificateCore
            // passes the result to QueryCertificate.
            if (!HasApplicationCertificate)
            {
                return OpcCertificateValidationResult.MissingIdentifier;
            }

            if (ApplicationCertificate.Certificate == null)
            {
                // With no certificate object loaded, the search runs by subject name, which is set
                // here to the application name; this writes into the configuration.
                ApplicationCertificate.SubjectName = instance.ApplicationName;
            }

            // loads a private key from any of the reachable stores. If HasPrivateKey is True the first certificate with a private key found is being used.           
            var certificate = FetchCertificate(CertificateSearchMode.Default);
            if (certificate == null)
            {
                // Default passes true to Find and this mode passes false, so a hit here is
                // reported as MissingPrivateKey.
                certificate = FetchCertificate(CertificateSearchMode.FirstAvailableWithPrivateKey);
                if (certificate != null)
                {
                    return OpcCertificateValidationResult.MissingPrivateKey;
                }

                // This searches only when both thumbprint and subject name are set, and then by
                // subject name alone, so a hit means a certificate with this name exists under
                // another thumbprint.
                certificate = FetchCertificate(CertificateSearchMode.FirstAvailable);
                if (certificate != null)
                {
                    return OpcCertificateValidationResult.InvalidThumbrint;
                }

                return OpcCertificateValidationResult.Missing;
            }

            var certificateResult = ValidateCertificate(certificate);
            if (certificateResult == OpcCertificateValidationResult.Valid)
            {
                // Servers and client-and-server applications must list every configured domain in
                // the certificate; clients skip this check.
                if (instance.ApplicationType != OpcApplicationType.Client)
                {
                    if (!IsUriDefinedInConfig(certificate))
                    {
                        return OpcCertificateValidationResult.InvalidDomain;
                    }
                }

                // check the uri.
                if (string.IsNullOrEmpty(Utils.GetApplicationUriFromCertificate(certificate)))
                {
                    // Reached only for a certificate that passed validation and, where required,
                    // the domain check, but that carries no application URI.
                    return OpcCertificateValidationResult.MissingApplicationUri;
                }
            }

            // A validator failure is returned as mapped, and the domain and URI checks are
            // skipped.
            return certificateResult;
        }

        private OpcCertificateValidationResult ValidateCertificate(X509Certificate2 certificate)
        {
            // Guard rejects a null certificate. Without a configured validator every certificate
            // counts as Valid; otherwise a not-good Evaluate result or a thrown
            // ServiceResultException is mapped to the enum.
            Guard.ThrowIfNullDeep(certificate, nameof(certificate), false);

            var validator = CertificateValidator;
            if (validator != null)
            {
                try
                {
                    // check the application certificate.
                    ServiceResult error = validator.Evaluate(certificate, false);
                    if (ServiceResult.IsNotGood(error))
                    {
                        return MapCertificateValidationResult(error.Code);
                    }
                }
                catch (ServiceResultException ex)
                {
                    var code = ex.StatusCode;
                    // When the exception wraps another ServiceResultException, the inner status
                    // code is mapped instead of the outer one.
                    var exInner = ex.InnerException as ServiceResultException;
                    if (exInner != null)
                    {
                        code = exInner.StatusCode;
                    }

                    return MapCertificateValidationResult(code);
                }
            }

            return OpcCertificateValidationResult.Valid;
        }

        /*
         * Ensure that all local hostnames defined in the configuration are also existing in the certificate at the
         * Subject Alternative Name section. This section includes all the URIs which is also used to access this
         * server.
         *
         * If one hostname is not declared then our application will not be identified as being able to process such
         * a URI for example https://127.0.0.1:48020/UA/Stack
         */
        private bool IsUriDefinedInConfig(X509Certificate2 certificate)
        {
            // Returns true without checking anything when the local host name or its DNS entry
            // cannot be resolved, and also when no domains are configured. Example: configured
            // domains localhost and plc01, a certificate listing MYPC, and a local host name of
            // MYPC. localhost passes through the host name, plc01 is not found, so the result is
            // false.
            var serverDomainNames = instance.Configuration.GetServerDomainNames();

            // check if the application domainnames are defined within the certificate
            var domainsDefinedInCertificate = Utils.GetDomainsFromCertficate(certificate);

            // check if valid hosts
            if (HostResolver.TryGetHostName(out string hostName) &&
                HostResolver.TryGetHostEntry(hostName, out IPHostEntry hostEntry))
            {
                foreach (string domainName in serverDomainNames)
                {
                    // skip if certificate has the uri defined
                    if (StringChecks.Contains(domainsDefinedInCertificate, domainName))
                    {
                        continue;
                    }

                    // skip if localhost domain specified and certificate has hostname + alias defined
                    if (StringChecks.Matches(domainName, "localhost"))
                    {
                        // check if hostname matches
                        if (StringChecks.Contains(domainsDefinedInCertificate, hostName))
                        {
                            continue;
                        }

                        // check if alias matches
                        if (hostEntry.Aliases.Any(v => StringChecks.Contains(domainsDefinedInCertificate, v)))
                        {
                            continue;
                        }

                        // check if iplist matches
                        if (hostEntry.AddressList.Any(v => StringChecks.Contains(domainsDefinedInCertificate, v.ToString())))
                        {
                            continue;
                        }
                    }

                    // The first configured domain that no rule covers fails the whole check.
                    return false;
                }
            }

            return true;
        }

        private X509Certificate2 FetchCertificateFromIdentifier()
        {
            // Uses the Default search, the same mode that let validation report Valid.
            return FetchCertificate(CertificateSearchMode.Default);
        }

        private X509Certificate2 FetchCertificate(CertificateSearchMode mode)
        {
            // Returns null when no identifier is configured. Default passes true and
            // FirstAvailableWithPrivateKey passes false to Find on the configured identifier.
            // FirstAvailable builds a separate identifier with the same store but no thumbprint,
            // so the configured one is not changed.
            if (HasApplicationCertificate)
            {
                CertificateIdentifier identifier = ApplicationCertificate;
                if (mode == CertificateSearchMode.FirstAvailable)
                {
                    // FirstAvailable returns null unless both thumbprint and subject name are
                    // configured.
                    if (!string.IsNullOrEmpty(identifier.Thumbprint) &&
                        !string.IsNullOrEmpty(identifier.SubjectName))
                    {
                        var finder = new CertificateIdentifier {
                            StoreType = identifier.StoreType,
                            StorePath = identifier.StorePath,
                            SubjectName = identifier.SubjectName
                        };

                        return finder
                            .Find(true)
                            .GetAwaiter()
                            .GetResult();
                    }
                }
                else
                {
                    bool permitsAccessToPrivateKey = mode == CertificateSearchMode.Default;

                    return identifier
                        .Find(permitsAccessToPrivateKey)
                        .GetAwaiter()
                        .GetResult();
                }
            }

            return null;
        }
    }
}
