using System;

using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Defines a <see cref="OpcEventTypes.NonExclusiveDeviationAlarm"/> object.
    /// </summary>
    [OpcEventType(typeof(OpcNonExclusiveDeviationAlarm))]
    public class OpcNonExclusiveDeviationAlarmNode : OpcNonExclusiveLimitAlarmNode,
                                                     IStateBacked<NonExclusiveDeviationAlarmState>,
                                                     IOpcContainer<NonExclusiveDeviationAlarmState>
    {
        /// <summary>
        /// Holds the setpoint id even while the node is not applied, and is copied into the state
        /// node when it is created.
        /// </summary>
        private OpcNodeId m_setpointNodeId;
        private OpcNodeIdPropertyNode m_setpointNodeIdNode;

        static OpcNonExclusiveDeviationAlarmNode()
        {
            // Registers a factory so the framework can create a detached state of this type; the
            // state has no parent until it is attached.
            OpcNode.RegisterFactory<NonExclusiveDeviationAlarmState>(context => new NonExclusiveDeviationAlarmState(null));
        }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveDeviationAlarmNode"/> class.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="supportedLimits"></param>
        /// <exception cref="ArgumentException">
        /// <i>name</i> is <c>null</c> or contains <c>null</c> or empty values;
        /// or contains invalid names such as reserved names and names with
        /// invalid characters.
        /// </exception>
        public OpcNonExclusiveDeviationAlarmNode(OpcName name,
                                                 OpcLimitAlarmStates supportedLimits)
            : this(name, null, supportedLimits)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveDeviationAlarmNode"/> class.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The id of the node.</param>
        /// <param name="supportedLimits"></param>
        /// <exception cref="ArgumentException">
        /// <i>name</i> is <c>null</c> or contains <c>null</c> or empty values;
        /// or contains invalid names such as reserved names and names with
        /// invalid characters.
        /// </exception>
        public OpcNonExclusiveDeviationAlarmNode(OpcName name,
                                                 OpcNodeId id,
                                                 OpcLimitAlarmStates supportedLimits)
            : this(null, name, id, supportedLimits)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveDeviationAlarmNode"/> class.
        /// </summary>
        /// <param name="parent">The parent node of this node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="supportedLimits"></param>
        /// <exception cref="ArgumentException">
        /// <i>name</i> is <c>null</c> or contains <c>null</c> or empty values;
        /// or contains invalid names such as reserved names and names with
        /// invalid characters.
        /// </exception>
        public OpcNonExclusiveDeviationAlarmNode(IOpcNode parent,
                                                 OpcName name,
                                                 OpcLimitAlarmStates supportedLimits)
            : this(parent, name, null, supportedLimits)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveDeviationAlarmNode"/> class.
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
        public OpcNonExclusiveDeviationAlarmNode(IOpcNode parent,
                                                 OpcName name,
                                                 OpcNodeId id,
                                                 OpcLimitAlarmStates supportedLimits)
            : this(new NonExclusiveDeviationAlarmState(NodeStateBinder.ToNodeState(parent)),
                   parent,
                   name,
                   id)
        {
            // Stored after the chained constructors run; PreserveAndCreate in the base reads this
            // value to choose which child states to create.
            this.supportedLimits = supportedLimits;
        }

        #endregion Constructors

        #region Internal Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveDeviationAlarmNode"/> class.
        /// </summary>
        internal OpcNonExclusiveDeviationAlarmNode()
            : this(new NonExclusiveDeviationAlarmState(null))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveDeviationAlarmNode"/> class
        /// with the specified state and parent.
        /// </summary>
        /// <param name="state">The state to host.</param>
        internal OpcNonExclusiveDeviationAlarmNode(NonExclusiveDeviationAlarmState state)
            : this(state, state != null ? state.BrowseName.ToOpcName() : null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveDeviationAlarmNode"/> class
        /// with the specified state and parent.
        /// </summary>
        /// <param name="state">The state to host.</param>
        /// <param name="name">The name of the node.</param>
        internal OpcNonExclusiveDeviationAlarmNode(NonExclusiveDeviationAlarmState state, OpcName name)
            : this(state,
                   name,
                   state != null ? state.NodeId.ToOpcNodeId() : null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveDeviationAlarmNode"/> class
        /// with the specified state and parent.
        /// </summary>
        /// <param name="state">The state to host.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The id of the node.</param>
        internal OpcNonExclusiveDeviationAlarmNode(NonExclusiveDeviationAlarmState state, OpcName name, OpcNodeId id)
            : this(state,
                   NodeStateBinder.GetParentNode(state),
                   name,
                   id)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveDeviationAlarmNode"/> class
        /// with the specified state and parent.
        /// </summary>
        /// <param name="state">The state to host.</param>
        /// <param name="parent">The parent node of this node.</param>
        /// <param name="name">The name of the node.</param>
        internal OpcNonExclusiveDeviationAlarmNode(NonExclusiveDeviationAlarmState state, IOpcNode parent, OpcName name)
            : this(state,
                   parent,
                   name,
                   state != null ? state.NodeId.ToOpcNodeId() : null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveDeviationAlarmNode"/> class
        /// with the specified state and parent.
        /// </summary>
        /// <param name="state">The state to host.</param>
        /// <param name="parent">The parent node of this node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The id of the node.</param>
        internal OpcNonExclusiveDeviationAlarmNode(NonExclusiveDeviationAlarmState state, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(state, parent, name, id)
        { }

        #endregion Internal Constructors

        #region IOpcContainer Members

        /// <summary>
        /// Exposes the stack state object through the shared container interface.
        /// </summary>
        NonExclusiveDeviationAlarmState IOpcContainer<NonExclusiveDeviationAlarmState>.Content => this.GetState<NonExclusiveDeviationAlarmState>();

        #endregion IOpcContainer Members

        #region Public Properties

        /// <summary>
        /// Gets or sets the id of the setpoint node.
        /// </summary>
        /// <value>
        /// The id of the setpoint node.
        /// </value>
        public OpcNodeId SetpointNodeId
        {
            get
            {
                // Once applied, the stack state is the source of truth and the cached field is
                // refreshed from it; before that, only the field is used.
                if (this.IsApplied())
                {
                    NodeId setpointNode = this
                        .GetState<NonExclusiveDeviationAlarmState>()
                        ?.SetpointNode?.Value;

                    // The cache is replaced only when the state holds a different instance, which
                    // avoids building a new wrapper on every read.
                    if (!ReferenceEquals(ContainerUnwrapper.ContentOrDefault(this.m_setpointNodeId), setpointNode))
                    {
                        // A null state value also clears the cached id here.
                        this.m_setpointNodeId = (OpcNodeId)setpointNode;
                    }
                }
                return this.m_setpointNodeId;
            }
            set
            {
                // Writes go to the stack state only once applied; otherwise the value is only
                // cached and is pushed into the state in PreserveAndCreate.
                if (this.IsApplied())
                {
                    var setpointNodeIdNode = this
                        .GetState<NonExclusiveDeviationAlarmState>()?
                        .SetpointNode;

                    if (setpointNodeIdNode != null)
                    {
                        // A null value is written through as a null NodeId.
                        setpointNodeIdNode.Value = ContainerLookup.NullCoalesce<IOpcContainer<NodeId>>(value)?.Content;
                    }
                }
                // The field is always updated, so the cache also follows the value when the state
                // has no SetpointNode.
                this.m_setpointNodeId = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="OpcNodeId"/> object of the setpoint node.
        /// </summary>
        /// <value>
        /// The <see cref="OpcNodeId"/> object of the setpoint node.
        /// </value>
        public OpcNodeIdPropertyNode SetpointNodeIdNode
        {
            get
            {
                // The wrapper is rebuilt whenever the underlying state child has been replaced or
                // removed, so it never points at a stale state.
                var setpointNodeIdNode = this.GetState<NonExclusiveDeviationAlarmState>()?.SetpointNode;
                if (!ReferenceEquals(ContainerUnwrapper.ContentOrDefault(this.m_setpointNodeIdNode), setpointNodeIdNode))
                {
                    this.m_setpointNodeIdNode = setpointNodeIdNode == null
                                              ? null
                                              : new OpcNodeIdPropertyNode(setpointNodeIdNode);
                }
                return this.m_setpointNodeIdNode;
            }
        }

        #endregion

        #region OpcNode Override Members

        /// <inheritdoc/>
        protected override OpcNodeId DefaultTypeDefinitionId => OpcEventTypes.NonExclusiveDeviationAlarm;

        #endregion OpcNode Override Members

        #region OpcConditionNode Override Members

        /// <inheritdoc/>
        /// <returns>
        /// A <see cref="OpcNonExclusiveDeviationAlarmNode"/> instance.
        /// </returns>
        /// <exception cref="ObjectDisposedException">The <see cref="OpcNode"/> is in an invalid state.</exception>
        /// <remarks>
        /// When overridden in a derived class, creates a new branch from the
        /// current node.
        /// </remarks>
        protected override OpcConditionNode CreateBranchCore()
        {
            // A branch gets the same name, id and supported limits, but none of the current state
            // values.
            return new OpcNonExclusiveDeviationAlarmNode(this.Name, this.Id, this.supportedLimits);
        }

        #endregion OpcConditionNode Override Members

        #region OpcLimitAlarmNode Override Members

        /// <inheritdoc/>
        /// <exception cref="ObjectDisposedException">The <see cref="OpcNode"/> is in an invalid state.</exception>
        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            // The child name must match the browse name the stack uses for this property, or the
            // lookup falls through to the base class.
            if (name == (OpcName)"SetpointNode")
            {
                return this.SetpointNodeIdNode;
            }
            return base.FindChildNode(context, name);
        }
        
        /// <inheritdoc/>
        private protected override void PreserveAndCreate(OpcContext context)
        {
            // The base runs first, so the state and its standard children exist before the
            // setpoint child is wrapped.
            base.PreserveAndCreate(context);

            var state = this.GetState<NonExclusiveDeviationAlarmState>();
            var setpointNodeIdNode = state.SetpointNode;

            if (setpointNodeIdNode != null)
            {
                // The child is wrapped with a null id; its identity comes from the browse name
                // under this node.
                this.m_setpointNodeIdNode = new OpcNodeIdPropertyNode(setpointNodeIdNode, (OpcName)setpointNodeIdNode.BrowseName, OpcNodeId.Null);
                // Pushes a setpoint set before creation into the newly created state node.
                this.m_setpointNodeIdNode.Value = this.m_setpointNodeId;
            }
        }

        #endregion OpcLimitAlarmNode Override Members
    }
}
