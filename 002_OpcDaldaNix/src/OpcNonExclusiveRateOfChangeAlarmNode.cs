using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an <see cref="OpcNodeClass.Object"/> node with <see cref="OpcNodeClass.Variable"/> component representing
    /// a non-exclusive rate of change alarm <see cref="OpcConditionNode">condition</see>.
    /// </summary>
    [OpcEventType(typeof(OpcNonExclusiveRateOfChangeAlarm))]
    public class OpcNonExclusiveRateOfChangeAlarmNode : OpcNonExclusiveLimitAlarmNode, IStateHolder<NonExclusiveRateOfChangeAlarmState>, IOpcContainer<NonExclusiveRateOfChangeAlarmState>
    {
        /// <summary>
        /// Registers a factory so the node system can create an empty
        /// NonExclusiveRateOfChangeAlarmState on demand; the state is built with no parent, and the
        /// parent is wired later by whoever uses it.
        /// </summary>
        static OpcNonExclusiveRateOfChangeAlarmNode()
        {
            RegisterFactory<NonExclusiveRateOfChangeAlarmState>(
                context => new NonExclusiveRateOfChangeAlarmState(null));
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcNonExclusiveRateOfChangeAlarmNode"/> with the specified
        /// name and alarm limit aspects that are supported.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName"/> of the node that serves as a unique identifier for the node instance.
        /// </param>
        /// <param name="supportedLimits">
        /// The <see cref="OpcLimitAlarmStates"/> representing the alarm aspects to support by the node.
        /// </param>
        public OpcNonExclusiveRateOfChangeAlarmNode(OpcName name, OpcLimitAlarmStates supportedLimits) :
            this(name, null, supportedLimits)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcNonExclusiveRateOfChangeAlarmNode"/> with the specified
        /// name, unique identifier, and alarm limit aspects that are supported.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName"/> of the node that serves as a unique identifier for the node instance.
        /// </param>
        /// <param name="id">
        /// The <see cref="OpcNodeId"/> of the node that represents a unique identifier for the node instance.
        /// </param>
        /// <param name="supportedLimits">
        /// The <see cref="OpcLimitAlarmStates"/> representing the alarm aspects to support by the node.
        /// </param>
        public OpcNonExclusiveRateOfChangeAlarmNode(OpcName name, OpcNodeId id, OpcLimitAlarmStates supportedLimits) :
            this(null, name, id, supportedLimits)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcNonExclusiveRateOfChangeAlarmNode"/> with the specified
        /// container node, name and alarm limit aspects that are supported.
        /// </summary>
        /// <param name="parent">
        /// The <see cref="IOpcNode"/> representing a container node that should contain this node.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName"/> of the node that serves as a unique identifier for the node instance.
        /// </param>
        /// <param name="supportedLimits">
        /// The <see cref="OpcLimitAlarmStates"/> representing the alarm aspects to support by the node.
        /// </param>
        public OpcNonExclusiveRateOfChangeAlarmNode(IOpcNode parent, OpcName name, OpcLimitAlarmStates supportedLimits) :
            this(parent, name, null, supportedLimits)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcNonExclusiveRateOfChangeAlarmNode"/> with the specified
        /// container node, name, unique identifier, and alarm limit aspects that are supported.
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
        /// <param name="supportedLimits">
        /// The <see cref="OpcLimitAlarmStates"/> representing the alarm aspects to support by the node.
        /// </param>
        public OpcNonExclusiveRateOfChangeAlarmNode(IOpcNode parent, OpcName name, OpcNodeId id, OpcLimitAlarmStates supportedLimits) :
            this(new NonExclusiveRateOfChangeAlarmState(NodeStateExtensions.ToNodeState(parent)), parent, name, id)
        {
            // Stored after the chained constructors finish, so the base constructors never see
            // this value. CreateBranchCore later reuses it so that a branch supports the same
            // limits as this node.
            this.supportedLimits = supportedLimits;
        }


        /// <summary>
        /// Builds a node around a fresh state that has no parent; the name and id then come from
        /// that state, which is still blank at this point.
        /// </summary>
        internal OpcNonExclusiveRateOfChangeAlarmNode() : this(new NonExclusiveRateOfChangeAlarmState(null)) { }

        /// <summary>
        /// A null content yields a null name here instead of throwing; checking content is left to
        /// the base constructor.
        /// </summary>
        internal OpcNonExclusiveRateOfChangeAlarmNode(NonExclusiveRateOfChangeAlarmState content) :
            this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null) { }

        internal OpcNonExclusiveRateOfChangeAlarmNode(NonExclusiveRateOfChangeAlarmState content, OpcName name) :
            this(content, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null) { }

        /// <summary>
        /// The parent is taken from the content's own parent state, so a node wrapped around
        /// existing state keeps its place in the tree.
        /// </summary>
        internal OpcNonExclusiveRateOfChangeAlarmNode(NonExclusiveRateOfChangeAlarmState content, OpcName name, OpcNodeId id) :
            this(content, NodeStateExtensions.GetParentNode(content), name, id) { }

        internal OpcNonExclusiveRateOfChangeAlarmNode(NonExclusiveRateOfChangeAlarmState content, IOpcNode parent, OpcName name) :
            this(content, parent, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null) { }

        /// <summary>
        /// Every constructor ends here, so any setup that all instances need belongs in the base
        /// constructor, not in this class.
        /// </summary>
        internal OpcNonExclusiveRateOfChangeAlarmNode(NonExclusiveRateOfChangeAlarmState content, IOpcNode parent, OpcName name, OpcNodeId id) :
            base(content, parent, name, id) { }


        /// <summary>
        /// Reads the state held by the base node, not a field of this class, so it always matches
        /// what GetState returns.
        /// </summary>
        NonExclusiveRateOfChangeAlarmState IOpcContainer<NonExclusiveRateOfChangeAlarmState>.Content =>
            this.GetState<NonExclusiveRateOfChangeAlarmState>();
        

        /// <exclude/>
        protected override OpcNodeId DefaultTypeDefinitionId => OpcEventTypes.NonExclusiveRateOfChangeAlarm;


        /// <exclude/>
        protected override OpcConditionNode CreateBranchCore() =>
            new OpcNonExclusiveRateOfChangeAlarmNode(this.Name, this.Id, this.supportedLimits);
    }
}
