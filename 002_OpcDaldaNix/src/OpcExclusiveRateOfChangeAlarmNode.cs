using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a exclusive rate of change alarm.
    /// </summary>
    /// <requirements>
    /// <requirement feature="Defined Types">all</requirement>
    /// </requirements>
    public class OpcExclusiveRateOfChangeAlarm : OpcExclusiveLimitAlarm
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveRateOfChangeAlarm" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// </requirements>
        [DataStoreConstructor]
        public OpcExclusiveRateOfChangeAlarm(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore)
        {
        }
    }

    /// <summary>
    /// Represents a exclusive rate of change alarm.
    /// </summary>
    /// <requirements>
    /// <requirement feature="Defined Types">all</requirement>
    /// </requirements>
    [OpcEventType(typeof(OpcExclusiveRateOfChangeAlarm))]
    public class OpcExclusiveRateOfChangeAlarmNode
        : OpcExclusiveLimitAlarmNode
        , IStateBacked<ExclusiveRateOfChangeAlarmState>
        , IOpcContainer<ExclusiveRateOfChangeAlarmState>
    {
        /// <summary>
        /// Registers a factory for the rate-of-change state type, separate from the one the base
        /// class registers for its own state type.
        /// </summary>
        static OpcExclusiveRateOfChangeAlarmNode()
        {
            OpcNode.RegisterFactory<ExclusiveRateOfChangeAlarmState>(
                c => new ExclusiveRateOfChangeAlarmState(null));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveRateOfChangeAlarmNode" /> class.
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
        public OpcExclusiveRateOfChangeAlarmNode(
            OpcName name, 
            OpcLimitAlarmStates supportedLimits)
            : this(
                name, 
                null,
                supportedLimits)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveRateOfChangeAlarmNode" /> class.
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
        public OpcExclusiveRateOfChangeAlarmNode(
            OpcName name, 
            OpcNodeId id, 
            OpcLimitAlarmStates supportedLimits)
            : this(null, name, id, supportedLimits)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveRateOfChangeAlarmNode" /> class.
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
        public OpcExclusiveRateOfChangeAlarmNode(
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
        /// Initializes a new instance of the <see cref="OpcExclusiveRateOfChangeAlarmNode" /> class.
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
        public OpcExclusiveRateOfChangeAlarmNode(
            IOpcNode parent,
            OpcName name,
            OpcNodeId id,
            OpcLimitAlarmStates supportedLimits)
            : this(
                new ExclusiveRateOfChangeAlarmState(parent.ToNodeState()),
                parent,
                name,
                id)
        {
            // Set after the chained constructors complete; the other public constructors reach
            // this one, so all of them store supportedLimits.
            this.supportedLimits = supportedLimits;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveRateOfChangeAlarmNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcExclusiveRateOfChangeAlarmNode()
            : this(new ExclusiveRateOfChangeAlarmState(null))
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveRateOfChangeAlarmNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcExclusiveRateOfChangeAlarmNode(ExclusiveRateOfChangeAlarmState nodeState)
            : this(
                nodeState,
                nodeState != null ? nodeState.BrowseName.ToOpcName() : null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveRateOfChangeAlarmNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcExclusiveRateOfChangeAlarmNode(
            ExclusiveRateOfChangeAlarmState nodeState,
            OpcName name)
            : this(
                nodeState,
                name,
                nodeState != null ? nodeState.NodeId.ToOpcNodeId() : null)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcExclusiveRateOfChangeAlarmNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcExclusiveRateOfChangeAlarmNode(
            ExclusiveRateOfChangeAlarmState nodeState,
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
        /// Initializes a new instance of the <see cref="OpcExclusiveRateOfChangeAlarmNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcExclusiveRateOfChangeAlarmNode(
            ExclusiveRateOfChangeAlarmState nodeState,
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
        /// Initializes a new instance of the <see cref="OpcExclusiveRateOfChangeAlarmNode" /> class.
        /// </summary>
        /// <requirements>
        /// <requirement feature="Defined Types">all</requirement>
        /// 
        /// <requirement feature="Supported Features">Nodeset Classes</requirement>
        /// <requirement feature="Supported Features">Read Nodes</requirement>
        /// </requirements>
        internal OpcExclusiveRateOfChangeAlarmNode(
            ExclusiveRateOfChangeAlarmState nodeState, 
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
        /// Returns the state typed as the rate-of-change state; the base class's Content returns
        /// the same object typed as ExclusiveLimitAlarmState.
        /// </summary>
        ExclusiveRateOfChangeAlarmState IOpcContainer<ExclusiveRateOfChangeAlarmState>.Content
        {
            get { return this.GetState<ExclusiveRateOfChangeAlarmState>(); }
        }

        /// <inheritdoc/>
        protected override OpcNodeId DefaultTypeDefinitionId 
            => OpcEventTypes.ExclusiveRateOfChangeAlarm;

        /// <inheritdoc/>
        protected override OpcConditionNode CreateBranchCore()
        {
            // Overrides the base so a branch keeps the rate-of-change type; without it a branch
            // would be created as a plain exclusive limit alarm.
            return new OpcExclusiveRateOfChangeAlarmNode(Name, Id, this.supportedLimits);
        }
    }
}
