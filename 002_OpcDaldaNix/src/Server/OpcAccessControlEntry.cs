using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents an access authorization entry of an access control list.
    /// </summary>
    public class OpcAccessControlEntry
    {
        /// <summary>
        /// Each list is paired with a read-only collection built over it in the constructor. The
        /// shown methods change the lists only while holding _syncRoot.
        /// </summary>
        private readonly List<OpcOperationType> _allowedOperations;
        private readonly OpcOperationTypeReadOnlyCollection _allowedOperationsCollection;
        private readonly List<OpcOperationType> _deniedOperations;
        private readonly OpcOperationTypeReadOnlyCollection _deniedOperationsCollection;
        private readonly List<OpcEndpointIdentity> _disabledEndpoints;
        private readonly OpcEndpointIdentityReadOnlyCollection _disabledEndpointsCollection;
        private readonly List<OpcEndpointIdentity> _enabledEndpoints;
        private readonly OpcEndpointIdentityReadOnlyCollection _enabledEndpointsCollection;
        /// <summary>
        /// Both modes are readonly and fixed at construction, so an entry's evaluation rules cannot
        /// change later.
        /// </summary>
        private readonly OpcAccessControlMode _endpointAccessMode;
        private readonly OpcAccessControlMode _operationAccessMode;
        private readonly OpcPrincipal _principal;
        /// <summary>
        /// Guards the four lists for writes and for the Is* queries. OpcAccessControlList calls
        /// into an entry while holding its own lock, and no entry method takes the list lock, so
        /// the lock order never inverts.
        /// </summary>
        private readonly object _syncRoot;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAccessControlEntry"/> class with the
        /// specified <see cref="Principal"/> value and a <see cref="OpcAccessControlMode.Blacklist"/>
        /// access control <see cref="OperationAccessMode"/> value.
        /// </summary>
        /// <param name="principal">
        /// The <see cref="OpcPrincipal"/> object that is linkedto the <see cref="OpcAccessControlEntry"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="principal"/> is <see langword="null"/>.
        /// </exception>
        public OpcAccessControlEntry(OpcPrincipal principal)
            : this(principal, OpcAccessControlMode.Blacklist) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAccessControlEntry"/> class with the
        /// specified <see cref="Principal"/> and <see cref="OperationAccessMode"/> values and a
        /// <see cref="OpcAccessControlMode.Blacklist"/> access control <see cref="EndpointAccessMode"/> value.
        /// </summary>
        /// <param name="principal">
        /// The <see cref="OpcPrincipal"/> object that is linkedto the <see cref="OpcAccessControlEntry"/>.
        /// </param>
        /// <param name="operationAccessMode">
        /// The <see cref="OpcAccessControlMode"/> value that indicates how to handle the configured operation
        /// authorizations.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="principal"/> is <see langword="null"/>.
        /// </exception>
        public OpcAccessControlEntry(OpcPrincipal principal, OpcAccessControlMode operationAccessMode)
            : this(principal, operationAccessMode, OpcAccessControlMode.Blacklist) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAccessControlEntry"/> class with the
        /// specified <see cref="Principal"/>, <see cref="OperationAccessMode"/>,
        /// <see cref="EndpointAccessMode"/> and <see cref="OperationAccessMode"/> values.
        /// </summary>
        /// <param name="principal">
        /// The <see cref="OpcPrincipal"/> object that is linkedto the <see cref="OpcAccessControlEntry"/>.
        /// </param>
        /// <param name="operationAccessMode">
        /// The <see cref="OpcAccessControlMode"/> value that indicates how to handle the configured operation
        /// authorizations.
        /// </param>
        /// <param name="endpointAccessMode">
        /// The <see cref="OpcAccessControlMode"/> value that indicates how to handle the configured endpoint
        /// authorizations.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="principal"/> is <see langword="null"/>.
        /// </exception>
        public OpcAccessControlEntry(
            OpcPrincipal principal,
            OpcAccessControlMode operationAccessMode,
            OpcAccessControlMode endpointAccessMode)
        {
            // OpcAccessControlList finds this entry again through the principal's identity token.
            ArgumentValidator.NotNull(principal, nameof(principal), false);

            _principal = principal;
            _operationAccessMode = operationAccessMode;
            _endpointAccessMode = endpointAccessMode;

            // All four lists start empty. With empty lists, IsAllowed and IsEnabled return true
            // only in Whitelist mode.
            _allowedOperations = new List<OpcOperationType>();
            _allowedOperationsCollection = new OpcOperationTypeReadOnlyCollection(_allowedOperations);
            _deniedOperations = new List<OpcOperationType>();
            _deniedOperationsCollection = new OpcOperationTypeReadOnlyCollection(_deniedOperations);
            _enabledEndpoints = new List<OpcEndpointIdentity>();
            _enabledEndpointsCollection = new OpcEndpointIdentityReadOnlyCollection(_enabledEndpoints);
            _disabledEndpoints = new List<OpcEndpointIdentity>();
            _disabledEndpointsCollection = new OpcEndpointIdentityReadOnlyCollection(_disabledEndpoints);
            _syncRoot = new object();
        }

        /// <summary>
        /// Gets all allowed operation authorizations.
        /// </summary>
        /// <value>
        /// A <see cref="OpcOperationTypeReadOnlyCollection"/> object that contains all allowed operation
        /// authorizations.
        /// </value>
        public OpcOperationTypeReadOnlyCollection AllowedOperations => _allowedOperationsCollection;

        /// <summary>
        /// Gets all denied operation authorizations.
        /// </summary>
        /// <value>
        /// A <see cref="OpcOperationTypeReadOnlyCollection"/> object that contains all denied
        /// operation authorizations.
        /// </value>
        public OpcOperationTypeReadOnlyCollection DeniedOperations => _deniedOperationsCollection;

        /// <summary>
        /// Gets all ignored endpoint authorizations.
        /// </summary>
        /// <value>
        /// A <see cref="OpcEndpointIdentityReadOnlyCollection"/> object that contains all ignored endpoint
        /// authorizations.
        /// </value>
        public OpcEndpointIdentityReadOnlyCollection DisabledEndpoints => _disabledEndpointsCollection;

        /// <summary>
        /// Gets all acknowledged endpoint authorizations.
        /// </summary>
        /// <value>
        /// A <see cref="OpcEndpointIdentityReadOnlyCollection"/> object that contains all acknowledged endpoint
        /// authorizations.
        /// </value>
        public OpcEndpointIdentityReadOnlyCollection EnabledEndpoints => _enabledEndpointsCollection;

        /// <summary>
        /// Gets the access control mode used for endpoint authorizations.
        /// </summary>
        /// <value>
        /// A <see cref="OpcAccessControlMode"/> value that indicates how to handle the configured endpoint
        /// authorizations.
        /// </value>
        public OpcAccessControlMode EndpointAccessMode => _endpointAccessMode;

        /// <summary>
        /// Gets the access control mode used for operation authorizations.
        /// </summary>
        /// <value>
        /// A <see cref="OpcAccessControlMode"/> value that indicates how to handle the configured operation
        /// authorizations.
        /// </value>
        public OpcAccessControlMode OperationAccessMode => _operationAccessMode;

        /// <summary>
        /// Gets the principal of the operation and/or endpoint authorizations.
        /// </summary>
        /// <value>
        /// A <see cref="OpcPrincipal"/> object that is the principal of the operation and/or endpoint
        /// authorizations.
        /// </value>
        public OpcPrincipal Principal => _principal;

        /// <summary>
        /// Explicitly adds the specified operation authorizations as authorized if not explicitly forbidden.
        /// </summary>
        /// <param name="operations">
        /// A collection of <see cref="OpcOperationType"/> values to be added.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="operations"/> is <see langword="null"/> -or- <paramref name="operations"/> contains a
        /// <see langword="null"/> operation authorization.
        /// </exception>
        public void Allow(IEnumerable<OpcOperationType> operations)
        {
            ArgumentValidator.NotNull(operations, nameof(operations), false);

            // The whole sequence is enumerated under one lock, including the lazy projection from
            // the OpcRequestType overload. A concurrent query therefore sees the state before or
            // after this call, unless an element fails partway.
            lock (_syncRoot)
            {
                foreach (var operation in operations)
                {
                    // A null element throws here after earlier elements have already been applied.
                    // Nothing is rolled back.
                    ArgumentValidator.NotNull(operation, nameof(operation), false);

                    // Only the first denied entry with the same Key is removed. The allowed list
                    // is not checked before appending, so allowing an operation twice stores it
                    // twice.
                    var denyIndex = IndexOf(_deniedOperations, operation);
                    if (denyIndex != -1) {
                        _deniedOperations.RemoveAt(denyIndex);
                    }

                    _allowedOperations.Add(operation);
                }
            }
        }

        /// <summary>
        /// Explicitly adds the specified operation authorizations as authorized if not explicitly forbidden.
        /// </summary>
        /// <param name="operations">
        /// An array of <see cref="OpcOperationType"/> values to be added.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="operations"/> is <see langword="null"/> -or- <paramref name="operations"/> contains a
        /// <see langword="null"/> operation authorization.
        /// </exception>
        public void Allow(params OpcOperationType[] operations)
        {
            // The cast selects the IEnumerable overload. Without it the call would bind back to
            // this params overload and recurse.
            Allow((IEnumerable<OpcOperationType>) operations);
        }

        /// <summary>
        /// Explicitly adds the specified operation authorizations as authorized if not explicitly forbidden.
        /// </summary>
        /// <param name="operations">
        /// A collection of <see cref="OpcRequestType"/> values to be added.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="operations"/> is <see langword="null"/> -or- <paramref name="operations"/> contains a
        /// <see langword="null"/> operation authorization.
        /// </exception>
        public void Allow(IEnumerable<OpcRequestType> operations)
        {
            // Each request type is wrapped while the target overload enumerates. Matching is by
            // Key, so these wrappers need not be the instances later passed to IsAllowed. A null
            // sequence throws ArgumentNullException from Select rather than from the validator.
            Allow(operations.Select(operation => new OpcRequestOperationType(operation)).Cast<OpcOperationType>());
        }

        /// <summary>
        /// Explicitly adds the specified operation authorizations as authorized if not explicitly forbidden.
        /// </summary>
        /// <param name="operations">
        /// An array of <see cref="OpcOperationType"/> values to be added.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="operations"/> is <see langword="null"/> -or- <paramref name="operations"/> contains a
        /// <see langword="null"/> operation authorization.
        /// </exception>
        public void Allow(params OpcRequestType[] operations)
        {
            // The cast is needed for the same reason as in the OpcOperationType params overload.
            Allow((IEnumerable<OpcRequestType>) operations);
        }

        /// <summary>
        /// Explicitly adds the specified operation authorizations as unauthorized.
        /// </summary>
        /// <param name="operations">
        /// A collection of <see cref="OpcOperationType"/> values to be added.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="operations"/> is <see langword="null"/> -or- <paramref name="operations"/> contains a
        /// <see langword="null"/> operation authorization.
        /// </exception>
        public void Deny(IEnumerable<OpcOperationType> operations)
        {
            // A null sequence throws before the lock is taken, and no list is touched.
            ArgumentValidator.NotNull(operations, nameof(operations), false);

            lock (_syncRoot)
            {
                foreach (var operation in operations)
                {
                    // A null element throws after earlier elements have been applied, with no
                    // rollback.
                    ArgumentValidator.NotNull(operation, nameof(operation), false);

                    // This mirrors Allow. The first allowed entry with the same Key is removed,
                    // then the operation is appended to the denied list without a duplicate check.
                    var allowIndex = IndexOf(_allowedOperations, operation);
                    if (allowIndex != -1) {
                        _allowedOperations.RemoveAt(allowIndex);
                    }

                    _deniedOperations.Add(operation);
                }
            }
        }

        /// <summary>
        /// Explicitly adds the specified operation authorizations as unauthorized.
        /// </summary>
        /// <param name="operations">
        /// An array of <see cref="OpcOperationType"/> values to be added.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="operations"/> is <see langword="null"/> -or- <paramref name="operations"/> contains a
        /// <see langword="null"/> operation authorization.
        /// </exception>
        public void Deny(params OpcOperationType[] operations)
        {
            // The cast avoids binding back to this params overload.
            Deny((IEnumerable<OpcOperationType>) operations);
        }

        /// <summary>
        /// Explicitly adds the specified operation authorizations as unauthorized.
        /// </summary>
        /// <param name="operations">
        /// A collection of <see cref="OpcRequestType"/> values to be added.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="operations"/> is <see langword="null"/> -or- <paramref name="operations"/> contains a
        /// <see langword="null"/> operation authorization.
        /// </exception>
        public void Deny(IEnumerable<OpcRequestType> operations)
        {
            // This is the same projection as in the Allow overload. A null sequence throws from
            // Select.
            Deny(operations.Select(operation => new OpcRequestOperationType(operation)).Cast<OpcOperationType>());
        }

        /// <summary>
        /// Explicitly adds the specified operation authorizations as unauthorized.
        /// </summary>
        /// <param name="operations">
        /// An array of <see cref="OpcOperationType"/> values to be added.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="operations"/> is <see langword="null"/> -or- <paramref name="operations"/> contains a
        /// <see langword="null"/> operation authorization.
        /// </exception>
        public void Deny(params OpcRequestType[] operations)
        {
            Deny((IEnumerable<OpcRequestType>) operations);
        }

        /// <summary>
        /// Explicitly adds the specified endpoint authorizations as disabled.
        /// </summary>
        /// <param name="endpoints">
        /// A collection of <see cref="OpcEndpointIdentity"/> objects to be added.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="endpoints"/> is <see langword="null"/> -or- <paramref name="endpoints"/> contains a
        /// <see langword="null"/> endpoint authorization.
        /// </exception>
        public void Disable(IEnumerable<OpcEndpointIdentity> endpoints)
        {
            ArgumentValidator.NotNull(endpoints, nameof(endpoints), false);

            // A null element throws after earlier endpoints have been moved, with no rollback.
            lock (_syncRoot)
            {
                foreach (var endpoint in endpoints)
                {
                    ArgumentValidator.NotNull(endpoint, nameof(endpoint), false);

                    // remove the endpoint from the enabled endpoint collection if added.
                    var enableIndex = IndexOf(_enabledEndpoints, endpoint);
                    if (enableIndex != -1) {
                        _enabledEndpoints.RemoveAt(enableIndex);
                    }

                    // Appended without checking the disabled list for an existing match.
                    _disabledEndpoints.Add(endpoint);
                }
            }
        }

        /// <summary>
        /// Explicitly adds the specified endpoint authorizations as disabled.
        /// </summary>
        /// <param name="endpoints">
        /// An array of <see cref="OpcEndpointIdentity"/> objects to be added.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="endpoints"/> is <see langword="null"/> -or- <paramref name="endpoints"/> contains a
        /// <see langword="null"/> endpoint authorization.
        /// </exception>
        public void Disable(params OpcEndpointIdentity[] endpoints)
        {
            Disable((IEnumerable<OpcEndpointIdentity>) endpoints);
        }

        /// <summary>
        /// Explicitly adds the specified endpoint authorizations as enabled.
        /// </summary>
        /// <param name="endpoints">
        /// A collection of <see cref="OpcEndpointIdentity"/> objects to be added.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="endpoints"/> is <see langword="null"/> -or- <paramref name="endpoints"/> contains a
        /// <see langword="null"/> endpoint authorization.
        /// </exception>
        public void Enable(IEnumerable<OpcEndpointIdentity> endpoints)
        {
            ArgumentValidator.NotNull(endpoints, nameof(endpoints), false);

            lock (_syncRoot)
            {
                foreach (var endpoint in endpoints)
                {
                    ArgumentValidator.NotNull(endpoint, nameof(endpoint), false);

                    // remove the endpoint from the disabled endpoint collection if added.
                    var disableIndex = IndexOf(_disabledEndpoints, endpoint);
                    if (disableIndex != -1) {
                        _disabledEndpoints.RemoveAt(disableIndex);
                    }

                    // Appended without checking the enabled list for an existing match.
                    _enabledEndpoints.Add(endpoint);
                }
            }
        }

        /// <summary>
        /// Explicitly adds the specified endpoint authorizations as enabled.
        /// </summary>
        /// <param name="endpoints">
        /// An array of <see cref="OpcEndpointIdentity"/> objects to be added.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="endpoints"/> is <see langword="null"/> -or- <paramref name="endpoints"/> contains a
        /// <see langword="null"/> endpoint authorization.
        /// </exception>
        public void Enable(params OpcEndpointIdentity[] endpoints)
        {
            Enable((IEnumerable<OpcEndpointIdentity>) endpoints);
        }

        /// <summary>
        /// Determines whether the specified operation authorization is allowed.
        /// </summary>
        /// <param name="operation">
        /// The <see cref="OpcOperationType"/> to test for.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the specified operation authorization exists in the
        /// <see cref="AllowedOperations"/> collection; otherwise <see langword="false"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="operation"/> is <see langword="null"/>.
        /// </exception>
        public bool IsAllowed(OpcOperationType operation)
        {
            ArgumentValidator.NotNull(operation, nameof(operation), false);

            lock (_syncRoot)
            {
                var result = Contains(_allowedOperations, operation);
                // In Blacklist mode only an explicit allow passes. In Whitelist mode an explicit
                // allow passes, an explicit deny fails, and anything in neither list passes at the
                // end. For example, in Whitelist mode with only operation X denied, X is refused
                // and every other operation is permitted.
                if (result || _operationAccessMode == OpcAccessControlMode.Blacklist)
                {
                    return result;
                }

                if (Contains(_deniedOperations, operation))
                {
                    return false;
                }
            }

            // Reached only when the mode is not Blacklist, so for Whitelist this is always true.
            // It reads only the readonly mode and needs no lock.
            return _operationAccessMode == OpcAccessControlMode.Whitelist;
        }

        /// <summary>
        /// Determines whether the specified operation authorization is allowed.
        /// </summary>
        /// <param name="operation">
        /// The <see cref="OpcRequestType"/> to test for.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the specified operation authorization exists in the
        /// <see cref="AllowedOperations"/> collection; otherwise <see langword="false"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="operation"/> is <see langword="null"/>.
        /// </exception>
        public bool IsAllowed(OpcRequestType operation)
        {
            // A new wrapper per call still finds stored entries because IndexOf compares Keys, not
            // references.
            return IsAllowed(new OpcRequestOperationType(operation));
        }

        /// <summary>
        /// Determines whether the specified operation authorization is denied.
        /// </summary>
        /// <param name="operation">
        /// The <see cref="OpcOperationType"/> to test for.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the specified operation authorization exists in the
        /// <see cref="DeniedOperations"/> collection; otherwise <see langword="false"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="operation"/> is <see langword="null"/>.
        /// </exception>
        public bool IsDenied(OpcOperationType operation)
        {
            ArgumentValidator.NotNull(operation, nameof(operation), false);

            lock (_syncRoot)
            {
                var result = Contains(_deniedOperations, operation);
                // In both modes this returns true only for an explicit deny. Blacklist returns the
                // lookup directly, and in Whitelist mode the fall-through yields false. IsDenied
                // is therefore not the negation of IsAllowed: in Blacklist mode an operation in
                // neither list is neither allowed nor denied.
                if (result || _operationAccessMode == OpcAccessControlMode.Blacklist)
                {
                    return result;
                }

                if (Contains(_allowedOperations, operation))
                {
                    return false;
                }
            }

            // Reached only when the mode is not Blacklist, so for Whitelist this is always false.
            return _operationAccessMode == OpcAccessControlMode.Blacklist;
        }

        /// <summary>
        /// Determines whether the specified operation authorization is denied.
        /// </summary>
        /// <param name="operation">
        /// The <see cref="OpcRequestType"/> to test for.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the specified operation authorization exists in the
        /// <see cref="DeniedOperations"/> collection; otherwise <see langword="false"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="operation"/> is <see langword="null"/>.
        /// </exception>
        public bool IsDenied(OpcRequestType operation)
        {
            // Found by Key, as in the IsAllowed overload.
            return IsDenied(new OpcRequestOperationType(operation));
        }

        /// <summary>
        /// Determines whether the specified endpoint authorization is ignored.
        /// </summary>
        /// <param name="endpoint">
        /// The <see cref="OpcEndpointIdentity"/> to test for.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the specified endpoint authorization exists in the
        /// <see cref="DisabledEndpoints"/> collection; otherwise <see langword="false"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="endpoint"/> is <see langword="null"/>.
        /// </exception>
        public bool IsDisabled(OpcEndpointIdentity endpoint)
        {
            ArgumentValidator.NotNull(endpoint, nameof(endpoint), false);

            lock (_syncRoot)
            {
                var result = Contains(_disabledEndpoints, endpoint);
                // This has the same shape as IsDenied: true only for an explicitly disabled
                // endpoint, in either mode.
                if (result || _endpointAccessMode == OpcAccessControlMode.Blacklist)
                {
                    return result;
                }

                if (Contains(_enabledEndpoints, endpoint))
                {
                    return false;
                }
            }

            // Reached only when the mode is not Blacklist, so for Whitelist this is false.
            return _endpointAccessMode == OpcAccessControlMode.Blacklist;
        }

        /// <summary>
        /// Determines whether the specified endpoint authorization is acknowledged.
        /// </summary>
        /// <param name="endpoint">
        /// The <see cref="OpcEndpointIdentity"/> to test for.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the specified endpoint authorization exists in the
        /// <see cref="EnabledEndpoints"/> collection; otherwise <see langword="false"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="endpoint"/> is <see langword="null"/>.
        /// </exception>
        public bool IsEnabled(OpcEndpointIdentity endpoint)
        {
            ArgumentValidator.NotNull(endpoint, nameof(endpoint), false);

            lock (_syncRoot)
            {
                var result = Contains(_enabledEndpoints, endpoint);
                // This has the same shape as IsAllowed. Blacklist mode needs an explicit enable.
                // Whitelist mode accepts any endpoint that is not explicitly disabled.
                if (result || _endpointAccessMode == OpcAccessControlMode.Blacklist)
                {
                    return result;
                }

                if (Contains(_disabledEndpoints, endpoint))
                {
                    return false;
                }
            }

            // Reached only when the mode is not Blacklist, so for Whitelist this is true.
            return _endpointAccessMode == OpcAccessControlMode.Whitelist;
        }

        /// <summary>
        /// Callers hold _syncRoot; these helpers take no lock themselves.
        /// </summary>
        private bool Contains(List<OpcEndpointIdentity> items, OpcEndpointIdentity operation)
        {
            return (IndexOf(items, operation) != -1);
        }

        private bool Contains(List<OpcOperationType> items, OpcOperationType operation)
        {
            return (IndexOf(items, operation) != -1);
        }

        /// <summary>
        /// Endpoint identities match when Url and the policy's Mode, Algorithm and Level all
        /// compare equal with ==. Identities differing in any one of them are separate entries. The
        /// argument's fields are read once, before the loop.
        /// </summary>
        private int IndexOf(List<OpcEndpointIdentity> items, OpcEndpointIdentity operation)
        {
            var url = operation.Url;

            var policy = operation.Policy;
            var policyMode = policy.Mode;
            var policyAlgorithm = policy.Algorithm;
            var policyLevel = policy.Level;

            for (var i = 0; i < items.Count; i++)
            {
                var item = items[i];

                var itemUrl = item.Url;
                var itemPolicy = item.Policy;

                if (itemUrl == url && itemPolicy.Mode == policyMode && itemPolicy.Algorithm == policyAlgorithm && itemPolicy.Level == policyLevel)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Operation types match by Key using static object.Equals. Two null keys match; otherwise
        /// the key's own Equals decides.
        /// </summary>
        private int IndexOf(List<OpcOperationType> items, OpcOperationType value)
        {
            var valueKey = value.Key;
            for (var i = 0; i < items.Count; i++)
            {
                if (Equals(items[i].Key, valueKey))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
