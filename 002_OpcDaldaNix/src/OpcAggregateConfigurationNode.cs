/*
 * Represents an AggregateConfiguration object node over an AggregateConfigurationState and keeps
 * four settings both in private fields and in the state's child properties. Before the node is
 * applied, reads and writes touch only the fields. Once it is applied, setters write to the state
 * as well, and getters refresh the field from the state. PreserveAndCreate wraps the state's child
 * properties in property nodes and seeds them from the fields, so values set early carry over. The
 * *Node properties and FindChildNode expose those wrappers by browse name.
 */
using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    public class OpcAggregateConfigurationNode
        : OpcObjectNode,
          IStateBacked<AggregateConfigurationState>,
          IOpcContainer<AggregateConfigurationState>   
    {
        /// <summary>
        /// Each setting has a cached field and a wrapper node field; the wrapper is built over the
        /// state's child property and rebuilt when that property changes.
        /// </summary>
        private byte m_percentDataBad;
        private OpcPropertyNode<byte> m_percentDataBadNode;
        private byte m_percentDataGood;
        private OpcPropertyNode<byte> m_percentDataGoodNode;
        private bool m_useUncertainAsBad;
        private OpcPropertyNode<bool> m_useUncertainAsBadNode;
        private bool m_useSlopedExtrapolation;
        private OpcPropertyNode<bool> m_useSlopedExtrapolationNode;

        static OpcAggregateConfigurationNode()
        {
            // Registers how to create an empty AggregateConfigurationState with no parent when a
            // node of this state type is needed.
            OpcNode.RegisterFactory<AggregateConfigurationState>(context => new AggregateConfigurationState(null));
        }

        /// <summary>
        /// Parameterless overloads use the name "Aggregates" with SetFlagOne applied.
        /// </summary>
        public OpcAggregateConfigurationNode()
            : this(new OpcName("Aggregates").SetFlagOne())
        { }

        public OpcAggregateConfigurationNode(OpcName name)
           : this(name, null)
        { }

        public OpcAggregateConfigurationNode(OpcName name, OpcNodeId id)
            : this((IOpcNode) null, name, id)
        { }

        public OpcAggregateConfigurationNode(IOpcNode parent)
            : this(parent, new OpcName("Aggregates").SetFlagOne())
        { }

        public OpcAggregateConfigurationNode(IOpcNode parent, OpcName name)
           : this(parent, name, null)
        { }

        /// <summary>
        /// Public constructors build a new state, bound to the parent's node state when a parent is
        /// given, and chain to the internal state-based constructors.
        /// </summary>
        public OpcAggregateConfigurationNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(new AggregateConfigurationState(NodeStateBinder.ToNodeState(parent)), parent, name, id)
        { }

        /// <summary>
        /// Internal overloads fill the missing name, id or parent from the existing state; a null
        /// state leaves name and id null.
        /// </summary>
        internal OpcAggregateConfigurationNode(AggregateConfigurationState state)
            : this(state, state != null ? BrowseNameConverter.ToOpcName(state.BrowseName) : null)
        { }

        internal OpcAggregateConfigurationNode(AggregateConfigurationState state, OpcName name)
            : this(state, name, state != null ? NodeIdConverter.ToOpcNodeId(state.NodeId) : null)
        { }

        internal OpcAggregateConfigurationNode(AggregateConfigurationState state, OpcName name, OpcNodeId id)
            : this(state, NodeStateBinder.GetParentNode(state), name, id)
        { }

        internal OpcAggregateConfigurationNode(AggregateConfigurationState state, IOpcNode parent, OpcName name)
            : this(state, parent, name, state != null ? NodeIdConverter.ToOpcNodeId(state.NodeId) : null)
        { }

        internal OpcAggregateConfigurationNode(AggregateConfigurationState state, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(state, parent, name, id)
        { }

        AggregateConfigurationState
        IOpcContainer<AggregateConfigurationState>.Content {
            get { return this.GetState<AggregateConfigurationState>(); }
        }

        /// <summary>
        /// After applying, the getter copies the state's value into the field when the state has
        /// the property and the value differs. For example, a field of 0 and a state value of 80
        /// make the getter return 80. A missing state property leaves the field unchanged.
        /// </summary>
        public byte PercentDataBad {
            get {
                if (this.IsApplied()) {
                    byte? value = this.GetState<AggregateConfigurationState>()?.PercentDataBad?.Value;
                    if (m_percentDataBad != value && value.HasValue == true) {
                        m_percentDataBad = value.Value;
                    }
                }
                return m_percentDataBad;
            }
            // The field is written in every case, so PreserveAndCreate can later push the value
            // into the state even when this is set before the node is applied.
            set {
                if (this.IsApplied()) {
                    var percentDataBad = this.GetState<AggregateConfigurationState>()?.
                                              PercentDataBad;
                    if (percentDataBad != null) {
                        percentDataBad.Value = value;
                    }
                }
                m_percentDataBad = value;
            }
        }

        /// <summary>
        /// The wrapper is rebuilt only when the state's PercentDataBad property is a different
        /// object from the one wrapped. If the state has no such property, the wrapper is null.
        /// </summary>
        public OpcPropertyNode<byte> PercentDataBadNode {
            get {
                var value = this.GetState<AggregateConfigurationState>()?.
                                 PercentDataBad;
                if (ContainerUnwrapper.ContentOrDefault(m_percentDataBadNode) != value) {
                    if (value == null) {
                        m_percentDataBadNode = null;
                    }
                    else {
                        m_percentDataBadNode = new OpcPropertyNode<byte>(value);
                    }
                }
                return m_percentDataBadNode;
            }
        }

        /// <summary>
        /// Follows the same cache-and-refresh rules as PercentDataBad, applied to PercentDataGood.
        /// </summary>
        public byte PercentDataGood {
            get {
                if (this.IsApplied()) {
                    byte? value = this.GetState<AggregateConfigurationState>()?.
                                       PercentDataGood?.Value;
                    if (m_percentDataGood != value && value.HasValue == true) {
                        m_percentDataGood = value.Value;
                    }
                }
                return m_percentDataGood;
            }
            set {
                if (this.IsApplied()) {
                    var percentDataGood = this.GetState<AggregateConfigurationState>()?.
                                               PercentDataGood;
                    if (percentDataGood != null) {
                        percentDataGood.Value = value;
                    }
                }
                m_percentDataGood = value;
            }
        }

        public OpcPropertyNode<byte> PercentDataGoodNode {
            get {
                var value = this.GetState<AggregateConfigurationState>()?.
                                 PercentDataGood;
                if (ContainerUnwrapper.ContentOrDefault(m_percentDataGoodNode) != value) {
                    if (value == null) {
                        m_percentDataGoodNode = null;
                    }
                    else {
                        m_percentDataGoodNode = new OpcPropertyNode<byte>(value);
                    }
                }
                return m_percentDataGoodNode;
            }
        }

        /// <summary>
        /// The backing fields use the m_useUncertainAsBad names, but they hold the
        /// TreatUncertainAsBad setting of the state.
        /// </summary>
        public bool TreatUncertainAsBad {
            get {
                if (this.IsApplied()) {
                    bool? value = this.GetState<AggregateConfigurationState>()?.
                                       TreatUncertainAsBad?.Value;
                    if (m_useUncertainAsBad != value && value.HasValue == true) {
                        m_useUncertainAsBad = value.Value;
                    }
                }
                return m_useUncertainAsBad;
            }
            set {
                if (this.IsApplied()) {
                    var useUncertainAsBad = this.GetState<AggregateConfigurationState>()?.
                                                 TreatUncertainAsBad;
                    if (useUncertainAsBad != null) {
                        useUncertainAsBad.Value = value;
                    }
                }
                m_useUncertainAsBad = value;
            }
        }

        public OpcPropertyNode<bool> TreatUncertainAsBadNode {
            get {
                var value = this.GetState<AggregateConfigurationState>()?.
                                 TreatUncertainAsBad;
                if (ContainerUnwrapper.ContentOrDefault(m_useUncertainAsBadNode) != value) {
                    if (value == null) {
                        m_useUncertainAsBadNode = null;
                    }
                    else {
                        m_useUncertainAsBadNode = new OpcPropertyNode<bool>(value);
                    }
                }
                return m_useUncertainAsBadNode;
            }
        }

        public bool UseSlopedExtrapolation {
            get {
                if (this.IsApplied()) {
                    bool? value = this.GetState<AggregateConfigurationState>()?.
                                       UseSlopedExtrapolation?.Value;
                    if (m_useSlopedExtrapolation != value && value.HasValue == true) {
                        m_useSlopedExtrapolation = value.Value;
                    }
                }
                return m_useSlopedExtrapolation;
            }
            set {
                if (this.IsApplied()) {
                    var useSlopedExtrapolation = this.GetState<AggregateConfigurationState>()?.
                                                      UseSlopedExtrapolation;
                    if (useSlopedExtrapolation != null) {
                        useSlopedExtrapolation.Value = value;
                    }
                }
                m_useSlopedExtrapolation = value;
            }
        }

        /// <summary>
        /// Rebuilds its wrapper on the same identity check as the other *Node properties.
        /// </summary>
        public OpcPropertyNode<bool> UseSlopedExtrapolationNode {
            get {
                var value = this.GetState<AggregateConfigurationState>()?.
                                 UseSlopedExtrapolation;
                if (ContainerUnwrapper.ContentOrDefault(m_useSlopedExtrapolationNode) != value) {
                    if (value == null) {
                        m_useSlopedExtrapolationNode = null;
                    }
                    else {
                        m_useSlopedExtrapolationNode = new OpcPropertyNode<bool>(value);
                    }
                }
                return m_useSlopedExtrapolationNode;
            }
        }

        protected override OpcNodeId DefaultTypeDefinitionId {
            get { return (OpcNodeId) ObjectTypeIds.AggregateConfigurationType; }
        }

        /// <summary>
        /// Copies four settings through the property setters, so they reach the state as well if
        /// the node is already applied; UseServerCapabilitiesDefaults is not copied.
        /// </summary>
        public void ApplyConfiguration(OpcAggregateConfiguration configuration)
        {
            ArgumentValidator.NotNull(configuration, "configuration", false);

            PercentDataBad = configuration.PercentDataBad;
            PercentDataGood = configuration.PercentDataGood;
            TreatUncertainAsBad = configuration.TreatUncertainAsBad;
            UseSlopedExtrapolation = configuration.UseSlopedExtrapolation;
        }

        /// <summary>
        /// Resolves the four setting names to their wrapper nodes before falling back to the base
        /// lookup; a name whose state property is missing returns null here rather than reaching
        /// the base.
        /// </summary>
        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            if (name == "PercentDataBad") return PercentDataBadNode;
            if (name == "PercentDataGood") return PercentDataGoodNode;
            if (name == "TreatUncertainAsBad") return TreatUncertainAsBadNode;
            if (name == "UseSlopedExtrapolation") return UseSlopedExtrapolationNode;

            return base.FindChildNode(context, name);
        }

        /// <summary>
        /// Runs the base step first, then wraps each child property present on the state. Each
        /// wrapper gets the cached field value, so settings assigned before creation are kept.
        /// </summary>
        private protected override void PreserveAndCreate(OpcContext context)
        {
            base.PreserveAndCreate(context);

            var stack = this.GetState<AggregateConfigurationState>();

            var percentDataBadState = stack.PercentDataBad;
            if (percentDataBadState != null) {
                m_percentDataBadNode = new OpcPropertyNode<byte>(percentDataBadState, (OpcName) percentDataBadState.BrowseName, OpcNodeId.Null);
                m_percentDataBadNode.Value = m_percentDataBad;
            }

            var percentDataGoodState = stack.PercentDataGood;
            if (percentDataGoodState != null) {
                m_percentDataGoodNode = new OpcPropertyNode<byte>(percentDataGoodState, (OpcName) percentDataGoodState.BrowseName, OpcNodeId.Null);
                m_percentDataGoodNode.Value = m_percentDataGood;
            }

            var useUncertainAsBadState = stack.TreatUncertainAsBad;
            if (useUncertainAsBadState != null) {
                m_useUncertainAsBadNode = new OpcPropertyNode<bool>(useUncertainAsBadState, (OpcName) useUncertainAsBadState.BrowseName, OpcNodeId.Null);
                m_useUncertainAsBadNode.Value = m_useUncertainAsBad;
            }

            var useSlopedExtrapolationState = stack.UseSlopedExtrapolation;
            if (useSlopedExtrapolationState != null) {
                m_useSlopedExtrapolationNode = new OpcPropertyNode<bool>(useSlopedExtrapolationState, (OpcName) useSlopedExtrapolationState.BrowseName, OpcNodeId.Null);
                m_useSlopedExtrapolationNode.Value = m_useSlopedExtrapolation;
            }
        }
    }
}
