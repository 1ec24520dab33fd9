using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a method node that invokes an action callback.
    /// </summary>
    public class OpcActionMethodNode : OpcMethodNode, IStateHolder<MethodState>, IOpcContainer<MethodState>
    {
        /// <summary>
        /// Registers factories for both the plain and the nested state type, so either can be
        /// created when nodes are built from a context.
        /// </summary>
        static OpcActionMethodNode()
        {
            OpcNode.RegisterFactory<MethodState>(context => new MethodState(null));
            OpcNode.RegisterFactory<ActionMethodState>(context => new ActionMethodState(null));
        }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcActionMethodNode" /> class using the specified name and callback.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="callback">The callback that will be invoked when the method is called.</param>
        public OpcActionMethodNode(OpcName name, Action callback)
            : this(name, null, callback)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcActionMethodNode" /> class using the specified name and callback.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="callback">The callback that will be invoked when the method is called.</param>
        public OpcActionMethodNode(OpcName name, Action<OpcMethodContext> callback)
            : this(name, null, callback)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcActionMethodNode" /> class using the specified name, identifier, and callback.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The identifier of the node.</param>
        /// <param name="callback">The callback that will be invoked when the method is called.</param>
        public OpcActionMethodNode(OpcName name, OpcNodeId id, Action callback)
            : this((IOpcNode)null, name, id, callback)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcActionMethodNode" /> class using the specified name, identifier, and callback.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The identifier of the node.</param>
        /// <param name="callback">The callback that will be invoked when the method is called.</param>
        public OpcActionMethodNode(OpcName name, OpcNodeId id, Action<OpcMethodContext> callback)
            : this((IOpcNode)null, name, id, callback)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcActionMethodNode" /> class using the specified parent, name, and callback.
        /// </summary>
        /// <param name="parent">The parent node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="callback">The callback that will be invoked when the method is called.</param>
        public OpcActionMethodNode(IOpcNode parent, OpcName name, Action callback)
            : this(parent, name, null, callback)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcActionMethodNode" /> class using the specified parent, name, and callback.
        /// </summary>
        /// <param name="parent">The parent node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="callback">The callback that will be invoked when the method is called.</param>
        public OpcActionMethodNode(IOpcNode parent, OpcName name, Action<OpcMethodContext> callback)
            : this(parent, name, null, callback)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcActionMethodNode" /> class using the specified parent, name, identifier, and callback.
        /// </summary>
        /// <param name="parent">The parent node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The identifier of the node.</param>
        /// <param name="callback">The callback that will be invoked when the method is called.</param>
        public OpcActionMethodNode(IOpcNode parent, OpcName name, OpcNodeId id, Action callback)
            : this(new ActionMethodState(parent), parent, name, id, callback)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcActionMethodNode" /> class using the specified parent, name, identifier, and callback.
        /// </summary>
        /// <param name="parent">The parent node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The identifier of the node.</param>
        /// <param name="callback">The callback that will be invoked when the method is called.</param>
        public OpcActionMethodNode(IOpcNode parent, OpcName name, OpcNodeId id, Action<OpcMethodContext> callback)
            : this(new ActionMethodState(parent), parent, name, id, callback)
        { }

        /// <summary>
        /// Pairs of overloads take Action and Action&lt;OpcMethodContext&gt;, and both forms reach
        /// the same base constructor. Missing name and identifier are read from the state, and stay
        /// null when the state is null.
        /// </summary>
        internal OpcActionMethodNode(MethodState state, Action callback)
            : this(state, state != null ? BrowseNameConverter.ToOpcName(state.BrowseName) : null, callback)
        { }

        internal OpcActionMethodNode(MethodState state, Action<OpcMethodContext> callback)
            : this(state, state != null ? BrowseNameConverter.ToOpcName(state.BrowseName) : null, callback)
        { }

        internal OpcActionMethodNode(MethodState state, OpcName name, Action callback)
            : this(state, name, state != null ? NodeIdExtensions.ToOpcNodeId(state.NodeId) : null, callback)
        { }

        internal OpcActionMethodNode(MethodState state, OpcName name, Action<OpcMethodContext> callback)
            : this(state, name, state != null ? NodeIdExtensions.ToOpcNodeId(state.NodeId) : null, callback)
        { }

        internal OpcActionMethodNode(MethodState state, OpcName name, OpcNodeId id, Action callback)
            : this(state, NodeStateExtensions.GetParentNode(state), name, id, callback)
        { }

        internal OpcActionMethodNode(MethodState state, OpcName name, OpcNodeId id, Action<OpcMethodContext> callback)
            : this(state, NodeStateExtensions.GetParentNode(state), name, id, callback)
        { }

        internal OpcActionMethodNode(MethodState state, IOpcNode parent, OpcName name, Action callback)
            : this(state, parent, name, state != null ? NodeIdExtensions.ToOpcNodeId(state.NodeId) : null, callback)
        { }

        internal OpcActionMethodNode(MethodState state, IOpcNode parent, OpcName name, Action<OpcMethodContext> callback)
            : this(state, parent, name, state != null ? NodeIdExtensions.ToOpcNodeId(state.NodeId) : null, callback)
        { }

        internal OpcActionMethodNode(MethodState state, IOpcNode parent, OpcName name, OpcNodeId id, Action callback)
            : base(state, parent, name, id, callback)
        { }

        internal OpcActionMethodNode(MethodState state, IOpcNode parent, OpcName name, OpcNodeId id, Action<OpcMethodContext> callback)
            : base(state, parent, name, id, callback)
        { }

        #endregion

        /// <summary>
        /// Exposes the state as MethodState whether it is the plain type or ActionMethodState.
        /// </summary>
        MethodState IOpcContainer<MethodState>.Content => GetState<MethodState>();

        /// <summary>
        /// Separate subtype so that method states created for this node type can be told apart and
        /// built by their own registered factory.
        /// </summary>
        internal sealed class ActionMethodState : MethodState
        {
            /// <summary>
            /// A null parent is handed straight to ToNodeState.
            /// </summary>
            public ActionMethodState(IOpcNode parent)
                : base(NodeStateExtensions.ToNodeState(parent))
            { }
        }
    }
}
