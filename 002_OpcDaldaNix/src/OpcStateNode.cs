using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the state of an UA finite state machine.
    /// </summary>
    [OpcNodeType(ObjectTypes.StateType)]
    public class OpcStateNode
        : OpcObjectNode
    {
        #region Private Fields

        /// <summary>
        /// Created in the id constructor, which every other constructor chains to, so
        /// StateNumberNode is never null.
        /// </summary>
        private readonly OpcPropertyNode<uint> _stateNumber;

        #endregion

        #region Constructors

        /// <inheritdoc cref="OpcObjectNode(IOpcNode, OpcName)"/>
        public OpcStateNode(IOpcNode parent, OpcName name)
            : this(parent, name, id: null)
        { }

        /// <inheritdoc cref="OpcObjectNode(IOpcNode, OpcName, OpcNodeId)"/>
        public OpcStateNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : base(parent, name, id)
        {
            // Child property named "StateNumber"; a state built without a number keeps the
            // property's default value.
            _stateNumber = new OpcPropertyNode<uint>(this, "StateNumber");
        }

        /// <inheritdoc cref="OpcObjectNode(IOpcNode, OpcName)"/>
        /// <param name="number">The state number.</param>
        public OpcStateNode(IOpcNode parent, OpcName name, uint number)
            : this(parent, name, null, number)
        { }

        /// <inheritdoc cref="OpcObjectNode(IOpcNode, OpcName, OpcNodeId)"/>
        /// <param name="number">The state number.</param>
        public OpcStateNode(IOpcNode parent, OpcName name, OpcNodeId id, uint number)
            : this(parent, name, id)
        {
            // Set after the chained constructor has created the property node, which the setter
            // writes through.
            StateNumber = number;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the value of state number.
        /// </summary>
        /// <value>
        /// The value of state number.
        /// </value>
        public uint StateNumber
        {
            get => StateNumberNode.Value;
            set => StateNumberNode.Value = value;
        }

        /// <summary>
        /// Gets the state number as property node.
        /// </summary>
        /// <value>
        /// The state number as property node.
        /// </value>
        public OpcPropertyNode<uint> StateNumberNode => _stateNumber;

        #endregion

        #region Protected Overridden Methods

        /// <inheritdoc/>
        protected override OpcNodeId DefaultTypeDefinitionId => (OpcNodeId)ObjectTypeIds.StateType;

        #endregion
    }
}
