using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents base class for an OPC server.
    /// </summary>
    [DebuggerDisplay("Name = {Name}, Address = {Address}")]
    public abstract partial class OpcServerBase : OpcApplicationInstance<OpcTransport, OpcServerSecurity>, IOpcNamespaceResolver
    {
        /// <summary>
        /// Chosen once in the constructor from the licensing attributes and used by every
        /// CheckLicense call.
        /// </summary>
        private readonly Action<OpcServerBase, LicenseFeature[]> _license;

        private readonly OpcNamespaceCollection _namespaces;
        private readonly OpcReadOnlyNamespaceCollection _namespacesReadOnly;

        /// <summary>
        /// Ordered list of endpoint addresses. Index 0 is the primary address returned by Address
        /// and is kept mirrored in the configuration's BaseAddresses.
        /// </summary>
        private readonly List<System.Uri> _addresses;
        private readonly ReadOnlyCollection<System.Uri> _addressesReadOnly;

        private OpcServerBinding _binding;
        private OpcServerInfo? _info;
        private string _name;

        private OpcServerState _state;
        private readonly OpcServerType _type;

        private EventHandler? _serverStarted;
        private EventHandler? _serverStarting;
        private EventHandler<OpcServerStateChangedEventArgs>? _serverStateChanged;
        private EventHandler? _serverStopped;
        private EventHandler? _serverStopping;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServerBase"/> class
        /// using the specified server type.
        /// </summary>
        /// <param name="type">The <see cref="OpcServerType"/> enumeration value
        /// that indicates the type of the created server.</param>
        protected OpcServerBase(OpcServerType type)
            : base((OpcApplicationType)type)
        {
            _type = type;
            _name = TypeNameHelper.GetTypeDisplayName(GetType());
            _binding = new OpcServerBinding();
            _addresses = new List<System.Uri>();
            _addressesReadOnly = new ReadOnlyCollection<System.Uri>(_addresses);
            _namespaces = new OpcNamespaceCollection();
            _namespacesReadOnly = new OpcReadOnlyNamespaceCollection(_namespaces);

            // GetLicensingAttributes is virtual and called here from the base constructor, so an
            // override runs before the derived constructor body.
            var attributes = GetLicensingAttributes();

            if (attributes != null && attributes.Length > 0)
            {
                _license = Opc.DaldaNix.Licenser.SelectLicenseAction<OpcServerBase>(attributes);
            }

            // Falls back to the default validator when there are no attributes or no action was
            // selected, so _license is not null after construction.
            if (_license == null)
            {
                _license = Licenser.ValidateLicense<OpcServerBase>;
            }

            // The license check runs at construction, so an instance cannot be created without
            // passing it.
            CheckLicense();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServerBase"/> class
        /// using the specified address and the server type.
        /// </summary>
        /// <param name="type">The <see cref="OpcServerType"/> enumeration value
        /// that indicates the type of the created server.</param>
        /// <param name="address">The address at which the OPC server
        /// is available. See the <see cref="Uri"/> class.</param>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="address"/> is <see langword="null" />.</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para><paramref name="address"/> contains an <see cref="Uri"/> scheme that is not supported.</para>
        /// <para>Or</para>
        /// <para><paramref name="address"/> does not consist of <c>"opc.tcp"</c> or <c>"http"</c> type with <c>"https"</c>
        /// as a secured HTTP transport protocol.</para>
        /// </exception>
        protected OpcServerBase(OpcServerType type, string address)
            : this(type)
        {
            ArgumentValidator.CanNullOrDefault(address, nameof(address));

            if (!IsAddressSupported(address))
                throw new ArgumentException(Resources.ServerUriNotSupported);

            // The address was validated above, so this Uri constructor gets a supported scheme.
            _addresses.Add(new System.Uri(address));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServerBase"/> class
        /// using the specified address and the server type.
        /// </summary>
        /// <param name="type">The <see cref="OpcServerType"/> enumeration value
        /// that indicates the type of the created server.</param>
        /// <param name="address">The address at which the OPC server
        /// is available. See the <see cref="Uri"/> class.</param>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="address"/> is <see langword="null" />.</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para><paramref name="address"/> contains an <see cref="Uri"/> scheme that is not supported.</para>
        /// <para>Or</para>
        /// <para><paramref name="address"/> does not consist of <c>"opc.tcp"</c> or <c>"http"</c> type with <c>"https"</c>
        /// as a secured HTTP transport protocol.</para>
        /// </exception>
        protected OpcServerBase(OpcServerType type, System.Uri address)
            : this(type)
        {
            ArgumentValidator.CanNullOrDefault(address, nameof(address), false);

            if (!IsAddressSupported(address))
                throw new ArgumentException(Resources.ServerUriNotSupported);

            _addresses.Add(address);
        }

        /// <summary>
        /// Occurs immediately after the OPC server starts.
        /// </summary>
        public event EventHandler? Started
        {
            // Lock-free subscription. The combined delegate is retried until no other thread has
            // replaced the field in between, so concurrent add and remove calls are not lost.
            add
            {
                EventHandler? originalValue, newValue;
                do
                {
                    originalValue = _serverStarted;
                    newValue = (EventHandler?)Delegate.Combine(originalValue, value);
                } while (System.Threading.Interlocked.CompareExchange(
                    ref _serverStarted, newValue, originalValue!) != originalValue);
            }
            remove
            {
                EventHandler? originalValue, newValue;
                do
                {
                    originalValue = _serverStarted;
                    newValue = (EventHandler?)Delegate.Remove(originalValue, value);
                } while (System.Threading.Interlocked.CompareExchange(
                    ref _serverStarted, newValue, originalValue!) != originalValue);
            }
        }

        /// <summary>
        /// Occurs immediately before the OPC server starts.
        /// </summary>
        public event EventHandler? Starting
        {
            add
            {
                EventHandler? originalValue, newValue;
                do
                {
                    originalValue = _serverStarting;
                    newValue = (EventHandler?)Delegate.Combine(originalValue, value);
                } while (System.Threading.Interlocked.CompareExchange(
                    ref _serverStarting, newValue, originalValue!) != originalValue);
            }
            remove
            {
                EventHandler? originalValue, newValue;
                do
                {
                    originalValue = _serverStarting;
                    newValue = (EventHandler?)Delegate.Remove(originalValue, value);
                } while (System.Threading.Interlocked.CompareExchange(
                    ref _serverStarting, newValue, originalValue!) != originalValue);
            }
        }

        /// <summary>
        /// Occurs each time the <see cref="State"/> of the OPC server changes.
        /// </summary>
        public event EventHandler<OpcServerStateChangedEventArgs>? StateChanged
        {
            add
            {
                EventHandler<OpcServerStateChangedEventArgs>? originalValue, newValue;
                do
                {
                    originalValue = _serverStateChanged;
                    newValue = (EventHandler<OpcServerStateChangedEventArgs>?)Delegate.Combine(originalValue, value);
                } while (System.Threading.Interlocked.CompareExchange(
                    ref _serverStateChanged, newValue, originalValue!) != originalValue);
            }
            remove
            {
                EventHandler<OpcServerStateChangedEventArgs>? originalValue, newValue;
                do
                {
                    originalValue = _serverStateChanged;
                    newValue = (EventHandler<OpcServerStateChangedEventArgs>?)Delegate.Remove(originalValue, value);
                } while (System.Threading.Interlocked.CompareExchange(
                    ref _serverStateChanged, newValue, originalValue!) != originalValue);
            }
        }

        /// <summary>
        /// Occurs immediately after the OPC server stops.
        /// </summary>
        public event EventHandler? Stopped
        {
            add
            {
                EventHandler? originalValue, newValue;
                do
                {
                    originalValue = _serverStopped;
                    newValue = (EventHandler?)Delegate.Combine(originalValue, value);
                } while (System.Threading.Interlocked.CompareExchange(
                    ref _serverStopped, newValue, originalValue!) != originalValue);
            }
            remove
            {
                EventHandler? originalValue, newValue;
                do
                {
                    originalValue = _serverStopped;
                    newValue = (EventHandler?)Delegate.Remove(originalValue, value);
                } while (System.Threading.Interlocked.CompareExchange(
                    ref _serverStopped, newValue, originalValue!) != originalValue);
            }
        }

        /// <summary>
        /// Occurs immediately before the OPC server stops.
        /// </summary>
        public event EventHandler Stopping
        {
            add
            {
                EventHandler originalValue, newValue;
                do
                {
                    originalValue = _serverStopping;
                    newValue = (EventHandler?)Delegate.Combine(originalValue, value);
                } while (System.Threading.Interlocked.CompareExchange(
                    ref _serverStopping, newValue, originalValue!) != originalValue);
            }
            remove
            {
                EventHandler originalValue, newValue;
                do
                {
                    originalValue = _serverStopping;
                    newValue = (EventHandler?)Delegate.Remove(originalValue, value);
                } while (System.Threading.Interlocked.CompareExchange(
                    ref _serverStopping, newValue, originalValue!) != originalValue);
            }
        }

        /// <summary>
        /// Gets or sets the address at which the OPC server is available.
        /// </summary>
        /// <returns>The <see cref="Uri"/> value that can be parsed to a valid
        /// <see cref="Uri"/> class.</returns>
        /// <exception cref="ArgumentException">
        /// <para><paramref name="value"/> contains an <see cref="System.Uri"/> scheme that is not supported.</para>
        /// <para>Or</para>
        /// <para><paramref name="value"/> does not consist of <c>"opc.tcp"</c> or <c>"http"</c> type with <c>"https"</c>
        /// as a secured HTTP transport protocol.</para>
        /// </exception>
        public System.Uri Address
        {
            get => _addresses.FirstOrDefault();
            set
            {
                if (!IsAddressSupported(value))
                    throw new ArgumentException(Resources.ServerUriNotSupported);

                // Replaces any existing entry for the same address and inserts it at index 0, in
                // both the configuration and the local list, so it becomes Address.
                RegisterAddressInternal(value, true);
            }
        }

        /// <summary>
        /// Gets the address or addresses at which the OPC server is available.
        /// </summary>
        /// <returns>A collection of <see cref="Uri"/> values that can be parsed to a valid
        /// <see cref="Uri"/> class. The collection will be empty if no addresses were assigned.
        /// </returns>
        public ReadOnlyCollection<System.Uri> Addresses => _addressesReadOnly;

        /// <summary>
        /// Gets the binding of the OPC server
        /// that configures the scope of available IP addresses.
        /// </summary>
        public OpcServerBinding Binding => _binding;

        /// <summary>
        /// Gets or sets the configuration that determines how the OPC server application
        /// is configured and how it behaves.
        /// </summary>
        /// <returns>
        /// An <see cref="OpcApplicationConfiguration"/> object containing all of the
        /// configuration values used to configure the OPC server.
        /// </returns>
        [CLSCompliant(false)]
        public override OpcApplicationConfiguration Configuration
        {
            get => base.Configuration;
            set
            {
                // Assigning the same instance again does nothing, which keeps the address lists
                // from being merged twice.
                if (!ReferenceEquals(Configuration, value))
                {
                    base.Configuration = value;

                    StringCollection addresses = null;
                    var config = base.Configuration;

                    // Attempt to retrieve first base address if available.
                    if (_type == OpcServerType.Server)
                        addresses = config.ServerConfiguration?.BaseAddresses;
                    else if (_type == OpcServerType.DiscoveryServer)
                        addresses = config.DiscoveryServerConfiguration?.BaseAddresses;

                    // Update server addresses from configuration if possible, otherwise
                    // update configuration from server address.
                    if (addresses == null)
                    {
                        if (_type == OpcServerType.Server)
                        {
                            var server = config.ServerConfiguration;

                            if (server != null)
                            {
                                server.BaseAddresses = SetupBaseAddresses(null);
                            }
                        }
                        else if (_type == OpcServerType.DiscoveryServer)
                        {
                            var server = config.DiscoveryServerConfiguration;

                            if (server != null)
                            {
                                server.BaseAddresses = SetupBaseAddresses(null);
                            }
                        }
                    }
                    else if (addresses.Count == 0)
                    {
                        for (var i = 0; i < _addresses.Count; i++)
                        {
                            addresses.Add(_addresses[i].ToString());
                        }
                    }
                    else
                    {
                        _addresses.Clear();

                        for (var i = 0; i < addresses.Count; i++)
                        {
                            // Configuration strings are parsed without the scheme check applied
                            // elsewhere. An invalid URI string throws here after
                            // base.Configuration is already replaced.
                            _addresses.Add(new System.Uri(addresses[i]));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the OPC server instance.
        /// </summary>
        /// <returns>
        /// The name of the OPC server instance.
        /// </returns>
        public string Name
        {
            get => _name;
            set => _name = value;
        }

        /// <summary>
        /// Gets the namespaces registered at the server.
        /// </summary>
        public override OpcReadOnlyNamespaceCollection Namespaces => _namespacesReadOnly;

        /// <summary>
        /// Gets the current state of the OPC server.
        /// </summary>
        /// <returns>
        /// The <see cref="OpcServerState"/> enumeration value that indicates
        /// the current state of the OPC server.
        /// </returns>
        public OpcServerState State => _state;

        /// <summary>
        /// Raises StateChanged first, then the event for the specific new state. Setting the same
        /// state raises nothing, so rolling back to an unchanged state is silent.
        /// </summary>
        private void ChangeState(OpcServerState value)
        {
            if (_state != value)
            {
                var oldState = _state;
                _state = value;

                OnStateChanged(new OpcServerStateChangedEventArgs(oldState, _state));

                // Call events related to the state transition.
                if (_state == OpcServerState.Starting)
                {
                    OnStarting(EventArgs.Empty);
                }
                else if (_state == OpcServerState.Started)
                {
                    OnStarted(EventArgs.Empty);
                }
                else if (_state == OpcServerState.Stopping)
                {
                    OnStopping(EventArgs.Empty);
                }
                else if (_state == OpcServerState.Stopped)
                {
                    OnStopped(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets the server info.
        /// </summary>
        /// <returns>The <see cref="OpcServerInfo"/> object.
        /// This object can also be <see langword="null"/>.</returns>
        public OpcServerInfo? GetInfo()
        {
            // The GetInfoCore result is cached. When it returns null, process info is built fresh
            // on each call and not cached.
            if (_info == null)
                _info = GetInfoCore();

            if (_info == null)
                return OpcServerInfo.FromProcess(Process.GetCurrentProcess());

            return _info;
        }

        /// <summary>
        /// Registers the address at which the OPC server should be available
        /// incase the address was registered as part of a group of address.
        /// </summary>
        /// <param name="address">The address at which the OPC server
        /// is available. See the <see cref="Uri"/> class.</param>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="address"/> is <see langword="null" />.</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para><paramref name="address"/> contains an <see cref="Uri"/> scheme that is not supported.</para>
        /// <para>Or</para>
        /// <para><paramref name="address"/> does not consist of <c>"opc.tcp"</c> or <c>"http"</c> type with <c>"https"</c>
        /// as a secured HTTP transport protocol.</para>
        /// </exception>
        public void RegisterAddress(string address)
        {
            ArgumentValidator.CanNullOrDefault(address, nameof(address));

            if (!IsAddressSupported(address))
                throw new ArgumentException(Resources.ServerUriNotSupported);

            RegisterAddress(new System.Uri(address));
        }

        /// <summary>
        /// Registers the address at which the OPC server should be available
        /// if necessary by addind it to the list of available addresses.
        /// </summary>
        /// <param name="address">The address at which the OPC server
        /// is available. See the <see cref="Uri"/> class.</param>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="address"/> is <see langword="null" />.</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para><paramref name="address"/> contains an <see cref="Uri"/> scheme that is not supported.</para>
        /// <para>Or</para>
        /// <para><paramref name="address"/> does not consist of <c>"opc.tcp"</c> or <c>"http"</c> type with <c>"https"</c>
        /// as a secured HTTP transport protocol.</para>
        /// </exception>
        public void RegisterAddress(System.Uri address)
        {
            if (!IsAddressSupported(address))
                throw new ArgumentException(Resources.ServerUriNotSupported);

            RegisterAddressInternal(address, false);
        }

        /// <summary>
        /// Namespace resolution delegates to the live collection, whose table is bound through
        /// UpdateNamespaceTable.
        /// </summary>
        OpcNamespace IOpcNamespaceResolver.Resolve(OpcNamespace ns)
        {
            return _namespaces.Resolve(ns);
        }

        int IOpcNamespaceResolver.ResolveIndex(string ns)
        {
            return _namespaces.ResolveIndex(ns);
        }

        string IOpcNamespaceResolver.ResolveValue(int ns)
        {
            return _namespaces.ResolveValue(ns);
        }

        /// <summary>
        /// Resumes a suspended OPC server.
        /// </summary>
        /// <exception cref="ObjectDisposedException">
        /// <para>The <see cref="OpcServerBase"/> object has already been disposed
        /// and can not be used anymore.</para>
        /// </exception>
        /// <exception cref="NotSupportedException">
        /// <para>The OPC server does not support suspending and thus
        /// can not be resumed.</para>
        /// </exception>
        public void Resume()
        {
            DenyIfIsDisposed();
            CheckLicense();

            // Resume only acts from Suspended. Other states return silently, apart from the
            // dispose and license checks.
            if (_state == OpcServerState.Suspended)
            {
                var oldState = _state;

                try
                {
                    // Resume passes through Starting, so Starting and Started handlers fire as
                    // they would on a fresh start.
                    ChangeState(OpcServerState.Starting);
                    ResumeCore();
                    ChangeState(OpcServerState.Started);
                }
                catch (Exception e)
                {
                    // On failure the state goes back to the pre-call value, which raises
                    // StateChanged and the event for that state again.
                    ChangeState(oldState);

                    // Prevent OpcException confusion.
                    if (e is OpcException)
                        throw;

                    // Translate to OpcException.
                    var serviceResultException = e as Ua.ServiceResultException;

                    if (serviceResultException != null)
                    {
                        Utils.Trace(serviceResultException, Resources.ServerResumeException);
                        // A ServiceResultException is wrapped with the system context. Other
                        // non-OPC exceptions are only traced and rethrown unchanged.
                        throw new OpcException(SystemContext, serviceResultException);
                    }

                    // Translate to ServiceResult in addition to OpcException.
                    var serviceResult = Ua.ServiceResult.Create(e, Ua.StatusCodes.BadConfigurationError, Resources.ServerResumeException);
                    Utils.Trace(Utils.TraceMasks.Error, serviceResult.ToLongString());
                    throw;
                }
            }
        }

        /// <summary>
        /// Starts the OPC server.
        /// </summary>
        /// <exception cref="ObjectDisposedException">
        /// <para>The <see cref="OpcServerBase"/> object has already been disposed
        /// and can not be used anymore.</para>
        /// </exception>
        public void Start()
        {
            DenyIfIsDisposed();
            CheckLicense();

            // Checked before the state test, so a server without addresses throws even when it is
            // already started.
            if (_addresses.Count == 0)
            {
                throw new InvalidOperationException(Resources.ServerStartWithoutAddresses);
            }

            if (_state == OpcServerState.Created ||
                _state == OpcServerState.Stopped)
            {
                var oldState = _state;

                try
                {
                    ChangeState(OpcServerState.Starting);

                    // The server starts from a fresh copy of the configuration, not the user's
                    // live instance. Setup then adds the registered addresses to that copy.
                    var configuration = CreateConfiguration();

                    Setup(configuration);
                    StartCore(configuration);

                    ChangeState(OpcServerState.Started);
                }
                catch (Exception e)
                {
                    ChangeState(oldState);

                    // Prevent OpcException confusion.
                    if (e is OpcException)
                        throw;

                    // Translate to OpcException.
                    var serviceResultException = e as Ua.ServiceResultException;

                    if (serviceResultException != null)
                    {
                        Utils.Trace(serviceResultException, Resources.ServerStartFailed);
                        throw new OpcException(SystemContext, serviceResultException);
                    }

                    // Translate to ServiceResult in addition to OpcException.
                    var serviceResult = Ua.ServiceResult.Create(e, Ua.StatusCodes.BadConfigurationError, Resources.ServerStartFailed);
                    Utils.Trace(Utils.TraceMasks.Error, serviceResult.ToLongString());
                    throw;
                }
            }
        }

        /// <summary>
        /// Stops the OPC server.
        /// </summary>
        /// <exception cref="ObjectDisposedException">
        /// <para>The <see cref="OpcServerBase"/> object has already been disposed
        /// and can not be used anymore.</para>
        /// </exception>
        public void Stop()
        {
            DenyIfIsDisposed();
            CheckLicense();

            // Stop acts only from Started or Suspended. It is a no-op from None or Stopped, which
            // lets Dispose call it unconditionally.
            if (_state == OpcServerState.Started || _state == OpcServerState.Suspended)
            {
                var oldState = _state;

                try
                {
                    ChangeState(OpcServerState.Stopping);
                    StopCore();
                    ChangeState(OpcServerState.Stopped);
                }
                catch (Exception e)
                {
                    ChangeState(oldState);

                    // Prevent OpcException confusion.
                    if (e is OpcException)
                        throw;

                    // Translate to OpcException.
                    var serviceResultException = e as Ua.ServiceResultException;

                    if (serviceResultException != null)
                    {
                        Utils.Trace(serviceResultException, Resources.ServerStopException);
                        throw new OpcException(SystemContext, serviceResultException);
                    }

                    // Translate to ServiceResult in addition to OpcException.
                    var serviceResult = Ua.ServiceResult.Create(e, Ua.StatusCodes.BadConfigurationError, Resources.ServerStopException);
                    Utils.Trace(Utils.TraceMasks.Error, serviceResult.ToLongString());
                    throw;
                }
            }
        }

        /// <summary>
        /// Suspends the running OPC server.
        /// </summary>
        /// <exception cref="ObjectDisposedException">
        /// <para>The <see cref="OpcServerBase"/> object has already been disposed
        /// and can not be used anymore.</para>
        /// </exception>
        /// <exception cref="NotSupportedException">
        /// <para>The OPC server does not support suspending.</para>
        /// </exception>
        public void Suspend()
        {
            DenyIfIsDisposed();
            CheckLicense();

            if (_state == OpcServerState.Started)
            {
                var oldState = _state;

                try
                {
                    // SuspendCore throws NotSupportedException by default. The catch then restores
                    // Started and rethrows it unchanged.
                    ChangeState(OpcServerState.Suspending);
                    SuspendCore();
                    ChangeState(OpcServerState.Suspended);
                }
                catch (Exception e)
                {
                    ChangeState(oldState);

                    // Prevent OpcException confusion.
                    if (e is OpcException)
                        throw;

                    // Translate to OpcException.
                    var serviceResultException = e as Ua.ServiceResultException;

                    if (serviceResultException != null)
                    {
                        Utils.Trace(serviceResultException, Resources.ServerSuspendException);
                        throw new OpcException(SystemContext, serviceResultException);
                    }

                    // Translate to ServiceResult in addition to OpcException.
                    var serviceResult = Ua.ServiceResult.Create(e, Ua.StatusCodes.BadConfigurationError, Resources.ServerSuspendException);
                    Utils.Trace(Utils.TraceMasks.Error, serviceResult.ToLongString());
                    throw;
                }
            }
        }

        /// <summary>
        /// Unregisters the address at which the OPC server was available
        /// in case it was not set through <see cref="Address"/>.
        /// </summary>
        /// <param name="address">The address at which the OPC server was
        /// available. See the <see cref="Uri"/> class.</param>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="address"/> is <see langword="null" />.</para>
        /// </exception>
        public void UnregisterAddress(string address)
        {
            ArgumentValidator.CanNullOrDefault(address, nameof(address));

            UnregisterAddress(new System.Uri(address));
        }

        /// <summary>
        /// Unregisters the address at which the OPC server was available
        /// incase it was not set through <see cref="Address"/>.
        /// </summary>
        /// <param name="address">The address at which the OPC server
        /// was available. See the <see cref="Uri"/> class.</param>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="address"/> is <see langword="null" />.</para>
        /// </exception>
        public void UnregisterAddress(System.Uri address)
        {
            ArgumentValidator.CanNullOrDefault(address, nameof(address), false);

            StringCollection addresses = null;
            var configuration = Configuration;

            // Assumes the section for this server type exists. A missing section or address list
            // leads to a null dereference below.
            if (_type == OpcServerType.Server)
                addresses = configuration.ServerConfiguration.BaseAddresses;
            else if (_type == OpcServerType.DiscoveryServer)
                addresses = configuration.DiscoveryServerConfiguration.BaseAddresses;

            var addressSpecified = address.ToString();

            for (var i = 0; i < addresses.Count; i++)
            {
                // The configuration copy is matched by case-insensitive string comparison, but the
                // local list uses Uri equality. Each removes at most its first match.
                if (string.Equals(addresses[i], addressSpecified, StringComparison.OrdinalIgnoreCase))
                {
                    addresses.RemoveAt(i);
                    break;
                }
            }

            for (var i = 0; i < _addresses.Count; i++)
            {
                if (_addresses[i].Equals(address))
                {
                    _addresses.RemoveAt(i);
                    return;
                }
            }
        }

        internal void ValidateLicense()
        {
            CheckLicense();
        }

        internal void UpdateNamespaceTable(Ua.NamespaceTable namespaces)
        {
            _namespaces.BindNamespaceTable(namespaces);
        }

        /// <summary>
        /// Creates the configuration for the instance.
        /// </summary>
        /// <exception cref="OpcException">OpcException</exception>
        /// <returns>
        /// The configuration for the application.
        /// </returns>
        [CLSCompliant(false)]
        protected virtual OpcApplicationConfiguration CreateConfiguration()
        {
            // A shallow copy. The assigned sub-objects are shared with the live configuration, so
            // edits such as Setup's BaseAddresses assignment change the shared server section.
            // Only the top-level object is new.
            var currentConfiguration = Configuration;
            var configuration = new OpcApplicationConfiguration();

            // Copy relevant pieces that need modifications to avoid issues with future updates.
            configuration.ApplicationName = currentConfiguration.ApplicationName;
            configuration.ApplicationType = currentConfiguration.ApplicationType;
            configuration.ApplicationUri = currentConfiguration.ApplicationUri;
            configuration.CertificateValidator = currentConfiguration.CertificateValidator;
            configuration.DisableHiResClock = currentConfiguration.DisableHiResClock;
            configuration.Extensions = currentConfiguration.Extensions;
            configuration.ProductUri = currentConfiguration.ProductUri;
            configuration.SecurityConfiguration = currentConfiguration.SecurityConfiguration;
            configuration.ServerConfiguration = currentConfiguration.ServerConfiguration;
            configuration.DiscoveryServerConfiguration = currentConfiguration.DiscoveryServerConfiguration;
            configuration.TraceConfiguration = currentConfiguration.TraceConfiguration;
            configuration.TransportConfigurations = currentConfiguration.TransportConfigurations;
            configuration.TransportQuotas = currentConfiguration.TransportQuotas;
            // The client section is dropped so the configuration is treated as a server one. Only
            // the section matching this server type is kept.
            configuration.ClientConfiguration = null;

            // Only the configuration matching the server type is kept.
            if (_type == OpcServerType.Server)
                configuration.DiscoveryServerConfiguration = null;
            else if (_type == OpcServerType.DiscoveryServer)
                configuration.ServerConfiguration = null;

            configuration.EnsureDefaults();

            return configuration;
        }

        /// <summary>
        /// Creates the security for the instance.
        /// </summary>
        /// <exception cref="OpcException">OpcException</exception>
        /// <returns>
        /// The security for the application.
        /// </returns>
        protected sealed override OpcServerSecurity CreateSecurity()
        {
            return new OpcServerSecurity(this);
        }

        /// <summary>
        /// Creates the transport for the instance.
        /// </summary>
        /// <exception cref="OpcException">OpcException</exception>
        /// <returns>
        /// The transport for the application.
        /// </returns>
        protected sealed override OpcTransport CreateTransport()
        {
            return new OpcTransport(this);
        }

        private protected void CheckLicense()
        {
            var attributes = GetLicensingAttributes();

            // _license is always set by the constructor. This branch only applies if CheckLicense
            // runs before that assignment.
            if (_license == null)
            {
                Licenser.ValidateLicense<OpcServerBase>(this, attributes);
            }
            else
            {
                _license(this, attributes);
            }
        }

        /// <summary>
        /// Checks whether the server state is already started.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// <para>The <see cref="OpcServerBase.State"/> is not equal to
        /// <see cref="OpcServerState.Started"/>.</para>
        /// </exception>
        protected void DenyIfNotStarted()
        {
            if (_state != OpcServerState.Started)
            {
                throw new InvalidOperationException(Resources.ServerNotStarted);
            }
        }

        /// <summary>
        /// Releases all resources used by the current instance of
        /// the <see cref="OpcServerBase"/> class.
        /// </summary>
        /// <param name="disposing"><see langword="true" /> to release both managed
        /// and unmanaged resources; <see langword="false" /> to release only unmanaged
        /// resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Stop runs only on an explicit dispose. Any exception from it is swallowed so
            // namespaces and base resources are still released.
            if (disposing && !IsDisposed())
            {
                try
                {
                    Stop();
                }
                catch
                {
                }

                _namespaces?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets server info, associated with the application.
        /// </summary>
        /// <returns>The <see cref="OpcServerInfo"/> object.
        /// This object can also be <see langword="null"/>.</returns>
        protected virtual OpcServerInfo? GetInfoCore()
        {
            OpcServerInfo? info = null;
            System.Reflection.Assembly? assembly = System.Reflection.Assembly.GetEntryAssembly();

            // Uses process info when there is no entry assembly, as in some hosting scenarios.
            // Otherwise it reads assembly metadata.
            if (assembly == null)
                info = OpcServerInfo.FromProcess(Process.GetCurrentProcess());

            if (info == null)
                info = OpcServerInfo.FromAssembly(assembly!);

            if (info != null)
            {
                var name = ApplicationName;

                // A configured application name overrides the product name but keeps company,
                // version and build date.
                if (!string.IsNullOrEmpty(name))
                    info = new OpcServerInfo(info.CompanyName, name, info.ProductVersion, info.BuildDate);
            }

            return info;
        }

        /// <summary>
        /// Gets the license features required by the server.
        /// </summary>
        /// <returns>
        /// The array of <see cref="ValueMatchFilter"/> objects.
        /// </returns>
        private protected virtual ValueMatchFilter[] GetLicensingAttributes() => Array.Empty<ValueMatchFilter>();

        /// <summary>
        /// Raises the <see cref="Started"/> event when
        /// the OPC server starts.
        /// </summary>
        protected virtual void OnStarted(EventArgs e)
        {
            _serverStarted?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the <see cref="Starting"/> event when
        /// the OPC server starts.
        /// </summary>
        protected virtual void OnStarting(EventArgs e)
        {
            _serverStarting?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the <see cref="StateChanged"/> event when
        /// the OPC server state changes.
        /// </summary>
        /// <param name="e">An <see cref="OpcServerState"/> that contains
        /// the event data.</param>
        protected virtual void OnStateChanged(OpcServerStateChangedEventArgs e)
        {
            _serverStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the <see cref="Stopped"/> event when
        /// the OPC server stops.
        /// </summary>
        protected virtual void OnStopped(EventArgs e)
        {
            _serverStopped?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the <see cref="Stopping"/> event when
        /// the OPC server stops.
        /// </summary>
        protected virtual void OnStopping(EventArgs e)
        {
            _serverStopping?.Invoke(this, e);
        }

        /// <summary>
        /// When overridden in a derived class, resumes the
        /// suspended underlying OPC server.
        /// </summary>
        protected virtual void ResumeCore()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sets up the application.
        /// </summary>
        /// <param name="configuration">The object containing configuration
        /// settings that configure the OPC application instance.</param>
        [CLSCompliant(false)]
        protected override void Setup(OpcApplicationConfiguration configuration)
        {
            // The result assigned here is the new list that SetupBaseAddresses returns, not an
            // in-place change.
            if (_type == OpcServerType.Server)
                configuration.ServerConfiguration.BaseAddresses = SetupBaseAddresses(configuration.ServerConfiguration.BaseAddresses);
            else if (_type == OpcServerType.DiscoveryServer)
                configuration.DiscoveryServerConfiguration.BaseAddresses = SetupBaseAddresses(configuration.DiscoveryServerConfiguration.BaseAddresses);

            base.Setup(configuration);
        }

        /// <summary>
        /// When overridden in a derived class, starts the
        /// underlying OPC server.
        /// </summary>
        /// <param name="configuration">The <see cref="OpcApplicationConfiguration"/>
        /// applied to the server.</param>
        [CLSCompliant(false)]
        protected virtual void StartCore(OpcApplicationConfiguration configuration)
        { }

        /// <summary>
        /// When overridden in a derived class, stops the
        /// underlying OPC server.
        /// </summary>
        protected abstract void StopCore();

        /// <summary>
        /// When overridden in a derived class, suspends the
        /// underlying OPC server.
        /// </summary>
        protected virtual void SuspendCore()
        {
            throw new NotSupportedException();
        }

        private StringCollection SetupBaseAddresses(StringCollection addresses)
        {
            var finalAddresses = new StringCollection();

            foreach (var address in _addresses)
            {
                finalAddresses.Add(address.ToString());
            }

            if (addresses != null)
            {
                // Copied to an array first so the source collection can be enumerated even if it
                // is the same instance being rebuilt.
                foreach (var address in addresses.ToArray())
                {
                    var exists = false;

                    foreach (var finalAddress in finalAddresses)
                    {
                        if (string.Equals(address, finalAddress, StringComparison.OrdinalIgnoreCase))
                        {
                            exists = true;
                            break;
                        }
                    }

                    if (!exists)
                    {
                        finalAddresses.Add(address);
                    }
                }
            }

            return finalAddresses;
        }

        private void RegisterAddressInternal(System.Uri address, bool isPrimary)
        {
            // Removing first prevents duplicates, so re-registering an address moves it instead of
            // adding a second entry.
            UnregisterAddress(address);

            StringCollection addresses = null;
            var configuration = Configuration;

            if (_type == OpcServerType.Server)
                addresses = configuration.ServerConfiguration.BaseAddresses;
            else if (_type == OpcServerType.DiscoveryServer)
                addresses = configuration.DiscoveryServerConfiguration.BaseAddresses;

            if (isPrimary)
            {
                addresses.Insert(0, address.ToString());
                _addresses.Insert(0, address);
            }
            else
            {
                addresses.Add(address.ToString());
                _addresses.Add(address);
            }
        }
    }
}
