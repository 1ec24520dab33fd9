using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Opc.Ua;

namespace Opc.DaldaNix
{
	/// <summary>
	///     The OPC application configuration that extends the OPC UA .NET Standard Stack.
	/// </summary>
	[CLSCompliant(false)]
	[DataContract(Namespace = "http://opcfoundation.org/UA/SDK/Configuration.xsd")]
	public class OpcApplicationConfiguration : ApplicationConfiguration
	{
		/// <summary>
		///     Initializes a new instance of the <see cref="OpcApplicationConfiguration" /> class.
		/// </summary>
		public OpcApplicationConfiguration()
		{
			// Callers get a configuration that already has default security, certificate stores
			// and transport quotas.
			Initialize();
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcApplicationConfiguration" /> class.
		/// </summary>
		/// <param name="applicationType">The OPC application type for the configuration.</param>
		public OpcApplicationConfiguration(OpcApplicationType applicationType)
		{
			// The type is set before Initialize, because FillMissingSections decides from it which
			// client, server and discovery sections to create.
			this.ApplicationType = (ApplicationType)applicationType;

			Initialize();
		}


		/// <summary>
		///     Loads a client configuration from the specified configuration section.
		/// </summary>
		/// <param name="configSectionName">The name of the configuration section to load from.</param>
		/// <returns>An application configuration for a client.</returns>
		public static OpcApplicationConfiguration LoadClientConfig(string configSectionName)
		{
			return LoadFromConfig(ApplicationType.Client, configSectionName);
		}

		/// <summary>
		///     Loads a client configuration from the file.
		/// </summary>
		/// <param name="filePath">The file path of the configuration file.</param>
		/// <returns>An application configuration for a client.</returns>
		public static OpcApplicationConfiguration LoadClientConfigFile(string filePath)
		{
			return LoadFromConfigFile(ApplicationType.Client, filePath);
		}

		/// <summary>
		///     Loads a client-server configuration from the specified configuration section.
		/// </summary>
		/// <param name="configSectionName">The name of the configuration section to load from.</param>
		/// <returns>An application configuration for a client-server.</returns>
		public static OpcApplicationConfiguration LoadClientServerConfig(string configSectionName)
		{
			return LoadFromConfig(ApplicationType.ClientAndServer, configSectionName);
		}

		/// <summary>
		///     Loads a client-server configuration from the file.
		/// </summary>
		/// <param name="filePath">The file path of the configuration file.</param>
		/// <returns>An application configuration for a client-server.</returns>
		public static OpcApplicationConfiguration LoadClientServerConfigFile(string filePath)
		{
			return LoadFromConfigFile(ApplicationType.ClientAndServer, filePath);
		}

		/// <summary>
		///     Loads a (published) discovery server configuration from the specified configuration section.
		/// </summary>
		/// <param name="configSectionName">The name of the configuration section to load from.</param>
		/// <returns>An application configuration for a discovery server.</returns>
		public static OpcApplicationConfiguration LoadDiscoveryServerConfig(string configSectionName)
		{
			return LoadFromConfig(ApplicationType.DiscoveryServer, configSectionName);
		}

		/// <summary>
		///     Loads a (published) discovery server configuration from the file.
		/// </summary>
		/// <param name="filePath">The file path of the configuration file.</param>
		/// <returns>An application configuration for a discovery server.</returns>
		public static OpcApplicationConfiguration LoadDiscoveryServerConfigFile(string filePath)
		{
			return LoadFromConfigFile(ApplicationType.DiscoveryServer, filePath);
		}

		/// <summary>
		///     Loads a server configuration from the specified configuration section.
		/// </summary>
		/// <param name="configSectionName">The name of the configuration section to load from.</param>
		/// <returns>An application configuration for a server.</returns>
		public static OpcApplicationConfiguration LoadServerConfig(string configSectionName)
		{
			return LoadFromConfig(ApplicationType.Server, configSectionName);
		}

		/// <summary>
		///     Loads a server configuration from the file.
		/// </summary>
		/// <param name="filePath">The file path of the configuration file.</param>
		/// <returns>An application configuration for a server.</returns>
		public static OpcApplicationConfiguration LoadServerConfigFile(string filePath)
		{
			return LoadFromConfigFile(ApplicationType.Server, filePath);
		}

		/// <summary>
		///     Loads an OPC application configuration from the configuration section.
		/// </summary>
		/// <param name="applicationType">The application type of the configuration.</param>
		/// <param name="configSectionName">The name of the configuration section to load from.</param>
		/// <returns>An OPC application configuration for the application type.</returns>
		public static OpcApplicationConfiguration LoadFromConfig(ApplicationType applicationType, string configSectionName)
		{
			// Only an empty section name throws. Every failure after this point is traced and
			// comes back as null.
			Guard.ThrowIfNullOrEmpty(configSectionName, nameof(configSectionName));

			OpcApplicationConfiguration appConfig = null;

			string configFilePath = null;
			try
			{
				// The section only names a configuration file. The settings are read from that
				// file.
				configFilePath = GetFilePathFromAppConfig(configSectionName);
				appConfig = LoadFromConfigFile(applicationType, configFilePath);
			}
			catch (Exception error)
			{
				// Failures are logged and swallowed, so callers must check the result for null and
				// not expect an exception.
				string message = "Could not load OPC configuration file." + Environment.NewLine + "ConfigSectionName={0}";

				ServiceResult result = ServiceResult.Create(error, StatusCodes.BadConfigurationError, message, configSectionName);
				Utils.Trace(Utils.TraceMasks.Error, result.ToLongString());
			}

			return appConfig;
		}

		/// <summary>
		///     Loads an OPC application configuration from the file.
		/// </summary>
		/// <param name="applicationType">The application type of the configuration.</param>
		/// <param name="filePath">The file path of the configuration file.</param>
		/// <returns>An OPC application configuration for the application type.</returns>
		public static OpcApplicationConfiguration LoadFromConfigFile(ApplicationType applicationType, string filePath)
		{
			// A null or empty path throws. A missing or unreadable file is traced and returns
			// null.
			Guard.ThrowIfNullOrEmpty(filePath, nameof(filePath));

			OpcApplicationConfiguration appConfig = null;
			try
			{
				FileInfo fileInfo = new FileInfo(filePath);

				// The configuration is created as OpcApplicationConfiguration so the cast below
				// can succeed. If the file yields another type, the cast gives null.
				Task<ApplicationConfiguration> configTask = Load(fileInfo, applicationType, typeof(OpcApplicationConfiguration), true);
				// Blocks on the asynchronous stack loader. Callers on a thread with a
				// synchronization context can deadlock here.
				appConfig = configTask.GetAwaiter().GetResult() as OpcApplicationConfiguration;
			}
			catch (Exception error)
			{
				string message = "Could not load OPC configuration file." + Environment.NewLine + "FilePath={0}";

				ServiceResult result = ServiceResult.Create(error, StatusCodes.BadConfigurationError, message, filePath);
				Utils.Trace(Utils.TraceMasks.Error, result.ToLongString());
			}

			if (appConfig != null)
			{
				// Sections the file leaves out are filled with defaults only after a successful
				// load. Sections the file supplies are kept.
				appConfig.FillMissingSections();
			}

			return appConfig;
		}

		/// <summary>
		/// The stack's quotas take milliseconds, so the Ms constants are used rather than the
		/// second values. For example, 600 s becomes 600,000 ms.
		/// </summary>
		private static void Initialize(TransportQuotas quotas)
		{
			quotas.ChannelLifetime = QuotasChannelLifetimeTimeInMs;
			quotas.MaxArrayLength = QuotasMaxArrayLength;
			quotas.MaxBufferSize = QuotasMaxBufferSize;
			quotas.MaxByteStringLength = QuotasMaxByteStringLength;
			quotas.MaxMessageSize = QuotasMaxMessageSize;
			quotas.MaxStringLength = QuotasMaxStringLength;
			quotas.OperationTimeout = QuotasMaxOperationTimeInMs;
			quotas.SecurityTokenLifetime = QuotasSecurityTokenLifetimeInMs;
		}
		/// <summary>
		///     Validates the configuration.
		/// </summary>
		/// <exception cref="DaldaNix.OpcException">
		///     The validation failed.
		/// </exception>
		public void Validate()
		{
			// An empty context is used so callers who have no context can still validate.
			this.Validate(OpcContext.Empty);
		}

		/// <summary>
		///     Validates the configuration.
		/// </summary>
		/// <exception cref="DaldaNix.OpcException">
		///     The validation failed.
		/// </exception>
		public void Validate(OpcContext context)
		{
			try
			{
				// Only ServiceResultException is wrapped into OpcException. Other exceptions from
				// validation pass through unchanged.
				this.Validate(this.ApplicationType).GetAwaiter().GetResult();
			}
			catch (ServiceResultException serviceError)
			{
				throw new OpcException(context, serviceError);
			}
		}

		#region - Constants - 

		/// <summary>
		///     The maximum lifetime (in seconds) to be allowed for establishing a connection to an OPC server. Must be greater or
		///     equal to 0 sec and smaller than 3,600sec (1h).
		/// </summary>
		private const int QuotasChannelLifetimeTimeInSec = 600; // in SECONDS

		/// <summary>
		///     The maximum total number of elements in a multidimensional array. Must be greater or equal to 0 and smaller than
		///     2^24 elements.
		/// </summary>
		private const int QuotasMaxArrayLength = 65535;

		/// <summary>
		///     The maximum size of a buffer that receives or sends an OPC UA message.
		/// </summary>
		private const int QuotasMaxBufferSize = 65535;

		/// <summary>
		///     The maximum length in bytes of a Bytestring being exchanged. Must be greater or equal to 1 elements and smaller
		///     than 2^24 elements.
		/// </summary>
		private const int QuotasMaxByteStringLength = 1024 * 1024 * 5; // 5 MB

		/// <summary>
		///     The maximum size of an OPC UA message. Must be greater or equal to 8,192kB and smaller than 2^24 bytes.
		/// </summary>
		private const int QuotasMaxMessageSize = 1024 * 1024 * 10; // 10 MB

		/// <summary>
		///     The maximum length in characters of a String. A length of 0 means no limit and allows for potential buffer
		///     overflows. Must be greater or equal to 0 elements and smaller than 2^24 elements.
		/// </summary>
		private const int QuotasMaxStringLength = UInt16.MaxValue;

		/// <summary>
		///     The maximum lifetime (in seconds) to be allowed for an OPC UA operation (e.g. read, write, ...) requested to an OPC
		///     server. Must be greater or equal to 1 sec and smaller than 3,600sec (1h).
		/// </summary>
		private const int QuotasMaxOperationTimeInSec = 120; // in SECONDS

		/// <summary>
		///     The maximum lifetime (in seconds) of an issued security token, i.e. the time that can elapse between the call to
		///     SecureChannel_Renew and any subsequent bad result for the new security key. This lifetime defines the timeout for
		///     publish requests. e.g. the security token will be invalidated if a complete publish response is not sent within
		///     this time. Must be greater or equal to 60sec and smaller than 3,600sec (1h).
		/// </summary>
		private const int QuotasSecurityTokenLifetimeInSec = 60 * 60; // in SECONDS

		#endregion

		#region - Constants [milliseconds] - 

		/// <summary>
		///     The maximum lifetime (in milliseconds) to be allowed for establishing a connection to an OPC server. Must be greater or
		///     equal to 0 ms and smaller than 3,600,000ms (60min).
		/// </summary>
		private const int QuotasChannelLifetimeTimeInMs = QuotasChannelLifetimeTimeInSec * 1000;

		/// <summary>
		///     The maximum lifetime (in milliseconds) to be allowed for an OPC UA operation (e.g. read, write, ...) requested to an OPC
		///     server. Must be greater or equal to 1 ms and smaller than 3,600,000ms (60min).
		/// </summary>
		private const int QuotasMaxOperationTimeInMs = QuotasMaxOperationTimeInSec * 1000;

		/// <summary>
		///     The maximum lifetime (in milliseconds) of an issued security token, i.e. the time that can elapse between the call to
		///     SecureChannel_Renew and any subsequent bad result for the new security key. This lifetime defines the timeout for
		///     publish requests. e.g. the security token will be invalidated if a complete publish response is not sent within
		///     this time. Must be greater or equal to 60,000ms and smaller than 3,600,000ms (60min).
		/// </summary>
		private const int QuotasSecurityTokenLifetimeInMs = QuotasSecurityTokenLifetimeInSec * 1000;

		#endregion

		#region - Initialization - 

		/// <summary>
		/// Adds only missing pieces, so it can run again on a loaded or partly filled configuration
		/// without overwriting user values.
		/// </summary>
		internal void FillMissingSections()
		{
			if (this.CertificateValidator == null)
			{
				// The validator must exist before the final Update call and before Setup attaches
				// its validation event.
				this.CertificateValidator = new CertificateValidator();
			}

			if (this.ApplicationType == ApplicationType.DiscoveryServer)
			{
				if (this.DiscoveryServerConfiguration == null)
				{
					this.DiscoveryServerConfiguration = new DiscoveryServerConfiguration();
				}
			}

			// Only client-capable types get a client section. If no discovery URLs are configured,
			// the stack's defaults are added.
			if (this.ApplicationType == ApplicationType.Client ||
				this.ApplicationType == ApplicationType.ClientAndServer)
			{
				if (this.ClientConfiguration == null)
				{
					this.ClientConfiguration = new ClientConfiguration();
				}

				if (this.ClientConfiguration.WellKnownDiscoveryUrls.Count == 0)
				{
					this.ClientConfiguration.WellKnownDiscoveryUrls.AddRange(Utils.DiscoveryUrls);
				}
			}

			// Every type except a pure client gets a server section, which includes Server,
			// ClientAndServer and DiscoveryServer.
			if (this.ApplicationType != ApplicationType.Client)
			{
				if (this.ServerConfiguration == null)
				{
					this.ServerConfiguration = new ServerConfiguration();
				}
			}

			if (this.TransportConfigurations == null)
			{
				this.TransportConfigurations = new TransportConfigurationCollection();
			}

			if (this.TransportQuotas == null)
			{
				this.TransportQuotas = new TransportQuotas();
				// Defaults apply only when quotas are absent altogether. Quotas loaded from a file
				// keep their values.
				Initialize(this.TransportQuotas);
			}

			if (this.SecurityConfiguration == null)
			{
				this.SecurityConfiguration = new SecurityConfiguration();
			}

			if (this.SecurityConfiguration.ApplicationCertificate == null)
			{
				CertificateIdentifier applicationIdentifier = new CertificateIdentifier();
				// The certificate subject defaults to the application name, so the name should be
				// set before this runs.
				applicationIdentifier.SubjectName = this.ApplicationName;

				String certificateStorePath = OpcCertificateStores.GetDefaultApplicationStorePath();
				// If no default path is available, the identifier keeps no store, and the
				// certificate cannot be found in a directory store.
				if (!String.IsNullOrEmpty(certificateStorePath))
				{
					applicationIdentifier.StoreType = CertificateStoreType.Directory;
					applicationIdentifier.StorePath = certificateStorePath;
				}

				this.SecurityConfiguration.ApplicationCertificate = applicationIdentifier;
			}

			CertificateStoreIdentifier rejectedCertificateStore = this.SecurityConfiguration.RejectedCertificateStore;
			// A store that exists but has an empty path is treated as missing and replaced, not
			// merged.
			if (rejectedCertificateStore == null || String.IsNullOrEmpty(rejectedCertificateStore.StorePath))
			{
				rejectedCertificateStore = new CertificateStoreIdentifier();

				String certificateStorePath = OpcCertificateStores.GetDefaultRejectedStorePath();
				if (!String.IsNullOrEmpty(certificateStorePath))
				{
					rejectedCertificateStore.StoreType = CertificateStoreType.Directory;
					rejectedCertificateStore.StorePath = certificateStorePath;
				}

				this.SecurityConfiguration.RejectedCertificateStore = rejectedCertificateStore;
			}

			CertificateTrustList trustedIssuerCertificates = this.SecurityConfiguration.TrustedIssuerCertificates;
			if (trustedIssuerCertificates == null || String.IsNullOrEmpty(trustedIssuerCertificates.StorePath))
			{
				trustedIssuerCertificates = new CertificateTrustList();

				String certificateStorePath = OpcCertificateStores.GetDefaultTrustedIssuerStorePath();
				if (!String.IsNullOrEmpty(certificateStorePath))
				{
					trustedIssuerCertificates.StoreType = CertificateStoreType.Directory;
					trustedIssuerCertificates.StorePath = certificateStorePath;
				}

				this.SecurityConfiguration.TrustedIssuerCertificates = trustedIssuerCertificates;
			}

			CertificateTrustList trustedPeerCertificates = this.SecurityConfiguration.TrustedPeerCertificates;
			if (trustedPeerCertificates == null || String.IsNullOrEmpty(trustedPeerCertificates.StorePath))
			{
				trustedPeerCertificates = new CertificateTrustList();

				String certificateStorePath = OpcCertificateStores.GetDefaultTrustedPeerStorePath();
				if (!String.IsNullOrEmpty(certificateStorePath))
				{
					trustedPeerCertificates.StoreType = CertificateStoreType.Directory;
					trustedPeerCertificates.StorePath = certificateStorePath;
				}

				this.SecurityConfiguration.TrustedPeerCertificates = trustedPeerCertificates;
			}

			// Runs last so the validator sees the trust lists and stores set above. It blocks on
			// the asynchronous update.
			var certificateValidator = this.CertificateValidator;
			if (certificateValidator != null)
			{
				certificateValidator.Update(this).GetAwaiter().GetResult();
			}
		}

		private void Initialize()
		{
			// The entry assembly can be null, for example when hosted by unmanaged code. The fixed
			// name and URI are then kept.
			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetEntryAssembly();

			String productName = "OPC Application";
			String productUri = "urn:company:product";

			if (assembly != null)
			{
				ApplicationAssemblyInfo assemblyContainer = new ApplicationAssemblyInfo(assembly);

				String copyright = StringChecks.CheckOrNull(assemblyContainer.GetCopyright());
				String product = StringChecks.CheckOrNull(assemblyContainer.GetProduct());
				String title = StringChecks.CheckOrNull(assemblyContainer.GetTitle());

				if (title != null || product != null)
				{
					// The title is preferred over the product as the application name.
					productName = title ?? product;
				}

				if (copyright != null && product != null)
				{
					copyright = System.Web.HttpUtility.UrlEncode(copyright);
					product = System.Web.HttpUtility.UrlEncode(product);

					productUri = "urn:" + copyright + ":" + product;
				}
			}

			this.ApplicationName = productName;
			this.ProductUri = productUri;
			// ApplicationUri is left null here, so a URI must be supplied elsewhere before
			// validation needs it.
			this.ApplicationUri = null;
			this.TraceConfiguration = null;

			if (this.SecurityConfiguration != null)
			{
				this.SecurityConfiguration.AutoAcceptUntrustedCertificates = false;
				this.SecurityConfiguration.RejectSHA1SignedCertificates = false;
				// Certificates with keys shorter than 1024 bits are rejected.
				this.SecurityConfiguration.MinimumCertificateKeySize = 1024;
			}

			if (this.TransportQuotas != null)
			{
				// Runs only if the base class already created quotas. Otherwise
				// FillMissingSections creates and initializes them.
				Initialize(this.TransportQuotas);
			}

			this.FillMissingSections();
		}

		#endregion
	}
}
