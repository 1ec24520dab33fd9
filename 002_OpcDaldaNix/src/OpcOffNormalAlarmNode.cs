using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the an <see cref="OffNormalAlarmState"/> of the server.
    /// </summary>
    [OpcEventType(typeof(OpcOffNormalAlarm))]
    public class OpcOffNormalAlarmNode : OpcDiscreteAlarmNode, IStateBacked<OffNormalAlarmState>, IOpcContainer<OffNormalAlarmState>, IOpcContainer
    {
        /// <summary>
        /// Cached value of NormalStateId, kept so the property still holds a value while the node
        /// is not applied to a state.
        /// </summary>
        private OpcNodeId normalStateId;
        private OpcNodeIdPropertyNode normalStateIdNode;

        /// <summary>
        /// Registers how an empty OffNormalAlarmState is created, so the node can be built without
        /// a parent state.
        /// </summary>
        static OpcOffNormalAlarmNode()
        {
            RegisterFactory<OffNormalAlarmState>(context => new OffNormalAlarmState(null));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcOffNormalAlarmNode"/> class.
        /// </summary>
        /// 
        /// <param name="name">
        /// An object that specifies the <see cref="OpcName"/> of the node.
        /// </param>
        public OpcOffNormalAlarmNode(OpcName name)
            : this(name, null)
        { }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="OpcOffNormalAlarmNode"/> class with the 
        /// specified <see cref="OpcName"/>.
        /// </summary>
        /// 
        /// <param name="name">
        /// An object that specifies the <see cref="OpcName"/> of the node.
        /// </param>
        /// <param name="id">
        /// An object that specifies the <see cref="OpcNodeId"/> of the node.
        /// </param>
        public OpcOffNormalAlarmNode(OpcName name, OpcNodeId id)
            : this((IOpcNode)null, name, id)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcOffNormalAlarmNode"/> class
        /// as a child node of the specified <see cref="IOpcNode"/>.
        /// </summary>
        /// 
        /// <param name="parent">
        /// An object that specifies the parent <see cref="IOpcNode"/> of the node to create.
        /// </param>
        /// <param name="name">
        /// An object that specifies the <see cref="OpcName"/> of the node.
        /// It must be unique in the <paramref name="parent"/> node.
        /// </param>
        public OpcOffNormalAlarmNode(IOpcNode parent, OpcName name)
            : this(parent, name, null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcOffNormalAlarmNode"/> class 
        /// as a child node of the specified <see cref="IOpcNode"/>, 
        /// with the specified <see cref="OpcName"/>.
        /// </summary>
        /// 
        /// <param name="parent">
        /// An object that specifies the parent <see cref="IOpcNode"/> of the node to create.
        /// </param>
        /// <param name="name">
        /// An object that specifies the <see cref="OpcName"/> of the node.
        /// It must be unique in the <paramref name="parent"/> node.
        /// </param>
        /// <param name="id">
        /// An object that specifies the <see cref="OpcNodeId"/> of the node.
        /// It must be unique in the <paramref name="parent"/> node.
        /// </param>
        public OpcOffNormalAlarmNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(new OffNormalAlarmState(NodeStateBinder.ToNodeState(parent)), parent, name, id)
        { }

        internal OpcOffNormalAlarmNode()
            : this(new OffNormalAlarmState(null))
        { }

        /// <summary>
        /// Name and id default from the state's BrowseName and NodeId; a null content yields null
        /// for both.
        /// </summary>
        internal OpcOffNormalAlarmNode(OffNormalAlarmState content)
            : this(content, (content != null) ? content.BrowseName.ToOpcName() : null)
        { }

        internal OpcOffNormalAlarmNode(OffNormalAlarmState content, OpcName name)
            : this(content, name, (content != null) ? content.NodeId.ToOpcNodeId() : null)
        { }

        /// <summary>
        /// The parent is taken from the state itself rather than passed in.
        /// </summary>
        internal OpcOffNormalAlarmNode(OffNormalAlarmState content, OpcName name, OpcNodeId id)
            : this(content, NodeStateBinder.GetParentNode(content), name, id)
        { }

        internal OpcOffNormalAlarmNode(OffNormalAlarmState content, IOpcNode parent, OpcName name)
            : this(content, parent, name, (content != null) ? content.NodeId.ToOpcNodeId() : null)
        { }

        internal OpcOffNormalAlarmNode(OffNormalAlarmState content, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, parent, name, id)
        { }

        OffNormalAlarmState IOpcContainer<OffNormalAlarmState>.Content
            => GetState<OffNormalAlarmState>();

        /// <summary>
        /// Gets or sets the unique identifier of a state which is considered normal.
        /// </summary>
        /// 
        /// <value>
        /// The unique identifier the object's normal state.
        /// </value>
        public OpcNodeId NormalStateId
        {
            get
            {
                // Once applied, the state's NormalState is the source of truth and the cached
                // field is refreshed from it.
                if (IsApplied())
                {
                    var value = GetState<OffNormalAlarmState>()?.NormalState?.Value;
                    // Reference comparison against the wrapped NodeId, so the wrapper is rebuilt
                    // only when the state holds a different instance.
                    if (ContainerUnwrapper.ContentOrDefault(normalStateId) != value)
                    {
                        normalStateId = (OpcNodeId)value;
                    }
                }

                return normalStateId;
            }
            set
            {
                // Writes go to the state's NormalState when applied; the cached field is set in
                // every case so reads before applying see the value.
                if (IsApplied())
                {
                    var propertyState = GetState<OffNormalAlarmState>()?.NormalState;
                    if (propertyState != null)
                    {
                        // A null value clears the state's NormalState value instead of throwing.
                        propertyState.Value = ((IOpcContainer<NodeId>)value)?.Content;
                    }
                }

                normalStateId = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="OpcNodeIdPropertyNode"/> 
        /// that backs the <see cref="NormalStateId"/> of the node.
        /// </summary>
        public OpcNodeIdPropertyNode NormalStateIdNode
        {
            get
            {
                var propertyState = GetState<OffNormalAlarmState>()?.NormalState;
                // Rebuilds the wrapper only when the backing property state instance changed, so
                // callers get the same wrapper between calls.
                if (ContainerUnwrapper.ContentOrDefault(normalStateIdNode) != propertyState)
                {
                    // Null when the state has no NormalState child.
                    normalStateIdNode = (propertyState != null)
                        ? new OpcNodeIdPropertyNode(propertyState)
                        : null;
                }

                return normalStateIdNode;
            }
        }

        /// <inheritdoc/>
        protected override OpcNodeId DefaultTypeDefinitionId
            => OpcEventTypes.OffNormalAlarm;

        /// <inheritdoc/>
        protected override OpcConditionNode CreateBranchCore()
            => new OpcOffNormalAlarmNode(Name, Id);

        /// <inheritdoc/>
        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            // Lookups by this name return the typed wrapper instead of the generic child search.
            if (name == (OpcName)StringTable.Lookup(415215159))
            {
                return NormalStateIdNode;
            }

            return base.FindChildNode(context, name);
        }

        /// <inheritdoc/>
        private protected override void PreserveAndCreate(OpcContext context)
        {
            base.PreserveAndCreate(context);

            // Runs after base creation so the state and its NormalState child exist; the cached
            // value set before creation is copied onto the new child here.
            var propertyState = GetState<OffNormalAlarmState>().NormalState;
            if (propertyState != null)
            {
                // A Null node id is passed to this wrapper.
                normalStateIdNode = new OpcNodeIdPropertyNode(propertyState, (OpcName)propertyState.BrowseName, OpcNodeId.Null);
                normalStateIdNode.Value = normalStateId;
            }
        }
    }
}
