/*
 * Holds node types discovered by reflection, scoped either to an application domain or to a single
 * assembly, with each instance creating its own OpcContext. AddType and RemoveType find an
 * existing entry by type id first and by name second, so a reflected type matching either key is
 * registered only once and can be removed through either key.
 */
using System;
using System.Reflection;

namespace Opc.DaldaNix
{
    internal class OpcReflectedNodeTypeSystem : OpcNodeTypeSystem
    {
        private OpcReflectedNodeTypeSystem(AppDomain domain)
        {
            Guard.ThrowIfNull(domain, nameof(domain));

            Domain = domain;
            Context = OpcContext.New();
        }

        private OpcReflectedNodeTypeSystem(AppDomain domain, Assembly assembly)
            : this(domain)
        {
            Guard.ThrowIfNull(assembly, nameof(assembly));

            Assembly = assembly;
        }

        public Assembly Assembly { get; }

        public override OpcContext Context { get; }

        public AppDomain Domain { get; }

        public override OpcTypeSystem<OpcNodeTypeInfo> FallbackTypeSystem
        {
            get
            {
                // An instance created from an AppDomain has no Assembly, which differs from this
                // library's assembly, so it also falls back to the default type system. Only a
                // system built over this library's own assembly has no fallback.
                if (Assembly != typeof(OpcReflectedNodeTypeSystem).Assembly)
                {
                    return OpcNodeTypeSystem.Default;
                }
                return null;
            }
        }

        public static OpcReflectedNodeTypeSystem Create(AppDomain domain)
        {
            var reflectedCache = new OpcReflectedNodeTypeSystem(domain);
            return reflectedCache;
        }

        public static OpcReflectedNodeTypeSystem Create(Assembly assembly)
        {
            // Assembly-scoped systems always use the current application domain.
            var reflectedCache = new OpcReflectedNodeTypeSystem(AppDomain.CurrentDomain, assembly);
            return reflectedCache;
        }

        internal OpcNodeTypeInfo AddType(OpcReflectedNodeType reflectedType)
        {
            Guard.ThrowIfNull(reflectedType, nameof(reflectedType));

            var nodeType = GetType(reflectedType.TypeId) ??
                           GetType(reflectedType.Name);

            // A new reflected type info is added only when neither lookup finds an entry.
            // Otherwise the existing entry is returned, whatever its concrete kind.
            if (nodeType == null)
            {
                nodeType = new OpcReflectedNodeTypeInfo(reflectedType, this);
                AddType(nodeType);
            }

            return nodeType;
        }

        internal OpcNodeTypeInfo RemoveType(OpcReflectedNodeType reflectedType)
        {
            Guard.ThrowIfNull(reflectedType, nameof(reflectedType));

            var nodeType = GetType(reflectedType.TypeId) ??
                           GetType(reflectedType.Name);

            // Returns the removed entry, or null when nothing matched.
            if (nodeType != null)
            {
                RemoveType(nodeType);
            }

            return nodeType;
        }
    }
}
