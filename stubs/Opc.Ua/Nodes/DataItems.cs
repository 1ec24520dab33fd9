// Stand-in of the OPC UA stack, written from this project's callers (not the stack's source) and
// the data access model of the public OPC UA specification (part 8).
namespace Opc.Ua
{
    #region Data items
    /// <summary>A variable holding data from a device, with its definition and precision.</summary>
    public partial class DataItemState : BaseDataVariableState
    {
        public DataItemState(NodeState parent) : base(parent) { }
        public PropertyState<string> Definition { get => GetChild<PropertyState<string>>(); set => SetChild(value); }
        public PropertyState<double> ValuePrecision { get => GetChild<PropertyState<double>>(); set => SetChild(value); }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => VariableTypeIds.DataItemType;
    }

    public partial class DataItemState<T> : DataItemState
    {
        public DataItemState(NodeState parent) : base(parent)
        {
            SetTypeOf<T>();
        }

        public new T Value { get => VariableTypes.As<T>(base.Value); set => base.Value = value; }
    }

    /// <summary>An analog item: its ranges and engineering units.</summary>
    public partial class BaseAnalogState : DataItemState
    {
        public BaseAnalogState(NodeState parent) : base(parent) { }
        public PropertyState<Range> InstrumentRange { get => GetChild<PropertyState<Range>>(); set => SetChild(value); }
        public PropertyState<Range> EURange { get => GetChild<PropertyState<Range>>(); set => SetChild(value); }
        public PropertyState<EUInformation> EngineeringUnits { get => GetChild<PropertyState<EUInformation>>(); set => SetChild(value); }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => new NodeId(15318u);
    }

    public partial class AnalogItemState : BaseAnalogState
    {
        public AnalogItemState(NodeState parent) : base(parent) { }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => VariableTypeIds.AnalogItemType;

        protected override void Initialize(ISystemContext context)
        {
            // InstrumentRange and EngineeringUnits are created here whenever they are missing, so
            // every AnalogItemState, AnalogUnitRangeState included, gets both of them; in the OPC
            // UA stack only EURange is a mandatory child of AnalogItemType, and optional children
            // such as these stay null until the caller adds them.
            if (InstrumentRange == null) InstrumentRange = new PropertyState<Range>(this);
            if (EURange == null) EURange = new PropertyState<Range>(this);
            if (EngineeringUnits == null) EngineeringUnits = new PropertyState<EUInformation>(this);
            base.Initialize(context);
        }
    }

    public partial class AnalogItemState<T> : AnalogItemState
    {
        public AnalogItemState(NodeState parent) : base(parent)
        {
            SetTypeOf<T>();
        }

        public new T Value { get => VariableTypes.As<T>(base.Value); set => base.Value = value; }
    }

    public partial class AnalogUnitState : BaseAnalogState
    {
        public AnalogUnitState(NodeState parent) : base(parent) { }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => new NodeId(17497u);

        protected override void Initialize(ISystemContext context)
        {
            if (EngineeringUnits == null) EngineeringUnits = new PropertyState<EUInformation>(this);
            base.Initialize(context);
        }
    }

    public partial class AnalogUnitState<T> : AnalogUnitState
    {
        public AnalogUnitState(NodeState parent) : base(parent)
        {
            SetTypeOf<T>();
        }

        public new T Value { get => VariableTypes.As<T>(base.Value); set => base.Value = value; }
    }

    public partial class AnalogUnitRangeState : AnalogItemState
    {
        public AnalogUnitRangeState(NodeState parent) : base(parent) { }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => new NodeId(17570u);

        protected override void Initialize(ISystemContext context)
        {
            if (EngineeringUnits == null) EngineeringUnits = new PropertyState<EUInformation>(this);
            base.Initialize(context);
        }
    }

    public partial class AnalogUnitRangeState<T> : AnalogUnitRangeState
    {
        public AnalogUnitRangeState(NodeState parent) : base(parent)
        {
            SetTypeOf<T>();
        }

        public new T Value { get => VariableTypes.As<T>(base.Value); set => base.Value = value; }
    }
    #endregion

    #region Discrete items
    public partial class DiscreteItemState : DataItemState
    {
        public DiscreteItemState(NodeState parent) : base(parent) { }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => VariableTypeIds.DiscreteItemType;
    }

    public partial class DiscreteItemState<T> : DiscreteItemState
    {
        public DiscreteItemState(NodeState parent) : base(parent)
        {
            SetTypeOf<T>();
        }

        public new T Value { get => VariableTypes.As<T>(base.Value); set => base.Value = value; }
    }

    /// <summary>A discrete item with two states and a name for each.</summary>
    public partial class TwoStateDiscreteState : DiscreteItemState<bool>
    {
        public TwoStateDiscreteState(NodeState parent) : base(parent) { }
        public PropertyState<LocalizedText> TrueState { get => GetChild<PropertyState<LocalizedText>>(); set => SetChild(value); }
        public PropertyState<LocalizedText> FalseState { get => GetChild<PropertyState<LocalizedText>>(); set => SetChild(value); }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => VariableTypeIds.TwoStateDiscreteType;

        protected override void Initialize(ISystemContext context)
        {
            if (TrueState == null) TrueState = new PropertyState<LocalizedText>(this);
            if (FalseState == null) FalseState = new PropertyState<LocalizedText>(this);
            base.Initialize(context);
        }
    }

    /// <summary>A discrete item whose value indexes its EnumStrings.</summary>
    public partial class MultiStateDiscreteState : DiscreteItemState
    {
        public MultiStateDiscreteState(NodeState parent) : base(parent)
        {
            DataType = new NodeId(7u);
            ValueRank = ValueRanks.Scalar;
        }

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => VariableTypeIds.MultiStateDiscreteType;

        protected override void Initialize(ISystemContext context)
        {
            if (EnumStrings == null) EnumStrings = new PropertyState<LocalizedText[]>(this);
            base.Initialize(context);
        }
    }

    public partial class MultiStateDiscreteState<T> : MultiStateDiscreteState
    {
        public MultiStateDiscreteState(NodeState parent) : base(parent)
        {
            SetTypeOf<T>();
        }

        public new T Value { get => VariableTypes.As<T>(base.Value); set => base.Value = value; }
    }

    /// <summary>A discrete item whose value is one of its EnumValues; ValueAsText names it.</summary>
    public partial class MultiStateValueDiscreteState : DiscreteItemState
    {
        public MultiStateValueDiscreteState(NodeState parent) : base(parent) { }
        public PropertyState<EnumValueType[]> EnumValues { get => GetChild<PropertyState<EnumValueType[]>>(); set => SetChild(value); }
        public PropertyState<LocalizedText> ValueAsText { get => GetChild<PropertyState<LocalizedText>>(); set => SetChild(value); }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => VariableTypeIds.MultiStateValueDiscreteType;

        protected override void Initialize(ISystemContext context)
        {
            if (EnumValues == null) EnumValues = new PropertyState<EnumValueType[]>(this);
            if (ValueAsText == null) ValueAsText = new PropertyState<LocalizedText>(this);
            base.Initialize(context);
        }
    }

    public partial class MultiStateValueDiscreteState<T> : MultiStateValueDiscreteState
    {
        public MultiStateValueDiscreteState(NodeState parent) : base(parent)
        {
            SetTypeOf<T>();
        }

        public new T Value { get => VariableTypes.As<T>(base.Value); set => base.Value = value; }
    }
    #endregion
}
