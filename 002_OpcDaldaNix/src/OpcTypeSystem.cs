/*
 * Base for type systems that look up types of T by string name, OpcName, node id or CLR type, with
 * an optional fallback system consulted on a miss. Each public GetType validates its argument and
 * asks the subclass's GetTypeCore. Only on null does it call the same public GetType on the
 * fallback, so the search walks the whole fallback chain until a hit or a system without a
 * fallback. The non-generic IOpcTypeProvider members forward to the typed ones.
 */
using System;

namespace Opc.DaldaNix
{
    public abstract class OpcTypeSystem<T> : IOpcTypeSystem, IOpcTypeProvider
        where T : class, IOpcType
    {
        /// <summary>
        /// Null for a standalone system; InvokeOnFallback then yields null.
        /// </summary>
        private readonly OpcTypeSystem<T> fallbackTypeSystem;
        private readonly OpcTypeSystemScopes scope;

        protected OpcTypeSystem(OpcTypeSystemScopes scope)
        {
            this.scope = scope;
        }

        protected OpcTypeSystem(OpcTypeSystemScopes scope, OpcTypeSystem<T> fallbackTypeSystem)
            : this(scope)
        {
            this.fallbackTypeSystem = fallbackTypeSystem;
        }

        public virtual OpcTypeSystem<T> FallbackTypeSystem => this.fallbackTypeSystem;

        IOpcTypeSystem IOpcTypeSystem.FallbackTypeSystem => this.FallbackTypeSystem;

        /// <summary>
        /// Defaults to false; subclasses may override it to report an empty system.
        /// </summary>
        public virtual bool IsEmpty => false;

        public OpcTypeSystemScopes Scope => this.scope;

        public T GetType(string name)
        {
            ArgumentValidator.AssertArgument(name, nameof(name));

            var type = this.GetTypeCore(name);

            if (type == null)
            {
                type = this.InvokeOnFallback<OpcTypeSystem<T>>(dts => dts.GetType(name));
            }

            return type;
        }

        public T GetType(OpcName name)
        {
            ArgumentValidator.AssertArgument(name, nameof(name));

            var type = this.GetTypeCore(name);

            if (type == null)
            {
                type = this.InvokeOnFallback<OpcTypeSystem<T>>(dts => dts.GetType(name));
            }

            return type;
        }

        public T GetType(OpcNodeId typeId)
        {
            ArgumentValidator.AssertArgument(typeId, nameof(typeId));

            var type = this.GetTypeCore(typeId);

            if (type == null)
            {
                type = this.InvokeOnFallback<OpcTypeSystem<T>>(dts => dts.GetType(typeId));
            }

            return type;
        }

        public T GetType(Type underlyingType)
        {
            ArgumentValidator.AssertArgument(underlyingType, nameof(underlyingType));

            // ValueType and Enum return null outright, without consulting the fallback.
            if (underlyingType == typeof(ValueType) ||
                underlyingType == typeof(Enum))
            {
                return null;
            }

            // Object is looked up as Variant, and built-in types are rewritten by
            // TypeNameHelper.MakeGenericWithArgument. The fallback lambda captures the rewritten
            // type, so for object the fallback is asked for Variant.
            if (underlyingType == typeof(object))
            {
                underlyingType = typeof(Opc.Ua.Variant);
            }

            if (TypeNameHelper.IsBuiltInType(underlyingType))
            {
                underlyingType = TypeNameHelper.MakeGenericWithArgument(underlyingType);
            }

            var type = this.GetTypeCore(underlyingType);

            if (type == null)
            {
                type = this.InvokeOnFallback<OpcTypeSystem<T>>(dts => dts.GetType(underlyingType));
            }

            return type;
        }

        IOpcType IOpcTypeProvider.GetType(string name)
        {
            return this.GetType(name);
        }

        IOpcType IOpcTypeProvider.GetType(OpcName name)
        {
            return this.GetType(name);
        }

        IOpcType IOpcTypeProvider.GetType(OpcNodeId typeId)
        {
            return this.GetType(typeId);
        }

        IOpcType IOpcTypeProvider.GetType(Type underlyingType)
        {
            return this.GetType(underlyingType);
        }

        /// <summary>
        /// Lists only this system's own types; the fallback's types are not included.
        /// </summary>
        public T[] GetTypes()
        {
            return this.GetTypesCore();
        }

        IOpcType[] IOpcTypeProvider.GetTypes()
        {
            var types = this.GetTypes();
            return types;
        }

        protected abstract T GetTypeCore(string name);

        protected abstract T GetTypeCore(OpcName name);

        protected abstract T GetTypeCore(OpcNodeId typeId);

        protected abstract T GetTypeCore(Type underlyingType);

        protected abstract T[] GetTypesCore();

        /// <summary>
        /// Runs the lookup only when the fallback exists and is a TSystem; otherwise it returns
        /// default(T), which is null because T is a class.
        /// </summary>
        private protected T InvokeOnFallback<TSystem>(Func<TSystem, T> lookup)
            where TSystem : OpcTypeSystem<T>
        {
            var result = default(T);

            if (this.FallbackTypeSystem is TSystem typeSystem)
            {
                result = lookup(typeSystem);
            }

            return result;
        }
    }
}
