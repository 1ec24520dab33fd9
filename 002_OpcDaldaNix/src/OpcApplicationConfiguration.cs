/*
 * Extends the stack's application configuration so that a configuration built or loaded here has
 * every section its application type needs. The constructors take names and URIs from the entry
 * assembly, apply security and transport defaults, then call EnsureDefaults. The static loaders
 * read an XML file, given directly or found through a named app-config section, and run
 * EnsureDefaults on the result. EnsureDefaults fills missing sections, certificate stores and
 * quotas, then refreshes the certificate validator from this configuration. Loader failures are
 * traced and give a null result, while Validate rethrows stack errors as OpcException.
 */
#pragma warning disable CS1591
#pragma warning disable CS0419

using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Web;

using Opc.Ua;

namespace Opc.DaldaNix
{
    [DataContract(Namespace = "http://opcfoundation.org/UA/SDK/Configuration.xsd")]
    [CLSCompliant(false)]
    public class OpcApplicationConfiguration
        : global::Opc.Ua.ApplicationConfiguration
    {
        public OpcApplicationConfiguration()
        {
            // The parameterless form keeps the base ApplicationType, so EnsureDefaults inside
            // Initialize adds only the sections that type calls for.
            Initialize();
        }

        public OpcApplicationConfiguration(OpcApplicationType applicationType)
        {
            // The type must be set before Initialize, because EnsureDefaults chooses the client,
            // server and discovery sections from it; the enum cast carries the numeric value
            // across.
            ApplicationType = (ApplicationType)applicationType;
            Initialize();
        }

        /// <summary>
        /// Each of these eight shortcuts fixes the application type and forwards to LoadFromConfig
        /// for a section name or to LoadFromConfigFile for a file path.
        /// </summary>
        public static OpcApplicationConfiguration LoadClientConfig(string configSectionName)
            => LoadFromConfig(ApplicationType.Client, configSectionName);

        public static OpcApplicationConfiguration LoadClientConfigFile(string filePath)
            => LoadFromConfigFile(ApplicationType.Client, filePath);

        public static OpcApplicationConfiguration LoadClientServerConfig(string configSectionName)
            => LoadFromConfig(ApplicationType.ClientAndServer, configSectionName);

        public static OpcApplicationConfiguration LoadClientServerConfigFile(string filePath)
            => LoadFromConfigFile(ApplicationType.ClientAndServer, filePath);

        public static OpcApplicationConfiguration LoadDiscoveryServerConfig(string configSectionName)
            => LoadFromConfig(ApplicationType.DiscoveryServer, configSectionName);

        public static OpcApplicationConfiguration LoadDiscoveryServerConfigFile(string filePath)
            => LoadFromConfigFile(ApplicationType.DiscoveryServer, filePath);

        public static OpcApplicationConfiguration LoadServerConfig(string configSectionName)
            => LoadFromConfig(ApplicationType.Server, configSectionName);

        public static OpcApplicationConfiguration LoadServerConfigFile(string filePath)
            => LoadFromConfigFile(ApplicationType.Server, filePath);

        public static OpcApplicationConfiguration LoadFromConfig(
            ApplicationType applicationType, string configSectionName)
        {
            // A null or empty section name throws here, outside the try, instead of yielding null.
            ArgumentGuard.NotNullOrEmpty(configSectionName, ResourceStringCache.Lookup(414791836));

            OpcApplicationConfiguration configuration = null;

            try
            {
                // LoadFromConfigFile traces its own load failures and returns null, so the catch
                // below mostly sees failures to resolve the path and any exception from
                // EnsureDefaults, which runs outside that method's try.
                string filePath = GetFilePathFromAppConfig(configSectionName);
                configuration = LoadFromConfigFile(applicationType, filePath);
            }
            catch (Exception exception)
            {
                var innerMessage = string.Concat(
                    ResourceStringCache.Lookup(414791812), Environment.NewLine,
                    ResourceStringCache.Lookup(414791761));

                var serviceResult = ServiceResult.Create(
                    exception, StatusCodes.BadConfigurationError, innerMessage, configSectionName);

                // Failure is only traced at error level; the caller receives null and must check
                // for it.
                Utils.Trace(Utils.TraceMasks.Error, serviceResult.ToLongString());
            }

            return configuration;
        }

        public static OpcApplicationConfiguration LoadFromConfigFile(
            ApplicationType applicationType, string filePath)
        {
            // As above, a null or empty path throws before the try rather than returning null.
            ArgumentGuard.NotNullOrEmpty(filePath, ResourceStringCache.Lookup(414791805));

            OpcApplicationConfiguration configuration = null;

            try
            {
                // Passing this class as the system type asks the stack to build an
                // OpcApplicationConfiguration; the asynchronous load is waited on synchronously.
                var task = Load(new FileInfo(filePath),
                    applicationType, typeof(OpcApplicationConfiguration), true);

                // The as cast yields null if the loaded object is of another type, which skips
                // EnsureDefaults and is returned as null.
                configuration = task.GetAwaiter().GetResult()
                    as OpcApplicationConfiguration;
            }
            catch (Exception exception)
            {
                var innerMessage = string.Concat(
                    ResourceStringCache.Lookup(414791812), Environment.NewLine,
                    ResourceStringCache.Lookup(414791788));

                var serviceResult = ServiceResult.Create(
                    exception, StatusCodes.BadConfigurationError, innerMessage, filePath);

                Utils.Trace(Utils.TraceMasks.Error, serviceResult.ToLongString());
            }

            if (configuration != null)
            {
                // Defaults run after a successful load, so sections missing from the file are
                // filled the same way as for a freshly constructed instance.
                configuration.EnsureDefaults();
            }

            return configuration;
        }

        /// <summary>
        /// Writes one fixed set of quotas; used for a quota object created by EnsureDefaults and
        /// for the one already present when Initialize runs.
        /// </summary>
        private static void SetDefaultTransport(TransportQuotas q)
        {
            q.ChannelLifetime = 0x000927C0; // 600s (10min)
            q.MaxArrayLength = 0x0000FFFF; // 65535
            q.MaxBufferSize = 0x0000FFFF; // 65535
            q.MaxByteStringLength = 0x00500000; // 5242880 (5MiB)
            q.MaxMessageSize = 0x00A00000; // 10485760 (10MiB)
            q.MaxStringLength = 0x0000FFFF; // 65535
            q.OperationTimeout = 0x0001D4C0; // 120000 milliseconds (2min)
            q.SecurityTokenLifetime = 0x0036EE80; // 3600s (1h)
        }

        public void Validate()
        {
            // OpcContext.Empty is passed when no caller context is available.
            Validate(OpcContext.Empty);
        }

        public void Validate(OpcContext context)
        {
            try
            {
                // Runs the stack's asynchronous validation for the current ApplicationType and
                // blocks until it completes.
                Validate(ApplicationType).GetAwaiter().GetResult();
            }
            catch (ServiceResultException exception)
            {
                // Only ServiceResultException is wrapped with the context; any other exception
                // passes through unchanged.
                throw new OpcException(context, exception);
            }
        }

        /// <summary>
        /// Fills only values that are null or, for the certificate stores, have an empty StorePath,
        /// so existing settings survive repeated calls; the validator update at the end runs on
        /// every call.
        /// </summary>
        internal void EnsureDefaults()
        {
            if (CertificateValidator == null)
            {
                CertificateValidator = new CertificateValidator();
            }

            // A discovery server gets a DiscoveryServerConfiguration here and, since it is not a
            // Client, a ServerConfiguration below as well.
            if (ApplicationType == ApplicationType.DiscoveryServer &&
                DiscoveryServerConfiguration == null)
            {
                DiscoveryServerConfiguration = new DiscoveryServerConfiguration();
            }

            if ((ApplicationType == ApplicationType.Client ||
                 ApplicationType == ApplicationType.ClientAndServer))
            {
                if (ClientConfiguration == null)
                {
                    ClientConfiguration = new ClientConfiguration();
                }

                // An empty discovery URL list is seeded with the stack's Utils.DiscoveryUrls; a
                // non-empty list from a file is kept.
                if (ClientConfiguration.WellKnownDiscoveryUrls.Count == 0)
                {
                    ClientConfiguration.WellKnownDiscoveryUrls.AddRange(
                        Utils.DiscoveryUrls);
                }
            }

            // Every type other than Client, including ClientAndServer and DiscoveryServer, gets a
            // server section.
            if (ApplicationType != ApplicationType.Client &&
                ServerConfiguration == null)
            {
                ServerConfiguration = new ServerConfiguration();
            }

            if (TransportConfigurations == null)
            {
                TransportConfigurations = new TransportConfigurationCollection();
            }

            // Quotas loaded from a file are left as they are; only a quota object created here
            // receives the SetDefaultTransport values.
            if (TransportQuotas == null)
            {
                TransportQuotas = new TransportQuotas();
                SetDefaultTransport(TransportQuotas);
            }

            if (SecurityConfiguration == null)
            {
                SecurityConfiguration = new SecurityConfiguration();
            }

            {
                // The certificate subject is taken from ApplicationName at this moment, so
                // renaming the application later does not change the subject recorded here.
                if (SecurityConfiguration.ApplicationCertificate == null)
                {
                    var identifier = new CertificateIdentifier();
                    identifier.SubjectName = ApplicationName;

                    string path = OpcCertificateStores.GetDefaultApplicationStorePath();
                    // When the default path is empty, StoreType and StorePath stay unset on the
                    // new identifier; the three stores below follow the same rule.
                    if (!string.IsNullOrEmpty(path))
                    {
                        identifier.StoreType = ResourceStringCache.Lookup(415064619);
                        identifier.StorePath = path;
                    }

                    SecurityConfiguration.ApplicationCertificate = identifier;
                }

                // A store that exists but has an empty StorePath is replaced entirely, not just
                // given a path.
                if (SecurityConfiguration.RejectedCertificateStore == null ||
                    string.IsNullOrEmpty(SecurityConfiguration.RejectedCertificateStore.StorePath))
                {
                    var identifier = new CertificateStoreIdentifier();

                    string path = OpcCertificateStores.GetDefaultRejectedStorePath();
                    if (!string.IsNullOrEmpty(path))
                    {
                        identifier.StoreType = ResourceStringCache.Lookup(415064619);
                        identifier.StorePath = path;
                    }

                    SecurityConfiguration.RejectedCertificateStore = identifier;
                }

                if (SecurityConfiguration.TrustedIssuerCertificates == null ||
                    string.IsNullOrEmpty(SecurityConfiguration.TrustedIssuerCertificates.StorePath))
                {
                    var identifier = new CertificateTrustList();

                    string path = OpcCertificateStores.GetDefaultTrustedIssuerStorePath();
                    if (!string.IsNullOrEmpty(path))
                    {
                        identifier.StoreType = ResourceStringCache.Lookup(415064619);
                        identifier.StorePath = path;
                    }

                    SecurityConfiguration.TrustedIssuerCertificates = identifier;
                }

                if (SecurityConfiguration.TrustedPeerCertificates == null ||
                    string.IsNullOrEmpty(SecurityConfiguration.TrustedPeerCertificates.StorePath))
                {
                    var identifier = new CertificateTrustList();

                    string path = OpcCertificateStores.GetDefaultTrustedPeerStorePath();
                    if (!string.IsNullOrEmpty(path))
                    {
                        identifier.StoreType = ResourceStringCache.Lookup(415064619);
                        identifier.StorePath = path;
                    }

                    SecurityConfiguration.TrustedPeerCertificates = identifier;
                }
            }

            // The validator is refreshed from this configuration so it sees the stores filled in
            // above; the asynchronous update is waited on synchronously.
            CertificateValidator cv = CertificateValidator;
            if (cv != null)
            {
                cv.Update(this).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Derives ApplicationName and ProductUri from the entry assembly's company and product
        /// attributes, falling back to built-in strings, then resets security and quotas and
        /// applies defaults.
        /// </summary>
        private void Initialize()
        {
            string productName = ResourceStringCache.Lookup(414791699), companyName = ResourceStringCache.Lookup(414791685);
            // GetEntryAssembly can return null, for example when called from unmanaged code, in
            // which case both fallback strings are kept.
            var assembly = Assembly.GetEntryAssembly();
            if (assembly != null)
            {
                var assemblyNames = new AssemblyInfo(assembly);
                // TrimToNull makes blank attribute values count as absent.
                string companyNameLocal = StringExtensions.TrimToNull(
                    assemblyNames.Company());

                string productNameLocal = StringExtensions.TrimToNull(
                    assemblyNames.Product());

                if (productNameLocal != null)
                {
                    productName = productNameLocal;
                }

                // ProductUri is built only when both company and product are present; with just a
                // product, ApplicationName changes but ProductUri keeps its fallback.
                if (companyNameLocal != null &&
                    productNameLocal != null)
                {
                    // Both parts are URL-encoded so spaces and reserved characters fit in a URI;
                    // for example a product "My App" becomes "My+App".
                    companyNameLocal = HttpUtility.UrlEncode(companyNameLocal);
                    productNameLocal = HttpUtility.UrlEncode(productNameLocal);

                    companyName = ResourceStringCache.Lookup(415035618) + companyNameLocal
                        + ResourceStringCache.Lookup(414745844) + productNameLocal;
                }
            }

            {
                ApplicationName = productName;
                ProductUri = companyName;
                // ApplicationUri and TraceConfiguration are set to null whatever the base
                // constructor left in them.
                ApplicationUri = null;
                TraceConfiguration = null;

                SecurityConfiguration security = SecurityConfiguration;
                // These security defaults apply only if a SecurityConfiguration already exists;
                // otherwise EnsureDefaults creates one below without them.
                if (security != null)
                {
                    security.AutoAcceptUntrustedCertificates = false;
                    security.RejectSHA1SignedCertificates = false;
                    security.MinimumCertificateKeySize = 1024;
                }

                TransportQuotas quotas = TransportQuotas;
                if (quotas != null)
                {
                    SetDefaultTransport(quotas);
                }

                // EnsureDefaults must come last so it sees the ApplicationName used as the
                // certificate subject.
                EnsureDefaults();
            }
        }
    }
}
