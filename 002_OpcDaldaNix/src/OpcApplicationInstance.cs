/*
 * Base class for OPC applications that owns one configuration, its certificate stores, and the
 * transport and security objects that subclasses create. The constructor builds a default
 * configuration for the instance's type before the stores and the two factory methods run. Setup
 * takes a configuration, hooks certificate validation, ensures an application certificate and
 * validates. Validation failures that are not auto-accepted are raised through
 * CertificateValidationFailed, whose handlers decide acceptance, and certificate requests go
 * through CertificateRequested. Disposal only marks the instance, which DenyIfIsDisposed then
 * checks.
 */
#pragma warning disable CS1591

using System;
using System.Security.Cryptography.X509Certificates;

using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides the base functionality to create OPC applications.
    /// </summary>
    public abstract class OpcApplicationInstance<TTransport, TSecurity>
        : IDisposable, IOpcApplicationInstance
        where TTransport : OpcTransport
        where TSecurity : OpcSecurity
    {
        #region Private Fields

        private OpcApplicationConfiguration _configuration;
        /// <summary>
        /// Volatile so that a Dispose on one thread is seen by IsDisposed and DenyIfIsDisposed on
        /// others.
        /// </summary>
        private volatile bool _disposed;

        /// <summary>
        /// Fixed at construction; the Configuration setter forces any assigned configuration to
        /// this type.
        /// </summary>
        private OpcApplicationType _applicationType;

        private readonly OpcCertificateStores _certificates;
        private readonly TSecurity _security;
        private readonly TTransport _transport;

        #endregion

        #region Protected Constructors

        protected OpcApplicationInstance(OpcApplicationType type)
        {
            _applicationType = type;
            // The parameterless constructor already ran EnsureDefaults for the base type, so the
            // second call, after the real type is set, adds the client, server or discovery
            // sections this type needs.
            _configuration = new OpcApplicationConfiguration();
            _configuration.ApplicationType = (ApplicationType)_applicationType;
            _configuration.EnsureDefaults();
            // The stores receive this instance, so the configuration has to be in place before
            // this line.
            _certificates = new OpcCertificateStores(this);
            // These abstract factories run inside the base constructor, before any derived
            // constructor body, so implementations must not rely on state set there.
            _transport = CreateTransport();
            _security = CreateSecurity();
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs when a certificate is requested by the application.
        /// </summary>
        public event OpcCertificateRequestedEventHandler CertificateRequested;

        public event OpcCertificateValidationFailedEventHandler CertificateValidationFailed;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the name of the application.
        /// </summary>
        public virtual string ApplicationName
        {
            // Reads and writes the configuration directly; a name changed after construction does
            // not update the certificate subject EnsureDefaults already set.
            get => _configuration.ApplicationName;
            set => _configuration.ApplicationName = value;
        }

        OpcApplicationType IOpcApplicationInstance.ApplicationType => _applicationType;

        /// <summary>
        /// Gets or sets the application URI.
        /// </summary>
        public Uri ApplicationUri
        {
            get
            {
                Uri result = null;
                // A missing or relative URI string yields null instead of throwing.
                Uri.TryCreate(_configuration.ApplicationUri, UriKind.Absolute, out result);
                return result;
            }
            set => _configuration.ApplicationUri = value != null
                ? value.ToString()
                : null;
        }

        public X509Certificate2 Certificate
        {
            // Null when any link of the chain is missing or no certificate is loaded in the
            // identifier.
            get => _configuration.SecurityConfiguration?.ApplicationCertificate?.Certificate;
            set
            {
                SecurityConfiguration security = _configuration.SecurityConfiguration;
                if (security == null)
                {
                    security = new SecurityConfiguration();
                    _configuration.SecurityConfiguration = security;
                }

                // The new identifier holds the certificate itself with StoreType cleared, so it is
                // not tied to a store, and it replaces any previous identifier.
                var identifier = new CertificateIdentifier(value);
                identifier.StoreType = null;

                security.ApplicationCertificate = identifier;
            }
        }

        public OpcCertificateStores CertificateStores => _certificates;

        /// <summary>
        /// Gets or sets the application configuration.
        /// </summary>
        [CLSCompliant(false)]
        public virtual OpcApplicationConfiguration Configuration
        {
            get => _configuration;
            set
            {
                // Assigning the same instance does nothing.
                if (_configuration != value)
                {
                    _configuration = value;
                    if (_configuration == null)
                    {
                        // Null is replaced by a fresh configuration already of this instance's
                        // type, hence the early return.
                        _configuration = new OpcApplicationConfiguration(_applicationType);
                        return;
                    }

                    // A configuration of another type is changed in place to the instance's type;
                    // EnsureDefaults is not run again here, so sections for that type are not
                    // added.
                    if (_configuration.ApplicationType != (ApplicationType)_applicationType)
                    {
                        _configuration.ApplicationType = (ApplicationType)_applicationType;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the product URI.
        /// </summary>
        public Uri ProductUri
        {
            get
            {
                Uri result = null;
                Uri.TryCreate(_configuration.ProductUri, UriKind.Absolute, out result);
                return result;
            }
            set => _configuration.ProductUri = value != null
                ? value.ToString()
                : null;
        }

        OpcSecurity IOpcApplicationInstance.Security => Security;

        /// <summary>
        /// Gets the security object.
        /// </summary>
        public TSecurity Security => _security;

        OpcTransport IOpcApplicationInstance.Transport => Transport;

        /// <summary>
        /// Gets the transport object.
        /// </summary>
        public TTransport Transport => _transport;

        #endregion

        #region Internal Methods

        internal bool IsDisposed()
            => _disposed;

        #endregion

        #region Public Methods

        public static bool IsAddressSupported(string address)
        {
            // Null, empty or relative addresses are not supported.
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }

            if (Uri.TryCreate(address, UriKind.Absolute, out Uri addressUri))
            {
                return IsAddressSupported(addressUri);
            }

            return false;
        }

        public static bool IsAddressSupported(Uri address)
        {
            if (address == null)
            {
                return false;
            }

            string scheme = address.Scheme;

            // The stack's own scheme (the lookups below give no scheme names in this build).
            if (string.Equals(scheme, Opc.Ua.Utils.UriSchemeOpcTcp, StringComparison.Ordinal))
            {
                return true;
            }

            if (string.Equals(scheme, ResourceStringCache.Lookup(415104162), StringComparison.Ordinal))
            {
                return true;
            }

            if (string.Equals(scheme, ResourceStringCache.Lookup(415100123), StringComparison.Ordinal))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Releases the resources used by this <see cref="OpcApplicationInstance{TTransport, TSecurity}"/> instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Derived classes release their own resources by overriding Dispose(bool).
            GC.SuppressFinalize(this);
        }

        X509Certificate2 IOpcApplicationInstance.QueryCertificate(OpcCertificateValidationResult result)
        {
            // Handlers see the current certificate, the validation result and whether the stores
            // may create a certificate automatically; whatever a handler puts in
            // AlternativeCertificate is returned to the caller.
            var e = new OpcCertificateRequestedEventArgs(
                Certificate, result, CertificateStores.AutoCreateCertificate);

            OnCertificateRequested(e);
            return e.AlternativeCertificate;
        }

        /// <summary>
        /// Returns the Accept flag as the CertificateValidationFailed handlers left it; with
        /// several handlers, the last one to set it wins.
        /// </summary>
        internal bool NotifyCertificateValidationFailed(X509Certificate2 certificate, OpcCertificateValidationResult result, OpcResult reason)
        {
            var e = new OpcCertificateValidationFailedEventArgs(certificate, result, reason);
            OnCertificateValidationFailed(e);
            return e.Accept;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Throws an exception if this instance has been disposed.
        /// </summary>
        protected void DenyIfIsDisposed()
        {
            // Derived members call this before work that needs a live instance.
            if (_disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        /// <summary>
        /// Releases resources used by this instance.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both unmanaged and managed resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Only sets the flag; overrides should call this so IsDisposed reports true.
            _disposed = true;
        }

        protected virtual void OnCertificateRequested(OpcCertificateRequestedEventArgs e)
        {
            CertificateRequested?.Invoke(this, e);
        }

        protected virtual void OnCertificateValidationFailed(OpcCertificateValidationFailedEventArgs e)
        {
            CertificateValidationFailed?.Invoke(this, e);
        }

        protected abstract TSecurity CreateSecurity();

        protected abstract TTransport CreateTransport();

        public abstract OpcReadOnlyNamespaceCollection Namespaces { get; }

        public abstract OpcContext SystemContext { get; }

        [CLSCompliant(false)]
        protected virtual void Setup(OpcApplicationConfiguration configuration)
        {
            // The handler is attached to the validator of the passed configuration, but the
            // auto-accept setting is read from the Configuration property when validation runs.
            CertificateValidator validator = configuration.CertificateValidator;
            if (validator != null)
            {
                validator.CertificateValidation += OnCertificateValidationAlgorithm;
            }

            // The certificate is ensured first, then Validate runs, and its stack errors come back
            // as OpcException carrying SystemContext.
            CertificateStores.EnsureApplicationCertificate();
            configuration.Validate(SystemContext);
        }

        private void OnCertificateValidationAlgorithm(CertificateValidator validator, CertificateValidationEventArgs e)
        {
            // The stack's error status code is mapped to the library's validation result.
            OpcCertificateValidationResult result = OpcCertificateStores.ToValidationResult(e.Error.StatusCode);

            SecurityConfiguration security = _configuration.SecurityConfiguration;
            if (security != null)
            {
                // Auto-accept covers only Untrusted results and only when
                // AutoAcceptUntrustedCertificates is set; Initialize sets it to false, so by
                // default failures reach the handlers. This line also overwrites any acceptance
                // the stack preset.
                e.Accept = result == OpcCertificateValidationResult.Untrusted && security.AutoAcceptUntrustedCertificates;
            }

            if (e.Accept == false)
            {
                // Rejected certificates are offered to CertificateValidationFailed handlers, whose
                // Accept decision becomes the final one.
                e.Accept = NotifyCertificateValidationFailed(e.Certificate, result, new OpcResult(e.Error));
            }
        }

        #endregion
    }
}
