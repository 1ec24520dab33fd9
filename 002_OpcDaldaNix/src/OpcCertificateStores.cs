/*
 * Resolves, creates and validates the certificate stores and the application certificate of an OPC
 * UA application instance, working on the SecurityConfiguration that the instance holds. Static
 * helpers derive default store folders from a shared list of path probings, or from a path read by
 * reflection from a certificate manager type that may be loadable. The four store properties fill
 * in any missing configuration entries with those defaults and cache one wrapper per store.
 * EnsureApplicationCertificate ties the rest together: it classifies the configured certificate,
 * lets the application supply one, or purges the old one and creates a new one. It then registers
 * the certificate in the trusted peer store and publishes its application URI.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Opc.Ua;
using Utils = Opc.Ua.Utils;

namespace Opc.DaldaNix
{
    public partial class OpcCertificateStores
    {
        /// <summary>
        /// Set to true by the constructor; when false, EnsureApplicationCertificate never creates a
        /// certificate and leaves the application without one if none is found or supplied.
        /// </summary>
        private bool                    autoCreateCertificate;

        /// <summary>
        /// Instance whose Configuration the store getters read and write; the non-static members
        /// also read the application's name, type and certificate query through it.
        /// </summary>
        private IOpcApplicationInstance
                                        application;

        /// <summary>
        /// Shared by all instances and handed out as is through PathProbings, so entries added
        /// there affect every later default-path lookup; it stays empty when the certificate
        /// manager type can be loaded.
        /// </summary>
        private static readonly OpcPathProbingCollection
                                        pathProbings;

        /// <summary>
        /// When a certificate manager type named "Obvirix.Internal.SecurityCertificateManager" can
        /// be loaded, no default probings are registered, so GetDefaultCertificateStoresPath reads
        /// its configured path by reflection instead. Otherwise the folders are probed in the
        /// listed order.
        /// </summary>
        static OpcCertificateStores()
        {
            if (SecurityCertificateManagerObvirixInternalConfiguredCertificationStorePath())
                pathProbings = new OpcPathProbingCollection();
            else pathProbings = new OpcPathProbingCollection()
            {
                new OpcDirectoryPathProbing(@"%CurrentDirectory%\CertificateStores"),
                new OpcSpecialFolderPathProbing(Environment.SpecialFolder.CommonApplicationData),
                new OpcSpecialFolderPathProbing(Environment.SpecialFolder.ApplicationData)
            };
        }

        /// <summary>
        /// Starts with automatic certificate creation enabled; the store wrappers are built lazily
        /// on first property access, not here.
        /// </summary>
        internal OpcCertificateStores(IOpcApplicationInstance application)
        {
            ArgumentGuard.Argument(application, nameof(application), exceptional: false);

            this.application = application;
            this.AutoCreateCertificate = true;
        }

        /// <summary>
        /// Returns the shared collection itself, not a copy, so callers can change which folders
        /// GetDefaultCertificateStoresPath probes.
        /// </summary>
        public static OpcPathProbingCollection PathProbings
        {
            get { return pathProbings; } 
        }

        /// <summary>
        /// Lazily completes the configuration: a missing SecurityConfiguration or
        /// ApplicationCertificate is created and stored back, and a new identifier is pointed at
        /// the default own-store folder as a Directory store when a default path exists. Each
        /// creation drops the cached wrapper. The wrapper is also rebuilt whenever its content is
        /// no longer the identifier found in the configuration, so an identifier replaced elsewhere
        /// is picked up on the next read.
        /// </summary>
        public OpcCertificateStoreInfo ApplicationStore
        {
            get
            {
                var configuration = application.Configuration.SecurityConfiguration;
                if (configuration == null)
                {
                    configuration = new SecurityConfiguration();
                    application.Configuration.SecurityConfiguration = configuration;
                    applicationStore = null;
                }

                var applicationCertificate = configuration.ApplicationCertificate;
                if (applicationCertificate == null)
                {
                    applicationCertificate = new CertificateIdentifier();
                    var applicationStorePath = GetDefaultApplicationStorePath();
                    // With no default path the identifier keeps whatever store type and path a new
                    // identifier has; it is still stored, so later reads don't repeat the lookup.
                    if (!String.IsNullOrEmpty(applicationStorePath))
                    {
                        applicationCertificate.StoreType = "Directory";
                        applicationCertificate.StorePath = applicationStorePath;
                    }
                    configuration.ApplicationCertificate = applicationCertificate;
                    applicationStore = null;
                }

                // Example: after another component assigns a new CertificateIdentifier to the
                // configuration, the cached wrapper still holds the old one, the comparison fails,
                // and a wrapper for the new identifier is returned.
                if (applicationStore == null || OpcContainerExtensions.ContentOrDefault(applicationStore) != applicationCertificate)
                {
                    applicationStore = new OpcCertificateStoreInfo(applicationCertificate);
                }

                return applicationStore;
            }
        }

        public bool AutoCreateCertificate
        {
            get { return autoCreateCertificate; }
            set { autoCreateCertificate = value; }
        }

        /// <summary>
        /// Same lazy completion and caching as ApplicationStore, applied to the
        /// RejectedCertificateStore entry with the default rejected folder; the wrapper is tagged
        /// with the Rejected store type.
        /// </summary>
        public OpcCertificateStoreInfo RejectedStore
        {
            get
            {
                var configuration = application.Configuration.SecurityConfiguration;
                if (configuration == null)
                {
                    configuration = new SecurityConfiguration();
                    application.Configuration.SecurityConfiguration = configuration;
                    rejectedStore = null;
                }

                var rejectedStoreIdentifier = configuration.RejectedCertificateStore;
                if (rejectedStoreIdentifier == null)
                {
                    rejectedStoreIdentifier = new CertificateStoreIdentifier();
                    var rjectedStorePath = GetDefaultRejectedStorePath();
                    if (!String.IsNullOrEmpty(rjectedStorePath))
                    {
                        rejectedStoreIdentifier.StoreType = "Directory";
                        rejectedStoreIdentifier.StorePath = rjectedStorePath;
                    }
                    configuration.RejectedCertificateStore = rejectedStoreIdentifier;
                    rejectedStore = null;
                }

                if (rejectedStore == null || OpcContainerExtensions.ContentOrDefault(rejectedStore) != rejectedStoreIdentifier)
                {
                    rejectedStore = new OpcCertificateStoreInfo(rejectedStoreIdentifier, OpcCertificateStoreType.Rejected);
                }

                return rejectedStore;
            }
        }

        /// <summary>
        /// Same pattern for TrustedIssuerCertificates, created as a trust list that points at the
        /// default issuer folder and wrapped with the TrustedIssuer store type;
        /// PurgeApplicationCertificate deletes from this list's store.
        /// </summary>
        public OpcCertificateStoreInfo TrustedIssuerStore
        {
            get
            {
                var configuration = application.Configuration.SecurityConfiguration;
                if (configuration == null)
                {
                    configuration = new SecurityConfiguration();
                    application.Configuration.SecurityConfiguration = configuration;
                    trustedIssuerStore = null;
                }

                var trustedIssuerStoreIdentifier = configuration.TrustedIssuerCertificates;
                if (trustedIssuerStoreIdentifier == null)
                {
                    trustedIssuerStoreIdentifier = new CertificateTrustList();
                    var trustedIssuerStorePath = GetDefaultTrustedIssuerStorePath();
                    if (!String.IsNullOrEmpty(trustedIssuerStorePath))
                    {
                        trustedIssuerStoreIdentifier.StoreType = "Directory";
                        trustedIssuerStoreIdentifier.StorePath = trustedIssuerStorePath;
                    }
                    configuration.TrustedIssuerCertificates = trustedIssuerStoreIdentifier;
                    trustedIssuerStore = null;
                }

                if (trustedIssuerStore == null || OpcContainerExtensions.ContentOrDefault(trustedIssuerStore) != trustedIssuerStoreIdentifier)
                {
                    trustedIssuerStore = new OpcCertificateStoreInfo(trustedIssuerStoreIdentifier, OpcCertificateStoreType.TrustedIssuer);
                }

                return trustedIssuerStore;
            }
        }

        /// <summary>
        /// Same pattern for TrustedPeerCertificates and the default trusted folder.
        /// RegisterIssuerCertificate reads the configuration directly, so it sees this default path
        /// only if this getter ran first or the configuration already set a path.
        /// </summary>
        public OpcCertificateStoreInfo TrustedPeerStore
        {
            get
            {
                var configuration = application.Configuration.SecurityConfiguration;
                if (configuration == null)
                {
                    configuration = new SecurityConfiguration();
                    application.Configuration.SecurityConfiguration = configuration;
                    trustedPeerStore = null;
                }

                var trustedPeerStoreIdentifier = configuration.TrustedPeerCertificates;
                if (trustedPeerStoreIdentifier == null)
                {
                    trustedPeerStoreIdentifier = new CertificateTrustList();
                    var trustedPeerStorePath = GetDefaultTrustedPeerStorePath();
                    if (!String.IsNullOrEmpty(trustedPeerStorePath))
                    {
                        trustedPeerStoreIdentifier.StoreType = "Directory";
                        trustedPeerStoreIdentifier.StorePath = trustedPeerStorePath;
                    }
                    configuration.TrustedPeerCertificates = trustedPeerStoreIdentifier;
                    trustedPeerStore = null;
                }

                if (trustedPeerStore == null || OpcContainerExtensions.ContentOrDefault(trustedPeerStore) != trustedPeerStoreIdentifier)
                {
                    trustedPeerStore = new OpcCertificateStoreInfo(trustedPeerStoreIdentifier, OpcCertificateStoreType.TrustedPeer);
                }

                return trustedPeerStore;
            }
        }

        /// <summary>
        /// Reads and writes straight through SecurityConfiguration without creating it, so that
        /// configuration must already exist; the self-signed fallback replaces the whole identifier
        /// through the setter.
        /// </summary>
        private CertificateIdentifier ApplicationCertificate
        {
            get
            {
                return application.Configuration.SecurityConfiguration.ApplicationCertificate;
            }

            set
            {
                application.Configuration.SecurityConfiguration.ApplicationCertificate = value;
            }
        }

        /// <summary>
        /// May be null; ValidateCertificateSubset and EnsureApplicationCertificate both check for
        /// that before use.
        /// </summary>
        private CertificateValidator ApplicationCertificateValidator
        {
            get
            {
                return application.Configuration.CertificateValidator;
            }
        }

        /// <summary>
        /// Guard for EnsureApplicationCertificate and PurgeApplicationCertificate, which throw when
        /// it is false, and for the validation and lookup methods, which then report a missing
        /// identifier or return null.
        /// </summary>
        private bool ApplicationCertificateIsSet
        {
            get
            {
                return ApplicationCertificate != null;
            }
        }

        private SecurityConfiguration ApplicationConfiguration
        {
            get
            {
                return application.Configuration.SecurityConfiguration;
            }
        }

        /// <summary>
        /// Appends the own-store subfolder to the shared base; returns null when no base path could
        /// be determined, which leaves a new identifier without a directory path.
        /// </summary>
        public static string GetDefaultApplicationStorePath()
        {
            var basePath = GetDefaultCertificateStoresPath();
            if (!String.IsNullOrEmpty(basePath))
            {
                return basePath + @"\own";
            }
            return null;
        }

        /// <summary>
        /// Probes for a base folder and turns it into the pki root that the four per-store path
        /// helpers extend; nothing is cached, so every call probes again.
        /// </summary>
        public static string GetDefaultCertificateStoresPath()
        {
            var probings = pathProbings;
            // An empty probing list falls back to reflection only when the manager type loads,
            // which is the case in which the static constructor leaves the list empty; the type is
            // looked up again here rather than cached.
            if (probings.Count == 0 && SecurityCertificateManagerObvirixInternalConfiguredCertificationStorePath())
            {
                var manager = GetCertificateManagerType();
                // Takes the first member with this name; only a property yields a path, and
                // GetValue is called with no target, so the value can only come from a static
                // property.
                var members = manager?.GetMember("ObvirixInternal_ConfiguredCertificationStorePath");
                var member = members == null ? null : ArrayHelpers.FirstElementOrDefault(members);
                var property = member as PropertyInfo;
                if (property != null)
                {
                    var configuredPath = property.GetValue(null) as string;
                    // An empty or non-string value leaves the empty shared list in place, and that
                    // empty list is what gets evaluated.
                    if (!String.IsNullOrEmpty(configuredPath))
                    {
                        // A local collection is built, so the shared pathProbings stays empty and
                        // this reflection runs on every call.
                        probings = new OpcPathProbingCollection()
                        {
                            new OpcDirectoryPathProbing(configuredPath)
                        };
                    }
                }
            }

            var evaluatedPath = probings.Evaluate();
            if (!String.IsNullOrEmpty(evaluatedPath))
            {
                // Unless the probed folder equals the full path of the current-directory probing
                // pattern, a fixed two-level CertificateStores subfolder is appended. Example on
                // Windows: a probed "C:\Data" becomes "C:\Data\…\CertificateStores", and the next
                // line turns it into "C:\Data\…\CertificateStores\pki\".
                if (evaluatedPath != Path.GetFullPath(@"%CurrentDirectory%\CertificateStores"))
                {
                    evaluatedPath = Path.Combine(evaluatedPath, "OPC Foundation\\CertificateStores");
                }
                // The format puts a separator before pki and another after it. A null or empty
                // result from Evaluate is returned unchanged, and the per-store helpers then
                // return null.
                evaluatedPath = String.Format(@"{0}{1}pki{1}", evaluatedPath, Path.DirectorySeparatorChar, Path.DirectorySeparatorChar);
            }
            return evaluatedPath;
        }

        /// <summary>
        /// Rejected-store counterpart of GetDefaultApplicationStorePath, using the rejected
        /// subfolder; null when there is no base path.
        /// </summary>
        public static string GetDefaultRejectedStorePath()
        {
            var basePath = GetDefaultCertificateStoresPath();
            if (!String.IsNullOrEmpty(basePath))
            {
                return basePath + @"\rejected";
            }
            return null;
        }

        /// <summary>
        /// Issuer-store counterpart, using the issuer subfolder; null when there is no base path.
        /// </summary>
        public static string GetDefaultTrustedIssuerStorePath()
        {
            var basePath = GetDefaultCertificateStoresPath();
            if (!String.IsNullOrEmpty(basePath))
            {
                return basePath + @"\issuer";
            }
            return null;
        }

        /// <summary>
        /// Trusted-peer counterpart, using the trusted subfolder; null when there is no base path.
        /// </summary>
        public static string GetDefaultTrustedPeerStorePath()
        {
            var basePath = GetDefaultCertificateStoresPath();
            if (!String.IsNullOrEmpty(basePath))
            {
                return basePath + @"\trusted";
            }
            return null;
        }

        /// <summary>
        /// Maps a certificate status code to the library's result enum by exact numeric value. Any
        /// code not listed, including Good and unrelated bad codes, maps to Invalid; within this
        /// class the codes come from a failed evaluation or from a thrown ServiceResultException.
        /// </summary>
        internal static OpcCertificateValidationResult ToValidationResult(StatusCode statusCode)
        {
            // The cast to uint lets the switch compare against the numeric StatusCodes constants.
            switch ((uint)statusCode)
            {
                case StatusCodes.BadCertificateInvalid:
                {
                    return OpcCertificateValidationResult.Invalid;
                }
                case StatusCodes.BadCertificateUntrusted:
                {
                    return OpcCertificateValidationResult.Untrusted;
                }
                case StatusCodes.BadCertificateChainIncomplete:
                {
                    return OpcCertificateValidationResult.ChainIncomplete;
                }
                case StatusCodes.BadCertificateUriInvalid:
                {
                    return OpcCertificateValidationResult.UriInvalid;
                }
                case StatusCodes.BadCertificateHostNameInvalid:
                {
                    return OpcCertificateValidationResult.HostNameInvalid;
                }
                case StatusCodes.BadCertificateUseNotAllowed:
                {
                    return OpcCertificateValidationResult.UseNotAllowed;
                }
                case StatusCodes.BadCertificateRevocationUnknown:
                {
                    return OpcCertificateValidationResult.RevocationUnknown;
                }
                case StatusCodes.BadCertificateRevoked:
                {
                    return OpcCertificateValidationResult.Revoked;
                }
                case StatusCodes.BadCertificateTimeInvalid:
                {
                    return OpcCertificateValidationResult.TimeInvalid;
                }
                case StatusCodes.BadCertificateIssuerUseNotAllowed:
                {
                    return OpcCertificateValidationResult.IssuerUseNotAllowed;
                }
                case StatusCodes.BadCertificateIssuerRevocationUnknown:
                {
                    return OpcCertificateValidationResult.IssuerRevocationUnknown;
                }
                case StatusCodes.BadCertificateIssuerRevoked:
                {
                    return OpcCertificateValidationResult.IssuerRevoked;
                }
                case StatusCodes.BadCertificateIssuerTimeInvalid:
                {
                    return OpcCertificateValidationResult.IssuerTimeInvalid;
                }
            }
            // Fallback for every code not matched above.
            return OpcCertificateValidationResult.Invalid;
        }

        /// <summary>
        /// Loads the type by its assembly-qualified name. Type.GetType returns null when the type
        /// or assembly is not found, and any exception during loading is swallowed, so callers get
        /// either the type or null.
        /// </summary>
        private static Type GetCertificateManagerType()
        {
            try
            {
                return Type.GetType("Obvirix.Internal.SecurityCertificateManager, Obvirix.Foundation.BCL");
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// True only when that type can be loaded; each call repeats the lookup.
        /// </summary>
        private static bool SecurityCertificateManagerObvirixInternalConfiguredCertificationStorePath()
        {
            return GetCertificateManagerType() != null;
        }

        /// <summary>
        /// Fills each of this instance's four stores from the matching store of the given instance;
        /// a null source does nothing. Reading the four properties on both sides completes missing
        /// configuration entries with default paths before any certificates are loaded.
        /// </summary>
        internal void CopyStoresFrom(OpcCertificateStores certificateStores)
        {
            if (certificateStores != null)
            {
                certificateStores.AutoCreateCertificate = this.AutoCreateCertificate;
                this.ApplicationStore.LoadCertificates(certificateStores.ApplicationStore);
                // This reads the source's property, so its cache is filled if it was never read.
                this.RejectedStore.LoadCertificates(certificateStores.RejectedStore);
                this.TrustedIssuerStore.LoadCertificates(certificateStores.TrustedIssuerStore);
                this.TrustedPeerStore.LoadCertificates(certificateStores.TrustedPeerStore);
            }
        }

        /// <summary>
        /// Copies the stores of this instance into the given one (see CopyStoresFrom). A null
        /// target is ignored.
        /// </summary>
        internal void TransferTo(OpcCertificateStores target)
        {
            target?.CopyStoresFrom(this);
        }

        /// <summary>
        /// Makes sure the application ends up with a usable certificate. A configured certificate
        /// that validates is looked up with its private key and registered as a trusted peer.
        /// Otherwise the application may supply one through QueryCertificate for the given result.
        /// Only when it supplies none and AutoCreateCertificate is on is the old certificate purged
        /// and a new one created. Any certificate obtained is finally imported for server types and
        /// its URI is published.
        /// </summary>
        internal void EnsureApplicationCertificate()
        {
            // Requires an ApplicationCertificate identifier, which the ApplicationStore getter
            // creates; on a configuration that lacks one, calling this before any store access
            // throws.
            if (!this.ApplicationCertificateIsSet)
            {
                throw new InvalidOperationException();
            }

            X509Certificate2 applicationCertificate = null;

            var certificateValidationResult = this.ValidateApplicationCertificate();
            if (certificateValidationResult == OpcCertificateValidationResult.Valid)
            {
                applicationCertificate = this.FindApplicationCertificate();
                this.RegisterIssuerCertificate(applicationCertificate);
            }
            else
            {
                // A certificate returned here is used as is: it is neither registered in the peer
                // store nor validated again.
                applicationCertificate = application.QueryCertificate(certificateValidationResult);
                if (applicationCertificate == null && this.AutoCreateCertificate)
                {
                    Utils.Trace(Utils.TraceMasks.Information, String.Format("No certificate could be found, a new certificate will be created for the application."));

                    // Removes the previous certificate from the trusted issuer store and from its
                    // own store before the new one is created.
                    this.PurgeApplicationCertificate();

                    var applicationCertificateIsNew = false;

                    try
                    {
                        // Created for the ApplicationStore location; the existing identifier keeps
                        // its store settings and only receives the certificate.
                        applicationCertificate = this.CreateApplicationCertificate();
                        this.ApplicationCertificate.Certificate = applicationCertificate;
                    }
                    catch (ServiceResultException ex)
                    {
                        // Only BadConfigurationError triggers the self-signed fallback. Every
                        // other service error is rethrown wrapped in an OpcException.
                        if (ex.Result.Code != StatusCodes.BadConfigurationError)
                        {
                            throw new OpcException(this.application.SystemContext, ex);
                        }

                        // The configured identifier is replaced by one built from this
                        // certificate, and the flag makes the code below skip the private-key
                        // reload.
                        applicationCertificate = this.CreateSelfSignedCertificate();
                        this.ApplicationCertificate = new CertificateIdentifier(applicationCertificate);
                        applicationCertificateIsNew = true;
                    }

                    this.RegisterIssuerCertificate(applicationCertificate);

                    var securityConfiguration = this.ApplicationConfiguration;
                    // The validator is refreshed from the changed configuration and awaited
                    // synchronously, so later validations see the updated trust settings.
                    var certificateValidator = this.ApplicationCertificateValidator;
                    if (certificateValidator != null)
                    {
                        certificateValidator.Update(securityConfiguration).GetAwaiter().GetResult();
                    }

                    // A certificate created through the store is reloaded with its private key
                    // through the configured identifier, passing a null password; the self-signed
                    // one is kept as returned.
                    if (!applicationCertificateIsNew)
                    {
                        applicationCertificate = securityConfiguration.ApplicationCertificate.LoadPrivateKey(null).GetAwaiter().GetResult();
                    }
                }
            }

            if (applicationCertificate != null)
            {
                var applicationType = application.ApplicationType;
                // Only Server and ClientAndServer types run the extra HTTPS-related import; a
                // plain client skips it.
                if (applicationType == OpcApplicationType.Server || applicationType == OpcApplicationType.ClientAndServer)
                {
                    this.ImportApplicationCertificate(applicationCertificate);
                }

                Uri applicationUri = null;
                // If the certificate's URI is missing or not absolute, TryCreate leaves
                // applicationUri null, and the application's URI is then cleared.
                Uri.TryCreate(Utils.GetApplicationUriFromCertificate(applicationCertificate), UriKind.Absolute, out applicationUri);
                application.ApplicationUri = applicationUri;
                // Written through ApplicationConfiguration, so after the self-signed fallback this
                // targets the replacement identifier.
                this.ApplicationConfiguration.ApplicationCertificate.Certificate = applicationCertificate;
            }
        }

        /// <summary>
        /// Best-effort copy into the trust store of an external configuration tool. When the tool's
        /// configuration file is found, the new certificate and the application certificate
        /// configured in that file are registered in the tool's trusted store. Every failure is
        /// traced and swallowed, so this step never stops EnsureApplicationCertificate.
        /// </summary>
        private void ImportApplicationCertificate(X509Certificate2 certificate)
        {
            Utils.Trace(Utils.TraceMasks.Information, "Starting additional certificate import steps necessary for HTTPS endpoints.");

            try
            {
                // Find the old configuration tool.
                var configurationFilePath = Utils.GetAbsoluteFilePath(@"OPC Foundation\GDS\ConfigurationTool.exe.config", true, false, false, false);
                // A null path means the file wasn't located, and nothing is imported.
                if (configurationFilePath == null)
                {
                    Utils.Trace(Utils.TraceMasks.Information, "Configuration tool not found, skipping configuration bootstrap.");
                    return;
                }

                Utils.Trace(Utils.TraceMasks.Information, "Starting additional certificate import steps necessary for HTTPS endpoints.");

                // load config file.
                var configurationManager = new Opc.Ua.Security.SecurityConfigurationManager();
                var securedApplicationFromConfig = configurationManager.ReadConfiguration(configurationFilePath);

                var trustedStore = Opc.Ua.Security.SecuredApplication.FromCertificateStoreIdentifier(securedApplicationFromConfig.TrustedCertificateStore);

                // Import new HTTPS certificate to old tool's trusted certificate store
                RegisterCertificateInStore(certificate, trustedStore);

                // Find(false) does not require a private key, so a public-only copy of the
                // previously configured certificate is enough.
                var oldPreviousCertificate = Opc.Ua.Security.SecuredApplication.FromCertificateIdentifier(securedApplicationFromConfig.ApplicationCertificate).Find(false).GetAwaiter().GetResult();

                if (oldPreviousCertificate != null)
                {
                    // Import old HTTPS certificate to old tool's trusted certificate store
                    RegisterCertificateInStore(oldPreviousCertificate, trustedStore);
                }
            }
            catch (Exception e)
            {
                Utils.Trace(e, "Error trying to import new application certificate into GDS.");
            }

        }
        
        /// Add a peer certificate to the trusted peer store.
        private void RegisterIssuerCertificate(X509Certificate2 certificate)
        {
            // Reads the configuration directly, without the defaults that the TrustedPeerStore
            // getter fills in, and returns silently when the configuration or the trust list is
            // missing. An empty store path or an unsupported store type is only traced, and import
            // errors are traced rather than thrown, so a failed registration never aborts the
            // caller.
            var configuration = ApplicationConfiguration;
            if (configuration != null)
            {
                var trustedPeerStoreIdentifier = configuration.TrustedPeerCertificates;
                if (trustedPeerStoreIdentifier != null)
                {
                    var trustedPeerStorePath = trustedPeerStoreIdentifier.StorePath;
                    if (String.IsNullOrEmpty(trustedPeerStorePath))
                    {
                        Utils.Trace(Utils.TraceMasks.Information, "No trusted peer store configured.");
                        return;
                    }

                    // The using block disposes the opened store when the block is left, including
                    // after the early return.
                    using (var trustedPeerStore = trustedPeerStoreIdentifier.OpenStore())
                    {
                        if (trustedPeerStore == null)
                        {
                            Utils.Trace("UNEXPECTED: Trusted peer certificate store type is not supported: ", new object[] { trustedPeerStorePath });
                            return;
                        }

                        try
                        {
                            Utils.Trace(Utils.TraceMasks.Information, "Registering peer certificate in {0} store. ", new object[] { trustedPeerStorePath });
                            ImportCertificateToStore(certificate, trustedPeerStore);
                        }
                        catch (Exception e)
                        {
                            Utils.Trace(e, "Could not register peer certificate in peer store: {0}", trustedPeerStorePath);
                        }
                    }
                }
            }
        }

        /// Register an application or peer certificate in a certificate store.
        private void RegisterCertificateInStore(X509Certificate2 certificate, CertificateStoreIdentifier storeIdentifier)
        {
            // Acts only when no certificate with this thumbprint is in the store. Entries with the
            // same subject distinguished name and the same application URI are deleted first, so a
            // renewed certificate replaces its predecessor. Then a copy built from the raw
            // certificate bytes, which carries the public part only, is added and disposed.
            using (var store = storeIdentifier.OpenStore())
            {
                if (store.FindByThumbprint(certificate.Thumbprint).GetAwaiter().GetResult().Count == 0)
                {
                    var applicationUri = Utils.GetApplicationUriFromCertificate(certificate);

                    // Example: a store holding an older certificate with subject CN=App and the
                    // same URI loses that certificate here, while one with CN=App and another URI
                    // is kept.
                    foreach (var existingCertificate in store.Enumerate().GetAwaiter().GetResult())
                    {
                        if (Utils.CompareDistinguishedName(existingCertificate.Subject, certificate.Subject)
                            && Utils.GetApplicationUriFromCertificate(existingCertificate) == applicationUri)
                        {
                            store.Delete(existingCertificate.Thumbprint).GetAwaiter().GetResult();
                        }
                    }

                    X509Certificate2 publicKeyCertWithFriendlyName = OpcCertificateManager.GetCertificateFromRawDataWithKeyStorage(certificate.RawData, null, X509KeyStorageFlags.UserKeySet | X509KeyStorageFlags.Exportable);

                    try
                    {
                        store.Add(publicKeyCertWithFriendlyName, null);

                        return;
                    }
                    finally
                    {
                        publicKeyCertWithFriendlyName?.Dispose();
                    }
                }
            }
        }

        /// Adds a certificate to a certificate store.
        private void ImportCertificateToStore(X509Certificate2 certificate, ICertificateStore store)
        {
            // Like RegisterCertificateInStore, but it matches on subject only, and the scan stops
            // at the first certificate with an equal distinguished name. A different thumbprint
            // there is deleted, and an identical one suppresses the add, so further certificates
            // with the same subject remain untouched.
            if (store.FindByThumbprint(certificate.Thumbprint).GetAwaiter().GetResult().Count == 0)
            {
                var subjectNameEntries = Utils.ParseDistinguishedName(certificate.Subject);
                var isOriginalHasBeenRetreived = false;

                foreach (var existingCertificate in store.Enumerate().GetAwaiter().GetResult())
                {
                    if (Utils.CompareDistinguishedName(existingCertificate, subjectNameEntries))
                    {
                        if (existingCertificate.Thumbprint == certificate.Thumbprint)
                        {
                            isOriginalHasBeenRetreived = true;
                            break;
                        }

                        store.Delete(existingCertificate.Thumbprint);
                        break;
                    }
                }

                if (!isOriginalHasBeenRetreived)
                {
                    // Only the public certificate rebuilt from the raw bytes goes into the store;
                    // the temporary copy is disposed after Add.
                    X509Certificate2 publicKey = OpcCertificateManager.GetCertificateFromRawDataWithKeyStorage(certificate.RawData, null, X509KeyStorageFlags.UserKeySet | X509KeyStorageFlags.Exportable);
                    
                    try
                    {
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
        /// Creates the certificate through the manager for the location of ApplicationStore, whose
        /// getter first completes any missing configuration.
        /// </summary>
        private X509Certificate2 CreateApplicationCertificate()
        {
            return OpcCertificateManager.CreateCertificate(this.application, this.ApplicationStore);
        }

        /// <summary>
        /// Uses a file named after the application in the working directory, e.g. ApplicationName
        /// "Mixer" gives "Mixer.der". An existing file is loaded; otherwise a new certificate is
        /// created and written there as PFX bytes. If that export is not supported, the certificate
        /// is still returned but not saved, so the next call creates another one.
        /// </summary>
        private X509Certificate2 CreateSelfSignedCertificate()
        {
            X509Certificate2 result = null;

            var path = Path.Combine(Environment.CurrentDirectory, application.ApplicationName + ".der");
            if (File.Exists(path))
            {
                result = OpcCertificateManager.LoadCertificate(path);
            }
            else
            {
                result = OpcCertificateManager.CreateCertificate(this.application);
                try
                {
                    var certificateData = result.Export(X509ContentType.Pfx);
                    File.WriteAllBytes(path, certificateData);
                }
                catch (NotSupportedException) { }
            }

            return result;
        }

        /// <summary>
        /// Deletes the current application certificate from the trusted issuer store and from the
        /// store its identifier points to. The thumbprint to remove comes from the found
        /// certificate, or from the identifier when nothing is found. The application-store
        /// deletion only runs when a certificate was found.
        /// </summary>
        private void PurgeApplicationCertificate()
        {
            if (!ApplicationCertificateIsSet)
            {
                throw new InvalidOperationException();
            }

            Utils.Trace(Utils.TraceMasks.Information, "Purging old application certificates.");

            X509Certificate2 applicationCertificate;
            var applicationCertificateIdentifier = this.ApplicationCertificate;

            applicationCertificate = applicationCertificateIdentifier.Find().GetAwaiter().GetResult();
            
            // issuer certificates.
            var securityConfiguration = this.ApplicationConfiguration;
            if (securityConfiguration != null)
            {
                var trustedIssuerList = securityConfiguration.TrustedIssuerCertificates;
                if (trustedIssuerList != null)
                {
                    // use the thumbprint in the cert if possible.
                    var thumbprint = applicationCertificateIdentifier.Thumbprint;

                    if (applicationCertificate != null)
                    {
                        thumbprint = applicationCertificate.Thumbprint;
                    }

                    // The store is disposed after the single delete, and the result of Delete is
                    // discarded.
                    using (var trustedIssuerStore = trustedIssuerList.OpenStore())
                    {
                        trustedIssuerStore.Delete(thumbprint).GetAwaiter().GetResult();
                    }
                }
            }


            // application instance certificates.
            if (applicationCertificate != null)
            {
                using (var store = applicationCertificateIdentifier.OpenStore())
                {
                    store.Delete(applicationCertificate.Thumbprint).GetAwaiter().GetResult();
                }
            }
            
        }

        /// <summary>
        /// Classifies the configured certificate in a fixed order: found with a private key, found
        /// without one (MissingPrivateKey), found only by subject (InvalidThumbrint), or not found
        /// (Missing). Example: the identifier holds thumbprint T and subject S, and the store holds
        /// a certificate with subject S, another thumbprint and a key. The first two lookups use
        /// the full identifier and fail; the third drops T and finds it, giving InvalidThumbrint.
        /// </summary>
        private OpcCertificateValidationResult ValidateApplicationCertificate()
        {
            if (!this.ApplicationCertificateIsSet)
            {
                return OpcCertificateValidationResult.MissingIdentifier;
            }

            // Without a loaded certificate object, the subject is set to the application name so
            // the lookups below can match by subject; this overwrites any configured subject name.
            if (this.ApplicationCertificate.Certificate == null)
            {
                this.ApplicationCertificate.SubjectName = application.ApplicationName;
            }

            var applicationCertificate = this.FindApplicationCertificate(CertificateLookup.WithPrivateKey);
            if (applicationCertificate == null)
            {
                applicationCertificate = this.FindApplicationCertificate(CertificateLookup.WithoutPrivateKey);
                if (applicationCertificate != null)
                {
                    return OpcCertificateValidationResult.MissingPrivateKey;
                }

                applicationCertificate = this.FindApplicationCertificate(CertificateLookup.IgnoreThumbprint);
                if (applicationCertificate != null)
                {
                    return OpcCertificateValidationResult.InvalidThumbrint;
                }

                return OpcCertificateValidationResult.Missing;
            }

            // Only a certificate found with its private key is evaluated. The domain and URI
            // checks run only once it is Valid, and clients skip the domain check.
            var certificateValidationResult = this.ValidateCertificateSubset(applicationCertificate);
            if (certificateValidationResult == OpcCertificateValidationResult.Valid)
            {
                if (application.ApplicationType != OpcApplicationType.Client && !this.ValidateDomains(applicationCertificate))
                {
                    return OpcCertificateValidationResult.InvalidDomain;
                }

                if (String.IsNullOrEmpty(Utils.GetApplicationUriFromCertificate(applicationCertificate)))
                {
                    return OpcCertificateValidationResult.MissingApplicationUri;
                }
            }

            return certificateValidationResult;
        }

        /// <summary>
        /// Evaluates the certificate with the configured validator, if there is one; a not-good
        /// result or a thrown ServiceResultException becomes a result enum value. When the
        /// exception wraps another ServiceResultException, the inner status code is used instead of
        /// the outer one.
        /// </summary>
        private OpcCertificateValidationResult ValidateCertificateSubset(X509Certificate2 certificate)
        {
            ArgumentGuard.Argument(certificate, nameof(certificate), exceptional: false);

            try
            {
                var result = this.ApplicationCertificateValidator?.Evaluate(certificate, false);
                if (ServiceResult.IsNotGood(result))
                {
                    return ToValidationResult((StatusCode)result.Code);
                }
            }
            catch (ServiceResultException ex)
            {
                var extendedStatusCode = ex.StatusCode;
                if ((ex.InnerException as ServiceResultException) is ServiceResultException innerException)
                {
                    extendedStatusCode = innerException.StatusCode;
                }
                return ToValidationResult((StatusCode)extendedStatusCode);
            }

            return OpcCertificateValidationResult.Valid;
        }

        /// <summary>
        /// Every domain named by the server configuration must appear among the certificate's
        /// domains, compared case-insensitively. "localhost" also passes when the certificate names
        /// this machine's host name, one of its aliases or one of its address strings. If the host
        /// name cannot be read or resolved, nothing is checked and the result is true. Example:
        /// server domains {localhost, plant1}, certificate domains {PLANT1}, host name plant1:
        /// localhost passes through the host name and plant1 directly, so the result is true.
        /// </summary>
        private bool ValidateDomains(X509Certificate2 certificate)
        {
            var isValid = true;
            var serverDomainNames = application.Configuration.GetServerDomainNames();
            var certificateDomainNames = Utils.GetDomainsFromCertficate(certificate);

            string hostName;
            IPHostEntry hostEntry;
            if (HostResolver.TryGetHostName(out hostName) && HostResolver.TryResolve(hostName, out hostEntry))
            {
                foreach (var serverDomainName in serverDomainNames)
                {
                    if (!StringExtensions.ContainsIgnoreCase(certificateDomainNames, serverDomainName))
                    {
                        if (StringExtensions.EqualsIgnoreCase(serverDomainName, "localhost"))
                        {
                            if (StringExtensions.ContainsIgnoreCase(certificateDomainNames, hostName)) continue;

                            var hostEntryIsMatch = hostEntry.Aliases.Any(alias => StringExtensions.ContainsIgnoreCase(certificateDomainNames, alias));
                            if (hostEntryIsMatch) continue;

                            var hostAddressIsMatch = hostEntry.AddressList.Any(x => StringExtensions.ContainsIgnoreCase(certificateDomainNames, x.ToString()));
                            if (hostAddressIsMatch) continue;
                        }

                        isValid = false;
                        break;
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// Default lookup used once validation has succeeded; it requires a private key.
        /// </summary>
        private X509Certificate2 FindApplicationCertificate()
        {
            return this.FindApplicationCertificate(CertificateLookup.WithPrivateKey);
        }

        /// <summary>
        /// WithPrivateKey and WithoutPrivateKey search with the full identifier and differ only in
        /// whether a private key is required. IgnoreThumbprint searches a copy that carries only
        /// store type, path and subject, requires a private key, and runs only when the identifier
        /// has both a thumbprint and a subject. In every other case, and when no identifier is set,
        /// the result is null.
        /// </summary>
        private X509Certificate2 FindApplicationCertificate(CertificateLookup options)
        {
            if (ApplicationCertificateIsSet)
            {
                var identifier = this.ApplicationCertificate;
                if (options != CertificateLookup.IgnoreThumbprint)
                {
                    var requirePrivateKey = options == CertificateLookup.WithPrivateKey;
                    return identifier.Find(requirePrivateKey).GetAwaiter().GetResult();
                }
                else if (!String.IsNullOrEmpty(identifier.Thumbprint) && !String.IsNullOrEmpty(identifier.SubjectName))
                {
                    return new CertificateIdentifier()
                        {StoreType = identifier.StoreType, StorePath = identifier.StorePath, SubjectName = identifier.SubjectName}
                            .Find(true).GetAwaiter().GetResult();
                }
            }
            return null;
        }
    }
}
