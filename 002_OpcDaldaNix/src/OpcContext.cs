using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Diagnostics;
using Opc.Ua;
using Opc.DaldaNix.Client;
using Opc.DaldaNix.Server;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Wraps one stack system context and exposes its identity, session, locales, namespaces and
    /// node-id factory. Instances are created through GetOrCreate, Empty or WithOwner.
    /// </summary>
    public partial class OpcContext : IOpcContainer<ISystemContext>, IOpcContainer, IOpcNamespaceResolver
    {
        private static readonly ConditionalWeakTable<ISystemContext, OpcContext> ContextTable = new ConditionalWeakTable<ISystemContext, OpcContext>();
        private static readonly Object SyncRoot = new Object();
        private static volatile OpcContext EmptyContext;
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ISystemContext m_content;
        private readonly OpcNamespaceCollection m_allNamespaces;
        private readonly OpcReadOnlyNamespaceCollection m_nativeNamespaces;
        private OpcUserIdentity m_identity;
        private OpcNodeIdFactory m_nodeIdFactory;
        private OpcNodeId m_sessionId;
        private IOpcApplicationInstance m_owner;
        private readonly OpcLocaleCollection m_locales;

        private protected OpcContext(ISystemContext systemContext, IOpcApplicationInstance owner)
        {
            m_content = systemContext;
            SetOwner(owner);

            // Resolves the identity for the current context.

            var identity = m_content?.UserIdentity;
            if (identity != null)
            {
                m_identity = new OpcUserIdentity(identity);
            }

            // Resolves the node-id factory for the current context.

            var nodeIdFactory = m_content?.NodeIdFactory;
            if (nodeIdFactory != null)
            {
                // When the node-id factory component provides an
                // instance of OpcApplicationInstance we can use
                // it as owner for the context instance too.
                // .....................................................

                if (owner == null && nodeIdFactory is OpcNodeManagerProxy manager)
                {
                    // The owner found here also decides the namespace source below, because the
                    // switch further down tests m_owner, not the constructor's owner parameter.
                    SetOwner(manager.Owner);
                }

                switch (nodeIdFactory)
                {
                    // When the node-id factory component provides an
                    // instance of OpcNodeIdFactory we can use it right
                    // away because this will be the way to resolve the
                    // correct namespaces URIs.
                    // .....................................................

                    case OpcNodeIdFactory n:
                    {
                        m_nodeIdFactory = n;

                        break;
                    }

                    case OpcNodeIdFactoryProxy holder:
                    {
                        m_nodeIdFactory = holder.Target;

                        break;
                    }

                    // In case of anything else we should provide our
                    // inbuild implementation for the node-id factory.
                    // .....................................................

                    default:
                    {
                        m_nodeIdFactory = new OpcFoundationNodeIdFactory(nodeIdFactory);

                        break;
                    }
                }
            }

            // Resolves the session-id for the current context.

            m_sessionId = (OpcNodeId)m_content?.SessionId;

            // Resolves all supported locales.

            if (systemContext is SystemContext uaSystemContext)
            {
                var preferredLocales = uaSystemContext.OperationContext?.PreferredLocales;
                // Locales from the current operation take precedence, and an empty operation list
                // falls back to the context-wide list. When neither list exists, the collection is
                // left empty rather than null.
                if (preferredLocales == null ||
                    preferredLocales.Count == 0)
                {
                    preferredLocales = uaSystemContext.PreferredLocales;
                }

                if (preferredLocales == null)
                {
                    m_locales = new OpcLocaleCollection();
                }
                else
                {
                    m_locales = new OpcLocaleCollection(preferredLocales);
                }
            }

            // Resolves the namespaces which are defined by
            // the current context configuration.

            switch (m_owner)
            {
                case OpcClient client:
                {
                    m_nativeNamespaces = client.Namespaces;
                    break;
                }
                case OpcServer server:
                {
                    m_nativeNamespaces = server.Namespaces;
                    break;
                }
            }

            // When the owner is neither a client nor a server, the namespace table is built from
            // the system context itself, so each URI keeps its table position as its index. This
            // dereferences m_content, so a null system context only works when the owner supplies
            // namespaces.
            if (m_nativeNamespaces == null)
            {
                m_allNamespaces = new OpcNamespaceCollection();
                m_nativeNamespaces = new OpcReadOnlyNamespaceCollection(m_allNamespaces);
                
                // Try to match all native server namespace URIs.
                var uris = m_content.NamespaceUris.ToArray();
                for (var i = 0; i < uris.Length; i++)
                {
                    m_allNamespaces.Add(OpcNamespace.Create(uris[i], i));
                }
            }
        }

        public static OpcContext Empty
        {
            get
            {
                // Two threads may both see null and each build an empty context, and the last
                // write wins. Both results are equivalent, and the volatile field makes the
                // finished instance visible to other threads.
                if (EmptyContext == null)
                {
                    // Build SystemContext
                    var ctx = new SystemContext
                    {
                        EncodeableFactory = EncodeableFactory.GlobalFactory,
                        NamespaceUris = new NamespaceTable(),
                        ServerUris = new StringTable()
                    };
                    // The type table shares the namespace table, so both see the same namespace
                    // indices.
                    ctx.TypeTable = new TypeTable(ctx.NamespaceUris);
                    ctx.PreferredLocales = new List<string>();

                    // This is the base level address space with nothing extra.
                   EmptyContext = new OpcContext(ctx, null);
                }

                return EmptyContext;
            }
        }

        ISystemContext IOpcContainer<ISystemContext>.Content => m_content;

        object IOpcContainer.Content => m_content;

        public OpcUserIdentity Identity => m_identity;

        public OpcReadOnlyNamespaceCollection Namespaces => m_nativeNamespaces;

        /// <summary>
        /// Falls back to the shared OpcNodeId factory when the system context supplied no factory
        /// of its own.
        /// </summary>
        public OpcNodeIdFactory NodeIdFactory => m_nodeIdFactory ?? OpcNodeId.Factory;

        public IOpcApplicationInstance Owner => m_owner;

        /// <summary>
        /// Replaces the owner without any check. GetOrCreate calls this only while the context has
        /// no owner.
        /// </summary>
        internal void SetOwner(IOpcApplicationInstance owner)
        {
            m_owner = owner;
        }

        public virtual OpcLocaleCollection PreferredLocales => m_locales;

        public virtual OpcNodeId SessionId => m_sessionId;

        internal static OpcContext ForContext(ISystemContext systemContext)
        {
            return GetOrCreate(systemContext, null);
        }

        internal static OpcContext GetOrCreate(ISystemContext systemContext, IOpcApplicationInstance owner)
        {
            // The lock makes the lookup, the owner check and the insert one step, so two threads
            // cannot both add a wrapper for the same system context.
            lock (SyncRoot)
            {
                var context = default(OpcContext);

                // Resolve our OpcContext from whatever SystemContext object is
                // used as the key instance in our weak collection instance.
                if (ContextTable.TryGetValue(systemContext, out context))
                {
                    // Only override the owner of the context when this
                    // context is not already owned by any instance.
                    var currentOwner = context.Owner;
                    // A null owner never changes or replaces an existing context, and asking again
                    // with the same owner returns the cached instance unchanged.
                    if (!ReferenceEquals(currentOwner, owner) && owner != null)
                    {
                        // Re-use the existing instance when this context
                        // is not yet owned by any instance.
                        if (currentOwner == null)
                        {
                            context.SetOwner(owner);
                        }
                        // Create a new instance when this context is
                        // already owned by anything else now.
                        else
                        {
                            // This second instance for a different owner is returned but never
                            // stored, so the table keeps mapping the system context to the first
                            // owner's wrapper and later lookups return that one.
                            context = new OpcContext(systemContext, owner);
                        }
                    }
                }
                else
                {
                    context = new OpcContext(systemContext, owner);
                    // The table holds the system context weakly, so the wrapper lives only as long
                    // as the stack's context and needs no explicit removal.
                    ContextTable.Add(systemContext, context);
                }

                return context;
            }
        }
        
        OpcNamespace IOpcNamespaceResolver.Resolve(OpcNamespace @namespace)
        {
            return m_nativeNamespaces.Resolve(@namespace);
        }

        int IOpcNamespaceResolver.ResolveIndex(String uri)
        {
            return m_nativeNamespaces.ResolveIndex(uri);
        }

        String IOpcNamespaceResolver.ResolveValue(Int32 index)
        {
            return m_nativeNamespaces.ResolveValue(index);
        }
        
        /// <summary>
        /// This always builds a fresh wrapper and does not touch the shared table, so the cached
        /// context for the same system context keeps its owner.
        /// </summary>
        internal OpcContext WithOwner(IOpcApplicationInstance owner)
        {
            return new OpcContext(m_content, owner);
        }
    }
}
