using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an instance of an OPC UA event.
    /// </summary>
    public class OpcEvent
    {
        /// <summary>
        /// Maps expanded event type identifiers to the registered .NET event class and is guarded
        /// by _eventTypesLock.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly Dictionary<ExpandedNodeId, Type> _eventTypes;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly object _eventTypesLock;

        /// <summary>
        /// Caches, per event class, the nearest known event type used by CreateFromType; guarded by
        /// its own lock so lookups here do not block registration.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly Dictionary<Type, Type> _nearestKnownEventTypes;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly object _nearestKnownEventTypesLock;

        /// <summary>
        /// Updated only through the compare-exchange loops in TypeResolve so concurrent subscribe
        /// and unsubscribe calls never lose a handler.
        /// </summary>
        private static OpcTypeResolveEventHandler _resolve;
        private readonly IOpcReadOnlyNodeDataStore _dataStore;

        static OpcEvent()
        {
            _eventTypes = new Dictionary<ExpandedNodeId, Type>();
            _eventTypesLock = new object();
            _nearestKnownEventTypes = new Dictionary<Type, Type>();
            _nearestKnownEventTypesLock = new object();
        }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcEvent"/> class.
        /// </summary>
        /// <param name="dataStore">
        /// An <see cref="IOpcReadOnlyNodeDataStore"/> object that provides a read-only data store of event data.
        /// </param>
        /// <exception cref="ArgumentNullException"><paramref name="dataStore"/> is <see langword="null"/>.</exception>
        [Binding]
        public OpcEvent(IOpcReadOnlyNodeDataStore dataStore)
        {
            // The data store is required because every event property reads from it.
            ArgumentGuard.NotNull(dataStore, nameof(dataStore), false);

            _dataStore = dataStore;

            // Tagging the snapshot with this instance lets FromSnapshot return the same event
            // object for the same snapshot.
            if (dataStore is OpcEventNodeSnapshot eventDataStore)
            {
                eventDataStore.Tag = this;
            }
        }

        /// <summary>
        /// Event that fires when there is no event type registered for specified event identifier.
        /// </summary>
        public static event OpcTypeResolveEventHandler TypeResolve
        {
            add
            {
                OpcTypeResolveEventHandler original;
                OpcTypeResolveEventHandler updated;

                do
                {
                    // Re-read on each pass, because another thread may have changed the delegate
                    // since the last attempt.
                    original = _resolve;
                    updated = (OpcTypeResolveEventHandler)Delegate.Combine(original, value);
                } while (original != Interlocked.CompareExchange(ref _resolve, updated, original));
            }
            remove
            {
                OpcTypeResolveEventHandler original;
                OpcTypeResolveEventHandler updated;

                do
                {
                    original = _resolve;
                    updated = (OpcTypeResolveEventHandler)Delegate.Remove(original, value);
                } while (original != Interlocked.CompareExchange(ref _resolve, updated, original));
            }
        }

        /// <summary>
        /// Registered classes win over resolve handlers; returns null when neither yields an
        /// instance.
        /// </summary>
        internal static OpcEvent CreateFromNodeId(
            OpcNodeId eventTypeId,
            IOpcReadOnlyNodeDataStore dataStore)
        {
            ArgumentGuard.NotNull(eventTypeId, nameof(eventTypeId), false);
            ArgumentGuard.NotNull(dataStore, nameof(dataStore), false);

            // Find the event type using the associated event type URI
            OpcEvent @event = CreateFromRegistration(eventTypeId, dataStore);

            // Resolve the event type from the registered resolve event
            // handlers in case it still did not return any registered type.
            if (@event == null && TryResolveEventType(eventTypeId, out Type eventType))
            {
                // If the resolved type cannot be constructed, CreateInstance returns null and so
                // does this method.
                @event = CreateInstance(eventType, dataStore);
            }

            return @event;
        }

        internal static OpcEvent CreateFromType(Type eventType, IOpcReadOnlyNodeDataStore dataStore)
        {
            ArgumentGuard.NotNull(eventType, nameof(eventType), false);
            ArgumentGuard.NotNull(dataStore, nameof(dataStore), false);

            // Falls back to typeof(OpcEvent) when the type declares no usable event type
            // attribute.
            Type nearestEventType = GetNearestKnownEventType(eventType);
            OpcEvent @event = null;

            // If the nearest known event type is not event base type,
            // create custom event instance
            if (nearestEventType != typeof(OpcEvent))
            {
                @event = CreateInstance(nearestEventType, dataStore);
            }

            // If no event instance is created yet, create a base event
            // instance.
            if (@event == null)
            {
                // Also covers a nearest type whose construction failed, so this method never
                // returns null.
                @event = new OpcEvent(dataStore);
            }

            return @event;
        }

        private static OpcEvent CreateFromRegistration(
            OpcNodeId eventTypeId,
            IOpcReadOnlyNodeDataStore dataStore)
        {
            OpcEvent @event = null;
            // The lookup key must be built the same way as in RegisterEventType, or registered
            // types are never found.
            ExpandedNodeId eventEncodingId = eventTypeId.GetExpandedNodeId();

            lock (_eventTypesLock)
            {
                if (_eventTypes.TryGetValue(eventEncodingId, out Type eventType))
                {
                    // Construction runs while holding _eventTypesLock, so a slow event constructor
                    // delays registration on other threads.
                    @event = CreateInstance(eventType, dataStore);
                }
            }

            return @event;
        }

        /// <summary>
        /// Returns null instead of throwing when the type has no matching constructor, its
        /// constructor throws, or it is not an OpcEvent.
        /// </summary>
        private static OpcEvent CreateInstance(Type eventType, IOpcReadOnlyNodeDataStore dataStore)
        {
            OpcEvent @event = null;

            try
            {
                // The cast yields null for a type that is not an OpcEvent.
                @event = Activator.CreateInstance(eventType, dataStore) as OpcEvent;
            }
            catch (Exception)
            {
            }

            return @event;
        }

        private static bool TryResolveEventType(OpcNodeId eventTypeId, out Type eventType)
        {
            ArgumentGuard.NotNull(eventTypeId, nameof(eventTypeId), false);

            eventType = null;

            var args = new OpcTypeResolveEventArgs(eventTypeId);
            // Taking the invocation list from one read of _resolve gives a stable set of handlers
            // even if subscribers change meanwhile.
            Delegate[] eventHandlerList = _resolve?.GetInvocationList();

            if (eventHandlerList != null)
            {
                for (Int32 index = 0; index < eventHandlerList.Length; index++)
                {
                    // Handlers run in subscription order and all share one args object, so a later
                    // handler sees what earlier ones set.
                    eventHandlerList[index].DynamicInvoke(null, args);
                    eventType = args.ResolvedType;

                    if (eventType != null)
                    {
                        // The first handler that sets a type wins; the remaining handlers are not
                        // called.
                        break;
                    }
                }
            }

            return eventType != null;
        }

        /// <summary>
        /// Gets the event identifier, which uniquely identifies an instance of an event.
        /// </summary>
        /// <returns>
        /// A <see cref="byte"/> array that represents the event instance identifier.
        /// </returns>
        public byte[] EventId
            => DataStore.Get<Byte[]>(ResourceStringCache.Lookup(414980243));

        /// <summary>
        /// Gets the event type, which defines a category of events.
        /// </summary>
        /// <value>
        /// An <see cref="OpcEventType"/> value that represents the event type.
        /// </value>
        public OpcEventType EventType
            => OpcEventTypes.GetEventType(EventTypeId) ?? OpcEventType.Event;

        /// <summary>
        /// Gets the event type identifier, which defines a category of events, uniquely.
        /// </summary>
        /// <value>
        /// An <see cref="OpcNodeId"/> object that represents the event type identifier.
        /// </value>
        public OpcNodeId EventTypeId
        {
            get
            {
                IOpcReadOnlyNodeDataStore dataStore = DataStore;

                // Get the global value of the 'EventType' attribute
                OpcNodeId eventTypeId = dataStore.Get<OpcNodeId>(
                    ResourceStringCache.Lookup(414980237));

                // If attribute node is not found, attempt to get
                // the event type node identifier from event data
                // store ...
                if (eventTypeId == null && dataStore is OpcEventNodeView eventView)
                {
                    // ... by using the event type node identifier
                    // typically delivered in the form of additional
                    // event field data.
                    eventTypeId = eventView.EventTypeId;
                }

                // May be null when neither the attribute nor an event view supplies an identifier.
                return eventTypeId;
            }
        }

        /// <summary>
        /// Gets the localized human-readable description of the event.
        /// </summary>
        /// <value>
        /// An <see cref="OpcText"/> object that represents the event message.
        /// </value>
        public OpcText Message
            => DataStore.Get<OpcText>(ResourceStringCache.Lookup(415008559));

        /// <summary>
        /// Gets the source node identifier, which specifies that an event is associated with a particular OPC UA node.
        /// </summary>
        /// <value>
        /// A <see cref="OpcNodeId"/> object that represents the event source node identifier.
        /// </value>
        public OpcNodeId NodeId
            => DataStore.Get<OpcNodeId>(OpcAttribute.NodeId, OpcNamePath.Empty);

        /// <summary>
        /// Gets the date and time at the received update was received.
        /// </summary>
        /// <value>
        /// A <see cref="DateTime"/> object that represents the receive time of the request.
        /// </value>
        /// <remarks>
        /// The date and time when the server sent the update can be obtained from <see cref="Time"/>.
        /// </remarks>
        public DateTime ReceiveTime
            => DataStore.Get<DateTime>(ResourceStringCache.Lookup(414980174));

        /// <summary>
        /// Gets the severity the event.
        /// </summary>
        /// <value>
        /// An <see cref="OpcEventSeverity"/> value that represents the event severity.
        /// </value>
        public OpcEventSeverity Severity
            => (OpcEventSeverity) DataStore.Get<ushort>(ResourceStringCache.Lookup(414980204));

        /// <summary>
        /// Gets the source name of the event.
        /// </summary>
        /// <value>
        /// An <see cref="String"/> object that represents the event source name.
        /// </value>
        public String SourceName
            => DataStore.Get<String>(ResourceStringCache.Lookup(414980258));

        /// <summary>
        /// Gets the source node identifier, which specifies that an event is associated with a particular OPC UA node.
        /// </summary>
        /// <value>
        /// A <see cref="OpcNodeId"/> object that represents the event source node identifier.
        /// </value>
        public OpcNodeId SourceNodeId
            => DataStore.Get<OpcNodeId>(ResourceStringCache.Lookup(414980285));

        /// <summary>
        /// Gets the date and time that the event occurred.
        /// </summary>
        /// <value>
        /// A <see cref="DateTime"/> object that represents the time of the event.
        /// </value>
        /// <remarks>
        /// The date and time when a data update was received can be obtained <see cref="ReceiveTime"/>.
        /// </remarks>
        public DateTime Time
            => DataStore.Get<DateTime>(ResourceStringCache.Lookup(414980179));

        /// <summary>
        /// Gets the event data store which provides access to all available event data.
        /// </summary>
        protected internal IOpcReadOnlyNodeDataStore DataStore
            => _dataStore;

        /// <summary>
        /// Adds a second entry per registration under the resolved identifier, so lookups succeed
        /// whether notifications carry namespace URIs or indexes.
        /// </summary>
        internal static void ResolveRegisteredNodeIds(IOpcNamespaceResolver namespaceResolver)
        {
            ArgumentGuard.NotNull(namespaceResolver, nameof(namespaceResolver), false);

            // Lock event types for resolving namespaces and inspecting the
            // known event type registrations.
            lock (_eventTypesLock)
            {
                // Resolve all namespaces with the specified namespace
                // resolver by creating a snapshot of all known event
                // types and inspecting the event type identifier and
                // event encoding identifier in order to complete (i.e.
                // resolve) namespace indexes
                foreach (KeyValuePair<ExpandedNodeId, Type> eventTypeMapping
                    in _eventTypes.ToArray())
                {
                    ExpandedNodeId eventTypeId = eventTypeMapping.Key;
                    ExpandedNodeId eventTypeEncodingIdExpanded = null;

                    // If the event type URI is absolute, a namespace
                    // resolution is required.
                    if (eventTypeId.IsAbsolute)
                    {
                        eventTypeEncodingIdExpanded = (ExpandedNodeId)NodeIdExtensions
                            .ToNodeId(new OpcNodeId(
                                eventTypeId)
                                    .Resolve(namespaceResolver));
                    }
                    // Otherwise, the event type URI can be directly
                    // converted from non-resolved namespace URI to an expanded
                    // node ID.
                    else
                    {
                        eventTypeEncodingIdExpanded = new OpcNodeId(
                            eventTypeId)
                                .Resolve(namespaceResolver)
                                .GetExpandedNodeId();
                    }

                    // An existing entry is kept, so a resolved key never overrides a different
                    // class registered for it.
                    if (!_eventTypes.ContainsKey(eventTypeEncodingIdExpanded))
                    {
                        // Resolve the event type URI in order to make these event
                        // type identifier relative URIs become resolvable with the
                        // specified namespace resolved.
                        _eventTypes.Add(eventTypeEncodingIdExpanded, eventTypeMapping.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Requires a concrete OpcEvent subclass carrying OpcEventTypeAttribute; anything else is
        /// skipped by RegisterTypes and UnregisterTypes.
        /// </summary>
        internal static Boolean IsEventType(Type eventType)
        {
            return
                eventType != null
                && !eventType.IsAbstract
                && AttributeExtensions.IsAttributeDefined<OpcEventTypeAttribute>(eventType)
                && eventType.IsSubclassOf(typeof(OpcEvent));
        }

        internal static OpcEvent FromSnapshot(OpcEventNodeSnapshot snapshot)
        {
            ArgumentGuard.NotNull(snapshot, nameof(snapshot), false);

            // Inspect the event store of this event and check if there is an
            // existing event instance which is able to resolve and service the
            // specified event snapshot.
            // If there is an existing event, return it ...
            OpcEvent result = snapshot.Tag as OpcEvent;

            // ... otherwise host the event snapshot in a new event object and
            // return it.
            if (result != null)
            {
                return result;
            }

            // The new OpcEvent tags the snapshot in its constructor, so later calls return this
            // same object.
            return new OpcEvent(snapshot);
        }

        private static Type GetNearestKnownEventType(Type eventType)
        {
            Type knownEventType = null;

            // Lock known event types and lookup the nearest known event type
            lock (_nearestKnownEventTypesLock)
            {
                // If a custom registered event was not yet resolved before, resolve it now and register the nearest
                // known event type, e.g. type directly inheriting OpcEvent type.
                if (!_nearestKnownEventTypes.TryGetValue(eventType, out knownEventType))
                {
                    // Use reflection to derive the known event type from the
                    // attribute that is attached to the event type
                    // class definition.
                    OpcEventTypeAttribute eventTypeAttribute
                        = AttributeExtensions.GetAttributeOfType<OpcEventTypeAttribute>(eventType, true);

                    if (eventTypeAttribute != null)
                    {
                        Type selectedEventType = eventTypeAttribute.Type;

                        // If the declared event type inherits the base event type, use it as the known type
                        if (selectedEventType.IsSubclassOf(typeof(OpcEvent)))
                        {
                            knownEventType = selectedEventType;
                        }
                    }

                    // If the event type is unknown and the known event type could not be resolved, fall back to the base event type
                    if (knownEventType == null)
                    {
                        knownEventType = typeof(OpcEvent);
                    }

                    // Register the event type and the known nearest event type that
                    // there is uniquely instantiated next to the registered event type
                    _nearestKnownEventTypes.Add(eventType, knownEventType);
                }
            }

            return knownEventType;
        }

        /// <summary>
        /// Returns the value of the specified member by using the item later on.
        /// </summary>
        /// <typeparam name="T">The type of the property value.</typeparam>
        /// <param name="memberName">
        /// A <see cref="string"/> that specifies the name of the item property to return the value of.
        /// </param>
        /// <returns>
        /// The value of the specified item property.
        /// </returns>
        protected T GetValue<T>([CallerMemberName] string memberName = "")
        {
            OpcName propertyName;
            // Read before parsing because the name's namespace may be taken from the event type
            // identifier.
            OpcNodeId eventTypeId = EventTypeId;

            // A member name without its own namespace is qualified with the namespace of the event
            // type that declares the property.
            if (!OpcName.TryParse(memberName, out propertyName)
                || propertyName.Namespace.IsDefault)
            {
                if (eventTypeId != null && !eventTypeId.Namespace.IsDefault)
                {
                    // Uses the type that declares the property, so an inherited property resolves
                    // in its base event type's namespace rather than the runtime type's.
                    OpcNodeId typeId = GetType()
                        .GetProperty(memberName)
                        ?.DeclaringType is Type declaringType
                            ? UaTypeConverter.GetEventTypeId(declaringType) ?? eventTypeId
                            : eventTypeId;
                    OpcNamespace propertyNamespace = typeId.Namespace;

                    // An unresolved namespace is resolved through the data store, which must then
                    // unwrap to an IOpcNamespaceResolver, or the cast throws.
                    if (!propertyNamespace.IsResolved)
                    {
                        propertyNamespace = ContainerUnwrapper
                            .Unwrap<IOpcNamespaceResolver>((IOpcNamespaceResolver)DataStore)
                            .Resolve(propertyNamespace);
                    }

                    propertyName = propertyNamespace.GetName(memberName);
                }
            }

            // When the event type namespace is default, the name is used as parsed, or as the
            // TryParse output if parsing failed.
            return DataStore.Get<T>(OpcAttribute.Value, propertyName);
        }

        /// <summary>
        /// Registers the specified type as an OPC UA event type.
        /// </summary>
        /// <typeparam name="T">The type of OPC UA event to register.</typeparam>
        /// <remarks>
        /// This method uses the event type ID that is defined in the <see cref="OpcEventTypeAttribute"/> that is attached to the type directly.
        /// </remarks>
        public static void RegisterType<T>() where T : OpcEvent
        {
            // Throws ArgumentException when T has no attribute with an identifier or no public
            // constructor taking an IOpcReadOnlyNodeDataStore.
            RegisterEventType(typeof(T));
        }

        /// <summary>
        /// Registers the specified type and event type URI as an OPC UA event type.
        /// </summary>
        /// <typeparam name="T">The type of OPC UA event to register.</typeparam>
        /// <param name="eventTypeId">
        /// An <see cref="OpcNodeId"/> object that specifies the URI of the event type.
        /// </param>
        /// <exception cref="ArgumentNullException"><paramref name="eventTypeId"/> is <see langword="null"/>.</exception>
        public static void RegisterType<T>(OpcNodeId eventTypeId) where T : OpcEvent
        {
            ArgumentGuard.NotNull(eventTypeId, nameof(eventTypeId), false);

            RegisterEventType(typeof(T), eventTypeId);
        }

        /// <summary>
        /// Tests the specified <see cref="Assembly"/> for OPC UA encodeable types and registers these types.
        /// </summary>
        /// <param name="assembly">
        /// The <see cref="Assembly"/> to test for encodeable types an to register.
        /// </param>
        /// <exception cref="ArgumentNullException"><paramref name="assembly"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">
        /// An OPC UA event type in <paramref name="assembly"/> does not define the underlying type it implements.
        /// </exception>
        public static void RegisterTypes(Assembly assembly)
        {
            ArgumentGuard.NotNull(assembly, nameof(assembly), false);

            // Only exported types that AssemblyTypeLister reports are examined.
            RegisterTypes(AssemblyTypeLister.ExportedEventTypes(assembly));
        }

        /// <summary>
        /// Tests the specified list of types for OPC UA encodeable types and registers these types.
        /// </summary>
        /// <param name="eventTypes">The list of event types to test for event types and to register.</param>
        /// <exception cref="ArgumentNullException"><paramref name="eventTypes"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">
        /// An OPC UA event type in <paramref name="eventTypes"/> does not define the underlying type it implements.
        /// </exception>
        public static void RegisterTypes(IEnumerable<Type> eventTypes)
        {
            ArgumentGuard.NotNull(eventTypes, nameof(eventTypes), false);

            // Iterate over all event types in the list and register those
            // valid event types
            foreach (Type eventType in eventTypes)
            {
                // Null entries are skipped rather than rejected.
                if (eventType != null)
                {
                    // If the type is a registerable class, register it ...
                    if (IsEventType(eventType))
                    {
                        RegisterEventType(eventType);
                    }

                    // ... and inspect the next type.
                    RegisterTypes(UaTypeConverter.GetNestedTypesSafe(eventType));
                }
            }
        }

        /// <summary>
        /// Tests the specified list of types for OPC UA encodeable types and registers these types.
        /// </summary>
        /// <param name="eventType">An event to register.</param>
        /// <param name="eventTypes">An additional number of event types to register.</param>
        /// <exception cref="ArgumentNullException"><paramref name="eventType"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="eventTypes"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">
        /// An OPC UA event type in <paramref name="eventType"/> does not define the underlying type it implements.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// An OPC UA event type in <paramref name="eventTypes"/> does not define the underlying type it implements.
        /// </exception>
        public static void RegisterTypes(Type eventType, params Type[] eventTypes)
        {
            ArgumentGuard.NotNull(eventType, nameof(eventType), false);
            ArgumentGuard.NotNull(eventTypes, nameof(eventTypes), false);

            // Prepending eventType lets one call register at least one type plus any extra ones.
            RegisterTypes(
                new[] { eventType }
                    .Concat(eventTypes));
        }

        /// <summary>
        /// Unregisters the specified type as an OPC UA event type.
        /// </summary>
        /// <typeparam name="T">The type of OPC UA event to unregister.</typeparam>
        /// <remarks>
        /// This method uses the event type ID that is defined in the <see cref="OpcEventTypeAttribute"/> that is attached to the type directly.
        /// </remarks>
        public static void UnregisterType<T>() where T : OpcEvent
        {
            UnregisterEventType(typeof(T));
        }

        /// <summary>
        /// Unregisters the specified type and event type URI as an OPC UA event type.
        /// </summary>
        /// <typeparam name="T">The type of OPC UA event to register.</typeparam>
        /// <param name="eventTypeId">
        /// An <see cref="OpcNodeId"/> object that specifies the URI of the event type.
        /// </param>
        /// <exception cref="ArgumentNullException"><paramref name="eventTypeId"/> is <see langword="null"/>.</exception>
        public static void UnregisterType<T>(OpcNodeId eventTypeId) where T : OpcEvent
        {
            ArgumentGuard.NotNull(eventTypeId, nameof(eventTypeId), false);

            UnregisterEventType(typeof(T), eventTypeId);
        }

        /// <summary>
        /// Tests the specified <see cref="Assembly"/> for OPC UA encodeable types and unregisters these types.
        /// </summary>
        /// <param name="assembly">
        /// The <see cref="Assembly"/> to test for encodeable types an to unregister.
        /// </param>
        /// <exception cref="ArgumentNullException"><paramref name="assembly"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">
        /// An OPC UA event type in <paramref name="assembly"/> does not define the underlying type it implements.
        /// </exception>
        public static void UnregisterTypes(Assembly assembly)
        {
            ArgumentGuard.NotNull(assembly, nameof(assembly), false);

            UnregisterTypes(AssemblyTypeLister.ExportedEventTypes(assembly));
        }

        /// <summary>
        /// Tests the specified list of types for OPC UA encodeable types and unregisters these types.
        /// </summary>
        /// <param name="eventTypes">The list of event types to test for event types and to unregister.</param>
        /// <exception cref="ArgumentNullException"><paramref name="eventTypes"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">
        /// An OPC UA event type in <paramref name="eventTypes"/> does not define the underlying type it implements.
        /// </exception>
        public static void UnregisterTypes(IEnumerable<Type> eventTypes)
        {
            ArgumentGuard.NotNull(eventTypes, nameof(eventTypes), false);

            // Iterate over all event types in the list and unregister those
            // valid event types
            foreach (Type eventType in eventTypes)
            {
                if (eventType != null)
                {
                    // If the type is a registerable class, unregister it ...
                    if (IsEventType(eventType))
                    {
                        UnregisterEventType(eventType);
                    }

                    // ... and inspect the next type.
                    UnregisterTypes(UaTypeConverter.GetNestedTypesSafe(eventType));
                }
            }
        }

        /// <summary>
        /// Tests the specified list of types for OPC UA encodeable types and unregisters these types.
        /// </summary>
        /// <param name="eventType">An event to unregister.</param>
        /// <param name="eventTypes">An additional number of event types to unregister.</param>
        /// <exception cref="ArgumentNullException"><paramref name="eventType"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="eventTypes"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">
        /// An OPC UA event type in <paramref name="eventType"/> does not define the underlying type it implements.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// An OPC UA event type in <paramref name="eventTypes"/> does not define the underlying type it implements.
        /// </exception>
        public static void UnregisterTypes(Type eventType, params Type[] eventTypes)
        {
            ArgumentGuard.NotNull(eventType, nameof(eventType), false);
            ArgumentGuard.NotNull(eventTypes, nameof(eventTypes), false);

            UnregisterTypes(
                new[] { eventType }
                    .Concat(eventTypes));
        }

        internal static void RegisterEventType(Type eventType)
        {
            ArgumentGuard.NotNull(eventType, nameof(eventType), false);

            // Use reflection to find the attribute defining an URI for the
            // specified event type
            OpcEventTypeAttribute eventTypeAttribute
                = AttributeExtensions.GetAttribute<OpcEventTypeAttribute>(eventType);

            // Both a missing attribute and one without Id are rejected, because no registration
            // key can be built.
            if (eventTypeAttribute == null || eventTypeAttribute.Id == null)
            {
                throw new ArgumentException(
                    ResourceStringCache.Lookup(414777475)
                    + UaTypeConverter.GetTypeDisplayName(eventType)
                    + ResourceStringCache.Lookup(414780074));
            }

            RegisterEventType(
                eventType,
                eventTypeAttribute.Id);
        }

        internal static void UnregisterEventType(Type eventType)
        {
            ArgumentGuard.NotNull(eventType, nameof(eventType), false);

            // Use reflection to find the attribute defining an URI for the
            // specified event type
            OpcEventTypeAttribute eventTypeAttribute
                = AttributeExtensions.GetAttribute<OpcEventTypeAttribute>(eventType);

            // Unlike registration, types without a usable attribute are silently ignored here.
            if (eventTypeAttribute != null && eventTypeAttribute.Id != null)
            {
                UnregisterEventType(
                    eventType,
                    eventTypeAttribute.Id);
            }
        }

        private static void RegisterEventType(Type eventType, OpcNodeId eventTypeId)
        {
            // Check if the event type has a public constructor accepting
            // an event data store object directly
            if (eventType.GetConstructor(new[] { typeof(IOpcReadOnlyNodeDataStore) }) == null)
            {
                throw new ArgumentException(
                    ResourceStringCache.Lookup(414778105)
                    + UaTypeConverter.GetTypeDisplayName(eventType)
                    + ResourceStringCache.Lookup(414780901));
            }

            // Convert the event type identifier to an expanded node ID
            // in order to support generated mapping to event types
            // being registered properly
            ExpandedNodeId expandedEventTypeId = eventTypeId.GetExpandedNodeId();

            // Lock event types and add the type of the OPC UA event
            // to the collection
            lock (_eventTypesLock)
            {
                // The first registration for an identifier is kept; registering another class for
                // it later has no effect and raises no error.
                if (!_eventTypes.ContainsKey(expandedEventTypeId))
                {
                    _eventTypes.Add(expandedEventTypeId, eventType);
                }
            }
        }

        private static void UnregisterEventType(Type eventType, OpcNodeId eventTypeId)
        {
            // Convert the event type identifier to an expanded node ID
            // in order to support generated mapping to event types
            // being registered properly
            ExpandedNodeId expandedEventTypeId = eventTypeId.GetExpandedNodeId();

            // Lock event types and remove the type of the OPC UA event
            // from the collection
            lock (_eventTypesLock)
            {
                // Removes the entry only when it maps to this same class, so unregistering one
                // class cannot drop another's registration.
                if (_eventTypes.TryGetValue(expandedEventTypeId, out Type registeredEventType)
                    && registeredEventType == eventType)
                {
                    // Keys added by ResolveRegisteredNodeIds for this type are not removed here.
                    _eventTypes.Remove(expandedEventTypeId);
                }
            }
        }
    }
}
