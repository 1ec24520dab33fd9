namespace Opc.DaldaNix
{
	using Opc.Ua;

    using ExclusiveLimitAlarmState = Opc.Ua.ExclusiveLimitAlarmState;
    using PropertyState = Opc.Ua.PropertyState;

    /// <summary>
    /// The derived class for <see cref="ExclusiveDeviationAlarmState"/>.
    /// </summary>
    [OpcEventType(typeof(OpcExclusiveDeviationAlarm))]
    public class OpcExclusiveDeviationAlarmNode : OpcExclusiveLimitAlarmNode, IStateBacked<Opc.Ua.ExclusiveDeviationAlarmState>, IOpcContainer<Opc.Ua.ExclusiveDeviationAlarmState>, IOpcContainer {
        #region Fields
        /// <summary>
        /// Kept while the node is not applied, and copied into the state when PreserveAndCreate
        /// runs.
        /// </summary>
        private OpcNodeId _setpointNodeId;
        private OpcNodeIdPropertyNode _setpointNodeIdNode;
        /// <summary>
        /// Registers a factory so nodes of this state type can be built without a parent.
        /// </summary>
        static OpcExclusiveDeviationAlarmNode() =>
            OpcNode.RegisterFactory<Opc.Ua.ExclusiveDeviationAlarmState>(server => new ExclusiveDeviationAlarmState(null));
        #endregion
        #region Constructors
        /// <summary>
        /// Creates an instance of an <see cref="OpcExclusiveDeviationAlarmNode"/> with the specified
        /// name and limit alarms.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName"/> identifying the node.
        /// </param>
        /// <param name="supportedLimits">
        /// The <see cref="OpcLimitAlarmStates"/> value indicating the supported alarm limits.
        /// </param>
        public OpcExclusiveDeviationAlarmNode(OpcName name, OpcLimitAlarmStates supportedLimits)
            : this(name, null, supportedLimits) { }
        /// <summary>
        /// Creates an instance of an <see cref="OpcExclusiveDeviationAlarmNode"/> with the specified
        /// identifier and limit alarms.
        /// </summary>
        /// <param name="id">
        /// The <see cref="OpcNodeId"/> identifying the node.
        /// </param>
        /// <param name="supportedLimits">
        /// The <see cref="OpcLimitAlarmStates"/> value indicating the supported alarm limits.
        /// </param>
        public OpcExclusiveDeviationAlarmNode(OpcName name, OpcNodeId id, OpcLimitAlarmStates supportedLimits)
            : this(null, name, id, supportedLimits) { }
        /// <summary>
        /// Creates an instance of an <see cref="OpcExclusiveDeviationAlarmNode"/> with the specified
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
        public OpcExclusiveDeviationAlarmNode(IOpcNode parent, OpcName name, OpcLimitAlarmStates supportedLimits)
            : this(parent, name, null, supportedLimits) { }
        /// <summary>
        /// Creates an instance of an <see cref="OpcExclusiveDeviationAlarmNode" /> with the specified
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
        public OpcExclusiveDeviationAlarmNode(IOpcNode parent, OpcName name, OpcNodeId id, OpcLimitAlarmStates supportedLimits)
            : this(
                  new Opc.Ua.ExclusiveDeviationAlarmState(NodeStateBinder.ToNodeState(parent)),
                  parent, name, id) {

            // supportedLimits is set after the chained constructors run; the branch constructor
            // reuses it.
            this.supportedLimits = supportedLimits;
        }
        #endregion
        #region Constructors (Internal)
        /// <summary>
        /// Creates an instance of an <see cref="OpcExclusiveDeviationAlarmNode"/> based on a new state.
        /// </summary>
        internal OpcExclusiveDeviationAlarmNode()
            : this(new Opc.Ua.ExclusiveDeviationAlarmState(null)) { }

        /// <summary>
        /// Creates an instance of an <see cref="OpcExclusiveDeviationAlarmNode"/> based on the specified 
        /// state.
        /// </summary>
        /// <param name="state">
        /// The <see cref="Opc.Ua.ExclusiveDeviationAlarmState"/> to copy.
        /// </param>
        internal OpcExclusiveDeviationAlarmNode(Opc.Ua.ExclusiveDeviationAlarmState state) 
            : this(state, state != null ? BrowseNameConverter.ToOpcName(state.BrowseName) : null) { }
        /// <summary>
        /// The name, identifier and parent are each derived from the state when not given.
        /// </summary>
        internal OpcExclusiveDeviationAlarmNode(Opc.Ua.ExclusiveDeviationAlarmState state, OpcName name)
            : this(state, name, state != null ? NodeIdConverter.ToOpcNodeId(state.NodeId) : null) { }
        internal OpcExclusiveDeviationAlarmNode(Opc.Ua.ExclusiveDeviationAlarmState state, OpcName name, OpcNodeId nodeId)
            : this(state, NodeStateBinder.GetParentNode(state), name, nodeId) { }

        internal OpcExclusiveDeviationAlarmNode(Opc.Ua.ExclusiveDeviationAlarmState state, IOpcNode parent, OpcName name)
            : this(state, parent, name, state != null ? NodeIdConverter.ToOpcNodeId(state.NodeId) : null) { }
        /// <summary>
        /// Create an instance of an <see cref="OpcExclusiveDeviationAlarmNode"/> based on the specified
        /// state with specified parent, browse name, identifier
        /// and optional supported alarms.
        /// </summary>
        /// <param name="state">
        /// The <see cref="Opc.Ua.ExclusiveDeviationAlarmState"/> to copy.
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
        internal OpcExclusiveDeviationAlarmNode(Opc.Ua.ExclusiveDeviationAlarmState state, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(state, parent, name, id) { }
        #endregion
        #region Explicit Interface Properties
        /// <summary>
        /// Gets the current state.
        /// </summary>
        /// <return>
        /// The <see cref="Opc.Ua.ExclusiveDeviationAlarmState"/>.
        /// </return>
        Opc.Ua.ExclusiveDeviationAlarmState IOpcContainer<Opc.Ua.ExclusiveDeviationAlarmState>.Content
        {
            get => this.GetState<Opc.Ua.ExclusiveDeviationAlarmState>();
        }
        #endregion

        #region Properties
        public OpcNodeId SetpointNodeId
        {
            get 
            {
                // Once applied, the state is the source of truth and the cached field is refreshed
                // from it on each read.
                if (this.IsApplied()) {
                    Opc.Ua.NodeId nodeId = this.GetState<ExclusiveDeviationAlarmState>()?.SetpointNode?.Value;

                    // Compared by reference against the unwrapped cached value, so a new wrapper
                    // is made only when the state's NodeId object changes.
                    if (ContainerUnwrapper.ContentOrDefault(_setpointNodeId) != nodeId) {
                        _setpointNodeId = (OpcNodeId)nodeId;
                    }
                }
                return _setpointNodeId;
            }
            set {
                // Before the node is applied only the field is set; PreserveAndCreate copies it
                // into the state later.
                if (this.IsApplied()) {
                    Opc.Ua.PropertyState<Opc.Ua.NodeId> setpointValue = this.GetState<ExclusiveDeviationAlarmState>()?.SetpointNode;

                    if (setpointValue != null) {
                        // A value that cannot be resolved to a NodeId container clears the state
                        // property to null.
                        setpointValue.Value = ContainerLookup.Resolve<IOpcContainer<Opc.Ua.NodeId>>(value)?.Content;
                    }
                }
                _setpointNodeId = value;
            }
        }
        public OpcNodeIdPropertyNode SetpointNodeIdNode
        {
            get 
            {
                Opc.Ua.PropertyState<Opc.Ua.NodeId> setpointNodeIdValue = this.GetState<ExclusiveDeviationAlarmState>()?.SetpointNode;

                // The wrapper is rebuilt only when the state's property object differs from the
                // one already wrapped.
                if (ContainerUnwrapper.ContentOrDefault(_setpointNodeIdNode) != setpointNodeIdValue) {
                    if (setpointNodeIdValue == null) {
                        _setpointNodeIdNode = null;
                    }
                    else {
                        _setpointNodeIdNode = new OpcNodeIdPropertyNode(setpointNodeIdValue);
                    }
                }
                return _setpointNodeIdNode;
            }
        }
        protected override OpcNodeId DefaultTypeDefinitionId
            => OpcEventTypes.ExclusiveDeviationAlarm;
        #endregion
        #region Methods
        /// <summary>
        /// A branch gets the same name, identifier and supported limits but a fresh state, without
        /// parent or setpoint.
        /// </summary>
        protected override OpcConditionNode CreateBranchCore()
        {
            return new OpcExclusiveDeviationAlarmNode(Name, Id, this.supportedLimits);
        }
        #endregion
        #region Methods (Overrides)
        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            // The setpoint is found through this property, so lookups by that browse name get the
            // cached wrapper.
            if (name == Opc.Ua.BrowseNames.SetpointNode) { return SetpointNodeIdNode; }

            return base.FindChildNode(context, name);
        }

        private protected override void PreserveAndCreate(OpcContext context)
        {
            // The base runs first so the state and its children exist before the setpoint wrapper
            // is created.
            base.PreserveAndCreate(context);

            var stateValue = this.GetState<Opc.Ua.ExclusiveDeviationAlarmState>();
            var setpointState = stateValue.SetpointNode;

            if (setpointState != null) {
                // The wrapper uses a null identifier; the value set before apply is then copied
                // in.
                _setpointNodeIdNode = new OpcNodeIdPropertyNode(setpointState, (OpcName)setpointState.BrowseName, OpcNodeId.Null);
                _setpointNodeIdNode.Value = _setpointNodeId;
            }
        }
        #endregion
    }
}
