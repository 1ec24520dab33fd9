using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the base type for all limit alarms.
    /// </summary>
    /// <requirements>
    /// <requirement feature="Defined Types">all</requirement>
    /// </requirements>
    [OpcEventType(typeof(OpcExclusiveLimitAlarm))]
    public class OpcExclusiveLimitAlarmNode
        : OpcLimitAlarmNode
        , IStateBacked<ExclusiveLimitAlarmState>
        , IOpcContainer<ExclusiveLimitAlarmState>
    {
        /// <summary>
        /// Cached wrapper around the LimitState child of the backing state; the Limit getter
        /// rebuilds it whenever the wrapped state no longer matches the current one.
        /// </summary>
        private OpcExclusiveLimitStateMachineNode m_limitState;

        /// <summary>
        /// Registers a factory so the node infrastructure can produce a bare
        /// ExclusiveLimitAlarmState with no parent when it needs one of this type.
        /// </summary>
        static OpcExclusiveLimitAlarmNode()
        {
            OpcNode.RegisterFactory<ExclusiveLimitAlarmState>(
                c => new ExclusiveLimitAlarmState(null));
        }
         
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveLimitAlarmNode" /> class.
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
        public OpcExclusiveLimitAlarmNode(OpcName name, OpcLimitAlarmStates supportedLimits)
            : this(name, null, supportedLimits)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveLimitAlarmNode" /> class.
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
        public OpcExclusiveLimitAlarmNode(OpcName name, OpcNodeId id, OpcLimitAlarmStates supportedLimits)
            : this(null, name, id, supportedLimits)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveLimitAlarmNode" /> class.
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
        public OpcExclusiveLimitAlarmNode(
            IOpcNode parent,
            OpcName name,
            OpcLimitAlarmStates supportedLimits)
            : this(
                parent, 
                name, 
                null,
                supportedLimits)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveLimitAlarmNode" /> class.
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
        public OpcExclusiveLimitAlarmNode(
            IOpcNode parent, 
            OpcName name, 
            OpcNodeId id, 
            OpcLimitAlarmStates supportedLimits)
            : this(
                new ExclusiveLimitAlarmState(parent.ToNodeState()),
                parent,
                name,
                id)
        {
            // Assigned after the chained constructors have run, so anything in the base
            // constructors that reads supportedLimits sees its field default rather than this
            // value.
            this.supportedLimits = supportedLimits;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveLimitAlarmNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcExclusiveLimitAlarmNode()
            : this(new ExclusiveLimitAlarmState(null))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveLimitAlarmNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcExclusiveLimitAlarmNode(ExclusiveLimitAlarmState nodeState)
            : this(
                nodeState,
                nodeState != null ? nodeState.BrowseName.ToOpcName() : null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveLimitAlarmNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcExclusiveLimitAlarmNode(
            ExclusiveLimitAlarmState nodeState,
            OpcName name)
            : this(
                nodeState,
                name,
                nodeState != null ? nodeState.NodeId.ToOpcNodeId() : null)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveLimitAlarmNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcExclusiveLimitAlarmNode(
            ExclusiveLimitAlarmState nodeState,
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
        /// Initializes a new instance of the <see cref="OpcExclusiveLimitAlarmNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcExclusiveLimitAlarmNode(
            ExclusiveLimitAlarmState nodeState,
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
        /// Initializes a new instance of the <see cref="OpcExclusiveLimitAlarmNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcExclusiveLimitAlarmNode(
            ExclusiveLimitAlarmState nodeState, 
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
        /// Explicit implementation so the typed backing state is reachable through the container
        /// interface without adding a public member to the node.
        /// </summary>
        ExclusiveLimitAlarmState IOpcContainer<ExclusiveLimitAlarmState>.Content
        {
            get { return this.GetState<ExclusiveLimitAlarmState>(); }
        }

        /// <summary>
        /// Gets a reference to the limit state.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Specified Attributes">Value</requirement>
        /// 
        /// <requirement feature="Supported Features">Methods</requirement>
        /// </requirements>
        public OpcExclusiveLimitStateMachineNode Limit
        {
            // The wrapper is rebuilt lazily rather than once, because the LimitState child can be
            // swapped or removed after construction.
            get
            {
                // Yields null both when no ExclusiveLimitAlarmState backs the node and when it has
                // no LimitState child.
                var nodeState = this.GetState<ExclusiveLimitAlarmState>()?.LimitState;

                // Comparing by reference means the wrapper survives repeated reads and is only
                // replaced when the underlying LimitState object changes.
                if (m_limitState.ContentOrDefault() != nodeState)
                {
                    // A missing LimitState clears the cache, so callers then get null instead of a
                    // wrapper around a stale state.
                    if (nodeState != null)
                         m_limitState = new OpcExclusiveLimitStateMachineNode(nodeState);
                    else m_limitState = null;
                }

                // Repeated reads return the same instance until the backing LimitState changes.
                return m_limitState;
            }
        }

        /// <inheritdoc/>
        protected override OpcNodeId DefaultTypeDefinitionId 
            => OpcEventTypes.ExclusiveLimitAlarm;

        /// <inheritdoc/>
        protected override OpcConditionNode CreateBranchCore()
        {
            // A branch is a new node that copies Name, Id and supportedLimits but has no parent,
            // and its backing state is built fresh instead of copied from this node.
            return new OpcExclusiveLimitAlarmNode(Name, Id, this.supportedLimits);
        }

        /// <inheritdoc/>
        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            // Returns the Limit child for its well-known name so lookups go through the cached
            // wrapper instead of the generic child search.
            if (name == (OpcName)StringTable.Lookup(415048302))
                return Limit;

            // Any other name falls back to the base lookup.
            return base.FindChildNode(context, name);
        }
                
        /// <inheritdoc/>
        private protected override void PreserveAndCreate(OpcContext context)
        { 
            // The base must run first because it prepares the backing state that LimitState is
            // read from below.
            base.PreserveAndCreate(context);

            // The result is dereferenced without a check, so this node must be backed by an
            // ExclusiveLimitAlarmState at this point.
            var nodeState = this.GetState<ExclusiveLimitAlarmState>();

            // The LimitState may be absent, and in that case the cached wrapper is left as it was.
            var state = nodeState.LimitState;

            if (state != null)
            {
                // Passes OpcNodeId.Null so the wrapper does not take an explicit id at this point,
                // and uses the child's own BrowseName as its name.
                m_limitState = new OpcExclusiveLimitStateMachineNode(
                    state,
                    (OpcName)state.BrowseName,
                    OpcNodeId.Null);
            }
        }
    }
}
