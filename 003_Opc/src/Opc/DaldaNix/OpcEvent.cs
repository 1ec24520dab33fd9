using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

using Android.Runtime;

namespace Opc.DaldaNix
{
    /// <summary>Represents OPC UA event data propagated by the OPC UA server.</summary>
    public class OpcEvent
    {
        /// <summary>
        /// Maps an expanded event type identifier to the OpcEvent-derived type instantiated for it;
        /// all access goes through typeSyncRoot.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly Dictionary<Opc.Ua.ExpandedNodeId, Type> eventTypeMapping = new Dictionary<Opc.Ua.ExpandedNodeId, Type>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly object typeSyncRoot = new object();
        /// <summary>
        /// Guarded by cacheSyncRoot; nothing in this class reads or writes it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly Dictionary<Type, Type> typeResolveCache = new Dictionary<Type, Type>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly object cacheSyncRoot = new object();
        private readonly IOpcReadOnlyNodeDataStore dataStore;

        /// <summary>Occurs when the type of the described OPC event node is being resolved based on its type identifier.</summary>
        public static event OpcTypeResolveEventHandler TypeResolve;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEvent"/> class with the 
        /// specified data store.
        /// </summary>
        /// <param name="dataStore">The supplier of data for this event.</param>
        /// <exception cref="ArgumentNullException"><paramref name="dataStore"/> is a null reference.</exception>
        [Preserve]
        public OpcEvent(IOpcReadOnlyNodeDataStore dataStore)
        {
            Guard.ThrowIfNullDeep(dataStore, nameof(dataStore), false);

            this.dataStore = dataStore;

            // Tagging the snapshot with this instance lets FromSnapshot return the same typed
            // event later instead of a plain OpcEvent.
            var handle = dataStore as OpcEventNodeSnapshot;
            if (handle != null) handle.Tag = this;
        }

        #region  Internal Methods and Properties...

        /// <summary>
        /// Returns an <see cref="OpcEvent"/>-derived instance based on the value
        /// of the specified event type identifier and the specified data store.
        /// </summary>
        /// <param name="eventTypeId">The event type identifier for which the appropriate event type definition will be returned.</param>
        /// <param name="dataStore">The supplier of data for the returned event type definition.</param>
        /// <returns>An <see cref="OpcEvent"/>-derived instance that best describes the event type represented by the specified identifier.</returns>
        internal static OpcEvent CreateFromTypeId(OpcNodeId eventTypeId, IOpcReadOnlyNodeDataStore dataStore)
        {
            // Resolution order is registered mapping first, then TypeResolve handlers; the result
            // is null when neither yields an instantiable type, and callers must handle that.
            Guard.ThrowIfNullDeep(eventTypeId, nameof(eventTypeId), false);

            Guard.ThrowIfNullDeep(dataStore, nameof(dataStore), false);

            // Searches for a cached event instance registered for the specified event type identifier and creates a new instance 
            // of it based on the specified data store. If the event cannot be instantiated because the require type is not
            // available, then continue with the remaining event resolve steps...
            var instance = CreateInstanceFromTypeIdCache(eventTypeId, dataStore);
            // Handlers run only when the mapping has no entry or its type failed to construct.
            if (instance == null && ResolveTypeFromEventTypeId(eventTypeId, out Type type))
            {
                instance = CreateInstanceFromEventType(type, dataStore);
            }
            
            return instance;
        }

        /// <summary>
        /// Returns an <see cref="OpcEvent"/> instance based on the specified event type and data store.
        /// </summary>
        /// <param name="type">The event type for which the appropriate event type definition will be returned.</param>
        /// <param name="dataStore">The supplier of data for the returned event type definition.</param>
        /// <returns>An <see cref="OpcEvent"/>-derived instance that best describes the event represented by the type instance.</returns>
        internal static OpcEvent CreateFromType(Type type, IOpcReadOnlyNodeDataStore dataStore)
        {
            Guard.ThrowIfNullDeep(type, nameof(type), false);

            Guard.ThrowIfNullDeep(dataStore, nameof(dataStore), false);

            // Attempts to create a new instance of the specified event type based on the specified data store. 
            // If the requested type is an OpcEvent or if instanciation of the event fails anyway, then return a default 
            // OpcEvent instance.
            OpcEvent instance = null;
            var eventType = type;
            // A plain OpcEvent request skips reflection; any other type that fails to construct
            // falls back to a plain OpcEvent, so this method never returns null.
            if (eventType != typeof(OpcEvent)) instance = CreateInstanceFromEventType(eventType, dataStore);
            if (instance == null) instance = new OpcEvent(dataStore);

            return instance;
        }

        /// <summary>
        /// Construction happens inside the lock, so a derived constructor that touches the registry
        /// on another thread would wait here.
        /// </summary>
        private static OpcEvent CreateInstanceFromTypeIdCache(OpcNodeId eventTypeId, IOpcReadOnlyNodeDataStore dataStore)
        {
            OpcEvent instance = null;
            var eventTypeIdentifier = eventTypeId.ToExpandedNodeId();

            lock (typeSyncRoot)
            {
                if (eventTypeMapping.TryGetValue(eventTypeIdentifier, out Type eventType))
                {
                    instance = CreateInstanceFromEventType(eventType, dataStore);
                }
            }

            return instance;
        }

        private static OpcEvent CreateInstanceFromEventType(Type eventType, IOpcReadOnlyNodeDataStore dataStore)
        {
            OpcEvent instance = null;
            // Any failure, including a missing constructor, a non-OpcEvent type or an exception
            // thrown by the constructor, becomes a null result instead of propagating.
            try
            {
                instance = Activator.CreateInstance(eventType, dataStore) as OpcEvent;
            }
            catch (Exception)
            {
                // We catch this exception and continue to check for the default type...
            }

            return instance;
        }

        private static bool ResolveTypeFromEventTypeId(OpcNodeId eventTypeId, out Type eventType)
        {
            Guard.ThrowIfNullDeep(eventTypeId, "typeId", false);

            eventType = null;
            var e = new OpcTypeResolveEventArgs(eventTypeId);
            // Handlers are called one by one so the first non-null ResolvedType wins and later
            // handlers are skipped; the same args object is shared, so a handler sees what earlier
            // ones set.
            var invocationList = TypeResolve?.GetInvocationList();
            if (invocationList != null)
            {
                for (int i = 0; i < invocationList.Length; i++)
                {
                    // Handlers always receive a null sender because the resolution is static.
                    invocationList[i].DynamicInvoke(new object[] { null, e });
                    eventType = e.ResolvedType;
                    if (eventType != null) break;
                }
            }

            return eventType != null;
        }

        /// <summary>
        /// Adds a namespace-resolved key next to each existing key so lookups by resolved
        /// identifiers also hit; the original keys stay in place.
        /// </summary>
        internal static void ResolveRegisteredTypes(IOpcNamespaceResolver resolver)
        {
            Guard.ThrowIfNullDeep(resolver, nameof(resolver), false);

            lock (typeSyncRoot)
            {
                // Create a copy of the type mapping to resolve the node identifier instances.
                // If we would not create a copy of the node identifier mapping here, the enumeration
                // would fail because of the mutation while enumerating...
                var keys = eventTypeMapping
                    .ToArray();

                foreach (var item in keys)
                {
                    var dictKey = item.Key;
                    Opc.Ua.ExpandedNodeId patchId = null;
                    if (dictKey.IsAbsolute)
                    {
                        // Absolute (URI-based) identifiers go through the node identifier
                        // converter so the resolved key keeps its expanded form.
                        patchId = (Opc.Ua.ExpandedNodeId)NodeIdConverter.ToUaNodeId(new OpcNodeId(dictKey).Resolve(resolver));
                    }
                    else
                    {
                        patchId = new OpcNodeId(dictKey)
                            .Resolve(resolver)
                            .ToExpandedNodeId();
                    }

                    // An existing entry for the resolved key wins, so an explicit registration is
                    // not overwritten by a patched alias.
                    if (!eventTypeMapping.ContainsKey(patchId))
                    {
                        eventTypeMapping.Add(patchId, item.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Only concrete OpcEvent subclasses that carry OpcEventTypeAttribute count; OpcEvent
        /// itself fails IsSubclassOf.
        /// </summary>
        internal static bool IsEventType(Type type)
        {
            if (type == null) return false;
            if (type.IsAbstract) return false;
            if (!AttributeHelper.HasAttribute<OpcEventTypeAttribute>(type)) return false;

            return type.IsSubclassOf(typeof(OpcEvent));
        }

        internal static OpcEvent FromSnapshot(OpcEventNodeSnapshot snapshot)
        {
            Guard.ThrowIfNullDeep(snapshot, nameof(snapshot), false);

            // Reuses the typed instance that tagged this snapshot in its constructor; otherwise a
            // plain OpcEvent is created, which tags the snapshot in turn.
            if (snapshot.Tag is OpcEvent instance) return instance;

            return new OpcEvent(snapshot);
        }

        #endregion

        #region Protected Methods...

        /// <summary>
        /// The caller's member name becomes the field name; without an explicit namespace it takes
        /// the namespace of the type declaring that property, else the event type's namespace.
        /// </summary>
        protected T GetValue<T>([CallerMemberName] string memberName = "") 
        {
            var typeId = this.EventTypeId;
            // An unparsable member name leaves name at its default, which is then used only when
            // the event type namespace is default.
            if (!OpcName.TryParse(memberName, out OpcName name) || name.Namespace.IsDefault)
            {
                if (typeId != null && !typeId.Namespace.IsDefault)
                {
                    var namespaceAwareType = this.GetType().GetProperty(memberName)?.DeclaringType;
                    var namespace2 = (namespaceAwareType != null ? TypeInspector.GetTypeId(namespaceAwareType) : null) ?? typeId;
                    var namespace3 = namespace2.Namespace;
                    // An unresolved namespace is resolved through the data store, which must
                    // implement IOpcNamespaceResolver or the cast throws.
                    if (!namespace3.IsResolved)
                    {
                        namespace3 = ObjectExtensions.Identity((IOpcNamespaceResolver)this.DataStore).Resolve(namespace3);
                    }

                    name = (OpcName)namespace3.GetName(memberName);
                }
            }

            return this.DataStore.Get<T>(OpcAttribute.Value, name);
        }
        #endregion

        #region Public Properties...

        /// <summary>Gets the identifier for the event.</summary>
        public byte[] EventId => this.DataStore.Get<byte[]>("EventId");

        /// <summary>Gets the type of the event based on the value of the <see cref="EventTypeId"/> property.</summary>
        public OpcEventType EventType => OpcEventTypes.GetEventType(this.EventTypeId) ?? OpcEventType.Event;

        /// <summary>Gets the identifier of the event type.</summary>
        public OpcNodeId EventTypeId
        {
            get
            {
                var store = this.DataStore;
                // Selected fields may lack EventType; an event node view then derives the type
                // from the filter layout.
                var typeId = store.Get<OpcNodeId>("EventType");
                if (typeId == null)
                {
                    if (store is OpcEventNodeView m) typeId = m.EventTypeId;
                }

                return typeId;
            }
        }

        /// <summary>Gets a human readable textual description of the event.</summary>
        public OpcText Message => this.DataStore.Get<OpcText>("Message");

        /// <summary>Gets the identifier that specifies the node the event relates to.</summary>
        public OpcNodeId NodeId => this.DataStore.Get<OpcNodeId>(OpcAttribute.NodeId, OpcNamePath.Empty);

        /// <summary>Gets the time that the event has been added to the data store.</summary>
        public DateTime ReceiveTime => this.DataStore.Get<DateTime>("ReceiveTime");

        /// <summary>Gets the severity of the event.</summary>
        public OpcEventSeverity Severity => (OpcEventSeverity)this.DataStore.Get<ushort>("Severity");

        /// <summary>Gets the human readable name of the event source node.</summary>
        public string SourceName => this.DataStore.Get<string>("SourceName");

        /// <summary>Gets the identifier that specifies the event source node.</summary>
        public OpcNodeId SourceNodeId => this.DataStore.Get<OpcNodeId>("SourceNode");

        /// <summary>Gets the time that the event has occurred on the OPC UA server.</summary>
        public DateTime Time => this.DataStore.Get<DateTime>("Time");

        #endregion

        #region Protected Internal Properties...

        protected internal IOpcReadOnlyNodeDataStore DataStore => dataStore;

        #endregion

        #region Public (Static) Methods...

        /// <summary>
        /// Registers the specified <see cref="OpcEvent"/>-derived type in the event type mapping
        /// so that the associated event type identifier defined for the event gets resolved to
        /// the specified type by default.
        /// </summary>
        /// <typeparam name="T">The value type that describes the event type definition.</typeparam>
        /// <exception cref="ArgumentException">The type of <typeparamref name="T"/> does not provide the required <see cref="OpcEventTypeAttribute"/> which describes the event type identifier.</exception>
        public static void RegisterType<T>() where T : OpcEvent
        {
            // Throws ArgumentException when the attribute or its identifier is missing.
            RegisterTypeByAttribute(typeof(T));
        }

        /// <summary>
        /// Registers the specified <see cref="OpcEvent"/>-derived type in the event type mapping
        /// so that the specified event type identifier gets resolved to the specified type by default.
        /// </summary>
        /// <typeparam name="T">The value type that describes the event type definition.</typeparam>
        /// <param name="eventTypeId">The event type identifier which the specified type is associated with.</param>
        /// <exception cref="ArgumentNullException"><paramref name="eventTypeId"/> is a null reference.</exception>
        public static void RegisterType<T>(OpcNodeId eventTypeId) where T : OpcEvent
        {
            Guard.ThrowIfNullDeep(eventTypeId, nameof(eventTypeId), false);

            RegisterType(typeof(T), eventTypeId);
        }

        /// <summary>
        /// Registers all <see cref="OpcEvent"/>-derived types within the specified event
        /// assembly which provide an <see cref="OpcEventTypeAttribute"/> in the event type 
        /// mapping so that the associated event type identifiers defined for the events get resolved 
        /// to the specified types by default.
        /// </summary>
        /// <param name="assembly">The assembly that implements <see cref="OpcEvent"/>-derived types.</param>
        /// <exception cref="ArgumentNullException"><paramref name="assembly"/> is a null reference.</exception>
        public static void RegisterTypes(Assembly assembly)
        {
            Guard.ThrowIfNullDeep(assembly, nameof(assembly), false);

            RegisterTypes(AssemblyTypeExtensions.GetLoadableTypes(assembly));
        }

        /// <summary>
        /// Registers all specified <see cref="OpcEvent"/>-derived types which provide
        /// an <see cref="OpcEventTypeAttribute"/> in the event type mapping so that
        /// the associated event type identifiers defined for the events get resolved 
        /// to the specified types by default.
        /// </summary>
        /// <param name="eventTypes">A collection of types that implements <see cref="OpcEvent"/>.</param>
        /// <exception cref="ArgumentNullException"><paramref name="eventTypes"/> is a null reference.</exception>
        public static void RegisterTypes(IEnumerable<Type> eventTypes)
        {
            Guard.ThrowIfNullDeep(eventTypes, nameof(eventTypes), false);

            foreach (var type in eventTypes)
            {
                if (type == null) continue;
                if (IsEventType(type)) RegisterTypeByAttribute(type);

                // Nested types are scanned even when the outer type is not an event type, so event
                // classes nested in helpers are found too.
                RegisterTypes(TypeInspector.GetNestedTypes(type));
            }
        }

        /// <summary>
        /// Registers all specified <see cref="OpcEvent"/>-derived types which provide
        /// an <see cref="OpcEventTypeAttribute"/> in the event type mapping so that
        /// the associated event type identifiers defined for the events get resolved 
        /// to the specified types by default.
        /// </summary>
        /// <param name="eventType">The first type that implements <see cref="OpcEvent"/>.</param>
        /// <param name="eventTypes">All next types that implement <see cref="OpcEvent"/>.</param>
        public static void RegisterTypes(Type eventType, params Type[] eventTypes)
        {
            Guard.ThrowIfNullDeep(eventType, nameof(eventType), false);

            Guard.ThrowIfNullDeep(eventTypes, nameof(eventTypes), false);

            RegisterTypes(new[] { eventType }.Concat(eventTypes));
        }

        /// <summary>
        /// Removes the specified <see cref="OpcEvent"/>-derived type from the event
        /// type mapping so that it will not be used as the default type for the event
        /// type identifier associated with the event.
        /// </summary>
        /// <typeparam name="T">The type that implements <see cref="OpcEvent"/>.</typeparam>
        public static void UnregisterType<T>() where T : OpcEvent
        {
            UnregisterTypeByAttribute(typeof(T));
        }

        /// <summary>
        /// Removes the specified <see cref="OpcEvent"/>-derived type from the event
        /// type mapping so that it will not be used as the default type for the specified
        /// event type identifier.
        /// </summary>
        /// <typeparam name="T">The type that implements <see cref="OpcEvent"/>.</typeparam>
        /// <param name="eventTypeId">The identifier of the event type.</param>
        /// <exception cref="ArgumentNullException"><paramref name="eventTypeId"/> is a null reference.</exception>
        public static void UnregisterType<T>(OpcNodeId eventTypeId) where T : OpcEvent
        {
            Guard.ThrowIfNullDeep(eventTypeId, nameof(eventTypeId), false);

            UnregisterType(typeof(T), eventTypeId);
        }

        /// <summary>
        /// Removes all <see cref="OpcEvent"/>-derived types within the specified event
        /// assembly which provide an <see cref="OpcEventTypeAttribute"/> so that
        /// they will not be registered and used as the default types for the associated
        /// event type identifier.
        /// </summary>
        /// <param name="assembly">The assembly that implements <see cref="OpcEvent"/>-derived types.</param>
        /// <exception cref="ArgumentNullException"><paramref name="assembly"/> is a null reference.</exception>
        public static void UnregisterTypes(Assembly assembly)
        {
            Guard.ThrowIfNullDeep(assembly, nameof(assembly), false);

            UnregisterTypes(AssemblyTypeExtensions.GetLoadableTypes(assembly));
        }

        /// <summary>
        /// Removes all specified <see cref="OpcEvent"/>-derived types which provide
        /// an <see cref="OpcEventTypeAttribute"/> so that they will not be registered and
        /// used as the default types for the associated event type identifier.
        /// </summary>
        /// <param name="eventTypes">A collection of types that implements <see cref="OpcEvent"/>.</param>
        /// <exception cref="ArgumentNullException"><paramref name="eventTypes"/> is a null reference.</exception>
        public static void UnregisterTypes(IEnumerable<Type> eventTypes)
        {
            Guard.ThrowIfNullDeep(eventTypes, nameof(eventTypes), false);

            foreach (var type in eventTypes)
            {
                if (type == null) continue;
                if (IsEventType(type)) UnregisterTypeByAttribute(type);

                UnregisterTypes(TypeInspector.GetNestedTypes(type));
            }
        }

        /// <summary>
        /// Removes all specified <see cref="OpcEvent"/>-derived types which provide
        /// an <see cref="OpcEventTypeAttribute"/> so that they will not be registered and
        /// used as the default types for the associated event type identifier.
        /// </summary>
        /// <param name="eventType">The first type that implements <see cref="OpcEvent"/>.</param>
        /// <param name="eventTypes">All next types that implement <see cref="OpcEvent"/>.</param>
        public static void UnregisterTypes(Type eventType, params Type[] eventTypes)
        {
            Guard.ThrowIfNullDeep(eventType, nameof(eventType), false);

            Guard.ThrowIfNullDeep(eventTypes, nameof(eventTypes), false);

            UnregisterTypes(new[] { eventType }.Concat(eventTypes));
        }

        /// <summary>
        /// Unlike the unregister path, a missing attribute or identifier is an error here.
        /// </summary>
        internal static void RegisterTypeByAttribute(Type eventType)
        {
            Guard.ThrowIfNullDeep(eventType, nameof(eventType), false);

            var attribute = AttributeHelper.GetAttribute<OpcEventTypeAttribute>(eventType);
            if (attribute == null || attribute.Id == null)
            {
                var typeName = TypeInspector.GetFriendlyName(eventType);
                var message = $"The {typeName} does not define the 'OpcEventTypeAttribute' (with an event type identifier). Either define the attribute on the type or use the RegisterType(...) method which accepts explicit event type information.";
                throw new ArgumentException(message);
            }

            RegisterType(eventType, attribute.Id);
        }

        internal static void UnregisterTypeByAttribute(Type eventType)
        {
            Guard.ThrowIfNullDeep(eventType, nameof(eventType), false);

            var attribute = AttributeHelper.GetAttribute<OpcEventTypeAttribute>(eventType);
            // Types without an identifier were never registered by attribute, so there is nothing
            // to remove.
            if (attribute == null || attribute.Id == null) return;

            UnregisterType(eventType, attribute.Id);
        }

        private static void RegisterType(Type eventType, OpcNodeId eventTypeId)
        {
            // Verify that the type provides the definition for the required public constructur which accepts
            // an instance of the IOpcReadOnlyNodeDataStore interface. If the type does not define this
            // constructor, then it cannot be instantiated and is therefore not usable as an event type!
            if (eventType.GetConstructor(new Type[] { typeof(IOpcReadOnlyNodeDataStore) }) == null)
            {
                var typeName = TypeInspector.GetFriendlyName(eventType);
                var message = $"The type '{typeName}' does not define a public accessible constructor accepting an instance of the 'IOpcReadOnlyNodeDataStore' interface.";
                throw new ArgumentException(message);
            }

            var eventTypeIdentifier = eventTypeId.ToExpandedNodeId();
            lock (typeSyncRoot)
            {
                // First registration wins; registering a second type for the same identifier is
                // ignored without error.
                if (!eventTypeMapping.ContainsKey(eventTypeIdentifier))
                {
                    eventTypeMapping.Add(eventTypeIdentifier, eventType);
                }
            }
        }

        private static void UnregisterType(Type eventType, OpcNodeId eventTypeId)
        {
            var eventTypeIdentifier = eventTypeId.ToExpandedNodeId();
            lock (typeSyncRoot)
            {
                if (eventTypeMapping.TryGetValue(eventTypeIdentifier, out Type localEventType))
                {
                    // Removes only when the mapped type matches, so unregistering one type cannot
                    // drop another type's registration.
                    if (localEventType == eventType)
                    {
                        eventTypeMapping.Remove(eventTypeIdentifier);
                    }
                }
            }
        }

        #endregion
    }
}
