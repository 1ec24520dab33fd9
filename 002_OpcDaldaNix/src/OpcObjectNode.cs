using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a node that uses the <see cref="OpcNodeClass.Object"/> node class.
    /// </summary>
    /// <remarks>
    /// <b>OpcObjectNode</b> is a standard node. It provides a basic support of the
    /// OPC UA address space model. Instances of <b>OpcObjectNode</b> class
    /// describe the structure and access to information about the objects that make up the
    /// address space. Objects may have both Variables and References. Each
    /// Object must have a TypeDefinition. When you create a type definition
    /// that uses object nodes, it is recommended to also define subtypes of
    /// BaseObjectTypes.
    /// </remarks>
    public class OpcObjectNode : OpcInstanceNode, IStateHolder<BaseObjectState>, IOpcContainer<BaseObjectState>
    {
        /// <summary>
        /// Registers a factory so the node system can create an empty BaseObjectState on demand;
        /// the state is created with no parent.
        /// </summary>
        static OpcObjectNode()
        {
            RegisterFactory<BaseObjectState>(
                context => new BaseObjectState(null));
        }


        /// <summary>
        /// Initializes a new instance of <see cref="OpcObjectNode"/>
        /// with the specified name and zero children.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName"/> of the node that serves as a unique identifier for the node instance.
        /// </param>
        public OpcObjectNode(OpcName name) : this(name, (OpcNodeId)null) { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcObjectNode"/>
        /// with the specified name and children.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName"/> of the node that serves as a unique identifier for the node instance.
        /// </param>
        /// <param name="children">
        /// The array of <see cref="OpcInstanceNode"/> instances that should be with this instance.
        /// </param>
        public OpcObjectNode(OpcName name, params OpcInstanceNode[] children) : this(name, null, children) { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcObjectNode"/>
        /// with the specified name, unique identifier, and zero children.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName"/> of the node that serves as a unique identifier for the node instance.
        /// </param>
        /// <param name="id">
        /// The <see cref="OpcNodeId"/> of the node that represents a unique identifier for the node instance.
        /// </param>
        public OpcObjectNode(OpcName name, OpcNodeId id) : this((IOpcNode)null, name, id) { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcObjectNode"/>
        /// with the specified name, unique identifier, and children.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName"/> of the node that serves as a unique identifier for the node instance.
        /// </param>
        /// <param name="id">
        /// The <see cref="OpcNodeId"/> of the node that represents a unique identifier for the node instance.
        /// </param>
        /// <param name="children">
        /// The array of <see cref="OpcInstanceNode"/> instances that should be with this instance.
        /// </param>
        public OpcObjectNode(OpcName name, OpcNodeId id, params OpcInstanceNode[] children) :
            this((IOpcNode)null, name, id, children)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcObjectNode"/>
        /// with the specified container node, name, and zero children.
        /// </summary>
        /// <param name="parent">
        /// The <see cref="IOpcNode"/> representing a container node that should contain this node.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName"/> of the node that serves as a unique identifier for the node instance.
        /// </param>
        public OpcObjectNode(IOpcNode parent, OpcName name) : this(parent, name, (OpcNodeId)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcObjectNode"/>
        /// with the specified container node, name, and children.
        /// </summary>
        /// <param name="parent">
        /// The <see cref="IOpcNode"/> representing a container node that should contain this node.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName"/> of the node that serves as a unique identifier for the node instance.
        /// </param>
        /// <param name="children">
        /// The array of <see cref="OpcInstanceNode"/> instances that should be with this instance.
        /// </param>
        public OpcObjectNode(IOpcNode parent, OpcName name, params OpcInstanceNode[] children) :
            this(parent, name, null, children)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcObjectNode"/>
        /// with the specified container node, name, unique identifier, and zero children.
        /// </summary>
        /// <param name="parent">
        /// The <see cref="IOpcNode"/> representing a container node that should contain this node.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName"/> of the node that serves as a unique identifier for the node instance.
        /// </param>
        /// <param name="id">
        /// The <see cref="OpcNodeId"/> of the node that represents a unique identifier for the node instance.
        /// </param>
        public OpcObjectNode(IOpcNode parent, OpcName name, OpcNodeId id) :
            this(new BaseObjectState(NodeStateExtensions.ToNodeState(parent)), parent, name, id)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcObjectNode"/>
        /// with the specified container node, name, unique identifier, and children.
        /// </summary>
        /// <param name="parent">
        /// The <see cref="IOpcNode"/> representing a container node that should contain this node.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName"/> of the node that serves as a unique identifier for the node instance.
        /// </param>
        /// <param name="id">
        /// The <see cref="OpcNodeId"/> of the node that represents a unique identifier for the node instance.
        /// </param>
        /// <param name="children">
        /// The array of <see cref="OpcInstanceNode"/> instances that should be with this instance.
        /// </param>
        public OpcObjectNode(IOpcNode parent, OpcName name, OpcNodeId id, params OpcInstanceNode[] children) :
            this(new BaseObjectState(NodeStateExtensions.ToNodeState(parent)), parent, name, id, children)
        {
        }


        /// <summary>
        /// Builds a node around a fresh state that has no parent; the name and id then come from
        /// that still-blank state.
        /// </summary>
        internal OpcObjectNode() : this(new BaseObjectState(null)) { }

        internal OpcObjectNode(params OpcInstanceNode[] children) : this(new BaseObjectState(null), children) { }

        /// <summary>
        /// A null content yields a null name here instead of throwing; each internal overload fills
        /// its missing parts from the content, and a null content fills them with null.
        /// </summary>
        internal OpcObjectNode(BaseObjectState content) :
            this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null) { }

        internal OpcObjectNode(BaseObjectState content, params OpcInstanceNode[] children) :
            this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null, children) { }

        internal OpcObjectNode(BaseObjectState content, OpcName name) :
            this(content, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null) { }

        internal OpcObjectNode(BaseObjectState content, OpcName name, params OpcInstanceNode[] children) :
            this(content, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null, children) { }

        /// <summary>
        /// The parent is taken from the content's own parent state, so a wrapped state keeps its
        /// position in the tree.
        /// </summary>
        internal OpcObjectNode(BaseObjectState content, OpcName name, OpcNodeId id) :
            this(content, NodeStateExtensions.GetParentNode(content), name, id) { }

        internal OpcObjectNode(BaseObjectState content, OpcName name, OpcNodeId id, params OpcInstanceNode[] children) :
            this(content, NodeStateExtensions.GetParentNode(content), name, id, children) { }

        internal OpcObjectNode(BaseObjectState content, IOpcNode parent, OpcName name) :
            this(content, parent, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null) { }

        internal OpcObjectNode(BaseObjectState content, IOpcNode parent, OpcName name, params OpcInstanceNode[] children) :
            this(content, parent, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null, children) { }

        internal OpcObjectNode(BaseObjectState content, IOpcNode parent, OpcName name, OpcNodeId id) :
            base(content, parent, name, id) { }

        internal OpcObjectNode(BaseObjectState content, IOpcNode parent, OpcName name, OpcNodeId id, params OpcInstanceNode[] children) :
            base(content, parent, name, id, children) { }


        BaseObjectState IOpcContainer<BaseObjectState>.Content => this.GetState<BaseObjectState>();

        /// <summary>
        /// Gets the <see cref="OpcNodeId"/> of the reference type that should related this node to the container.
        /// </summary>
        protected override OpcNodeId DefaultReferenceTypeId => OpcReferenceTypes.HasComponent;

        /// <summary>
        /// When overridden in a derived class, gets the <see cref="OpcNodeId"/>
        /// of the type definition used as the default type definition for this node.
        /// </summary>
        protected override OpcNodeId DefaultTypeDefinitionId => (OpcNodeId)ObjectTypeIds.BaseObjectType;


        /// <exclude/>
        public override void AddNotifier(OpcContext context, IOpcNode node)
        {
            // The base notifier bookkeeping runs first; this node then sets the SubscribeToEvents
            // bit so clients can subscribe to events on it. Bits already set in EventNotifier are
            // kept.
            base.AddNotifier(context, node);

            this.GetState<BaseObjectState>().EventNotifier |= EventNotifiers.SubscribeToEvents;
        }

        /// <exclude/>
        public override void RemoveNotifier(OpcContext context, IOpcNode node)
        {
            // Runs the base removal first so the count below no longer includes the removed
            // notifier.
            base.RemoveNotifier(context, node);

            var notifiers = new List<NodeState.Notifier>();
            var content = this.GetState<BaseObjectState>();
            
            // Clears the bit only when no notifiers are left; while any remain, the node must keep
            // accepting event subscriptions.
            content.GetNotifiers(OpcContainerExtensions.ContentOrDefault<ISystemContext>(context), notifiers);

            if (notifiers.Count == 0)
            {
                int eventNotifier = content.EventNotifier;
                // Widens to int for the bitwise complement and narrows back to a byte, because
                // EventNotifier is a byte. Only the SubscribeToEvents bit is cleared and the other
                // bits stay as they were.
                eventNotifier &= ~EventNotifiers.SubscribeToEvents;
                content.EventNotifier = (byte)eventNotifier;
            }
        }


        /// <exclude/>
        private protected override void PreserveAndCreate(OpcContext context)
        {
            // The EventNotifier value is saved before the base step runs, because that step can
            // change it, for example by dropping the SubscribeToEvents bit that AddNotifier set.
            var content = this.GetState<BaseObjectState>();
            var eventNotifier = content.EventNotifier;

            base.PreserveAndCreate(context);

            // Writes the saved value back only when it differs, so the notifier bits set before
            // the base step survive it.
            if (content.EventNotifier != eventNotifier)
            {
                content.EventNotifier = eventNotifier;
            }
        }
    }
}
