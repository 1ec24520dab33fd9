using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Opc.Ua;
using Opc.DaldaNix.Client;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the OPC UA snapshot information about a server session over its lifetime.
    /// </summary>
    /// <seealso cref="IOpcContainer{ISystemContext}" />
    /// <seealso cref="IOpcNamespaceResolver" />
    public class OpcContext : IOpcContainer<ISystemContext>, IOpcNamespaceResolver
    {
        /// <summary>
        /// Represents a dictionary that maps from <see cref="ISystemContext"/> to <see cref="OpcContext"/> instance.
        /// </summary>
        private static readonly ConditionalWeakTable<ISystemContext, OpcContext> applicationContexts;

        /// <summary>
        /// The synchronization root for thread-safe locking.
        /// </summary>
        private static readonly Object synchronizationRoot;

        /// <summary>
        /// Represents the empty context.
        /// </summary>
        private static volatile OpcContext emptyContext;

        /// <summary>
        /// The underlying <see cref="ISystemContext"/> content.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private readonly ISystemContext content;

        /// <summary>
        /// The backing-field for the <see cref="OpcContext.Namespaces"/> property.
        /// </summary>
        private readonly OpcNamespaceCollection handle;

        /// <summary>
        /// The backing-field for the <see cref="OpcContext.Namespaces"/> property.
        /// </summary>
        private readonly OpcReadOnlyNamespaceCollection members;

        /// <summary>
        /// The <see cref="IOpcApplicationInstance"/> that indicates the update object in the context.
        /// </summary>
        private IOpcApplicationInstance owner;

        /// <summary>
        /// The <see cref="OpcUserIdentity"/> that provided by the owner of the context.
        /// </summary>
        private OpcUserIdentity identity;

        /// <summary>
        /// The <see cref="OpcNodeId"/> that is part of the uniquely identifies a session with a client.
        /// </summary>
        private OpcNodeId sessionId;

        /// <summary>
        /// The <see cref="OpcNodeIdFactory"/> that provided by the owner of the context.
        /// </summary>
        private OpcNodeIdFactory nodeIdFactory;

        /// <summary>
        /// The <see cref="OpcLocaleCollection"/> that provides a collection of <see cref="OpcLocale"/> instances.
        /// </summary>
        private readonly OpcLocaleCollection preferredLocales;

        /// <summary>
        /// Initializes static members of the <see cref="OpcContext"/> class.
        /// </summary>
        static OpcContext()
        {
            // The weak table lets a context be collected together with its ISystemContext, so
            // nothing is kept after the session goes away.
            applicationContexts = new ConditionalWeakTable<ISystemContext, OpcContext>();
            synchronizationRoot = new Object();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcContext"/> class.
        /// </summary>
        /// <param name="content">The <see cref="ISystemContext"/> that is used to inspired the context.</param>
        /// <param name="owner">The <see cref="IOpcApplicationInstance"/> that indicates the update object.</param>
        protected private OpcContext(ISystemContext content, IOpcApplicationInstance owner)
        {
            // content may be null; the members below that use ?. leave their field empty in that
            // case.
            this.content = content;
            SetOwner(owner);

            var null_identity = this.content?.UserIdentity;
            if (null_identity != null)
            {
                this.identity = new OpcUserIdentity(null_identity);
            }

            var node_id_factory = this.content?.NodeIdFactory;
            // A factory of any other type is ignored, and NodeIdFactory then falls back to
            // OpcNodeId.Factory.
            if (node_id_factory != null && node_id_factory is OpcNodeIdFactory helper)
            {
                this.nodeIdFactory = helper;
            }

            // With a null content or session id, sessionId stays null.
            this.sessionId = (OpcNodeId)this.content?.SessionId;

            // Only a SystemContext provides locales; any other context leaves preferredLocales
            // null.
            if (content is SystemContext system_context)
            {
                var preferred_locales = system_context.OperationContext?.PreferredLocales;
                // Locales of the current operation take precedence; an empty list there falls back
                // to the locales of the system context.
                if (preferred_locales == null || preferred_locales.Count == 0)
                {
                    preferred_locales = system_context.PreferredLocales;
                }

                if (preferred_locales == null)
                {
                    this.preferredLocales = new OpcLocaleCollection();
                }
                else
                {
                    this.preferredLocales = new OpcLocaleCollection(preferred_locales);
                }
            }

            // A client owner shares its own namespace collection, so the context follows any
            // namespace change made on the client.
            if (owner is OpcClient client)
            {
                this.members = client.Namespaces;
            }

            // Without a client, the namespaces are copied once from the namespace table, with each
            // URI's index as its namespace index; this path requires content to be non-null.
            if (this.members == null)
            {
                this.handle = new OpcNamespaceCollection();
                this.members = new OpcReadOnlyNamespaceCollection(this.handle);
                var namespace_uris = this.content.NamespaceUris.ToArray();
                for (var index = 0; index < namespace_uris.Length; index++)
                {
                    this.handle.Add(OpcNamespace.Create(namespace_uris[index], index));
                }
            }
        }

        /// <summary>
        /// Gets the empty context.
        /// </summary>
        public static OpcContext Empty
        {
            get
            {
                // The check is not done under a lock, so two threads may each build an empty
                // context; one of them is kept and both are equivalent.
                if (emptyContext == null)
                {
                    var system_context = new SystemContext()
                    {
                        EncodeableFactory = EncodeableFactory.GlobalFactory,
                        NamespaceUris = new NamespaceTable(),
                        ServerUris = new StringTable(),
                    };
                    system_context.TypeTable = new TypeTable(system_context.NamespaceUris);
                    // An empty locale list gives Empty an empty PreferredLocales collection
                    // instead of a null one.
                    system_context.PreferredLocales = new List<String>();
                    // Empty is created through the constructor and not through GetContext, so it
                    // is never added to the shared table.
                    emptyContext = new OpcContext(system_context, null);
                }

                return emptyContext;
            }
        }

        ISystemContext IOpcContainer<ISystemContext>.Content => this.content;

        object IOpcContainer.Content => this.content;

        /// <summary>
        /// Gets the object that represents the user identity associated with this context.
        /// </summary>
        /// <value>The <see cref="OpcUserIdentity"/> instance associated with this context.</value>
        public OpcUserIdentity Identity => this.identity;

        /// <summary>
        /// Gets the collection that provides the namespace information associated with this context.
        /// </summary>
        /// <value>The <see cref="OpcReadOnlyNamespaceCollection"/> instance associated with this context.</value>
        public OpcReadOnlyNamespaceCollection Namespaces => this.members;

        /// <summary>
        /// Gets the object that provides the context to set, get, reserve and recycled the node values in this context.
        /// </summary>
        /// <value>The <see cref="OpcNodeIdFactory"/> instance associated with this context.</value>
        public OpcNodeIdFactory NodeIdFactory => this.nodeIdFactory ?? OpcNodeId.Factory;

        /// <summary>
        /// Gets the object that indicates the update object in the context.
        /// </summary>
        /// <value>The <see cref="IOpcApplicationInstance"/> instance associated with this context.</value>
        public IOpcApplicationInstance Owner => this.owner;

        /// <summary>
        /// Sets the <see cref="Owner"/> in the context.
        /// </summary>
        /// <param name="owner">The <see cref="IOpcApplicationInstance"/> that indicates the update object.</param>
        internal void SetOwner(IOpcApplicationInstance owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Gets the preferred locales of this context.
        /// </summary>
        /// <value>The <see cref="OpcLocaleCollection"/> instance associated with this context.</value>
        public virtual OpcLocaleCollection PreferredLocales => this.preferredLocales;

        /// <summary>
        /// Gets the identifier assigned by the server to the session.
        /// </summary>
        /// <value>The <see cref="OpcNodeId"/> that is part of the uniquely identifies a session with a client.</value>
        public virtual OpcNodeId SessionId => this.sessionId;

        /// <summary>
        /// Initializes new <see cref="OpcContext"/> context instance per the <see cref="ISystemContext"/>. 
        /// </summary>
        /// <param name="context">The <see cref="ISystemContext"/> that is used to inspired the context.</param>
        /// <returns>Initialized <see cref="OpcContext"/> context instance.</returns>
        internal static OpcContext GetContext(ISystemContext context)
        {
            return GetContextForOwner(context, null);
        }

        /// <summary>
        /// Initializes new <see cref="OpcContext"/> context instance per the <see cref="ISystemContext"/> and <see cref="IOpcApplicationInstance"/> owner name.
        /// </summary>
        /// <param name="context">The <see cref="ISystemContext"/> that is used to inspired the context.</param>
        /// <param name="owner">The <see cref="IOpcApplicationInstance"/> that indicates the update object.</param>
        /// <returns>Initialized <see cref="OpcContext"/> context instance.</returns>
        internal static OpcContext GetContextForOwner(ISystemContext context, IOpcApplicationInstance owner)
        {
            // The lock keeps a lookup followed by an add from running twice for the same context,
            // because Add throws on a key that already exists.
            lock (synchronizationRoot)
            {
                OpcContext value;
                if (applicationContexts.TryGetValue(context, out value))
                {
                    var current_owner = value.Owner;
                    // A null owner, or the owner that is already set, always gets the cached
                    // instance back unchanged.
                    if (current_owner != owner && owner != null)
                    {
                        if (current_owner == null)
                        {
                            // A cached context that has no owner yet takes the first owner it is
                            // given, and that owner is kept from then on.
                            value.SetOwner(owner);
                        }
                        else
                        {
                            // A different owner gets a new instance, and the table still maps to
                            // the first one, so only the first owner's context is shared.
                            value = new OpcContext(context, owner);
                        }
                    }
                }
                else
                {
                    value = new OpcContext(context, owner);
                    applicationContexts.Add(context, value);
                }

                return value;
            }
        }

        /// <summary>
        /// Resolves an alias or URI into a <see cref="OpcNamespace" /> with a valid namespace index.
        /// </summary>
        /// <param name="namespace">The <see cref="OpcNamespace"/> to resolve.</param>
        /// <returns>The resolved <see cref="OpcNamespace"/> object from the given <paramref name="namespace"/>.</returns>
        /// <exception cref="ArgumentNullException">Thrown if the <paramref name="namespace"/> property is <c>null</c>.</exception>
        OpcNamespace IOpcNamespaceResolver.Resolve(OpcNamespace @namespace)
        {
            return this.members.Resolve(@namespace);
        }

        /// <summary>
        /// Resolves an namespace URI into an identifier.
        /// </summary>
        /// <param name="namespace">The namespace URI that identifies a namespace.</param>
        /// <returns>The resolved namespace index from the given <paramref name="namespace"/>.</returns>
        int IOpcNamespaceResolver.ResolveIndex(string @namespace)
        {
            return this.members.ResolveIndex(@namespace);
        }

        /// <summary>
        /// Resolves an index into an namespace URI.
        /// </summary>
        /// <param name="index">The namespace index to resolve.</param>
        /// <returns>The resolved namespace URI from the given index in <paramref name="index"/>.</returns>
        string IOpcNamespaceResolver.ResolveValue(int index)
        {
            return this.members.ResolveValue(index);
        }

        /// <summary>
        /// Builds a new, uncached context over the same content, so the owner of this instance and
        /// of the shared table entry is left as it is.
        /// </summary>
        internal OpcContext WithOwner(IOpcApplicationInstance owner)
        {
            return new OpcContext(this.content, owner);
        }
    }
}
