using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the transition of an UA finite state machine.
    /// </summary>
    [OpcNodeType(ObjectTypes.TransitionType)]
    public class OpcTransitionNode
        : OpcObjectNode
    {
        #region Private Fields

        /// <summary>
        /// Created in the id constructor, which every other constructor chains to, so
        /// TransitionNumberNode is never null.
        /// </summary>
        private readonly OpcPropertyNode<uint> _transitionNumber;

        #endregion

        #region Constructors

        /// <inheritdoc cref="OpcObjectNode(IOpcNode, OpcName)"/>
        public OpcTransitionNode(IOpcNode parent, OpcName name)
            : this(parent, name, null)
        { }

        /// <inheritdoc cref="OpcObjectNode(IOpcNode, OpcName, OpcNodeId)"/>
        public OpcTransitionNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : base(parent, name, id)
        {
            // Child property named "TransitionNumber"; a transition built without a number keeps
            // the property's default value.
            _transitionNumber = new OpcPropertyNode<uint>(this, "TransitionNumber");
        }

        /// <inheritdoc cref="OpcObjectNode(IOpcNode, OpcName)"/>
        /// <param name="number">The transition number.</param>
        public OpcTransitionNode(IOpcNode parent, OpcName name, uint number)
            : this(parent, name, null, number)
        { }

        /// <inheritdoc cref="OpcObjectNode(IOpcNode, OpcName, OpcNodeId)"/>
        /// <param name="number">The transition number.</param>
        public OpcTransitionNode(IOpcNode parent, OpcName name, OpcNodeId id, uint number)
            : this(parent, name, id)
        {
            // Set only after the chained constructor has created the property node, since the
            // setter writes through it.
            TransitionNumber = number;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the value of transition number.
        /// </summary>
        /// <value>
        /// The value of transition number.
        /// </value>
        public uint TransitionNumber
        {
            get => TransitionNumberNode.Value;
            set => TransitionNumberNode.Value = value;
        }

        /// <summary>
        /// Gets the transition number as property node.
        /// </summary>
        /// <value>
        /// The transition number as property node.
        /// </value>
        public OpcPropertyNode<uint> TransitionNumberNode => _transitionNumber;

        #endregion

        #region Protected Overridden Methods
        /// <inheritdoc/>
        protected override OpcNodeId DefaultTypeDefinitionId => (OpcNodeId)ObjectTypeIds.TransitionType;
        #endregion
    }
}
