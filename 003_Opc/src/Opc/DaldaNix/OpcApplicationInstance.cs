using System;
using System.Security.Cryptography.X509Certificates;
using Opc.Ua;
using ApplicationType = Opc.Ua.ApplicationType;

namespace Opc.DaldaNix
{
	/// <summary>
	///     Represents an OPC UA application instance.
	/// </summary>
	[CLSCompliant(false)]
	public abstract class OpcApplicationInstance<TTransport, TSecurity> : IDisposable, IOpcApplicationInstance
		where TTransport : OpcTransport
		where TSecurity : OpcSecurity
	{
		private OpcApplicationConfiguration configuration;
		private volatile Boolean disposed;
		private OpcApplicationType applicationType;


		/// <summary>
		///     Initializes a new instance of the <see cref="OpcApplicationInstance{TTransport, TSecurity}" /> class.
		/// </summary>
		/// <param name="type">The application type.</param>
		protected OpcApplicationInstance(OpcApplicationType type)
		{
			this.applicationType = type;
			// The base constructor builds a configuration before the type is known. The type is
			// set afterwards and the missing sections are filled again for that type.
			this.configuration = new OpcApplicationConfiguration();
			this.configuration.ApplicationType = (ApplicationType)this.applicationType;
			this.configuration.FillMissingSections();


			// Stores, transport and security are created last because their factories may read
			// this configuration. The abstract Create methods run before any derived constructor
			// body.
			certificates = new OpcCertificateStores(this);
			transport = this.CreateTransport();
			security = this.CreateSecurity();
		}


		#region - Interface: IOpcApplicationInstance - 

		OpcApplicationType IOpcApplicationInstance.ApplicationType =>
			this.applicationType;

		OpcSecurity IOpcApplicationInstance.Security =>
			this.Security;

		OpcTransport IOpcApplicationInstance.Transport =>
			this.Transport;

		#endregion

		#region - Events -

		/// <summary>
		///     Occurs when [certificate requested].
		/// </summary>
		public event OpcCertificateRequestedEventHandler CertificateRequested;

		/// <summary>
		///     Occurs when [certificate validation failed].
		/// </summary>
		public event OpcCertificateValidationFailedEventHandler CertificateValidationFailed;

		#endregion

		#region - Properties -

		/// <summary>
		///     Gets or sets the name of the OPC application.
		/// </summary>
		public virtual String ApplicationName
		{
			get => this.configuration.ApplicationName;
			set => this.configuration.ApplicationName = value;
		}

		/// <summary>
		///     Gets or sets the URI of the OPC application.
		/// </summary>
		public Uri ApplicationUri
		{
			get
			{
				// Returns null when the configured URI is missing or not absolute. No exception is
				// raised.
				Uri.TryCreate(this.configuration.ApplicationUri, UriKind.Absolute, out var result);
				return result;
			}
			set => this.configuration.ApplicationUri = value?.ToString();
		}

		/// <summary>
		///     Gets or sets the certificate of the application.
		/// </summary>
		public X509Certificate2 Certificate
		{
			get => this.configuration.SecurityConfiguration?.ApplicationCertificate?.Certificate;
			set
			{
				var securityConfiguration = this.configuration.SecurityConfiguration;
				if (securityConfiguration == null)
				{
					securityConfiguration = new Opc.Ua.SecurityConfiguration();
					this.configuration.SecurityConfiguration = securityConfiguration;
				}

				var certificateIdentifier = new CertificateIdentifier(value);
				// Clearing the store type means the certificate is used directly rather than
				// looked up in a store.
				certificateIdentifier.StoreType = null;
				securityConfiguration.ApplicationCertificate = certificateIdentifier;
			}
		}

		/// <summary>
		///     Gets the certificate stores.
		/// </summary>
		public OpcCertificateStores CertificateStores =>
			certificates;

		/// <summary>
		///     Gets or sets the configuration of the OPC application.
		/// </summary>
		[CLSCompliant(false)]
		public virtual OpcApplicationConfiguration Configuration
		{
			get => this.configuration;
			set
			{
				if (this.configuration != value)
				{
					this.configuration = value;
					if (this.configuration == null)
					{
						// Assigning null installs a fresh default configuration, so the getter
						// never returns null.
						this.configuration = new OpcApplicationConfiguration(this.applicationType);
					}
					else
					{
						// A configuration assigned here is forced to this instance's type. The
						// sections already filled for another type are left as they are.
						if (this.configuration.ApplicationType != (ApplicationType)this.applicationType)
						{
							this.configuration.ApplicationType = (ApplicationType)this.applicationType;
						}
					}
				}
			}
		}

		/// <summary>
		///     Gets or sets the product URI.
		/// </summary>
		public Uri ProductUri
		{
			get
			{
				Uri.TryCreate(this.configuration.ProductUri, UriKind.Absolute, out var result);
				return result;
			}
			set => this.configuration.ProductUri = value?.ToString();
		}

		/// <summary>
		///     Gets the security of the OPC application.
		/// </summary>
		public TSecurity Security => security;

		/// <summary>
		///     Gets the transport of the OPC application.
		/// </summary>
		public TTransport Transport =>
			transport;

		#endregion

		internal Boolean IsDisposed()
		{
			return this.disposed;
		}

		private readonly OpcCertificateStores certificates;
		private readonly TSecurity security;
		private readonly TTransport transport;
		/// <summary>
		///     Gets a value indicating whether the address is supported.
		/// </summary>
		/// <param name="address">
		///     The server address.
		/// </param>
		/// <returns>
		///     <c>true</c> if the address is supported; otherwise <c>false</c>.
		/// </returns>
		public static Boolean IsAddressSupported(String address)
		{
			if (String.IsNullOrEmpty(address))
			{
				return false;
			}

			Uri uri;
			if (!Uri.TryCreate(address, UriKind.Absolute, out uri))
			{
				return false;
			}

			return IsAddressSupported(uri);
		}

		/// <summary>
		///     Gets a value indicating whether the address is supported.
		/// </summary>
		/// <param name="address">
		///     The server address.
		/// </param>
		/// <returns>
		///     <c>true</c> if the address is supported; otherwise <c>false</c>.
		/// </returns>
		public static Boolean IsAddressSupported(Uri address)
		{
			if (address == null)
			{
				return false;
			}

			var scheme = address.Scheme;
			// Scheme matching is ordinal and case-sensitive. Only https and opc.tcp are supported.
			if (String.Equals(scheme, OpcApplicationInstance<TTransport, TSecurity>.HttpsUrlScheme, StringComparison.Ordinal))
			{
				return true;
			}

			if (String.Equals(scheme, OpcApplicationInstance<TTransport, TSecurity>.TcpUrlScheme, StringComparison.Ordinal))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		///     Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);

			// ReSharper disable once GCSuppressFinalizeForTypeWithoutDestructor
			GC.SuppressFinalize(this);
		}

		X509Certificate2 IOpcApplicationInstance.QueryCertificate(OpcCertificateValidationResult validationResult)
		{
			// Handlers may set AlternativeCertificate. If no handler does, null is returned.
			OpcCertificateRequestedEventArgs e = new OpcCertificateRequestedEventArgs(this.Certificate, validationResult, this.CertificateStores.AutoCreateCertificate);
			this.OnCertificateRequested(e);
			return e.AlternativeCertificate;
		}

		internal Boolean RaiseCertificateValidationFailed(X509Certificate2 certificate, OpcCertificateValidationResult validationResult, OpcResult result)
		{
			OpcCertificateValidationFailedEventArgs e = new OpcCertificateValidationFailedEventArgs(certificate, validationResult, result);
			this.OnCertificateValidationFailed(e);
			// The certificate is accepted only if a handler sets Accept to true.
			return e.Accept;
		}

		/// <summary>
		///     Throws an <see cref="ObjectDisposedException" /> if this instance is disposed.
		/// </summary>
		protected void DenyIfIsDisposed()
		{
			if (this.disposed)
			{
				throw new ObjectDisposedException(this.GetType().Name);
			}
		}

		/// <summary>
		///     Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing">
		///     <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
		/// </param>
		protected virtual void Dispose(Boolean disposing)
		{
			this.disposed = true;
		}

		/// <summary>
		///     Raises the <see cref="CertificateRequested" /> event.
		/// </summary>
		/// <param name="e">
		///     The <see cref="OpcCertificateRequestedEventArgs" /> instance containing the event data.
		/// </param>
		protected virtual void OnCertificateRequested(OpcCertificateRequestedEventArgs e)
		{
			this.CertificateRequested?.Invoke(this, e);
		}

		/// <summary>
		///     Raises the <see cref="CertificateValidationFailed" /> event.
		/// </summary>
		/// <param name="e">
		///     The <see cref="OpcCertificateValidationFailedEventArgs" /> instance containing the event data.
		/// </param>
		protected virtual void OnCertificateValidationFailed(OpcCertificateValidationFailedEventArgs e)
		{
			this.CertificateValidationFailed?.Invoke(this, e);
		}

		/// <summary>
		///     Sets up the configuration validation.
		/// </summary>
		[CLSCompliant(false)]
		protected virtual void Setup(OpcApplicationConfiguration configuration)
		{
			var certificateValidator = configuration.CertificateValidator;
			if (certificateValidator != null)
			{
				// The handler is added on every Setup call, so calling Setup twice makes each
				// validation raise the failed event twice.
				certificateValidator.CertificateValidation += this.CertificateValidator_CertificateValidation;
			}

			this.CertificateStores.SetupInstanceStores();
			// Stores are set up before validation, so validation can find certificates in those
			// stores.
			configuration.Validate(this.SystemContext);
		}

		private void CertificateValidator_CertificateValidation(CertificateValidator sender, CertificateValidationEventArgs e)
		{
			OpcCertificateValidationResult validationResult = OpcCertificateStores.GetValidationResult(e.Error.StatusCode);

			var securityConfiguration = this.configuration.SecurityConfiguration;
			if (securityConfiguration != null)
			{
				// Only untrusted certificates are accepted automatically, and only if auto-accept
				// is enabled. Every other error is set to not accepted.
				e.Accept = validationResult == OpcCertificateValidationResult.Untrusted && securityConfiguration.AutoAcceptUntrustedCertificates;
			}

			// Rejected certificates go to the event, so a handler can still accept them.
			if (e.Accept == false)
			{
				e.Accept = this.RaiseCertificateValidationFailed(e.Certificate, validationResult, new OpcResult(e.Error));
			}
		}


		#region - Constants -

		private const String HttpsUrlScheme = "https";

		private const String TcpUrlScheme = "opc.tcp";

		#endregion

		/// <summary>
		///     Gets the namespaces.
		/// </summary>
		public abstract OpcReadOnlyNamespaceCollection Namespaces
		{
			get;
		}

		/// <summary>
		///     Gets the system context.
		/// </summary>
		public abstract OpcContext SystemContext
		{
			get;
		}

		/// <summary>
		///     Creates the security of the OPC application.
		/// </summary>
		protected abstract TSecurity CreateSecurity();
		/// <summary>
		///     Creates the transport of the OPC application.
		/// </summary>
		protected abstract TTransport CreateTransport();
	}
}
