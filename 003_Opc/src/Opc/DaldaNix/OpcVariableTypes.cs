/*
 * Exposes the OPC UA stack's VariableTypeIds constants as OpcNodeId fields and maps each
 * OpcVariableType member to one of them. Each field is set once when the class is first used, with
 * the stack's NodeId converted to an OpcNodeId at that point. GetNodeId then only picks one of
 * those fields, so it builds no new identifiers and needs no set-up call. To support a new
 * variable type, add both a field here and a case in GetNodeId, or the lookup for that member
 * throws ArgumentException.
 */
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>OPC UA variable types.</summary>
    public static class OpcVariableTypes
    {
        /// <summary>AnalogItemType</summary>
        public static readonly OpcNodeId AnalogItemId = VariableTypeIds.AnalogItemType;
        /// <summary>ArrayItemType</summary>
        public static readonly OpcNodeId ArrayItemId = VariableTypeIds.ArrayItemType;
        /// <summary>BaseDataVariableType</summary>
        public static readonly OpcNodeId BaseDataVariableId = VariableTypeIds.BaseDataVariableType;
        /// <summary>BaseVariableType</summary>
        public static readonly OpcNodeId BaseVariableId = VariableTypeIds.BaseVariableType;
        /// <summary>BuildInfoType</summary>
        public static readonly OpcNodeId BuildInfoId = VariableTypeIds.BuildInfoType;
        /// <summary>ConditionVariableType</summary>
        public static readonly OpcNodeId ConditionVariableId = VariableTypeIds.ConditionVariableType;
        /// <summary>CubeItemType</summary>
        public static readonly OpcNodeId CubeItemId = VariableTypeIds.CubeItemType;
        /// <summary>DataItemType</summary>
        public static readonly OpcNodeId DataItemTypeId = VariableTypeIds.DataItemType;
        /// <summary>DataTypeDescriptionType</summary>
        public static readonly OpcNodeId DataTypeDescriptionId = VariableTypeIds.DataTypeDescriptionType;
        /// <summary>DataTypeDictionaryType</summary>
        public static readonly OpcNodeId DataTypeDictionaryId = VariableTypeIds.DataTypeDictionaryType;
        /// <summary>DiscreteItemType</summary>
        public static readonly OpcNodeId DiscreteItemId = VariableTypeIds.DiscreteItemType;
        /// <summary>FiniteStateVariableType</summary>
        public static readonly OpcNodeId FiniteStateVariableId = VariableTypeIds.FiniteStateVariableType;
        /// <summary>FiniteTransitionVariableType</summary>
        public static readonly OpcNodeId FiniteTransitionVariableId = VariableTypeIds.FiniteTransitionVariableType;
        /// <summary>ImageItemType</summary>
        public static readonly OpcNodeId ImageItemId = VariableTypeIds.ImageItemType;
        /// <summary>MultiStateDiscreteType</summary>
        public static readonly OpcNodeId MultiStateDiscreteId = VariableTypeIds.MultiStateDiscreteType;
        /// <summary>MultiStateValueDiscreteType</summary>
        public static readonly OpcNodeId MultiStateValueDiscreteId = VariableTypeIds.MultiStateValueDiscreteType;
        /// <summary>NDimensionArrayItemType</summary>
        public static readonly OpcNodeId NDimensionArrayItemId = VariableTypeIds.NDimensionArrayItemType;
        /// <summary>OptionSetType</summary>
        public static readonly OpcNodeId OptionSetId = VariableTypeIds.OptionSetType;
        /// <summary>ProgramDiagnosticType</summary>
        public static readonly OpcNodeId ProgramDiagnosticId = VariableTypeIds.ProgramDiagnosticType;
        /// <summary>PropertyType</summary>
        public static readonly OpcNodeId PropertyId = VariableTypeIds.PropertyType;
        /// <summary>SamplingIntervalDiagnosticsArrayType</summary>
        public static readonly OpcNodeId SamplingIntervalDiagnosticsArrayId = VariableTypeIds.SamplingIntervalDiagnosticsArrayType;
        /// <summary>SamplingIntervalDiagnosticsType</summary>
        public static readonly OpcNodeId SamplingIntervalDiagnosticsId = VariableTypeIds.SamplingIntervalDiagnosticsType;
        /// <summary>ServerDiagnosticsSummaryType</summary>
        public static readonly OpcNodeId ServerDiagnosticsSummaryId = VariableTypeIds.ServerDiagnosticsSummaryType;
        /// <summary>ServerStatusType</summary>
        public static readonly OpcNodeId ServerStatusId = VariableTypeIds.ServerStatusType;
        /// <summary>ServerVendorCapabilityType</summary>
        public static readonly OpcNodeId ServerVendorCapabilityId = VariableTypeIds.ServerVendorCapabilityType;
        /// <summary>SessionDiagnosticsArrayType</summary>
        public static readonly OpcNodeId SessionDiagnosticsArrayId = VariableTypeIds.SessionDiagnosticsArrayType;
        /// <summary>SessionDiagnosticsVariableType</summary>
        public static readonly OpcNodeId SessionDiagnosticsVariableId = VariableTypeIds.SessionDiagnosticsVariableType;
        /// <summary>SessionSecurityDiagnosticsArrayType</summary>
        public static readonly OpcNodeId SessionSecurityDiagnosticsArrayId = VariableTypeIds.SessionSecurityDiagnosticsArrayType;
        /// <summary>SessionSecurityDiagnosticsType</summary>
        public static readonly OpcNodeId SessionSecurityDiagnosticsId = VariableTypeIds.SessionSecurityDiagnosticsType;
        /// <summary>StateVariableType</summary>
        public static readonly OpcNodeId StateVariableId = VariableTypeIds.StateVariableType;
        /// <summary>SubscriptionDiagnosticsArrayType</summary>
        public static readonly OpcNodeId SubscriptionDiagnosticsArrayId = VariableTypeIds.SubscriptionDiagnosticsArrayType;
        /// <summary>SubscriptionDiagnosticsType</summary>
        public static readonly OpcNodeId SubscriptionDiagnosticsId = VariableTypeIds.SubscriptionDiagnosticsType;
        /// <summary>TransitionVariableType</summary>
        public static readonly OpcNodeId TransitionVariableId = VariableTypeIds.TransitionVariableType;
        /// <summary>TwoStateDiscreteType</summary>
        public static readonly OpcNodeId TwoStateDiscreteId = VariableTypeIds.TwoStateDiscreteType;
        /// <summary>TwoStateVariableType</summary>
        public static readonly OpcNodeId TwoStateVariableId = VariableTypeIds.TwoStateVariableType;
        /// <summary>XYArrayItemType</summary>
        public static readonly OpcNodeId XYArrayItemId = VariableTypeIds.XYArrayItemType;
        /// <summary>YArrayItemType</summary>
        public static readonly OpcNodeId YArrayItemId = VariableTypeIds.YArrayItemType;
        /// <summary>Converts a <see cref="T:Opc.DaldaNix.OpcVariableType" /> to a <see cref="T:Opc.DaldaNix.OpcNodeId" />.</summary>
        /// <param name="type">The type.</param>
        /// <returns>The <see cref="T:Opc.DaldaNix.OpcNodeId" />.</returns>
        /// <exception cref="T:System.ArgumentException">Unknown variable type.</exception>
        public static OpcNodeId GetNodeId(OpcVariableType type)
        {
            OpcVariableType opcVariableType = type;
            // Every case returns one of the static readonly fields above. Two calls with the same
            // member therefore get back the same OpcNodeId reference, not equal copies.
            switch (opcVariableType)
            {
                // The enum member and the field share a base name: the member drops the Type
                // suffix of the stack constant, and the field adds Id. For example, AnalogItem
                // returns AnalogItemId, which holds VariableTypeIds.AnalogItemType.
                case OpcVariableType.AnalogItem:
                    return AnalogItemId;
                case OpcVariableType.ArrayItem:
                    return ArrayItemId;
                case OpcVariableType.BaseDataVariable:
                    return BaseDataVariableId;
                case OpcVariableType.BaseVariable:
                    return BaseVariableId;
                case OpcVariableType.BuildInfo:
                    return BuildInfoId;
                case OpcVariableType.ConditionVariable:
                    return ConditionVariableId;
                case OpcVariableType.CubeItem:
                    return CubeItemId;
                // This is the one field whose name keeps the Type suffix, DataItemTypeId rather
                // than DataItemId. Search for that exact name when renaming or adding cases.
                case OpcVariableType.DataItem:
                    return DataItemTypeId;
                case OpcVariableType.DataTypeDescription:
                    return DataTypeDescriptionId;
                case OpcVariableType.DataTypeDictionary:
                    return DataTypeDictionaryId;
                case OpcVariableType.DiscreteItem:
                    return DiscreteItemId;
                case OpcVariableType.FiniteStateVariable:
                    return FiniteStateVariableId;
                case OpcVariableType.FiniteTransitionVariable:
                    return FiniteTransitionVariableId;
                case OpcVariableType.ImageItem:
                    return ImageItemId;
                case OpcVariableType.MultiStateDiscrete:
                    return MultiStateDiscreteId;
                case OpcVariableType.MultiStateValueDiscrete:
                    return MultiStateValueDiscreteId;
                case OpcVariableType.NDimensionArrayItem:
                    return NDimensionArrayItemId;
                case OpcVariableType.OptionSet:
                    return OptionSetId;
                case OpcVariableType.ProgramDiagnostic:
                    return ProgramDiagnosticId;
                // Property returns PropertyId, which holds VariableTypeIds.PropertyType. This is
                // the id for a property-style variable type, as opposed to BaseDataVariable above.
                case OpcVariableType.Property:
                    return PropertyId;
                // The cases are not in the same order as the field declarations: here the plain
                // diagnostics type comes before its Array variant. The order of switch cases has
                // no effect on the result, so only the member-to-field pairing matters.
                case OpcVariableType.SamplingIntervalDiagnostics:
                    return SamplingIntervalDiagnosticsId;
                case OpcVariableType.SamplingIntervalDiagnosticsArray:
                    return SamplingIntervalDiagnosticsArrayId;
                case OpcVariableType.ServerDiagnosticsSummary:
                    return ServerDiagnosticsSummaryId;
                case OpcVariableType.ServerStatus:
                    return ServerStatusId;
                case OpcVariableType.ServerVendorCapability:
                    return ServerVendorCapabilityId;
                case OpcVariableType.SessionDiagnosticsArray:
                    return SessionDiagnosticsArrayId;
                case OpcVariableType.SessionDiagnosticsVariable:
                    return SessionDiagnosticsVariableId;
                // The Array and non-Array SessionSecurityDiagnostics members map to two separate
                // fields and stack constants. Swapping these two cases would still compile but
                // would return the wrong type id.
                case OpcVariableType.SessionSecurityDiagnostics:
                    return SessionSecurityDiagnosticsId;
                case OpcVariableType.SessionSecurityDiagnosticsArray:
                    return SessionSecurityDiagnosticsArrayId;
                case OpcVariableType.StateVariable:
                    return StateVariableId;
                case OpcVariableType.SubscriptionDiagnostics:
                    return SubscriptionDiagnosticsId;
                case OpcVariableType.SubscriptionDiagnosticsArray:
                    return SubscriptionDiagnosticsArrayId;
                case OpcVariableType.TransitionVariable:
                    return TransitionVariableId;
                case OpcVariableType.TwoStateDiscrete:
                    return TwoStateDiscreteId;
                case OpcVariableType.TwoStateVariable:
                    return TwoStateVariableId;
                case OpcVariableType.XYArrayItem:
                    return XYArrayItemId;
                case OpcVariableType.YArrayItem:
                    return YArrayItemId;
                // Any enum value without a case ends up here. That includes an integer cast to
                // OpcVariableType that matches no declared member, because C# enums can hold any
                // value of their underlying type.
                default:
                    // The exception is thrown without a message or parameter name, so callers only
                    // learn that the value was not recognized.
                    throw new System.ArgumentException();
            }
        }
    }
}
