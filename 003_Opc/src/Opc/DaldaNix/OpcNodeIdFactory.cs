namespace Opc.DaldaNix
{
    /// <summary>
    /// A factory that creates <see cref="OpcNodeId"/> instances.
    /// </summary>
    public abstract class OpcNodeIdFactory
    {
        #region Factory Methods

        /// <summary>
        /// Creates a new <see cref="OpcNodeId"/> for the specified <paramref name="context"/>.
        /// </summary>
        public abstract OpcNodeId Create(OpcContext context);

        /// <summary>
        /// Creates a new <see cref="OpcNodeId"/> for the specified <paramref name="context"/>
        /// and <paramref name="nodeNamespace"/>.
        /// </summary>
        public virtual OpcNodeId Create(OpcContext context, OpcNamespace nodeNamespace)
        {
            // The default ignores the namespace, so a subclass that only implements the context
            // overload produces IDs without regard to namespace.
            return Create(context);
        }

        /// <summary>
        /// Creates a new <see cref="OpcNodeId"/> for the specified <paramref name="context"/>,
        /// <paramref name="nodeNamespace"/>, and <paramref name="node"/>.
        /// </summary>
        public virtual OpcNodeId Create(OpcContext context, OpcNamespace nodeNamespace, IOpcNodeInfo node)
        {
            // Each overload falls back to the one with one fewer argument, so overriding any level
            // covers the calls above it.
            return Create(context, nodeNamespace);
        }

        #endregion
    }
}
