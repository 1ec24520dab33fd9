using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents the base class of all access control lists.
    /// </summary>
    public abstract class OpcAccessControlList
    {
        /// <summary>
        /// The shown add paths check for an existing entry first, so each identity token has at
        /// most one entry. Every change to _entries happens under _syncRoot.
        /// </summary>
        private readonly List<OpcAccessControlEntry> _entries;
        private readonly object _syncRoot;
        /// <summary>
        /// Null means IsEnabled follows IsConfigured. Once a value is assigned it wins, and the
        /// bool setter cannot return it to null.
        /// </summary>
        private bool? _enabled;
        /// <summary>
        /// This and the operation mode are the defaults for entries created by GetOrAddEntry and
        /// the shorter AddEntry overloads.
        /// </summary>
        private readonly OpcAccessControlMode _endpointAccessMode;
        private readonly OpcAccessControlEntryReadOnlyCollection _entriesCollection;
        private readonly OpcAccessControlMode _operationAccessMode;
        private readonly OpcServerBase _owner;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAccessControlList"/> with the specified
        /// initial values.
        /// </summary>
        /// <param name="owner">
        /// The <see cref="OpcServerBase"/> object that is the owner of the access control list.
        /// </param>
        /// <param name="operationAccessMode">
        /// An <see cref="OpcAccessControlMode"/> value that indicates how operation authorizations are handled.
        /// </param>
        /// <param name="endpointAccessMode">
        /// An <see cref="OpcAccessControlMode"/> value that indicates how endpoint authorizations are handled.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="owner"/> is <see langword="null"/>.
        /// </exception>
        protected OpcAccessControlList(
            OpcServerBase owner,
            OpcAccessControlMode operationAccessMode,
            OpcAccessControlMode endpointAccessMode)
        {
            ArgumentValidator.NotNull(owner, nameof(owner), false);

            _owner = owner;
            _operationAccessMode = operationAccessMode;
            _endpointAccessMode = endpointAccessMode;
            _entries = new List<OpcAccessControlEntry>();
            _entriesCollection = new OpcAccessControlEntryReadOnlyCollection(_entries);
            _syncRoot = new object();
        }

        /// <summary>
        /// Gets the access control mode used for endpoint authorizations.
        /// </summary>
        /// <value>
        /// A <see cref="OpcAccessControlMode"/> value that indicates how to handle the configured endpoint
        /// authorizations.
        /// </value>
        public OpcAccessControlMode EndpointAccessMode => _endpointAccessMode;

        /// <summary>
        /// Gets the configured <see cref="OpcAccessControlEntry"/> instances.
        /// </summary>
        /// <value>
        /// An <see cref="OpcAccessControlEntryReadOnlyCollection"/> object that contains the configured
        /// <see cref="OpcAccessControlEntry"/> instances.
        /// </value>
        public OpcAccessControlEntryReadOnlyCollection Entries => _entriesCollection;

        /// <summary>
        /// Gets a value that indicates whether this access control list is configured.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if this access control list is configured; otherwise <see langword="false"/>.
        /// </value>
        public virtual bool IsConfigured
        {
            get
            {
                // Read on every call, so the result follows the current configuration. A missing
                // server configuration or policy list means not configured.
                var serverConfiguration = Owner.Configuration.ServerConfiguration;
                if (serverConfiguration == null)
                {
                    return false;
                }

                var userTokenPolicies = serverConfiguration.UserTokenPolicies;
                if (userTokenPolicies == null)
                {
                    return false;
                }

                // The int from the derived class is cast to UserTokenType. The list counts as
                // configured when any server user token policy has that type.
                var tokenType = (UserTokenType) GetUserTokenTypeValue();
                return userTokenPolicies.Any(utp => utp.TokenType == tokenType);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether this acces control list is enabled.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if this token is enabled; otherwise <see langword="false"/>.
        /// </value>
        public bool IsEnabled
        {
            // Evaluates IsConfigured on every get until a value is assigned.
            get => _enabled ?? IsConfigured;
            set => _enabled = value;
        }

        /// <summary>
        /// Gets the access control mode used for operation authorizations.
        /// </summary>
        /// <value>
        /// A <see cref="OpcAccessControlMode"/> value that indicates how to handle the configured operation
        /// authorizations.
        /// </value>
        public OpcAccessControlMode OperationAccessMode => _operationAccessMode;

        /// <summary>
        /// Gets the <see cref="OpcServerBase"/> that is the owner of the <see cref="OpcAccessControlList"/>.
        /// </summary>
        /// <value>
        /// The <see cref="OpcServerBase"/> object that is the owner of the <see cref="OpcAccessControlList"/>.
        /// </value>
        protected OpcServerBase Owner => _owner;

        /// <summary>
        /// Adds an <see cref="OpcAccessControlEntry"/> to the collection of authorization entries.
        /// </summary>
        /// <param name="principal">
        /// The <see cref="OpcPrincipal"/> object that is the principal of the fo the
        /// <see cref="OpcAccessControlEntry"/> object.
        /// </param>
        /// <returns>
        /// The <see cref="OpcAccessControlEntry"/> object that has been added.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="principal"/> is <see langword="null"/>.
        /// </exception>
        public OpcAccessControlEntry AddEntry(OpcPrincipal principal)
        {
            // Uses the list's operation mode and, through the next overload, its endpoint mode.
            return AddEntry(principal, OperationAccessMode);
        }

        /// <summary>
        /// Adds an <see cref="OpcAccessControlEntry"/> to the collection of authorization entries.
        /// </summary>
        /// <param name="principal">
        /// The <see cref="OpcPrincipal"/> object that is the principal of the fo the
        /// <see cref="OpcAccessControlEntry"/> object.
        /// </param>
        /// <param name="operationAccessMode">
        /// The <see cref="OpcAccessControlMode"/> value that indicates how to handle the configured operation
        /// authorizations.
        /// </param>
        /// <returns>
        /// The <see cref="OpcAccessControlEntry"/> object that has been added.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="principal"/> is <see langword="null"/>.
        /// </exception>
        public OpcAccessControlEntry AddEntry(OpcPrincipal principal, OpcAccessControlMode operationAccessMode)
        {
            return AddEntry(principal, operationAccessMode, EndpointAccessMode);
        }

        /// <summary>
        /// Adds an <see cref="OpcAccessControlEntry"/> to the collection of authorization entries.
        /// </summary>
        /// <param name="principal">
        /// The <see cref="OpcPrincipal"/> object that is the principal of the fo the
        /// <see cref="OpcAccessControlEntry"/> object.
        /// </param>
        /// <param name="operationAccessMode">
        /// The <see cref="OpcAccessControlMode"/> value that indicates how to handle the configured operation
        /// authorizations.
        /// </param>
        /// <param name="endpointAccessMode">
        /// The <see cref="OpcAccessControlMode"/> value that indicates how to handle the configured endpoint
        /// authorizations.
        /// </param>
        /// <returns>
        /// The <see cref="OpcAccessControlEntry"/> object that has been added.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="principal"/> is <see langword="null"/>.
        /// </exception>
        public OpcAccessControlEntry AddEntry(
            OpcPrincipal principal, 
            OpcAccessControlMode operationAccessMode, 
            OpcAccessControlMode endpointAccessMode)
        {
            ArgumentValidator.NotNull(principal, nameof(principal), false);

            lock (_syncRoot)
            {
                // If the principal's token already has an entry, that entry is returned unchanged
                // and the given modes are ignored.
                var entry = GetEntry(principal);
                if (entry == null)
                {
                    entry = new OpcAccessControlEntry(principal, operationAccessMode, endpointAccessMode);
                    _entries.Add(entry);
                }
                return entry;
            }
        }

        /// <summary>
        /// Explicitly adds the specified operation authorization as authorized if not explicitly forbidden.
        /// </summary>
        /// <param name="principal">
        /// The <see cref="OpcPrincipal"/> object that is the principal of the operation authorization.
        /// </param>
        /// <param name="operation">
        /// An <see cref="OpcOperationType"/> value to be added.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="principal"/> is <see langword="null"/> -or- <paramref name="operation"/> is
        /// <see langword="null"/>.
        /// </exception>
        public void Allow(OpcPrincipal principal, OpcOperationType operation)
        {
            // Both arguments are checked before GetOrAddEntry, so a null operation never leaves a
            // stray entry behind.
            ArgumentValidator.NotNull(principal, nameof(principal), false);
            ArgumentValidator.NotNull(operation, nameof(operation), false);

            // The lock order is list, then entry: GetOrAddEntry runs under this lock and
            // entry.Allow takes the entry's lock inside it.
            lock (_syncRoot)
            {
                // An unknown principal gets a new entry with the list's default modes.
                var entry = GetOrAddEntry(principal);
                entry.Allow(operation);
            }
        }

        /// <summary>
        /// Explicitly adds the specified operation authorization as unauthorized.
        /// </summary>
        /// <param name="principal">
        /// The <see cref="OpcPrincipal"/> object that is the principal of the operation authorization.
        /// </param>
        /// <param name="operation">
        /// An <see cref="OpcOperationType"/> value to be added.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="principal"/> is <see langword="null"/> -or- <paramref name="operation"/> is
        /// <see langword="null"/>.
        /// </exception>
        public void Deny(OpcPrincipal principal, OpcOperationType operation)
        {
            // Checked up front for the same reason as in Allow.
            ArgumentValidator.NotNull(principal, nameof(principal), false);
            ArgumentValidator.NotNull(operation, nameof(operation), false);

            lock (_syncRoot)
            {
                var entry = GetOrAddEntry(principal);
                entry.Deny(operation);
            }
        }

        /// <summary>
        /// Explicitly adds the specified endpoint authorization as disabled.
        /// </summary>
        /// <param name="principal">
        /// The <see cref="OpcPrincipal"/> object that is the principal of the endpoint authorization.
        /// </param>
        /// <param name="endpoint">
        /// An <see cref="OpcEndpointIdentity"/> value to be added.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="principal"/> is <see langword="null"/> -or- <paramref name="endpoint"/> is
        /// <see langword="null"/>.
        /// </exception>
        public void Disable(OpcPrincipal principal, OpcEndpointIdentity endpoint)
        {
            ArgumentValidator.NotNull(principal, nameof(principal), false);
            // Checked up front so a null endpoint never leaves a stray entry.
            ArgumentValidator.NotNull(endpoint, nameof(endpoint), false);

            lock (_syncRoot)
            {
                var entry = GetOrAddEntry(principal);
                entry.Disable(endpoint);
            }
        }

        /// <summary>
        /// Explicitly adds the specified endpoint authorization as enabled.
        /// </summary>
        /// <param name="principal">
        /// The <see cref="OpcPrincipal"/> object that is the principal of the endpoint authorization.
        /// </param>
        /// <param name="endpoint">
        /// An <see cref="OpcEndpointIdentity"/> value to be added.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="principal"/> is <see langword="null"/> -or- <paramref name="endpoint"/> is
        /// <see langword="null"/>.
        /// </exception>
        public void Enable(OpcPrincipal principal, OpcEndpointIdentity endpoint)
        {
            ArgumentValidator.NotNull(principal, nameof(principal), false);
            ArgumentValidator.NotNull(endpoint, nameof(endpoint), false);

            lock (_syncRoot)
            {
                var entry = GetOrAddEntry(principal);
                entry.Enable(endpoint);
            }
        }

        /// <summary>
        /// Determines whether the endpoint authorization of the specified principal is ignored.
        /// </summary>
        /// <param name="principal">
        /// The <see cref="OpcPrincipal"/> object that is the principal of the endpoint authorization.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the current endpoint is explicitly disabled; otherwise
        /// <see langword="false"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="principal"/> is <see langword="null"/>.
        /// </exception>
        public bool IsEndpointDisabled(OpcPrincipal principal)
        {
            // If GetCurrent returns null, the two-argument overload throws ArgumentNullException.
            return IsEndpointDisabled(principal, OpcEndpointIdentity.GetCurrent());
        }

        /// <summary>
        /// Determines whether the endpoint authorization of the specified principal is ignored.
        /// </summary>
        /// <param name="principal">
        /// The <see cref="OpcPrincipal"/> object that is the principal of the endpoint authorization.
        /// </param>
        /// <param name="endpoint">
        /// The <see cref="OpcEndpointIdentity"/> object to test for.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the specified endpoint authorization is explicitly disabled;
        /// otherwise <see langword="false"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="principal"/> is <see langword="null"/> -or- <paramref name="endpoint"/> is
        /// <see langword="null"/>.
        /// </exception>
        public bool IsEndpointDisabled(OpcPrincipal principal, OpcEndpointIdentity endpoint)
        {
            ArgumentValidator.NotNull(principal, nameof(principal), false);
            ArgumentValidator.NotNull(endpoint, nameof(endpoint), false);

            lock (_syncRoot)
            {
                // Querying an unknown principal adds an entry with the default modes, so access
                // checks also grow Entries.
                var entry = GetOrAddEntry(principal);
                return entry.IsDisabled(endpoint);
            }
        }

        /// <summary>
        /// Determines the endpoint authorization of the specified principal is acknowledged.
        /// </summary>
        /// <param name="principal">
        /// The <see cref="OpcPrincipal"/> object that is the principal of the endpoint authorization.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the current endpoint is explicitly acknowledged; otherwise
        /// <see langword="false"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="principal"/> is <see langword="null"/>.
        /// </exception>
        public bool IsEndpointEnabled(OpcPrincipal principal)
        {
            // If GetCurrent returns null, the two-argument overload throws ArgumentNullException.
            return IsEndpointEnabled(principal, OpcEndpointIdentity.GetCurrent());
        }

        /// <summary>
        /// Determines whether the acknowledgment of the specified principal endpoint authorization is allowed.
        /// </summary>
        /// <param name="principal">
        /// The <see cref="OpcPrincipal"/> object that is the principal of the endpoint authorization.
        /// </param>
        /// <param name="endpoint">
        /// The <see cref="OpcEndpointIdentity"/> object to test for.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the specified endpoint authorization is explicitly acknowledged;
        /// otherwise <see langword="false"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="principal"/> is <see langword="null"/> -or- <paramref name="endpoint"/> is
        /// <see langword="null"/>.
        /// </exception>
        public bool IsEndpointEnabled(OpcPrincipal principal, OpcEndpointIdentity endpoint)
        {
            ArgumentValidator.NotNull(principal, nameof(principal), false);
            ArgumentValidator.NotNull(endpoint, nameof(endpoint), false);

            lock (_syncRoot)
            {
                // As in IsEndpointDisabled, an unknown principal gets an entry before the check.
                // With Whitelist defaults, that new entry reports every endpoint as enabled.
                var entry = GetOrAddEntry(principal);
                return entry.IsEnabled(endpoint);
            }
        }

        /// <summary>
        /// Determines whether the specified operation authorization is allowed.
        /// </summary>
        /// <param name="principal">
        /// The <see cref="OpcPrincipal"/> object that is the principal of the operation authorization.
        /// </param>
        /// <param name="operation">
        /// The <see cref="OpcOperationType"/> object to test for.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the specified operation authorization is explicitly allowed;
        /// otherwise <see langword="false"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="principal"/> is <see langword="null"/> -or- <paramref name="operation"/> is
        /// <see langword="null"/>.
        /// </exception>
        public bool IsOperationAllowed(OpcPrincipal principal, OpcOperationType operation)
        {
            ArgumentValidator.NotNull(principal, nameof(principal), false);
            ArgumentValidator.NotNull(operation, nameof(operation), false);

            lock (_syncRoot)
            {
                // As above, this adds an entry for an unknown principal.
                var entry = GetOrAddEntry(principal);
                // With Whitelist defaults, as both shown subclasses use, a principal with no
                // explicit allows or denies is allowed every operation.
                return entry.IsAllowed(operation);
            }
        }

        /// <summary>
        /// Determines whether the specified operation authorization is denied.
        /// </summary>
        /// <param name="principal">
        /// The <see cref="OpcPrincipal"/> object that is the principal of the operation authorization.
        /// </param>
        /// <param name="operation">
        /// The <see cref="OpcOperationType"/> object to test for.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the specified operation authorization is explicitly denied;
        /// otherwise <see langword="false"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="principal"/> is <see langword="null"/> -or- <paramref name="operation"/> is
        /// <see langword="null"/>.
        /// </exception>
        public bool IsOperationDenied(OpcPrincipal principal, OpcOperationType operation)
        {
            ArgumentValidator.NotNull(principal, nameof(principal), false);
            ArgumentValidator.NotNull(operation, nameof(operation), false);

            lock (_syncRoot)
            {
                // Same side effect. With Whitelist defaults a new principal is denied nothing.
                var entry = GetOrAddEntry(principal);
                return entry.IsDenied(operation);
            }
        }

        /// <summary>
        /// Removes the specified access authorization entry if it exists.
        /// </summary>
        /// <param name="entry">
        /// The <see cref="OpcAccessControlEntry"/> object to remove.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the specified entry has been removed; otherwise
        /// <see langword="false"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="entry"/> is <see langword="null"/>.
        /// </exception>
        public bool RemoveEntry(OpcAccessControlEntry entry)
        {
            ArgumentValidator.NotNull(entry, nameof(entry), false);

            lock (_syncRoot)
            {
                // List.Remove uses Equals, which OpcAccessControlEntry does not override. Only the
                // same instance is removed, not a separately built entry for the same principal.
                return _entries.Remove(entry);
            }
        }
        
        /// <summary>
        /// Removes the specified access authorization entry if it exists.
        /// </summary>
        /// <param name="principal">
        /// The <see cref="OpcPrincipal"/> object that is the principal of the
        /// <see cref="OpcAccessControlEntry"/> to remove.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the specified entry has been removed; otherwise
        /// <see langword="false"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="principal"/> is <see langword="null"/>.
        /// </exception>
        public bool RemoveEntry(OpcPrincipal principal)
        {
            ArgumentValidator.NotNull(principal, nameof(principal), false);

            lock (_syncRoot)
            {
                // Looked up by identity token, so any principal with an equal token removes the
                // stored entry.
                var entry = GetEntry(principal);
                if (entry != null)
                {
                    return _entries.Remove(entry);
                }
            }

            // Reached when no entry matched. It reads no shared state, so it sits outside the
            // lock.
            return false;
        }

        /// <summary>
        /// Configures the access control list.
        /// </summary>
        internal void Configure()
        {
            // Runs the subclass hook; the base hook does nothing.
            ConfigureCore();
        }

        /// <summary>
        /// Configures the access control list.
        /// By default this method does nothing.
        /// </summary>
        protected virtual void ConfigureCore() { }

        /// <summary>
        /// Returns the entry that is associated with the specified principal.
        /// </summary>
        /// <param name="principal">
        /// The <see cref="OpcPrincipal"/> object that is the principal of the
        /// <see cref="OpcAccessControlEntry"/> object.
        /// </param>
        /// <returns>
        /// The <see cref="OpcAccessControlEntry"/> object that is associated with the specified
        /// principal.
        /// </returns>
        private OpcAccessControlEntry GetEntry(OpcPrincipal principal)
        {
            // The caller must hold _syncRoot. Entries match when the identity tokens are equal by
            // static object.Equals, not when the principal objects are the same.
            var principalToken = principal.Identity.Token;
            foreach (var entry in _entries)
            {
                if (Equals(entry.Principal.Identity.Token, principalToken))
                {
                    return entry;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the entry that is associated with the specified principal or creates a new
        /// <see cref="OpcAccessControlEntry"/> object and adds it to the collection.
        /// </summary>
        /// <param name="principal">
        /// The <see cref="OpcPrincipal"/> object that is the principal of the
        /// <see cref="OpcAccessControlEntry"/> object.
        /// </param>
        /// <returns>
        /// The <see cref="OpcAccessControlEntry"/> object that is associated with the specified
        /// principal.
        /// </returns>
        private OpcAccessControlEntry GetOrAddEntry(OpcPrincipal principal)
        {
            // The caller must hold _syncRoot, so the lookup and the add form one step. Two threads
            // cannot both add an entry for the same token.
            var entry = GetEntry(principal);
            if (entry == null)
            {
                entry = new OpcAccessControlEntry(principal, OperationAccessMode, EndpointAccessMode);
                _entries.Add(entry);
            }

            return entry;
        }

        #region Authentication

		/// <summary>
		/// Authenticates the specified user identity token.
		/// </summary>
		/// <param name="identityToken">The identity token to authenticate.</param>
        /// <returns>
        /// A <see cref="OpcPrincipal"/> object containing authentication information or <see langword="null"/> if
        /// the <c>identityToken</c> cannot be validated.
        /// </returns>
        public abstract OpcPrincipal Authenticate(object identityToken);

		/// <summary>
		/// Gets the user token type that this authenticator handles.
		/// </summary>
		internal abstract int GetUserTokenTypeValue();

        #endregion
    }
}
