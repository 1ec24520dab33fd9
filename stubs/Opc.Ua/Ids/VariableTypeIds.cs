// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification (NodeIds of namespace 0).
namespace Opc.Ua
{
    /// <summary>The ids of the standard VariableType nodes.</summary>
    public static partial class VariableTypeIds
    {
        public static readonly NodeId BaseVariableType = new NodeId(62u);
        public static readonly NodeId BaseDataVariableType = new NodeId(63u);
        public static readonly NodeId PropertyType = new NodeId(68u);
        public static readonly NodeId DataTypeDescriptionType = new NodeId(69u);
        public static readonly NodeId DataTypeDictionaryType = new NodeId(72u);
        public static readonly NodeId ServerVendorCapabilityType = new NodeId(2137u);
        public static readonly NodeId ServerStatusType = new NodeId(2138u);
        public static readonly NodeId ServerDiagnosticsSummaryType = new NodeId(2150u);
        public static readonly NodeId SamplingIntervalDiagnosticsArrayType = new NodeId(2164u);
        public static readonly NodeId SamplingIntervalDiagnosticsType = new NodeId(2165u);
        public static readonly NodeId SubscriptionDiagnosticsArrayType = new NodeId(2171u);
        public static readonly NodeId SubscriptionDiagnosticsType = new NodeId(2172u);
        public static readonly NodeId SessionDiagnosticsArrayType = new NodeId(2196u);
        public static readonly NodeId SessionDiagnosticsVariableType = new NodeId(2197u);
        public static readonly NodeId SessionSecurityDiagnosticsArrayType = new NodeId(2243u);
        public static readonly NodeId SessionSecurityDiagnosticsType = new NodeId(2244u);
        public static readonly NodeId DataItemType = new NodeId(2365u);
        public static readonly NodeId AnalogItemType = new NodeId(2368u);
        public static readonly NodeId DiscreteItemType = new NodeId(2372u);
        public static readonly NodeId TwoStateDiscreteType = new NodeId(2373u);
        public static readonly NodeId MultiStateDiscreteType = new NodeId(2376u);
        public static readonly NodeId ProgramDiagnosticType = new NodeId(2380u);
        public static readonly NodeId StateVariableType = new NodeId(2755u);
        public static readonly NodeId FiniteStateVariableType = new NodeId(2760u);
        public static readonly NodeId TransitionVariableType = new NodeId(2762u);
        public static readonly NodeId FiniteTransitionVariableType = new NodeId(2767u);
        public static readonly NodeId BuildInfoType = new NodeId(3051u);
        public static readonly NodeId TwoStateVariableType = new NodeId(8995u);
        public static readonly NodeId ConditionVariableType = new NodeId(9002u);
        public static readonly NodeId MultiStateValueDiscreteType = new NodeId(11238u);
        public static readonly NodeId OptionSetType = new NodeId(11487u);
        public static readonly NodeId ArrayItemType = new NodeId(12021u);
        public static readonly NodeId YArrayItemType = new NodeId(12029u);
        public static readonly NodeId XYArrayItemType = new NodeId(12038u);
        public static readonly NodeId ImageItemType = new NodeId(12047u);
        public static readonly NodeId CubeItemType = new NodeId(12057u);
        public static readonly NodeId NDimensionArrayItemType = new NodeId(12068u);
    }
}
