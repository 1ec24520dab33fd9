/*
 * Wraps an InstanceStateSnapshot as a read-only node data store. Create captures an instance
 * node's current state through the context's ISystemContext. Every Get overload funnels into the
 * path-based one, which reads an attribute with GetAttributeValue and returns default when the
 * result is not of the requested type. The constructor stores the wrapper in the snapshot's
 * Handle, so FromSnapshot returns the existing wrapper for a snapshot that is already wrapped.
 * Namespace resolution is delegated to the context.
 */
using Opc.Ua;

namespace Opc.DaldaNix
{
    public class OpcInstanceNodeSnapshot :
        IOpcReadOnlyNodeDataStore,
        IOpcContainer<InstanceStateSnapshot>,
        IOpcNamespaceResolver
    {
        private readonly InstanceStateSnapshot content;
        private readonly OpcContext context;
        /// <summary>
        /// Caller-owned value that this class never reads.
        /// </summary>
        private object tag;

        internal OpcInstanceNodeSnapshot(OpcContext context, InstanceStateSnapshot content)
        {
            ArgumentValidator.NotNull(context, nameof(context), false);
            ArgumentValidator.NotNull(content, nameof(content), false);

            this.context = context;
            this.content = content;
            // Back-reference that FromSnapshot uses to reuse this wrapper instead of creating a
            // second one.
            this.content.Handle = this;
        }

        InstanceStateSnapshot IOpcContainer<InstanceStateSnapshot>.Content => this.content;

        object IOpcContainer.Content => this.content;

        public object Tag
        {
            get => this.tag;
            set => this.tag = value;
        }

        public static OpcInstanceNodeSnapshot Create(OpcContext context,
                                                     OpcInstanceNode node)
        {
            ArgumentValidator.NotNull(context, nameof(context), false);
            ArgumentValidator.NotNull(node, nameof(node), false);

            InstanceStateSnapshot snapshot = new InstanceStateSnapshot();
            // Initializes the snapshot from the node's BaseInstanceState using the context's
            // ISystemContext.
            snapshot.Initialize(context.ContentOrDefault<ISystemContext>(), node.NodeContent<BaseInstanceState>());

            return new OpcInstanceNodeSnapshot(context, snapshot);
        }

        /// <summary>
        /// Without an argument, the compiler supplies the caller's member name. Called from a
        /// property named HighLimit, it reads the Value attribute of the child named HighLimit.
        /// </summary>
        public T Get<T>(
            [System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            return this.Get<T>(OpcAttribute.Value, name);
        }

        public T Get<T>(OpcName name)
        {
            return this.Get<T>(OpcAttribute.Value, name);
        }

        public T Get<T>(OpcAttribute attribute,
                        [System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            // The string name is parsed into an OpcName before the lookup.
            return this.Get<T>(attribute, OpcName.Parse(name));
        }

        public T Get<T>(OpcAttribute attribute, OpcName name)
        {
            return this.Get<T>(attribute, new OpcName[] { name });
        }

        public T Get<T>(OpcAttribute attribute, params OpcName[] pathElements)
        {
            return this.Get<T>(attribute, new OpcNamePath(pathElements));
        }

        /// <summary>
        /// The path is turned into a qualified-name collection, and NumericRange.Empty requests the
        /// whole value rather than a slice.
        /// </summary>
        public T Get<T>(OpcAttribute attribute, OpcNamePath path)
        {
            ArgumentValidator.NotNull(path, nameof(path), false);

            InstanceStateSnapshot content = this.content;

            object value = content.GetAttributeValue(null,
                                                      null,
                                                      path.ToQualifiedNameCollection(),
                                                      (uint)attribute,
                                                      NumericRange.Empty);

            // The value is unwrapped to a plain object and returned only if it is a T. Otherwise
            // default is returned, e.g. 0.0 for a missing double limit.
            object unwrappedValue = value.AsObject<object>();
            if (unwrappedValue is T typedValue)
            {
                return typedValue;
            }

            return default;
        }

        OpcNamespace IOpcNamespaceResolver.Resolve(OpcNamespace @namespace)
        {
            // All three resolver members forward to the context's IOpcNamespaceResolver.
            return this.context.To<IOpcNamespaceResolver>().Resolve(@namespace);
        }

        string IOpcNamespaceResolver.ResolveValue(int index)
        {
            return this.context.To<IOpcNamespaceResolver>().ResolveValue(index);
        }

        int IOpcNamespaceResolver.ResolveIndex(string value)
        {
            return this.context.To<IOpcNamespaceResolver>().ResolveIndex(value);
        }

        internal static OpcInstanceNodeSnapshot FromSnapshot(OpcContext context,
                                                             InstanceStateSnapshot content)
        {
            ArgumentValidator.NotNull(context, nameof(context), false);
            ArgumentValidator.NotNull(content, nameof(content), false);

            // Reuses the wrapper stored in Handle when there is one; otherwise it wraps the
            // snapshot, which also sets Handle.
            return content.Handle as OpcInstanceNodeSnapshot ?? new OpcInstanceNodeSnapshot(context, content);
        }
    }
}
