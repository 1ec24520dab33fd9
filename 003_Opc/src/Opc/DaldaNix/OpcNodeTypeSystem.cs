/*
 * Keeps node type descriptions in two dictionaries keyed by node id, one for known types and one
 * for cached types, each guarded by its own lock. Lookups by name, node id or CLR type scan the
 * known types first and then the cached ones, and return the first match. A completion flag can be
 * set explicitly. Until it is set, completion is inferred from whether any types are stored. A
 * shared empty instance reports IsEmpty as true. Subclasses can reach the known-types dictionary
 * and override a retrieval hook that yields nothing by default.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix
{
    public abstract partial class OpcNodeTypeSystem : OpcTypeSystem<OpcNodeTypeInfo>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static volatile EmptyTypeSystem emptyInstance;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Dictionary<OpcNodeId, OpcNodeTypeInfo> cachedTypes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly object cachedTypesLock;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Dictionary<OpcNodeId, OpcNodeTypeInfo> knownTypes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly object knownTypesLock;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool? cachingCompleted;

        internal OpcNodeTypeSystem()
            : this(null)
        {
        }

        internal OpcNodeTypeSystem(OpcNodeTypeSystem parent)
            : base(defaultScopes, parent)
        {
            cachedTypes = new Dictionary<OpcNodeId, OpcNodeTypeInfo>();
            cachedTypesLock = new object();

            knownTypes = new Dictionary<OpcNodeId, OpcNodeTypeInfo>();
            knownTypesLock = new object();
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly OpcTypeSystemScopes defaultScopes = OpcTypeSystemScopes.Object | OpcTypeSystemScopes.Variable;

        public static OpcNodeTypeSystem Empty
        {
            get
            {
                if (emptyInstance == null)
                    emptyInstance = new EmptyTypeSystem();

                return emptyInstance;
            }
        }

        protected bool HasCachedTypes
        {
            get
            {
                // Both locks are held together so the two counts are read at the same moment. The
                // known-types lock is always taken first.
                lock (knownTypesLock)
                {
                    lock (cachedTypesLock)
                    {
                        return knownTypes.Count > 0 || cachedTypes.Count > 0;
                    }
                }
            }
        }

        protected internal virtual bool HasCachingCompleted
        {
            get
            {
                var value = this.cachingCompleted;

                // If the flag was never set and one known type is stored, this returns true. After
                // SetCachingCompleted(false) it returns false even when types are stored.
                if (!value.HasValue)
                    return HasCachedTypes;

                return value.GetValueOrDefault();
            }
        }

        internal virtual void SetCachingCompleted(bool value)
        {
            this.cachingCompleted = value;
        }

        internal OpcNodeTypeInfo[] GetAllCachedTypes()
        {
            // The array lists known types first, then cached ones. Each dictionary is copied under
            // its own lock, so the result is a snapshot.
            var allTypes = new List<OpcNodeTypeInfo>();

            lock (knownTypesLock)
                allTypes.AddRange(knownTypes.Values);
            lock (cachedTypesLock)
                allTypes.AddRange(cachedTypes.Values);

            return allTypes.ToArray();
        }

        protected override OpcNodeTypeInfo GetTypeCore(string name)
        {
            return
                (from types in GetTypeDictionaries()
                 from typeInfo in types.Values
                 where string.Equals(typeInfo.Name.Value, name, StringComparison.Ordinal)
                 select typeInfo)
                .FirstOrDefault();
        }

        protected override OpcNodeTypeInfo GetTypeCore(OpcName name)
        {
            return
                (from types in GetTypeDictionaries()
                 from typeInfo in types.Values
                 where typeInfo.Name == name
                 select typeInfo)
                .FirstOrDefault();
        }

        protected override OpcNodeTypeInfo GetTypeCore(OpcNodeId typeId)
        {
            // Node ids match even when their namespace URIs differ. Known types are checked before
            // cached ones, so the first match wins.
            foreach (var types in GetTypeDictionaries())
            {
                foreach (var typeInfo in types.Values)
                {
                    if (typeInfo.TypeId.Equals(typeId, OpcNodeIdComparison.IgnoreNamespaceUri))
                        return typeInfo;
                }
            }

            return null;
        }

        protected override OpcNodeTypeInfo GetTypeCore(Type underlyingType)
        {
            return
                (from types in GetTypeDictionaries()
                 from typeInfo in types.Values
                 where typeInfo.UnderlyingType == underlyingType
                 select typeInfo)
                .FirstOrDefault();
        }

        protected override OpcNodeTypeInfo[] GetTypesCore()
        {
            return
                (from types in GetTypeDictionaries()
                 from typeInfo in types.Values
                 select typeInfo)
                .ToArray();
        }

        protected IDictionary<OpcNodeId, OpcNodeTypeInfo> RetrieveTypesCore()
        {
            // Returns the known-types dictionary itself, not a copy.
            return knownTypes;
        }

        protected virtual IEnumerable<OpcNodeTypeInfo> RetrieveTypesCore(IDictionary<OpcNodeId, OpcNodeTypeInfo> knownTypes)
        {
            // By default this yields no types; subclasses override it to supply them.
            yield break;
        }

        private IEnumerable<Dictionary<OpcNodeId, OpcNodeTypeInfo>> GetTypeDictionaries()
        {
            // Each lock stays held while the caller enumerates that dictionary. It is released
            // when the iterator moves on or is disposed, for example when FirstOrDefault stops
            // early.
            lock (knownTypesLock)
                yield return knownTypes;
            lock (cachedTypesLock)
                yield return cachedTypes;
        }

        private sealed class EmptyTypeSystem : OpcNodeTypeSystem
        {
            public EmptyTypeSystem()
            {
            }

            /// <summary>
            /// The shared empty instance always reports itself as empty.
            /// </summary>
            public override bool IsEmpty
            {
                get
                {
                    return true;
                }
            }
        }
    }
}
