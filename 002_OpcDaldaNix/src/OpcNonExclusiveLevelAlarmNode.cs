using System;

using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Defines a <see cref="OpcEventTypes.NonExclusiveLevelAlarm"/> object.
    /// </summary>
    [OpcEventType(typeof(OpcNonExclusiveLevelAlarm))]
    public class OpcNonExclusiveLevelAlarmNode : OpcNonExclusiveLimitAlarmNode,
                                                 IStateBacked<NonExclusiveLevelAlarmState>,
                                                 IOpcContainer<NonExclusiveLevelAlarmState>
    {
        static OpcNonExclusiveLevelAlarmNode()
        {
            // Registers a factory so the framework can create a detached state of this type;
            // unlike the limit alarm base, it registers no initializer.
            OpcNode.RegisterFactory<NonExclusiveLevelAlarmState>(context => new NonExclusiveLevelAlarmState(null));
        }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveLevelAlarmNode"/> class.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="supportedLimits"></param>
        /// <exception cref="ArgumentException">
        /// <i>name</i> is <c>null</c> or contains <c>null</c> or empty values;
        /// or contains invalid names such as reserved names and names with
        /// invalid characters.
        /// </exception>
        public OpcNonExclusiveLevelAlarmNode(OpcName name,
                                             OpcLimitAlarmStates supportedLimits)
            : this(name, null, supportedLimits)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveLevelAlarmNode"/> class.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The id of the node.</param>
        /// <param name="supportedLimits"></param>
        /// <exception cref="ArgumentException">
        /// <i>name</i> is <c>null</c> or contains <c>null</c> or empty values;
        /// or contains invalid names such as reserved names and names with
        /// invalid characters.
        /// </exception>
        public OpcNonExclusiveLevelAlarmNode(OpcName name,
                                             OpcNodeId id,
                                             OpcLimitAlarmStates supportedLimits)
            : this(null, name, id, supportedLimits)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveLevelAlarmNode"/> class.
        /// </summary>
        /// <param name="parent">The parent node of this node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="supportedLimits"></param>
        /// <exception cref="ArgumentException">
        /// <i>name</i> is <c>null</c> or contains <c>null</c> or empty values;
        /// or contains invalid names such as reserved names and names with
        /// invalid characters.
        /// </exception>
        public OpcNonExclusiveLevelAlarmNode(IOpcNode parent,
                                             OpcName name,
                                             OpcLimitAlarmStates supportedLimits)
            : this(parent, name, null, supportedLimits)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveLevelAlarmNode"/> class.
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
        public OpcNonExclusiveLevelAlarmNode(IOpcNode parent,
                                             OpcName name,
                                             OpcNodeId id,
                                             OpcLimitAlarmStates supportedLimits)
            : this(new NonExclusiveLevelAlarmState(NodeStateBinder.ToNodeState(parent)), 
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
        /// Initializes a new instance of the <see cref="OpcNonExclusiveLevelAlarmNode"/> class.
        /// </summary>
        internal OpcNonExclusiveLevelAlarmNode()
            : this(new NonExclusiveLevelAlarmState(null))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveLevelAlarmNode"/> class
        /// with the specified state and parent.
        /// </summary>
        /// <param name="state">The state to host.</param>
        internal OpcNonExclusiveLevelAlarmNode(NonExclusiveLevelAlarmState state)
            : this(state, state != null ? state.BrowseName.ToOpcName() : null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveLevelAlarmNode"/> class
        /// with the specified state and parent.
        /// </summary>
        /// <param name="state">The state to host.</param>
        /// <param name="name">The name of the node.</param>
        internal OpcNonExclusiveLevelAlarmNode(NonExclusiveLevelAlarmState state, OpcName name)
            : this(state,
                   name,
                   state != null ? state.NodeId.ToOpcNodeId() : null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveLevelAlarmNode"/> class
        /// with the specified state and parent.
        /// </summary>
        /// <param name="state">The state to host.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The id of the node.</param>
        internal OpcNonExclusiveLevelAlarmNode(NonExclusiveLevelAlarmState state, OpcName name, OpcNodeId id)
            : this(state,
                   NodeStateBinder.GetParentNode(state),
                   name,
                   id)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveLevelAlarmNode"/> class
        /// with the specified state and parent.
        /// </summary>
        /// <param name="state">The state to host.</param>
        /// <param name="parent">The parent node of this node.</param>
        /// <param name="name">The name of the node.</param>
        internal OpcNonExclusiveLevelAlarmNode(NonExclusiveLevelAlarmState state, IOpcNode parent, OpcName name)
            : this(state,
                   parent,
                   name,
                   state != null ? state.NodeId.ToOpcNodeId() : null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNonExclusiveLevelAlarmNode"/> class
        /// with the specified state and parent.
        /// </summary>
        /// <param name="state">The state to host.</param>
        /// <param name="parent">The parent node of this node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The id of the node.</param>
        internal OpcNonExclusiveLevelAlarmNode(NonExclusiveLevelAlarmState state, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(state, parent, name, id)
        { }

        #endregion Internal Constructors

        #region IOpcContainer Members

        /// <summary>
        /// Exposes the stack state object through the shared container interface.
        /// </summary>
        NonExclusiveLevelAlarmState IOpcContainer<NonExclusiveLevelAlarmState>.Content => this.GetState<NonExclusiveLevelAlarmState>();

        #endregion IOpcContainer Members

        #region OpcNode Override Members

        /// <inheritdoc/>
        protected override OpcNodeId DefaultTypeDefinitionId => OpcEventTypes.NonExclusiveLevelAlarm;

        #endregion OpcNode Override Members

        #region OpcConditionNode Override Members

        /// <inheritdoc/>
        /// <returns>
        /// A <see cref="OpcNonExclusiveLevelAlarmNode"/> instance.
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
            return new OpcNonExclusiveLevelAlarmNode(this.Name, this.Id, this.supportedLimits);
        }

        #endregion OpcConditionNode Override Members
    }
}
