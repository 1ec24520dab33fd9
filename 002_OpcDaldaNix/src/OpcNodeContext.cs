using System.Diagnostics.CodeAnalysis;

namespace Opc.DaldaNix
{
    using Opc.Ua;

    /// <summary>
    /// Provides context objects optimized for operation handlers dealing with nodes created by an application.
    /// </summary>
    /// <seealso cref="OpcNodeContext{TNode}" />
    /// <seealso cref="ISystemContext" />
    public class OpcNodeContext : OpcNodeContext<OpcNode>
    {
        /// <summary>
        /// This is the non-generic shortcut for contexts over plain OpcNode instances. It adds no
        /// checks of its own.
        /// </summary>
        internal OpcNodeContext(IOpcApplicationInstance application, ISystemContext systemContext, OpcNode node) :
            base(application, systemContext, node)
        {
        }
    }

    /// <summary>
    /// Provides context objects optimized for operation handlers dealing with nodes created by an application.
    /// </summary>
    /// <typeparam name="T">The type of node.</typeparam>
    /// <seealso cref="OpcContext" />
    /// <seealso cref="ISystemContext" />
    public class OpcNodeContext<T> : OpcContext where T : IOpcNode
    {
        private readonly T _node;

        /// <summary>
        /// The base constructor takes the system context first, which is the reverse of this
        /// signature's order. The node must not be null.
        /// </summary>
        internal OpcNodeContext(IOpcApplicationInstance application, ISystemContext systemContext, T node) :
            base(systemContext, application)
        {
            ArgumentGuard.IsNotNull(node, nameof(node), false);

            _node = node;
        }

        /// <summary>
        /// Gets the associated node.
        /// </summary>
        public T Node
        {
            get
            {
                return _node;
            }
        }
    }
}
