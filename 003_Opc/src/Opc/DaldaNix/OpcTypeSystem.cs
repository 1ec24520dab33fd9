/*
 * Maps OPC type lookups by string name, OpcName, OpcNodeId or CLR Type onto a subclass's
 * GetTypeCore overloads. When the core returns null, it asks an optional fallback type system
 * instead. Each public GetType checks its argument with Guard, asks the core, then passes the same
 * key to the fallback's public GetType, so a chain of fallbacks is walked until one answers or the
 * chain ends. The explicit interface members forward to the typed ones.
 */
using System;

namespace Opc.DaldaNix
{
    public abstract class OpcTypeSystem<T> : IOpcTypeSystem, IOpcTypeProvider
        where T : class, IOpcType
    {
        readonly OpcTypeSystem<T> fallbackTypeSystem;
        readonly OpcTypeSystemScopes scope;

        protected abstract T GetTypeCore(string name);
        protected abstract T GetTypeCore(OpcName name);
        protected abstract T GetTypeCore(OpcNodeId typeId);
        protected abstract T GetTypeCore(Type underlyingType);
        protected abstract T[] GetTypesCore();

        protected OpcTypeSystem(OpcTypeSystemScopes scope)
        {
            this.scope = scope;
        }

        protected OpcTypeSystem(OpcTypeSystemScopes scope, OpcTypeSystem<T> fallbackTypeSystem)
            : this(scope)
        {
            this.fallbackTypeSystem = fallbackTypeSystem;
        }

        public virtual OpcTypeSystem<T> FallbackTypeSystem
        {
            get { return this.fallbackTypeSystem; }
        }

        IOpcTypeSystem IOpcTypeSystem.FallbackTypeSystem
        {
            get { return FallbackTypeSystem; }
        }

        public virtual bool IsEmpty
        {
            get { return false; }
        }

        public OpcTypeSystemScopes Scope
        {
            get { return this.scope; }
        }

        public T GetType(string name)
        {
            Guard.ThrowIfNullOrEmpty(name, nameof(name));

            // A null from the core is not final: the fallback is asked with the same name, and its
            // own GetType may in turn consult its own fallback.
            return GetTypeCore(name) ??
                ResolveFromFallback<OpcTypeSystem<T>>(t => t.GetType(name));
        }

        public T GetType(OpcName name)
        {
            Guard.ThrowIfNullDeep(name, nameof(name), false);

            return GetTypeCore(name) ??
                ResolveFromFallback<OpcTypeSystem<T>>(t => t.GetType(name));
        }

        public T GetType(OpcNodeId typeId)
        {
            Guard.ThrowIfNullDeep(typeId, nameof(typeId), false);

            return GetTypeCore(typeId) ??
                ResolveFromFallback<OpcTypeSystem<T>>(t => t.GetType(typeId));
        }

        public T GetType(Type underlyingType)
        {
            Guard.ThrowIfNullDeep(underlyingType, nameof(underlyingType), false);

            // ValueType and Enum return null without asking either the core or the fallback.
            if (underlyingType == typeof(ValueType) ||
                underlyingType == typeof(Enum))
            {
                return null;
            }

            // Object is looked up as Opc.Ua.Variant. This check comes before the by-ref unwrap, so
            // a by-ref Object reaches GetTypeCore as Object.
            if (underlyingType == typeof(Object))
            {
                underlyingType = typeof(Opc.Ua.Variant);
            }

            // A by-ref type such as Int32& from a ref parameter is looked up as its element type
            // Int32.
            if (underlyingType.IsByRef)
            {
                underlyingType = underlyingType.GetElementType();
            }

            return GetTypeCore(underlyingType) ??
                ResolveFromFallback<OpcTypeSystem<T>>(t => t.GetType(underlyingType));
        }

        IOpcType IOpcTypeProvider.GetType(string name) => GetType(name);

        IOpcType IOpcTypeProvider.GetType(OpcName name) => GetType(name);

        IOpcType IOpcTypeProvider.GetType(OpcNodeId typeId) => GetType(typeId);

        IOpcType IOpcTypeProvider.GetType(Type underlyingType) => GetType(underlyingType);

        /// <summary>
        /// Lists only this system's own types; the fallback is not consulted.
        /// </summary>
        public T[] GetTypes() => GetTypesCore();

        IOpcType[] IOpcTypeProvider.GetTypes()
        {
            var types = GetTypes();

            return types;
        }

        /// <summary>
        /// Resolve runs only when the fallback is a TSystem; otherwise, including when there is no
        /// fallback, the result is null.
        /// </summary>
        private protected T ResolveFromFallback<TSystem>(Func<TSystem, T> resolve) where TSystem : OpcTypeSystem<T>
        {
            T t = null;

            if (FallbackTypeSystem is TSystem fallbackTypeSystem)
            {
                t = resolve.Invoke(fallbackTypeSystem);
            }

            return t;
        }
    }
}
