/*
 * Exposes a LimitAlarmState with four limits (HighHigh, High, Low, LowLow). Each limit is kept in
 * a local double and, once the node is applied, mirrored to or from the state's property. The
 * static constructor registers a factory whose initializer creates all four limit properties when
 * none exist. The supportedLimits mask is intersected with the properties actually present to give
 * SupportedLimits. PreserveAndCreate, after the base create step, wraps each supported property
 * that exists and pushes the cached limit into it, so limits set before applying carry over.
 */
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an alarm condition node instance.
    /// </summary>
    [OpcEventType(typeof(OpcLimitAlarm))]
    public class OpcLimitAlarmNode :
        OpcAlarmConditionNode,
        IStateBacked<LimitAlarmState>,
        IOpcContainer<LimitAlarmState>
    {
        /// <summary>
        /// The initializer adds properties only when all four are missing. A state that already has
        /// any limit property is left unchanged.
        /// </summary>
        static OpcLimitAlarmNode()
        {
            OpcNode.RegisterFactoryWithInitializer<LimitAlarmState>(
                context => new LimitAlarmState(null),
                (context, state) =>
                {
                    LimitAlarmState alarmState = (LimitAlarmState)state;
                    if (alarmState.LowLowLimit == null &&
                        alarmState.LowLimit == null &&
                        alarmState.HighLimit == null &&
                        alarmState.HighHighLimit == null)
                    {
                        alarmState.LowLowLimit = new PropertyState<double>(alarmState);
                        alarmState.LowLimit = new PropertyState<double>(alarmState);
                        alarmState.HighLimit = new PropertyState<double>(alarmState);
                        alarmState.HighHighLimit = new PropertyState<double>(alarmState);
                    }
                });
        }

        /// <summary>
        /// Limit values kept while the node is not applied. They are pushed into the property
        /// wrappers by PreserveAndCreate.
        /// </summary>
        private double highHighLimit;
        private OpcPropertyNode<double> highHighLimitNode;
        private double highLimit;
        private OpcPropertyNode<double> highLimitNode;
        private double lowLimit;
        private OpcPropertyNode<double> lowLimitNode;
        private double lowLowLimit;
        private OpcPropertyNode<double> lowLowLimitNode;
        /// <summary>
        /// Mask of the limits this node is meant to offer. The public constructors set it,
        /// InitializeDefaults resets it to All, and SupportedLimits, CreateBranchCore and
        /// PreserveAndCreate read it.
        /// </summary>
        private protected OpcLimitAlarmStates supportedLimits;

        public OpcLimitAlarmNode(OpcName name,
                                 OpcLimitAlarmStates supportedLimits)
            : this(name, null, supportedLimits)
        {
        }

        public OpcLimitAlarmNode(OpcName name,
                                 OpcNodeId id,
                                 OpcLimitAlarmStates supportedLimits)
            : this(null, name, id, supportedLimits)
        {
        }

        public OpcLimitAlarmNode(IOpcNode parent,
                                 OpcName name,
                                 OpcLimitAlarmStates supportedLimits)
            : this(parent, name, null, supportedLimits)
        {
        }

        /// <summary>
        /// Creates a fresh LimitAlarmState under the parent's node state. The mask is assigned
        /// after the chained constructors return, so it replaces any value set while they ran.
        /// </summary>
        public OpcLimitAlarmNode(IOpcNode parent,
                                 OpcName name,
                                 OpcNodeId id,
                                 OpcLimitAlarmStates supportedLimits)
            : this(new LimitAlarmState(parent.ToNodeState()), parent, name, id)
        {
            this.supportedLimits = supportedLimits;
        }

        /// <summary>
        /// The internal overloads wrap an existing or empty state and never assign supportedLimits
        /// themselves.
        /// </summary>
        internal OpcLimitAlarmNode()
            : this(new LimitAlarmState(null))
        {
        }

        internal OpcLimitAlarmNode(LimitAlarmState content)
            : this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null)
        {
        }

        internal OpcLimitAlarmNode(LimitAlarmState content, OpcName name)
            : this(content, name, content != null ? content.NodeId.ToOpcNodeId() : null)
        {
        }

        internal OpcLimitAlarmNode(LimitAlarmState content, OpcName name, OpcNodeId id)
            : this(content, content.GetParentNode(), name, id)
        {
        }

        internal OpcLimitAlarmNode(LimitAlarmState content, IOpcNode parent, OpcName name)
            : this(content, parent, name, content != null ? content.NodeId.ToOpcNodeId() : null)
        {
        }

        internal OpcLimitAlarmNode(LimitAlarmState content, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, parent, name, id)
        {
        }

        LimitAlarmState IOpcContainer<LimitAlarmState>.Content => this.GetState<LimitAlarmState>();

        public double HighHighLimit
        {
            // While applied, the cache takes the state's value when the property exists, holds a
            // value and differs. Otherwise the cached value is returned. Example: a cache of 90
            // and a state value of 95 returns 95 and stores it.
            get
            {
                if (IsApplied())
                {
                    var value = GetState<LimitAlarmState>()?.HighHighLimit?.Value;
                    if (highHighLimit != value && value.HasValue)
                    {
                        highHighLimit = value.Value;
                    }
                }
                return highHighLimit;
            }
            // Writes into the state's property only when applied and the property exists. The
            // cache is always updated, so the value survives until the node is applied.
            set
            {
                if (IsApplied())
                {
                    var node = GetState<LimitAlarmState>()?.HighHighLimit;
                    if (node != null)
                    {
                        node.Value = value;
                    }
                }
                highHighLimit = value;
            }
        }

        public OpcPropertyNode<double> HighHighLimitNode
        {
            // The wrapper is rebuilt only when the state's property object is no longer the
            // wrapped one. It becomes null when the property is absent.
            get
            {
                PropertyState<double> node = GetState<LimitAlarmState>()?.HighHighLimit;
                if (this.highHighLimitNode.ContentOrDefault() != node)
                {
                    if (node != null)
                    {
                        this.highHighLimitNode = new OpcPropertyNode<double>(node);
                    }
                    else
                    {
                        this.highHighLimitNode = null;
                    }
                }
                return this.highHighLimitNode;
            }
        }

        /// <summary>
        /// Same cache-and-mirror pattern as HighHighLimit, for the High property.
        /// </summary>
        public double HighLimit
        {
            get
            {
                if (IsApplied())
                {
                    var value = GetState<LimitAlarmState>()?.HighLimit?.Value;
                    if (highLimit != value && value.HasValue)
                    {
                        highLimit = value.Value;
                    }
                }
                return highLimit;
            }
            set
            {
                if (IsApplied())
                {
                    var node = GetState<LimitAlarmState>()?.HighLimit;
                    if (node != null)
                    {
                        node.Value = value;
                    }
                }
                highLimit = value;
            }
        }

        public OpcPropertyNode<double> HighLimitNode
        {
            get
            {
                PropertyState<double> node = GetState<LimitAlarmState>()?.HighLimit;
                if (this.highLimitNode.ContentOrDefault() != node)
                {
                    if (node != null)
                    {
                        this.highLimitNode = new OpcPropertyNode<double>(node);
                    }
                    else
                    {
                        this.highLimitNode = null;
                    }
                }
                return this.highLimitNode;
            }
        }

        /// <summary>
        /// Same cache-and-mirror pattern, for the Low property.
        /// </summary>
        public double LowLimit
        {
            get
            {
                if (IsApplied())
                {
                    var value = GetState<LimitAlarmState>()?.LowLimit?.Value;
                    if (lowLimit != value && value.HasValue)
                    {
                        lowLimit = value.Value;
                    }
                }
                return lowLimit;
            }
            set
            {
                if (IsApplied())
                {
                    var node = GetState<LimitAlarmState>()?.LowLimit;
                    if (node != null)
                    {
                        node.Value = value;
                    }
                }
                lowLimit = value;
            }
        }

        public OpcPropertyNode<double> LowLimitNode
        {
            get
            {
                PropertyState<double> node = GetState<LimitAlarmState>()?.LowLimit;
                if (this.lowLimitNode.ContentOrDefault() != node)
                {
                    if (node != null)
                    {
                        this.lowLimitNode = new OpcPropertyNode<double>(node);
                    }
                    else
                    {
                        this.lowLimitNode = null;
                    }
                }
                return this.lowLimitNode;
            }
        }

        /// <summary>
        /// Same cache-and-mirror pattern, for the LowLow property.
        /// </summary>
        public double LowLowLimit
        {
            get
            {
                if (IsApplied())
                {
                    var value = GetState<LimitAlarmState>()?.LowLowLimit?.Value;
                    if (lowLowLimit != value && value.HasValue)
                    {
                        lowLowLimit = value.Value;
                    }
                }
                return lowLowLimit;
            }
            set
            {
                if (IsApplied())
                {
                    var node = GetState<LimitAlarmState>()?.LowLowLimit;
                    if (node != null)
                    {
                        node.Value = value;
                    }
                }
                lowLowLimit = value;
            }
        }

        public OpcPropertyNode<double> LowLowLimitNode
        {
            get
            {
                PropertyState<double> node = GetState<LimitAlarmState>()?.LowLowLimit;
                if (this.lowLowLimitNode.ContentOrDefault() != node)
                {
                    if (node != null)
                    {
                        this.lowLowLimitNode = new OpcPropertyNode<double>(node);
                    }
                    else
                    {
                        this.lowLowLimitNode = null;
                    }
                }
                return this.lowLowLimitNode;
            }
        }

        /// <summary>
        /// Starts from Inactive, adds a flag for each limit property present on the state, then
        /// keeps only the flags also in the mask. Example: a state with Low and High properties and
        /// a mask of High|HighHigh yields High from the properties.
        /// </summary>
        public OpcLimitAlarmStates SupportedLimits
        {
            get
            {
                LimitAlarmState state = this.GetState<LimitAlarmState>();

                OpcLimitAlarmStates supportedLimits = OpcLimitAlarmStates.Inactive;

                if (state.LowLowLimit != null) supportedLimits |= OpcLimitAlarmStates.LowLow;
                if (state.LowLimit != null) supportedLimits |= OpcLimitAlarmStates.Low;
                if (state.HighLimit != null) supportedLimits |= OpcLimitAlarmStates.High;
                if (state.HighHighLimit != null) supportedLimits |= OpcLimitAlarmStates.HighHigh;

                return supportedLimits & this.supportedLimits;
            }
        }

        protected override OpcNodeId DefaultTypeDefinitionId => OpcEventTypes.LimitAlarm;

        /// <summary>
        /// The branch gets this node's name, id and mask, but the limit values are not passed to
        /// it.
        /// </summary>
        protected override OpcConditionNode CreateBranchCore()
        {
            return new OpcLimitAlarmNode(this.Name, this.Id, this.supportedLimits);
        }

        /// <summary>
        /// Runs after the base defaults and widens the mask to every limit.
        /// </summary>
        protected override void InitializeDefaults()
        {
            base.InitializeDefaults();

            this.supportedLimits = OpcLimitAlarmStates.All;
        }

        /// <summary>
        /// Maps the OpcLimitAlarm property names to the matching wrappers so name lookups reach the
        /// limit properties. Any other name goes to the base lookup.
        /// </summary>
        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            if (name == nameof(OpcLimitAlarm.HighHighLimit)) return this.HighHighLimitNode;
            if (name == nameof(OpcLimitAlarm.HighLimit)) return this.HighLimitNode;
            if (name == nameof(OpcLimitAlarm.LowLimit)) return this.LowLimitNode;
            if (name == nameof(OpcLimitAlarm.LowLowLimit)) return this.LowLowLimitNode;

            return base.FindChildNode(context, name);
        }

        /// <summary>
        /// Runs the base create step first, so the state's limit properties exist before they are
        /// wrapped.
        /// </summary>
        private protected override void PreserveAndCreate(OpcContext context)
        {
            base.PreserveAndCreate(context);

            LimitAlarmState state = this.GetState<LimitAlarmState>();

            if ((this.supportedLimits & OpcLimitAlarmStates.HighHigh) == OpcLimitAlarmStates.HighHigh)
            {
                PropertyState<double> node = state.HighHighLimit;
                if (node != null)
                {
                    // Wraps the property under its own browse name with a null id, then copies the
                    // cached limit into it. The same happens for each supported limit below.
                    this.highHighLimitNode = new OpcPropertyNode<double>(node, (OpcName)node.BrowseName, OpcNodeId.Null);
                    this.highHighLimitNode.Value = this.highHighLimit;
                }
            }
            if ((this.supportedLimits & OpcLimitAlarmStates.High) == OpcLimitAlarmStates.High)
            {
                PropertyState<double> node = state.HighLimit;
                if (node != null)
                {
                    this.highLimitNode = new OpcPropertyNode<double>(node, (OpcName)node.BrowseName, OpcNodeId.Null);
                    this.highLimitNode.Value = this.highLimit;
                }
            }
            if ((this.supportedLimits & OpcLimitAlarmStates.Low) == OpcLimitAlarmStates.Low)
            {
                PropertyState<double> node = state.LowLimit;
                if (node != null)
                {
                    this.lowLimitNode = new OpcPropertyNode<double>(node, (OpcName)node.BrowseName, OpcNodeId.Null);
                    this.lowLimitNode.Value = this.lowLimit;
                }
            }
            if ((this.supportedLimits & OpcLimitAlarmStates.LowLow) == OpcLimitAlarmStates.LowLow)
            {
                PropertyState<double> node = state.LowLowLimit;
                if (node != null)
                {
                    this.lowLowLimitNode = new OpcPropertyNode<double>(node, (OpcName)node.BrowseName, OpcNodeId.Null);
                    this.lowLowLimitNode.Value = this.lowLowLimit;
                }
            }
        }
    }
}
