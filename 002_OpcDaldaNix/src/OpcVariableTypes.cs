using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Provides well-known OPC UA variable types that are both defined in
    ///     the OPC UA specification and the standard OPC UA namespace.
    /// </summary>
    public static class OpcVariableTypes
    {
        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.AnalogItem" /> object.
        /// </summary>
        public static readonly OpcNodeId AnalogItemId = (OpcNodeId)VariableTypeIds.AnalogItemType;

        /// <summary>
        ///     Gets the identifier of the AnalogUnit variable type.
        /// </summary>
        public static readonly OpcNodeId AnalogUnitId = (OpcNodeId)VariableTypeIds.AnalogUnitType;

        /// <summary>
        ///     Gets the identifier of the AnalogUnitRange variable type.
        /// </summary>
        public static readonly OpcNodeId AnalogUnitRangeId = (OpcNodeId)VariableTypeIds.AnalogUnitRangeType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.ArrayItem" /> object.
        /// </summary>
        public static readonly OpcNodeId ArrayItemId = (OpcNodeId)VariableTypeIds.ArrayItemType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.BaseDataVariable" /> object.
        /// </summary>
        public static readonly OpcNodeId BaseDataVariableId = (OpcNodeId)VariableTypeIds.BaseDataVariableType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.BaseVariable" /> object.
        /// </summary>
        public static readonly OpcNodeId BaseVariableId = (OpcNodeId)VariableTypeIds.BaseVariableType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.BuildInfo" /> object.
        /// </summary>
        public static readonly OpcNodeId BuildInfoId = (OpcNodeId)VariableTypeIds.BuildInfoType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.ConditionVariable" /> object.
        /// </summary>
        public static readonly OpcNodeId ConditionVariableId = (OpcNodeId)VariableTypeIds.ConditionVariableType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.CubeItem" /> object.
        /// </summary>
        public static readonly OpcNodeId CubeItemId = (OpcNodeId)VariableTypeIds.CubeItemType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.DataItem" /> object.
        /// </summary>
        public static readonly OpcNodeId DataItemTypeId = (OpcNodeId)VariableTypeIds.DataItemType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.DataTypeDescription" /> object.
        /// </summary>
        public static readonly OpcNodeId DataTypeDescriptionId = (OpcNodeId)VariableTypeIds.DataTypeDescriptionType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.DataTypeDictionary" /> object.
        /// </summary>
        public static readonly OpcNodeId DataTypeDictionaryId = (OpcNodeId)VariableTypeIds.DataTypeDictionaryType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.DiscreteItem" /> object.
        /// </summary>
        public static readonly OpcNodeId DiscreteItemId = (OpcNodeId)VariableTypeIds.DiscreteItemType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.FiniteStateVariable" /> object.
        /// </summary>
        public static readonly OpcNodeId FiniteStateVariableId = (OpcNodeId)VariableTypeIds.FiniteStateVariableType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.FiniteTransitionVariable" /> object.
        /// </summary>
        public static readonly OpcNodeId FiniteTransitionVariableId = (OpcNodeId)VariableTypeIds.FiniteTransitionVariableType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.ImageItem" /> object.
        /// </summary>
        public static readonly OpcNodeId ImageItemId = (OpcNodeId)VariableTypeIds.ImageItemType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.MultiStateDiscrete" /> object.
        /// </summary>
        public static readonly OpcNodeId MultiStateDiscreteId = (OpcNodeId)VariableTypeIds.MultiStateDiscreteType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.MultiStateValueDiscrete" /> object.
        /// </summary>
        public static readonly OpcNodeId MultiStateValueDiscreteId = (OpcNodeId)VariableTypeIds.MultiStateValueDiscreteType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.NDimensionArrayItem" /> object.
        /// </summary>
        public static readonly OpcNodeId NDimensionArrayItemId = (OpcNodeId)VariableTypeIds.NDimensionArrayItemType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.OptionSet" /> object.
        /// </summary>
        public static readonly OpcNodeId OptionSetId = (OpcNodeId)VariableTypeIds.OptionSetType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.ProgramDiagnostic" /> object.
        /// </summary>
        public static readonly OpcNodeId ProgramDiagnosticId = (OpcNodeId)VariableTypeIds.ProgramDiagnosticType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.Property" /> object.
        /// </summary>
        public static readonly OpcNodeId PropertyId = (OpcNodeId)VariableTypeIds.PropertyType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.SamplingIntervalDiagnosticsArray" /> object.
        /// </summary>
        public static readonly OpcNodeId SamplingIntervalDiagnosticsArrayId = (OpcNodeId)VariableTypeIds.SamplingIntervalDiagnosticsArrayType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.SamplingIntervalDiagnostics" /> object.
        /// </summary>
        public static readonly OpcNodeId SamplingIntervalDiagnosticsId = (OpcNodeId)VariableTypeIds.SamplingIntervalDiagnosticsType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.ServerDiagnosticsSummary" /> object.
        /// </summary>
        public static readonly OpcNodeId ServerDiagnosticsSummaryId = (OpcNodeId)VariableTypeIds.ServerDiagnosticsSummaryType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.ServerStatus" /> object.
        /// </summary>
        public static readonly OpcNodeId ServerStatusId = (OpcNodeId)VariableTypeIds.ServerStatusType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.ServerVendorCapability" /> object.
        /// </summary>
        public static readonly OpcNodeId ServerVendorCapabilityId = (OpcNodeId)VariableTypeIds.ServerVendorCapabilityType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.SessionDiagnosticsArray" /> object.
        /// </summary>
        public static readonly OpcNodeId SessionDiagnosticsArrayId = (OpcNodeId)VariableTypeIds.SessionDiagnosticsArrayType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.SessionDiagnosticsVariable" /> object.
        /// </summary>
        public static readonly OpcNodeId SessionDiagnosticsVariableId = (OpcNodeId)VariableTypeIds.SessionDiagnosticsVariableType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.SessionSecurityDiagnosticsArray" /> object.
        /// </summary>
        public static readonly OpcNodeId SessionSecurityDiagnosticsArrayId = (OpcNodeId)VariableTypeIds.SessionSecurityDiagnosticsArrayType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.SessionSecurityDiagnostics" /> object.
        /// </summary>
        public static readonly OpcNodeId SessionSecurityDiagnosticsId = (OpcNodeId)VariableTypeIds.SessionSecurityDiagnosticsType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.StateVariable" /> object.
        /// </summary>
        public static readonly OpcNodeId StateVariableId = (OpcNodeId)VariableTypeIds.StateVariableType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.SubscriptionDiagnosticsArray" /> object.
        /// </summary>
        public static readonly OpcNodeId SubscriptionDiagnosticsArrayId = (OpcNodeId)VariableTypeIds.SubscriptionDiagnosticsArrayType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.SubscriptionDiagnostics" /> object.
        /// </summary>
        public static readonly OpcNodeId SubscriptionDiagnosticsId = (OpcNodeId)VariableTypeIds.SubscriptionDiagnosticsType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.TransitionVariable" /> object.
        /// </summary>
        public static readonly OpcNodeId TransitionVariableId = (OpcNodeId)VariableTypeIds.TransitionVariableType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.TwoStateDiscrete" /> object.
        /// </summary>
        public static readonly OpcNodeId TwoStateDiscreteId = (OpcNodeId)VariableTypeIds.TwoStateDiscreteType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.TwoStateVariable" /> object.
        /// </summary>
        public static readonly OpcNodeId TwoStateVariableId = (OpcNodeId)VariableTypeIds.TwoStateVariableType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.XYArrayItem" /> object.
        /// </summary>
        public static readonly OpcNodeId XYArrayItemId = (OpcNodeId)VariableTypeIds.XYArrayItemType;

        /// <summary>
        ///     Gets the identifier of the <see cref="OpcVariableType.YArrayItem" /> object.
        /// </summary>
        public static readonly OpcNodeId YArrayItemId = (OpcNodeId)VariableTypeIds.YArrayItemType;

        /// <summary>
        ///     Gets the node-id for the specified OPC UA variable type.
        /// </summary>
        /// <param name="type">The OPC UA variable type.</param>
        /// <returns>
        ///     The corresponding <see cref="OpcNodeId" />.
        /// </returns>
        public static OpcNodeId GetNodeId(OpcVariableType type)
        {
            // Each enum member maps to one of the static identifiers above; adding a member to
            // OpcVariableType needs a matching branch here.
            if (type == OpcVariableType.AnalogItem)
            {
                return AnalogItemId;
            }
            if (type == OpcVariableType.ArrayItem)
            {
                return ArrayItemId;
            }
            if (type == OpcVariableType.BaseDataVariable)
            {
                return BaseDataVariableId;
            }
            if (type == OpcVariableType.BaseVariable)
            {
                return BaseVariableId;
            }
            if (type == OpcVariableType.BuildInfo)
            {
                return BuildInfoId;
            }
            if (type == OpcVariableType.ConditionVariable)
            {
                return ConditionVariableId;
            }
            if (type == OpcVariableType.CubeItem)
            {
                return CubeItemId;
            }
            // The field for DataItem is named DataItemTypeId, unlike the other fields, which drop
            // the "Type" suffix.
            if (type == OpcVariableType.DataItem)
            {
                return DataItemTypeId;
            }
            if (type == OpcVariableType.DataTypeDescription)
            {
                return DataTypeDescriptionId;
            }
            if (type == OpcVariableType.DataTypeDictionary)
            {
                return DataTypeDictionaryId;
            }
            if (type == OpcVariableType.DiscreteItem)
            {
                return DiscreteItemId;
            }
            if (type == OpcVariableType.FiniteStateVariable)
            {
                return FiniteStateVariableId;
            }
            if (type == OpcVariableType.FiniteTransitionVariable)
            {
                return FiniteTransitionVariableId;
            }
            if (type == OpcVariableType.ImageItem)
            {
                return ImageItemId;
            }
            if (type == OpcVariableType.MultiStateDiscrete)
            {
                return MultiStateDiscreteId;
            }
            if (type == OpcVariableType.MultiStateValueDiscrete)
            {
                return MultiStateValueDiscreteId;
            }
            if (type == OpcVariableType.NDimensionArrayItem)
            {
                return NDimensionArrayItemId;
            }
            if (type == OpcVariableType.OptionSet)
            {
                return OptionSetId;
            }
            if (type == OpcVariableType.ProgramDiagnostic)
            {
                return ProgramDiagnosticId;
            }
            if (type == OpcVariableType.Property)
            {
                return PropertyId;
            }
            // The plain and Array variants are separate members with separate identifiers; order
            // between them does not matter because each test is exact.
            if (type == OpcVariableType.SamplingIntervalDiagnostics)
            {
                return SamplingIntervalDiagnosticsId;
            }
            if (type == OpcVariableType.SamplingIntervalDiagnosticsArray)
            {
                return SamplingIntervalDiagnosticsArrayId;
            }
            if (type == OpcVariableType.ServerDiagnosticsSummary)
            {
                return ServerDiagnosticsSummaryId;
            }
            if (type == OpcVariableType.ServerStatus)
            {
                return ServerStatusId;
            }
            if (type == OpcVariableType.ServerVendorCapability)
            {
                return ServerVendorCapabilityId;
            }
            if (type == OpcVariableType.SessionDiagnosticsArray)
            {
                return SessionDiagnosticsArrayId;
            }
            if (type == OpcVariableType.SessionDiagnosticsVariable)
            {
                return SessionDiagnosticsVariableId;
            }
            if (type == OpcVariableType.SessionSecurityDiagnostics)
            {
                return SessionSecurityDiagnosticsId;
            }
            if (type == OpcVariableType.SessionSecurityDiagnosticsArray)
            {
                return SessionSecurityDiagnosticsArrayId;
            }
            if (type == OpcVariableType.StateVariable)
            {
                return StateVariableId;
            }
            if (type == OpcVariableType.SubscriptionDiagnostics)
            {
                return SubscriptionDiagnosticsId;
            }
            if (type == OpcVariableType.SubscriptionDiagnosticsArray)
            {
                return SubscriptionDiagnosticsArrayId;
            }
            if (type == OpcVariableType.TransitionVariable)
            {
                return TransitionVariableId;
            }
            if (type == OpcVariableType.TwoStateDiscrete)
            {
                return TwoStateDiscreteId;
            }
            if (type == OpcVariableType.TwoStateVariable)
            {
                return TwoStateVariableId;
            }
            if (type == OpcVariableType.XYArrayItem)
            {
                return XYArrayItemId;
            }
            if (type == OpcVariableType.YArrayItem)
            {
                return YArrayItemId;
            }

            // Any value without a branch above, including an undefined enum value, ends here as an
            // ArgumentException.
            throw new ArgumentException();
        }
    }
}
