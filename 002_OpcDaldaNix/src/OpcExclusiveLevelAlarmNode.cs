namespace Opc.DaldaNix
{
	using Opc.Ua;

    using ExclusiveLimitAlarmState = Opc.Ua.ExclusiveLimitAlarmState;
    using PropertyState = Opc.Ua.PropertyState;

    /// <summary>
    /// The derived class for <see cref="ExclusiveLevelAlarmState"/>.
    /// </summary>
    [OpcEventType(typeof(OpcExclusiveLevelAlarm))]
    public class OpcExclusiveLevelAlarmNode : OpcExclusiveLimitAlarmNode, IStateBacked<Opc.Ua.ExclusiveLevelAlarmState>, IOpcContainer<Opc.Ua.ExclusiveLevelAlarmState>, IOpcContainer {
        #region Fields
        /// <summary>
        /// Registers a factory so nodes of this state type can be built without a parent.
        /// </summary>
        static OpcExclusiveLevelAlarmNode() =>
            OpcNode.RegisterFactory<Opc.Ua.ExclusiveLevelAlarmState>(server => new ExclusiveLevelAlarmState(null));
        #endregion
        #region Constructors
        /// <summary>
        /// Creates an instance of an <see cref="OpcExclusiveLevelAlarmNode"/> with the specified
        /// name and limit alarms.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName"/> identifying the node.
        /// </param>
        /// <param name="supportedLimits">
        /// The <see cref="OpcLimitAlarmStates"/> value indicating the supported alarm limits.
        /// </param>
        public OpcExclusiveLevelAlarmNode(OpcName name, OpcLimitAlarmStates supportedLimits)
            : this(name, null, supportedLimits) { }
        /// <summary>
        /// Creates an instance of an <see cref="OpcExclusiveLevelAlarmNode"/> with the specified
        /// identifier and limit alarms.
        /// </summary>
        /// <param name="id">
        /// The <see cref="OpcNodeId"/> identifying the node.
        /// </param>
        /// <param name="supportedLimits">
        /// The <see cref="OpcLimitAlarmStates"/> value indicating the supported alarm limits.
        /// </param>
        public OpcExclusiveLevelAlarmNode(OpcName name, OpcNodeId id, OpcLimitAlarmStates supportedLimits)
            : this(null, name, id, supportedLimits) { }
        /// <summary>
        /// Creates an instance of an <see cref="OpcExclusiveLevelAlarmNode"/> with the specified
        /// parent, name and limit alarms.
        /// </summary>
        /// <param name="parent">
        /// The <see cref="IOpcNode"/> representing the parent.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName"/> identifying the node.
        /// </param>
        /// <param name="supportedLimits">
        /// The <see cref="OpcLimitAlarmStates"/> value indicating the supported alarm limits.
        /// </param>
        public OpcExclusiveLevelAlarmNode(IOpcNode parent, OpcName name, OpcLimitAlarmStates supportedLimits)
            : this(parent, name, null, supportedLimits) { }
        /// <summary>
        /// Creates an instance of an <see cref="OpcExclusiveLevelAlarmNode" /> with the specified
        /// parent, name, identifier and limit alarms.
        /// </summary>
        /// <param name="parent">
        /// The <see cref="IOpcNode"/> representing the parent.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName"/> identifying the node.
        /// </param>
        /// <param name="id">
        /// The <see cref="OpcNodeId"/> identifying the node.
        /// </param>
        /// <param name="supportedLimits">
        /// The <see cref="OpcLimitAlarmStates"/> value indicating the supported alarm limits.
        /// </param>
        public OpcExclusiveLevelAlarmNode(IOpcNode parent, OpcName name, OpcNodeId id, OpcLimitAlarmStates supportedLimits)
            : this(
                  new Opc.Ua.ExclusiveLevelAlarmState(NodeStateBinder.ToNodeState(parent)),
                  parent, name, id) {

            // supportedLimits is set after the chained constructors run; the branch constructor
            // reuses it.
            this.supportedLimits = supportedLimits;
        }
        #endregion
        #region Constructors (Internal)
        /// <summary>
        /// Creates an instance of an <see cref="OpcExclusiveLevelAlarmNode"/> based on a new state.
        /// </summary>
        internal OpcExclusiveLevelAlarmNode()
            : this(new Opc.Ua.ExclusiveLevelAlarmState(null)) { }

        /// <summary>
        /// Creates an instance of an <see cref="OpcExclusiveLevelAlarmNode"/> based on the specified 
        /// state.
        /// </summary>
        /// <param name="state">
        /// The <see cref="Opc.Ua.ExclusiveLevelAlarmState"/> to copy.
        /// </param>
        internal OpcExclusiveLevelAlarmNode(Opc.Ua.ExclusiveLevelAlarmState state) 
            : this(state, state != null ? BrowseNameConverter.ToOpcName(state.BrowseName) : null) { }
        /// <summary>
        /// The name, identifier and parent are each derived from the state when not given.
        /// </summary>
        internal OpcExclusiveLevelAlarmNode(Opc.Ua.ExclusiveLevelAlarmState state, OpcName name)
            : this(state, name, state != null ? NodeIdConverter.ToOpcNodeId(state.NodeId) : null) { }
        internal OpcExclusiveLevelAlarmNode(Opc.Ua.ExclusiveLevelAlarmState state, OpcName name, OpcNodeId nodeId)
            : this(state, NodeStateBinder.GetParentNode(state), name, nodeId) { }

        internal OpcExclusiveLevelAlarmNode(Opc.Ua.ExclusiveLevelAlarmState state, IOpcNode parent, OpcName name)
            : this(state, parent, name, state != null ? NodeIdConverter.ToOpcNodeId(state.NodeId) : null) { }
        /// <summary>
        /// Create an instance of an <see cref="OpcExclusiveLevelAlarmNode"/> based on the specified
        /// state with specified parent, browse name, identifier
        /// and optional supported alarms.
        /// </summary>
        /// <param name="state">
        /// The <see cref="Opc.Ua.ExclusiveLevelAlarmState"/> to copy.
        /// </param>
        /// <param name="parent">
        /// The <see cref="IOpcNode"/> representing the parent.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName"/> identifying the node.
        /// </param>
        /// <param name="id">
        /// The <see cref="OpcNodeId"/> identifying the node.
        /// </param>
        internal OpcExclusiveLevelAlarmNode(Opc.Ua.ExclusiveLevelAlarmState state, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(state, parent, name, id) { }
        #endregion
        #region Explicit Interface Properties
        /// <summary>
        /// Gets the current state.
        /// </summary>
        /// <return>
        /// The <see cref="Opc.Ua.ExclusiveLevelAlarmState"/>.
        /// </return>
        Opc.Ua.ExclusiveLevelAlarmState IOpcContainer<Opc.Ua.ExclusiveLevelAlarmState>.Content
        {
            get => this.GetState<Opc.Ua.ExclusiveLevelAlarmState>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Events from this node report the standard exclusive level alarm type unless another type
        /// is set.
        /// </summary>
        protected override OpcNodeId DefaultTypeDefinitionId
            => OpcEventTypes.ExclusiveLevelAlarm;
        #endregion
        #region Methods
        /// <summary>
        /// A branch gets the same name, identifier and supported limits but a fresh state without a
        /// parent.
        /// </summary>
        protected override OpcConditionNode CreateBranchCore()
        {
            return new OpcExclusiveLevelAlarmNode(Name, Id, this.supportedLimits);
        }
        #endregion
    }
}
