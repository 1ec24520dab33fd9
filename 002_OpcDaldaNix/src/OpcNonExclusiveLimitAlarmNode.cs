using System;

using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Defines a <see cref="OpcEventTypes.NonExclusiveLimitAlarm"/> object.
    /// </summary>
    [OpcEventType(typeof(OpcNonExclusiveLimitAlarm))]
    public class OpcNonExclusiveLimitAlarmNode : OpcLimitAlarmNode,
                                                 IStateBacked<NonExclusiveLimitAlarmState>,
                                                 IOpcContainer<NonExclusiveLimitAlarmState>
    {
        /// <summary>
        /// Each flag is cached next to its wrapper node, so values set before the node is applied
        /// survive until PreserveAndCreate copies them into the state.
        /// </summary>
        private Boolean m_isHighHigh;
        private OpcTwoStateVariableNode m_isHighHighNode;
        private Boolean m_isHigh;
        private OpcTwoStateVariableNode m_isHighNode;
        private Boolean m_isLow;
        private OpcTwoStateVariableNode m_isLowNode;
        private Boolean m_isLowLow;
        private OpcTwoStateVariableNode m_isLowLowNode;

        static OpcNonExclusiveLimitAlarmNode()
        {
            // The initializer adds all four limit states only when none of them exists, so a state
            // that already defines some of them is left as it is.
            OpcNode.RegisterFactoryWithInitializer<NonExclusiveLimitAlarmState>(
                context => new NonExclusiveLimitAlarmState(null),
                (context, state) =>
                {
                    var limitState = (NonExclusiveLimitAlarmState)state;

                    if (limitState.LowLowState == null && 
                        limitState.LowState == null && 
                        limitState.HighState == null && 
                        limitState.HighHighState == null)
                    {
                        // Each limit state is created with the alarm state as its parent.
                        limitState.LowLowState = new TwoStateVariableState(limitState);
                        limitState.LowState = new TwoStateVariableState(limitState);
                        limitState.HighState = new TwoStateVariableState(limitState);
                        limitState.HighHighState = new TwoStateVariableState(limitState);
                    }
                });
        }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveLimitAlarmNode"/> class.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="supportedLimits"></param>
        /// <exception cref="ArgumentException">
        /// <i>name</i> is <c>null</c> or contains <c>null</c> or empty values;
        /// or contains invalid names such as reserved names and names with
        /// invalid characters.
        /// </exception>
        public OpcNonExclusiveLimitAlarmNode(OpcName name,
                                             OpcLimitAlarmStates supportedLimits)
            : this(name, null, supportedLimits)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveLimitAlarmNode"/> class.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The id of the node.</param>
        /// <param name="supportedLimits"></param>
        /// <exception cref="ArgumentException">
        /// <i>name</i> is <c>null</c> or contains <c>null</c> or empty values;
        /// or contains invalid names such as reserved names and names with
        /// invalid characters.
        /// </exception>
        public OpcNonExclusiveLimitAlarmNode(OpcName name,
                                             OpcNodeId id,
                                             OpcLimitAlarmStates supportedLimits)
            : this(null, name, id, supportedLimits)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveLimitAlarmNode"/> class.
        /// </summary>
        /// <param name="parent">The parent node of this node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="supportedLimits"></param>
        /// <exception cref="ArgumentException">
        /// <i>name</i> is <c>null</c> or contains <c>null</c> or empty values;
        /// or contains invalid names such as reserved names and names with
        /// invalid characters.
        /// </exception>
        public OpcNonExclusiveLimitAlarmNode(IOpcNode parent,
                                             OpcName name,
                                             OpcLimitAlarmStates supportedLimits)
            : this(parent, name, null, supportedLimits)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveLimitAlarmNode"/> class.
        /// </summary>
        /// <param name="parent">The parent node of this node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The id of the node.</param>
        /// <param name="supportedLimits"></param>
        /// <exception cref="ArgumentException">
        /// <i>name</i> is <c>null</c> or contains <c>null</c> or empty values;
        /// or contains invalid names such as reserved names and names with
        /// invalid characters.
        /// </exception>
        public OpcNonExclusiveLimitAlarmNode(IOpcNode parent,
                                             OpcName name,
                                             OpcNodeId id,
                                             OpcLimitAlarmStates supportedLimits)
            : this(new NonExclusiveLimitAlarmState(NodeStateBinder.ToNodeState(parent)), 
                   parent,
                   name,
                   id)
        {
            // Stored after the chained constructors run; PreserveAndCreate reads this value to
            // choose which child states to create.
            this.supportedLimits = supportedLimits;
        }

        #endregion Constructors

        #region Internal Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveLimitAlarmNode"/> class.
        /// </summary>
        internal OpcNonExclusiveLimitAlarmNode()
            : this(new NonExclusiveLimitAlarmState(null))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveLimitAlarmNode"/> class
        /// with the specified state and parent.
        /// </summary>
        /// <param name="state">The state to host.</param>
        internal OpcNonExclusiveLimitAlarmNode(NonExclusiveLimitAlarmState state)
            : this(state, state != null ? state.BrowseName.ToOpcName() : null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveLimitAlarmNode"/> class
        /// with the specified state and parent.
        /// </summary>
        /// <param name="state">The state to host.</param>
        /// <param name="name">The name of the node.</param>
        internal OpcNonExclusiveLimitAlarmNode(NonExclusiveLimitAlarmState state, OpcName name)
            : this(state,
                   name,
                   state != null ? state.NodeId.ToOpcNodeId() : null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveLimitAlarmNode"/> class
        /// with the specified state and parent.
        /// </summary>
        /// <param name="state">The state to host.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The id of the node.</param>
        internal OpcNonExclusiveLimitAlarmNode(NonExclusiveLimitAlarmState state, OpcName name, OpcNodeId id)
            : this(state,
                   NodeStateBinder.GetParentNode(state),
                   name,
                   id)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveLimitAlarmNode"/> class
        /// with the specified state and parent.
        /// </summary>
        /// <param name="state">The state to host.</param>
        /// <param name="parent">The parent node of this node.</param>
        /// <param name="name">The name of the node.</param>
        internal OpcNonExclusiveLimitAlarmNode(NonExclusiveLimitAlarmState state, IOpcNode parent, OpcName name)
            : this(state,
                   parent,
                   name,
                   state != null ? state.NodeId.ToOpcNodeId() : null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveLimitAlarmNode"/> class
        /// with the specified state and parent.
        /// </summary>
        /// <param name="state">The state to host.</param>
        /// <param name="parent">The parent node of this node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The id of the node.</param>
        internal OpcNonExclusiveLimitAlarmNode(NonExclusiveLimitAlarmState state, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(state, parent, name, id)
        { }

        #endregion Internal Constructors

        #region IOpcContainer Members

        /// <summary>
        /// Exposes the stack state object through the shared container interface.
        /// </summary>
        NonExclusiveLimitAlarmState IOpcContainer<NonExclusiveLimitAlarmState>.Content => this.GetState<NonExclusiveLimitAlarmState>();

        #endregion IOpcContainer Members

        #region Public Properties

        /// <summary>
        /// Gets or sets a Boolean value indicating whether the state of the high high
        /// limit alarm is high.
        /// </summary>
        /// <value>
        /// A Boolean value indicating whether the state of the high high
        /// limit alarm is high.
        /// </value>
        public Boolean IsHighHigh
        {
            get
            {
                // Once applied, the value is read from the state's Id; before that, only the
                // cached field is used.
                if (this.IsApplied())
                {
                    Boolean? value = this
                        .GetState<NonExclusiveLimitAlarmState>()
                        ?.HighHighState?.Id?.Value;

                    // A missing state or a null Id keeps the last cached value instead of
                    // resetting it to false.
                    if (this.m_isHighHigh != value && value.HasValue)
                    {
                        this.m_isHighHigh = value.Value;
                    }
                }
                return this.m_isHighHigh;
            }
            set
            {
                if (this.IsApplied())
                {
                    var state = this.GetState<NonExclusiveLimitAlarmState>()?.HighHighState;
                    // A limit that was never created has no state, so the write only updates the
                    // cache.
                    if (state != null && state.Id != null)
                    {
                        state.Id.Value = value;
                    }
                }
                // The cache is always updated, so the value is copied into the state if it is
                // created later.
                this.m_isHighHigh = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="OpcTwoStateVariableNode"/> object of the high high limit alarm.
        /// </summary>
        /// <value>
        /// The <see cref="OpcTwoStateVariableNode"/> object of the high high limit alarm.
        /// </value>
        public OpcTwoStateVariableNode IsHighHighNode
        {
            get
            {
                var state = this.GetState<NonExclusiveLimitAlarmState>()?.HighHighState;
                // The wrapper is rebuilt only when the underlying state instance changes, and
                // becomes null when that state is absent.
                if (!ReferenceEquals(ContainerUnwrapper.ContentOrDefault(this.m_isHighHighNode), state))
                {
                    this.m_isHighHighNode = state == null
                                          ? null
                                          : new OpcTwoStateVariableNode(state);
                }
                return this.m_isHighHighNode;
            }
        }

        /// <summary>
        /// Gets or sets a Boolean value indicating whether the state of the high
        /// limit alarm is high.
        /// </summary>
        /// <value>
        /// A Boolean value indicating whether the state of the high
        /// limit alarm is high.
        /// </value>
        public Boolean IsHigh
        {
            get
            {
                // Same rule as IsHighHigh: the state is read only once applied.
                if (this.IsApplied())
                {
                    Boolean? value = this
                        .GetState<NonExclusiveLimitAlarmState>()
                        ?.HighState?.Id?.Value;

                    // A missing state or a null Id keeps the cached value.
                    if (this.m_isHigh != value && value.HasValue)
                    {
                        this.m_isHigh = value.Value;
                    }
                }
                return this.m_isHigh;
            }
            set
            {
                if (this.IsApplied())
                {
                    var state = this.GetState<NonExclusiveLimitAlarmState>()?.HighState;
                    // Without a created High state, only the cache is updated.
                    if (state != null && state.Id != null)
                    {
                        state.Id.Value = value;
                    }
                }
                this.m_isHigh = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="OpcTwoStateVariableNode"/> object of the high limit alarm.
        /// </summary>
        /// <value>
        /// The <see cref="OpcTwoStateVariableNode"/> object of the high limit alarm.
        /// </value>
        public OpcTwoStateVariableNode IsHighNode
        {
            get
            {
                var state = this.GetState<NonExclusiveLimitAlarmState>()?.HighState;
                // The wrapper is rebuilt only when the underlying state instance changes.
                if (!ReferenceEquals(ContainerUnwrapper.ContentOrDefault(this.m_isHighNode), state))
                {
                    this.m_isHighNode = state == null
                                      ? null
                                      : new OpcTwoStateVariableNode(state);
                }
                return this.m_isHighNode;
            }
        }

        /// <summary>
        /// Gets or sets a Boolean value indicating whether the state of the low low
        /// limit alarm is low.
        /// </summary>
        /// <value>
        /// A Boolean value indicating whether the state of the low low
        /// limit alarm is low.
        /// </value>
        public Boolean IsLowLow
        {
            get
            {
                // Same rule as IsHighHigh: the state is read only once applied.
                if (this.IsApplied())
                {
                    Boolean? value = this
                        .GetState<NonExclusiveLimitAlarmState>()
                        ?.LowLowState?.Id?.Value;

                    // A missing state or a null Id keeps the cached value.
                    if (this.m_isLowLow != value && value.HasValue)
                    {
                        this.m_isLowLow = value.Value;
                    }
                }
                return this.m_isLowLow;
            }
            set
            {
                if (this.IsApplied())
                {
                    var state = this.GetState<NonExclusiveLimitAlarmState>()?.LowLowState;
                    // Without a created LowLow state, only the cache is updated.
                    if (state != null && state.Id != null)
                    {
                        state.Id.Value = value;
                    }
                }
                this.m_isLowLow = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="OpcTwoStateVariableNode"/> object of the low low limit alarm.
        /// </summary>
        /// <value>
        /// The <see cref="OpcTwoStateVariableNode"/> object of the low low limit alarm.
        /// </value>
        public OpcTwoStateVariableNode IsLowLowNode
        {
            get
            {
                var state = this.GetState<NonExclusiveLimitAlarmState>()?.LowLowState;
                // The wrapper is rebuilt only when the underlying state instance changes.
                if (!ReferenceEquals(ContainerUnwrapper.ContentOrDefault(this.m_isLowLowNode), state))
                {
                    this.m_isLowLowNode = state == null
                                        ? null
                                        : new OpcTwoStateVariableNode(state);
                }
                return this.m_isLowLowNode;
            }
        }

        /// <summary>
        /// Gets or sets a Boolean value indicating whether the state of the low
        /// limit alarm is low.
        /// </summary>
        /// <value>
        /// A Boolean value indicating whether the state of the low
        /// limit alarm is low.
        /// </value>
        public Boolean IsLow
        {
            get
            {
                // Same rule as IsHighHigh: the state is read only once applied.
                if (this.IsApplied())
                {
                    Boolean? value = this
                        .GetState<NonExclusiveLimitAlarmState>()
                        ?.LowState?.Id?.Value;

                    // A missing state or a null Id keeps the cached value.
                    if (this.m_isLow != value && value.HasValue)
                    {
                        this.m_isLow = value.Value;
                    }
                }
                return this.m_isLow;
            }
            set
            {
                if (this.IsApplied())
                {
                    var state = this.GetState<NonExclusiveLimitAlarmState>()?.LowState;
                    // Without a created Low state, only the cache is updated.
                    if (state != null && state.Id != null)
                    {
                        state.Id.Value = value;
                    }
                }
                this.m_isLow = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="OpcTwoStateVariableNode"/> object of the low limit alarm.
        /// </summary>
        /// <value>
        /// The <see cref="OpcTwoStateVariableNode"/> object of the low limit alarm.
        /// </value>
        public OpcTwoStateVariableNode IsLowNode
        {
            get
            {
                var state = this.GetState<NonExclusiveLimitAlarmState>()?.LowState;
                // The wrapper is rebuilt only when the underlying state instance changes.
                if (!ReferenceEquals(ContainerUnwrapper.ContentOrDefault(this.m_isLowNode), state))
                {
                    this.m_isLowNode = state == null
                                     ? null
                                     : new OpcTwoStateVariableNode(state);
                }
                return this.m_isLowNode;
            }
        }

        #endregion

        #region OpcNode Override Members

        /// <inheritdoc/>
        protected override OpcNodeId DefaultTypeDefinitionId => OpcEventTypes.NonExclusiveLimitAlarm;

        #endregion OpcNode Override Members

        #region OpcConditionNode Override Members

        /// <inheritdoc/>
        /// <returns>
        /// A <see cref="OpcNonExclusiveLimitAlarmNode"/> instance.
        /// </returns>
        /// <exception cref="ObjectDisposedException">The <see cref="OpcNode"/> is in an invalid state.</exception>
        /// <remarks>
        /// When overridden in a derived class, creates a new branch from the
        /// current node.
        /// </remarks>
        protected override OpcConditionNode CreateBranchCore()
        {
            // A branch gets the same name, id and supported limits, but none of the current flag
            // values.
            return new OpcNonExclusiveLimitAlarmNode(this.Name, this.Id, this.supportedLimits);
        }

        #endregion OpcConditionNode Override Members

        #region OpcLimitAlarmNode Override Members

        /// <inheritdoc/>
        /// <exception cref="ObjectDisposedException">The <see cref="OpcNode"/> is in an invalid state.</exception>
        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            // The names must match the stack browse names of the child states; any other name
            // falls through to the base class.
            if (name == (OpcName)"HighHighState") { return this.IsHighHighNode; }
            if (name == (OpcName)"HighState") { return this.IsHighNode; }
            if (name == (OpcName)"LowLowState") { return this.IsLowLowNode; }
            if (name == (OpcName)"LowState") { return this.IsLowNode; }
            return base.FindChildNode(context, name);
        }

        /// <inheritdoc/>
        private protected override void PreserveAndCreate(OpcContext context)
        {
            // The base runs first, so the state children exist before they are wrapped.
            base.PreserveAndCreate(context);

            var state = this.GetState<NonExclusiveLimitAlarmState>();

            // The limit must be set in the supportedLimits flags; for example, with High and Low
            // set, only those two wrappers are built and seeded here.
            if ((this.supportedLimits & OpcLimitAlarmStates.HighHigh) == OpcLimitAlarmStates.HighHigh)
            {
                TwoStateVariableState highHighState = state.HighHighState;
                if (highHighState != null)
                {
                    // The child is wrapped with a null id; its identity comes from the browse name
                    // under this alarm.
                    this.m_isHighHighNode = new OpcTwoStateVariableNode(highHighState, (OpcName)highHighState.BrowseName, OpcNodeId.Null);
                    // Copies a value set before creation into the new state.
                    this.m_isHighHighNode.VariableId = this.m_isHighHigh;
                }
            }

            if ((this.supportedLimits & OpcLimitAlarmStates.High) == OpcLimitAlarmStates.High)
            {
                TwoStateVariableState highState = state.HighState;
                if (highState != null)
                {
                    this.m_isHighNode = new OpcTwoStateVariableNode(highState, (OpcName)highState.BrowseName, OpcNodeId.Null);
                    this.m_isHighNode.VariableId = this.m_isHigh;
                }
            }

            if ((this.supportedLimits & OpcLimitAlarmStates.Low) == OpcLimitAlarmStates.Low)
            {
                TwoStateVariableState lowState = state.LowState;
                if (lowState != null)
                {
                    this.m_isLowNode = new OpcTwoStateVariableNode(lowState, (OpcName)lowState.BrowseName, OpcNodeId.Null);
                    this.m_isLowNode.VariableId = this.m_isLow;
                }
            }

            if ((this.supportedLimits & OpcLimitAlarmStates.LowLow) == OpcLimitAlarmStates.LowLow)
            {
                TwoStateVariableState lowLowState = state.LowLowState;
                if (lowLowState != null)
                {
                    this.m_isLowLowNode = new OpcTwoStateVariableNode(lowLowState, (OpcName)lowLowState.BrowseName, OpcNodeId.Null);
                    this.m_isLowLowNode.VariableId = this.m_isLowLow;
                }
            }
        }

        #endregion OpcLimitAlarmNode Override Members
    }
}
