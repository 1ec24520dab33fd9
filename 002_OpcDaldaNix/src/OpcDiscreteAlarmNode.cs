using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Represents the server-side node of the OPC Data Access
    ///     <c>DISCRETE_ALARM</c> event type model.
    /// </summary>
    [OpcEventType(typeof(OpcDiscreteAlarm))]
    public class OpcDiscreteAlarmNode : OpcAlarmConditionNode, IStateBacked<DiscreteAlarmState>, IOpcContainer<DiscreteAlarmState>
    {
        #region Constructors

        /// <summary>
        /// The static constructor registers a factory that makes a parentless DiscreteAlarmState,
        /// so nodes of this type can be created from a context without a parent being known.
        /// </summary>
        static OpcDiscreteAlarmNode() => RegisterFactory<DiscreteAlarmState>(context => new DiscreteAlarmState(null));
        
        /// <see cref="OpcDiscreteAlarmNode(IOpcNode, OpcName, OpcNodeId)"/>
        public OpcDiscreteAlarmNode(OpcName name)
            : this(name, null) {
        }

        /// <see cref="OpcDiscreteAlarmNode(IOpcNode, OpcName, OpcNodeId)"/>
        public OpcDiscreteAlarmNode(OpcName name, OpcNodeId id)
            : this(parent: null, name, id) {
        }

        /// <see cref="OpcDiscreteAlarmNode(IOpcNode, OpcName, OpcNodeId)"/>
        public OpcDiscreteAlarmNode(IOpcNode parent, OpcName name)
            : this(parent, name, null) {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcDiscreteAlarmNode"/> class
        ///     using the specified information.
        /// </summary>
        /// <param name="parent">
        ///     The parent node of the node.
        /// </param>
        /// <param name="name">
        ///     The qualified name of the node.
        /// </param>
        /// <param name="id">
        ///     The unique identifier of the node.
        /// </param>
        public OpcDiscreteAlarmNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(new DiscreteAlarmState(parent.ToNodeState()), parent, name, id) {
        }

        /// <summary>
        ///     Initializes a new instance of the 
        ///     <see cref="OpcDiscreteAlarmNode"/> class.
        /// </summary>
        internal OpcDiscreteAlarmNode()
            : this(new DiscreteAlarmState(null)) {
        }

        /// <summary>
        ///     Initializes a new instance of the 
        ///     <see cref="OpcDiscreteAlarmNode"/> class using the
        ///     specified <see cref="DiscreteAlarmState"/> as template.
        /// </summary>
        internal OpcDiscreteAlarmNode(DiscreteAlarmState nodeState)
            : this(nodeState, nodeState?.BrowseName.ToOpcValue()) {
        }

        /// <summary>
        ///     Initializes a new instance of the 
        ///     <see cref="OpcDiscreteAlarmNode"/> class using the
        ///     specified <see cref="DiscreteAlarmState"/> as template.
        /// </summary>
        internal OpcDiscreteAlarmNode(DiscreteAlarmState nodeState, OpcName name)
            : this(nodeState, name, nodeState?.NodeId.ToOpcNodeId()) {
        }

        /// <summary>
        ///     Initializes a new instance of the 
        ///     <see cref="OpcDiscreteAlarmNode"/> class using the
        ///     specified <see cref="DiscreteAlarmState"/> as template.
        /// </summary>
        internal OpcDiscreteAlarmNode(DiscreteAlarmState nodeState, OpcName name, OpcNodeId id)
            : this(nodeState, nodeState.GetParentNode(), name, id) {
        }

        /// <summary>
        ///     Initializes a new instance of the 
        ///     <see cref="OpcDiscreteAlarmNode"/> class using the
        ///     specified <see cref="OpcNode"/>s and <see cref="DiscreteAlarmState"/> 
        ///     as templates.
        /// </summary>
        internal OpcDiscreteAlarmNode(DiscreteAlarmState nodeState, IOpcNode parent, OpcName name)
            : this(nodeState, parent, name, nodeState?.NodeId.ToOpcNodeId()) {
        }

        /// <summary>
        ///     Initializes a new instance of the 
        ///     <see cref="OpcDiscreteAlarmNode"/> class using the
        ///     specified <see cref="OpcNode"/>s and <see cref="DiscreteAlarmState"/> 
        ///     as templates.
        /// </summary>
        internal OpcDiscreteAlarmNode(DiscreteAlarmState nodeState, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(nodeState, parent, name, id) {
        }

        #endregion

        #region Interface IOpcContainer<DiscreteAlarmState>

        /// <summary>
        /// The container content is the same state object the node is backed by, so changes through
        /// either are shared.
        /// </summary>
        DiscreteAlarmState IOpcContainer<DiscreteAlarmState>.Content => GetState<DiscreteAlarmState>();

        #endregion

        #region Protected Properties

        /// <summary>
        ///     Gets the default type definition identifier representing
        ///     the OPC Data Access type node for the <c>DISCRETE_ALARM</c> 
        ///     event type model.
        /// </summary>
        protected override OpcNodeId DefaultTypeDefinitionId => OpcEventTypes.DiscreteAlarm;

        #endregion

        #region Protected Methods

        /// <summary>
        ///     Creates a new instance of the inherited node classes with the same
        ///     attribute and reference values, but without an assigned parent node.
        /// </summary>
        /// <returns>
        ///     A new and independent instance of the inherited node.
        /// </returns>
        protected override OpcConditionNode CreateBranchCore() => new OpcDiscreteAlarmNode(Name, Id);

        #endregion
    }
}
