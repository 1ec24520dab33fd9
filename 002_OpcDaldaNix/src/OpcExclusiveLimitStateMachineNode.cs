using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a limit state machine that only supports 1 state at a time.
    /// </summary>
    /// <requirements>
    /// <requirement feature="Defined Types">all</requirement>
    /// </requirements>
    public class OpcExclusiveLimitStateMachineNode
        : OpcFiniteStateMachineNode
        , IStateBacked<ExclusiveLimitStateMachineState>
        , IOpcContainer<ExclusiveLimitStateMachineState>
    {
        /// <summary>
        /// Private subclass of the state type so that factory-created states and states built by
        /// the public constructors share one concrete type, which can take an IOpcNode parent.
        /// </summary>
        internal sealed class StateMachineState2 : ExclusiveLimitStateMachineState
        {
            /// <summary>
            /// Converts the IOpcNode parent into a NodeState for the base state; the parameterless
            /// factories below pass null here.
            /// </summary>
            public StateMachineState2(IOpcNode parent) : base(parent.ToNodeState())
            {
            }
        }

        /// <summary>
        /// Initializes the static.
        /// </summary>
        static OpcExclusiveLimitStateMachineNode()
        {
            // Requests for the abstract state type and for the subclass both resolve to the
            // subclass, so every state built through a factory has the same runtime type.
            OpcNode.RegisterFactory<ExclusiveLimitStateMachineState>(
                c => new StateMachineState2(null));

            // Registers the subclass itself so a lookup by its exact type also succeeds.
            OpcNode.RegisterFactory<StateMachineState2>(
                c => new StateMachineState2(null));
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveLimitStateMachineNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Specified Attributes">all</requirement>
        /// <requirement feature="Specified Attributes">BrowseName</requirement>
        /// <requirement feature="Specified Attributes">DisplayName</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// </requirements>
        public OpcExclusiveLimitStateMachineNode(OpcName name)
            : this(name, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveLimitStateMachineNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Specified Attributes">all</requirement>
        /// <requirement feature="Specified Attributes">NodeId</requirement>
        /// <requirement feature="Specified Attributes">BrowseName</requirement>
        /// <requirement feature="Specified Attributes">DisplayName</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Create Nodes</requirement>
        /// </requirements>
        public OpcExclusiveLimitStateMachineNode(OpcName name, OpcNodeId id)
            : this((IOpcNode)null, name, id)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveLimitStateMachineNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Specified Attributes">all</requirement>
        /// <requirement feature="Specified Attributes">Parent</requirement>
        /// <requirement feature="Specified Attributes">BrowseName</requirement>
        /// <requirement feature="Specified Attributes">DisplayName</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Create Nodes</requirement>
        /// </requirements>
        public OpcExclusiveLimitStateMachineNode(IOpcNode parent, OpcName name)
            : this(parent, name, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveLimitStateMachineNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Specified Attributes">all</requirement>
        /// <requirement feature="Specified Attributes">NodeId</requirement>
        /// <requirement feature="Specified Attributes">Parent</requirement>
        /// <requirement feature="Specified Attributes">BrowseName</requirement>
        /// <requirement feature="Specified Attributes">DisplayName</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Create Nodes</requirement>
        /// </requirements>
        public OpcExclusiveLimitStateMachineNode(
            IOpcNode parent, 
            OpcName name, 
            OpcNodeId id)
            : this(
                new StateMachineState2(parent),
                parent,
                name,
                id)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveLimitStateMachineNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcExclusiveLimitStateMachineNode()
            : this(new StateMachineState2(null))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveLimitStateMachineNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcExclusiveLimitStateMachineNode(ExclusiveLimitStateMachineState nodeState)
            : this(
                nodeState,
                nodeState != null ? nodeState.BrowseName.ToOpcName() : null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveLimitStateMachineNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcExclusiveLimitStateMachineNode(
            ExclusiveLimitStateMachineState nodeState,
            OpcName name)
            : this(
                nodeState,
                name,
                nodeState != null ? nodeState.NodeId.ToOpcNodeId() : null)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveLimitStateMachineNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcExclusiveLimitStateMachineNode(
            ExclusiveLimitStateMachineState nodeState,
            OpcName name,
            OpcNodeId id)
            : this(
                nodeState,
                nodeState.GetParentNode(),
                name,
                id)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveLimitStateMachineNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcExclusiveLimitStateMachineNode(
            ExclusiveLimitStateMachineState nodeState,
            IOpcNode parent, 
            OpcName name)
            : this(
                nodeState,
                parent,
                name,
                nodeState != null ? nodeState.NodeId.ToOpcNodeId() : null)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveLimitStateMachineNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcExclusiveLimitStateMachineNode(
            ExclusiveLimitStateMachineState nodeState, 
            IOpcNode parent,
            OpcName name, 
            OpcNodeId id)
            : base(
                nodeState,
                parent,
                name,
                id)
        {
        }

        /// <summary>
        /// Explicit implementation that exposes the typed backing state through the container
        /// interface only.
        /// </summary>
        ExclusiveLimitStateMachineState IOpcContainer<ExclusiveLimitStateMachineState>.Content
        {
            get { return this.GetState<ExclusiveLimitStateMachineState>(); }
        }

        /// <inheritdoc/>
        protected override OpcNodeId DefaultTypeDefinitionId
            => ObjectTypeIds.ExclusiveLimitStateMachineType;
    }
}
