/*
 * Gives callers ready-made OPC UA node identifiers for standard objects and object types,
 * reachable through static fields, through property paths on nested classes, or through a lookup
 * from the OpcObjectType enumeration. Folder fields hold identifiers taken straight from
 * ObjectIds. The other fields hold single instances of nested classes, most of which are
 * themselves OpcNodeId values and expose the identifiers of their child nodes as read-only
 * properties, so a caller can write a path such as
 * OpcObjectTypes.Server.Capabilities.ModellingRules and get an OpcNodeId at each step. GetNodeId
 * is independent of the fields and translates an enumeration value into the matching ObjectTypeIds
 * entry with a switch. The shown code creates each nested instance once, during static
 * initialization of this class. None of the field initializers reads another field of this class,
 * so their order does not matter.
 */
namespace Opc.DaldaNix {

    using Opc.Ua;

    /// <summary>
    /// Defines a collection of all object types as a class with constants.
    /// </summary>
    public static class OpcObjectTypes {

        /// <summary>
        /// One shared instance whose own value is the numeric literal given in its constructor. Its
        /// properties lead to the individual aggregate function nodes, for example
        /// OpcObjectTypes.AggregateFunction.Average, so callers need not name ObjectIds members
        /// themselves.
        /// </summary>
        public static readonly OpcObjectTypes.OpcAggregateFunction AggregateFunction = new OpcObjectTypes.OpcAggregateFunction();

        /// <summary>
        /// Shared instance that identifies itself by a fixed number and offers ShelvingState as its
        /// only child path.
        /// </summary>
        public static readonly OpcObjectTypes.OpcAlarmConditionType AlarmConditionType = new OpcObjectTypes.OpcAlarmConditionType();

        /// <summary>
        /// Plain identifier read from ObjectIds once, when this class is initialized. Unlike the
        /// typed fields it has no child properties, so nothing below this folder is reachable from
        /// here by a property path.
        /// </summary>
        public static readonly OpcNodeId DataTypesFolder = ObjectIds.DataTypesFolder;

        /// <summary>
        /// Same pattern as DataTypesFolder: a bare identifier with no nested accessors.
        /// </summary>
        public static readonly OpcNodeId EventTypesFolder = ObjectIds.EventTypesFolder;

        /// <summary>
        /// Offers LimitState as its one child path. The state and transition identifiers of the
        /// limit state machine are reached separately through ExclusiveLimitStateMachineType, and
        /// the two fields do not refer to each other.
        /// </summary>
        public static readonly OpcObjectTypes.OpcExclusiveLimitAlarmType ExclusiveLimitAlarmType = new OpcObjectTypes.OpcExclusiveLimitAlarmType();

        /// <summary>
        /// Groups the identifiers of four limit states and the four transitions between them. Each
        /// of them is read from ObjectIds on every property access.
        /// </summary>
        public static readonly OpcObjectTypes.OpcExclusiveLimitStateMachineType ExclusiveLimitStateMachineType = new OpcObjectTypes.OpcExclusiveLimitStateMachineType();

        /// <summary>
        /// Unlike most typed fields here, its base value comes from an ObjectIds member and not
        /// from a numeric literal.
        /// </summary>
        public static readonly OpcObjectTypes.OpcHAConfiguration HAConfiguration = new OpcObjectTypes.OpcHAConfiguration();

        /// <summary>
        /// Exposes AggregateConfiguration and AggregateFunctions, both read from
        /// HistoricalDataConfigurationType_ members of ObjectIds.
        /// </summary>
        public static readonly OpcObjectTypes.OpcHistoricalDataConfigurationType HistoricalDataConfigurationType = new OpcObjectTypes.OpcHistoricalDataConfigurationType();

        /// <summary>
        /// Both this field and HistoryServerCapabilitiesType expose AggregateFunctions, but they
        /// read different ObjectIds members, so the two paths give different identifiers and cannot
        /// be swapped for each other.
        /// </summary>
        public static readonly OpcObjectTypes.OpcHistoryServerCapabilities HistoryServerCapabilities = new OpcObjectTypes.OpcHistoryServerCapabilities();

        public static readonly OpcObjectTypes.OpcHistoryServerCapabilitiesType HistoryServerCapabilitiesType = new OpcObjectTypes.OpcHistoryServerCapabilitiesType();

        /// <summary>
        /// Gives the identifiers of five modelling rules; the object's own value is a numeric
        /// literal passed to its base constructor.
        /// </summary>
        public static readonly OpcObjectTypes.OpcModellingRule ModellingRule = new OpcObjectTypes.OpcModellingRule();

        public static readonly OpcObjectTypes.OpcNamespaceMetadataType NamespaceMetadataType = new OpcObjectTypes.OpcNamespaceMetadataType();

        /// <summary>
        /// Has no child properties, so it serves only through its own identifier value.
        /// </summary>
        public static readonly OpcObjectTypes.OpcNamespacesType NamespacesType = new OpcObjectTypes.OpcNamespacesType();

        /// <summary>
        /// Bare identifier from ObjectIds, like the other folder fields.
        /// </summary>
        public static readonly OpcNodeId ObjectsFolder = ObjectIds.ObjectsFolder;

        public static readonly OpcNodeId ObjectTypesFolder = ObjectIds.ObjectTypesFolder;

        /// <summary>
        /// Exposes the four program states, the transitions between them and FinalResultData, each
        /// as a separate ObjectIds lookup.
        /// </summary>
        public static readonly OpcObjectTypes.OpcProgramStateMachineType ProgramStateMachineType = new OpcObjectTypes.OpcProgramStateMachineType();

        public static readonly OpcNodeId ReferenceTypesFolder = ObjectIds.ReferenceTypesFolder;

        /// <summary>
        /// Bare identifier from ObjectIds; no path starts here, because it is not a typed object.
        /// </summary>
        public static readonly OpcNodeId RootFolder = ObjectIds.RootFolder;

        /// <summary>
        /// The only instances whose construction creates further objects are this one and
        /// ServerType. Building it also builds its Capabilities and Diagnostics children, which
        /// then live as long as this field.
        /// </summary>
        public static readonly OpcObjectTypes.OpcServer Server = new OpcObjectTypes.OpcServer();

        /// <summary>
        /// Mirrors Server in shape, but its own value is a numeric literal and every child
        /// identifier is read from a ServerType_ member instead of a Server_ member.
        /// </summary>
        public static readonly OpcObjectTypes.OpcServerType ServerType = new OpcObjectTypes.OpcServerType();

        /// <summary>
        /// Exposes the three shelving states and the six transitions between them.
        /// </summary>
        public static readonly OpcObjectTypes.OpcShelvedStateMachineType ShelvedStateMachineType = new OpcObjectTypes.OpcShelvedStateMachineType();

        public static readonly OpcNodeId TypesFolder = ObjectIds.TypesFolder;

        public static readonly OpcNodeId VariableTypesFolder = ObjectIds.VariableTypesFolder;

        public static readonly OpcNodeId ViewsFolder = ObjectIds.ViewsFolder;

        /// <summary>
        /// Unlike the other typed fields, this object is not an OpcNodeId, so it cannot be used
        /// where an identifier is expected. It only gives access to TypeSystem.
        /// </summary>
        public static readonly OpcObjectTypes.OpcXmlSchema XmlSchema = new OpcObjectTypes.OpcXmlSchema();

        /// <summary>
        /// Maps an enumeration value to the ObjectTypeIds member of the same name, for example
        /// OpcObjectType.ServerType to ObjectTypeIds.ServerType. It does not read the static fields
        /// above, so the result for a value and the field with a similar name come from different
        /// sources. Every call looks the value up again and stores nothing.
        /// </summary>
        public static OpcNodeId GetNodeId(OpcObjectType type) {
            // Each case returns at once and no case shares a body. A new OpcObjectType member
            // needs its own case here, or calls with it will reach the default branch and throw.
            switch (type) {
                case OpcObjectType.AcknowledgeableConditionType:
                    return ObjectTypeIds.AcknowledgeableConditionType;
                case OpcObjectType.AddressSpaceFileType:
                    return ObjectTypeIds.AddressSpaceFileType;
                case OpcObjectType.AggregateConfigurationType:
                    return ObjectTypeIds.AggregateConfigurationType;
                case OpcObjectType.AggregateFunctionType:
                    return ObjectTypeIds.AggregateFunctionType;
                case OpcObjectType.AlarmConditionType:
                    return ObjectTypeIds.AlarmConditionType;
                case OpcObjectType.AuditActivateSessionEventType:
                    return ObjectTypeIds.AuditActivateSessionEventType;
                case OpcObjectType.AuditAddNodesEventType:
                    return ObjectTypeIds.AuditAddNodesEventType;
                case OpcObjectType.AuditAddReferencesEventType:
                    return ObjectTypeIds.AuditAddReferencesEventType;
                case OpcObjectType.AuditCancelEventType:
                    return ObjectTypeIds.AuditCancelEventType;
                case OpcObjectType.AuditCertificateDataMismatchEventType:
                    return ObjectTypeIds.AuditCertificateDataMismatchEventType;
                case OpcObjectType.AuditCertificateEventType:
                    return ObjectTypeIds.AuditCertificateEventType;
                case OpcObjectType.AuditCertificateExpiredEventType:
                    return ObjectTypeIds.AuditCertificateExpiredEventType;
                case OpcObjectType.AuditCertificateInvalidEventType:
                    return ObjectTypeIds.AuditCertificateInvalidEventType;
                case OpcObjectType.AuditCertificateMismatchEventType:
                    return ObjectTypeIds.AuditCertificateMismatchEventType;
                case OpcObjectType.AuditCertificateRevokedEventType:
                    return ObjectTypeIds.AuditCertificateRevokedEventType;
                case OpcObjectType.AuditCertificateUntrustedEventType:
                    return ObjectTypeIds.AuditCertificateUntrustedEventType;
                case OpcObjectType.AuditChannelEventType:
                    return ObjectTypeIds.AuditChannelEventType;
                case OpcObjectType.AuditConditionAcknowledgeEventType:
                    return ObjectTypeIds.AuditConditionAcknowledgeEventType;
                case OpcObjectType.AuditConditionCommentEventType:
                    return ObjectTypeIds.AuditConditionCommentEventType;
                case OpcObjectType.AuditConditionConfirmEventType:
                    return ObjectTypeIds.AuditConditionConfirmEventType;
                case OpcObjectType.AuditConditionEnableEventType:
                    return ObjectTypeIds.AuditConditionEnableEventType;
                case OpcObjectType.AuditConditionEventType:
                    return ObjectTypeIds.AuditConditionEventType;
                case OpcObjectType.AuditConditionRespondEventType:
                    return ObjectTypeIds.AuditConditionRespondEventType;
                case OpcObjectType.AuditConditionShelvingEventType:
                    return ObjectTypeIds.AuditConditionShelvingEventType;
                case OpcObjectType.AuditCreateSessionEventType:
                    return ObjectTypeIds.AuditCreateSessionEventType;
                case OpcObjectType.AuditDeleteNodesEventType:
                    return ObjectTypeIds.AuditDeleteNodesEventType;
                case OpcObjectType.AuditDeleteReferencesEventType:
                    return ObjectTypeIds.AuditDeleteReferencesEventType;
                case OpcObjectType.AuditEventType:
                    return ObjectTypeIds.AuditEventType;
                case OpcObjectType.AuditHistoryAtTimeDeleteEventType:
                    return ObjectTypeIds.AuditHistoryAtTimeDeleteEventType;
                case OpcObjectType.AuditHistoryDeleteEventType:
                    return ObjectTypeIds.AuditHistoryDeleteEventType;
                case OpcObjectType.AuditHistoryEventDeleteEventType:
                    return ObjectTypeIds.AuditHistoryEventDeleteEventType;
                case OpcObjectType.AuditHistoryEventUpdateEventType:
                    return ObjectTypeIds.AuditHistoryEventUpdateEventType;
                case OpcObjectType.AuditHistoryRawModifyDeleteEventType:
                    return ObjectTypeIds.AuditHistoryRawModifyDeleteEventType;
                case OpcObjectType.AuditHistoryUpdateEventType:
                    return ObjectTypeIds.AuditHistoryUpdateEventType;
                case OpcObjectType.AuditHistoryValueUpdateEventType:
                    return ObjectTypeIds.AuditHistoryValueUpdateEventType;
                case OpcObjectType.AuditNodeManagementEventType:
                    return ObjectTypeIds.AuditNodeManagementEventType;
                case OpcObjectType.AuditOpenSecureChannelEventType:
                    return ObjectTypeIds.AuditOpenSecureChannelEventType;
                case OpcObjectType.AuditProgramTransitionEventType:
                    return ObjectTypeIds.AuditProgramTransitionEventType;
                case OpcObjectType.AuditSecurityEventType:
                    return ObjectTypeIds.AuditSecurityEventType;
                case OpcObjectType.AuditSessionEventType:
                    return ObjectTypeIds.AuditSessionEventType;
                case OpcObjectType.AuditUpdateEventType:
                    return ObjectTypeIds.AuditUpdateEventType;
                case OpcObjectType.AuditUpdateMethodEventType:
                    return ObjectTypeIds.AuditUpdateMethodEventType;
                case OpcObjectType.AuditUpdateStateEventType:
                    return ObjectTypeIds.AuditUpdateStateEventType;
                case OpcObjectType.AuditUrlMismatchEventType:
                    return ObjectTypeIds.AuditUrlMismatchEventType;
                case OpcObjectType.AuditWriteUpdateEventType:
                    return ObjectTypeIds.AuditWriteUpdateEventType;
                case OpcObjectType.BaseConditionClassType:
                    return ObjectTypeIds.BaseConditionClassType;
                case OpcObjectType.BaseEventType:
                    return ObjectTypeIds.BaseEventType;
                case OpcObjectType.BaseModelChangeEventType:
                    return ObjectTypeIds.BaseModelChangeEventType;
                case OpcObjectType.BaseObjectType:
                    return ObjectTypeIds.BaseObjectType;
                case OpcObjectType.ConditionType:
                    return ObjectTypeIds.ConditionType;
                case OpcObjectType.DataTypeEncodingType:
                    return ObjectTypeIds.DataTypeEncodingType;
                case OpcObjectType.DataTypeSystemType:
                    return ObjectTypeIds.DataTypeSystemType;
                case OpcObjectType.DeviceFailureEventType:
                    return ObjectTypeIds.DeviceFailureEventType;
                case OpcObjectType.DialogConditionType:
                    return ObjectTypeIds.DialogConditionType;
                case OpcObjectType.DiscreteAlarmType:
                    return ObjectTypeIds.DiscreteAlarmType;
                case OpcObjectType.EventQueueOverflowEventType:
                    return ObjectTypeIds.EventQueueOverflowEventType;
                case OpcObjectType.ExclusiveDeviationAlarmType:
                    return ObjectTypeIds.ExclusiveDeviationAlarmType;
                case OpcObjectType.ExclusiveLevelAlarmType:
                    return ObjectTypeIds.ExclusiveLevelAlarmType;
                case OpcObjectType.ExclusiveLimitAlarmType:
                    return ObjectTypeIds.ExclusiveLimitAlarmType;
                case OpcObjectType.ExclusiveLimitStateMachineType:
                    return ObjectTypeIds.ExclusiveLimitStateMachineType;
                case OpcObjectType.ExclusiveRateOfChangeAlarmType:
                    return ObjectTypeIds.ExclusiveRateOfChangeAlarmType;
                case OpcObjectType.FileType:
                    return ObjectTypeIds.FileType;
                case OpcObjectType.FiniteStateMachineType:
                    return ObjectTypeIds.FiniteStateMachineType;
                case OpcObjectType.FolderType:
                    return ObjectTypeIds.FolderType;
                case OpcObjectType.GeneralModelChangeEventType:
                    return ObjectTypeIds.GeneralModelChangeEventType;
                case OpcObjectType.HistoricalDataConfigurationType:
                    return ObjectTypeIds.HistoricalDataConfigurationType;
                case OpcObjectType.HistoryServerCapabilitiesType:
                    return ObjectTypeIds.HistoryServerCapabilitiesType;
                case OpcObjectType.InitialStateType:
                    return ObjectTypeIds.InitialStateType;
                case OpcObjectType.LimitAlarmType:
                    return ObjectTypeIds.LimitAlarmType;
                case OpcObjectType.MaintenanceConditionClassType:
                    return ObjectTypeIds.MaintenanceConditionClassType;
                case OpcObjectType.ModellingRuleType:
                    return ObjectTypeIds.ModellingRuleType;
                case OpcObjectType.NamespaceMetadataType:
                    return ObjectTypeIds.NamespaceMetadataType;
                case OpcObjectType.NamespacesType:
                    return ObjectTypeIds.NamespacesType;
                case OpcObjectType.NonExclusiveDeviationAlarmType:
                    return ObjectTypeIds.NonExclusiveDeviationAlarmType;
                case OpcObjectType.NonExclusiveLevelAlarmType:
                    return ObjectTypeIds.NonExclusiveLevelAlarmType;
                case OpcObjectType.NonExclusiveLimitAlarmType:
                    return ObjectTypeIds.NonExclusiveLimitAlarmType;
                case OpcObjectType.NonExclusiveRateOfChangeAlarmType:
                    return ObjectTypeIds.NonExclusiveRateOfChangeAlarmType;
                case OpcObjectType.NonTransparentNetworkRedundancyType:
                    return ObjectTypeIds.NonTransparentNetworkRedundancyType;
                case OpcObjectType.NonTransparentRedundancyType:
                    return ObjectTypeIds.NonTransparentRedundancyType;
                case OpcObjectType.OffNormalAlarmType:
                    return ObjectTypeIds.OffNormalAlarmType;
                case OpcObjectType.OperationLimitsType:
                    return ObjectTypeIds.OperationLimitsType;
                case OpcObjectType.ProcessConditionClassType:
                    return ObjectTypeIds.ProcessConditionClassType;
                case OpcObjectType.ProgramStateMachineType:
                    return ObjectTypeIds.ProgramStateMachineType;
                case OpcObjectType.ProgramTransitionAuditEventType:
                    return ObjectTypeIds.ProgramTransitionAuditEventType;
                case OpcObjectType.ProgramTransitionEventType:
                    return ObjectTypeIds.ProgramTransitionEventType;
                case OpcObjectType.ProgressEventType:
                    return ObjectTypeIds.ProgressEventType;
                case OpcObjectType.RefreshEndEventType:
                    return ObjectTypeIds.RefreshEndEventType;
                case OpcObjectType.RefreshRequiredEventType:
                    return ObjectTypeIds.RefreshRequiredEventType;
                case OpcObjectType.RefreshStartEventType:
                    return ObjectTypeIds.RefreshStartEventType;
                case OpcObjectType.SemanticChangeEventType:
                    return ObjectTypeIds.SemanticChangeEventType;
                case OpcObjectType.ServerCapabilitiesType:
                    return ObjectTypeIds.ServerCapabilitiesType;
                case OpcObjectType.ServerDiagnosticsType:
                    return ObjectTypeIds.ServerDiagnosticsType;
                case OpcObjectType.ServerRedundancyType:
                    return ObjectTypeIds.ServerRedundancyType;
                case OpcObjectType.ServerType:
                    return ObjectTypeIds.ServerType;
                case OpcObjectType.SessionDiagnosticsObjectType:
                    return ObjectTypeIds.SessionDiagnosticsObjectType;
                case OpcObjectType.ShelvedStateMachineType:
                    return ObjectTypeIds.ShelvedStateMachineType;
                case OpcObjectType.StateMachineType:
                    return ObjectTypeIds.StateMachineType;
                case OpcObjectType.StateType:
                    return ObjectTypeIds.StateType;
                case OpcObjectType.SystemConditionClassType:
                    return ObjectTypeIds.SystemConditionClassType;
                case OpcObjectType.SystemEventType:
                    return ObjectTypeIds.SystemEventType;
                case OpcObjectType.SystemOffNormalAlarmType:
                    return ObjectTypeIds.SystemOffNormalAlarmType;
                case OpcObjectType.SystemStatusChangeEventType:
                    return ObjectTypeIds.SystemStatusChangeEventType;
                case OpcObjectType.TransitionEventType:
                    return ObjectTypeIds.TransitionEventType;
                case OpcObjectType.TransitionType:
                    return ObjectTypeIds.TransitionType;
                case OpcObjectType.TransparentRedundancyType:
                    return ObjectTypeIds.TransparentRedundancyType;
                case OpcObjectType.TripAlarmType:
                    return ObjectTypeIds.TripAlarmType;
                case OpcObjectType.VendorServerInfoType:
                    return ObjectTypeIds.VendorServerInfoType;
                // Reached by any value that no case matches, including an integer cast to
                // OpcObjectType.
                default:
                    // Thrown without a message or parameter name, so a caller sees only the
                    // exception type and has to check the argument it passed.
                    throw new System.ArgumentException();
            }
        }

        /// <summary>
        /// A node identifier whose properties return the identifiers of individual aggregate
        /// functions. Every getter reads ObjectIds on each call and keeps nothing in fields, so the
        /// class has no state beyond what its base holds.
        /// </summary>
        public class OpcAggregateFunction : OpcNodeId {

            /// <summary>
            /// Internal, so outside the assembly this type is reached only through
            /// OpcObjectTypes.AggregateFunction. The literal is passed unchanged to the base
            /// OpcNodeId constructor.
            /// </summary>
            internal OpcAggregateFunction()
                : base(2340u) {
            }

            public OpcNodeId AnnotationCount {
                get {
                    return ObjectIds.AggregateFunction_AnnotationCount;
                }
            }

            public OpcNodeId Average {
                get {
                    return ObjectIds.AggregateFunction_Average;
                }
            }

            public OpcNodeId Count {
                get {
                    return ObjectIds.AggregateFunction_Count;
                }
            }

            public OpcNodeId Delta {
                get {
                    return ObjectIds.AggregateFunction_Delta;
                }
            }

            public OpcNodeId DeltaBounds {
                get {
                    return ObjectIds.AggregateFunction_DeltaBounds;
                }
            }

            public OpcNodeId DurationBad {
                get {
                    return ObjectIds.AggregateFunction_DurationBad;
                }
            }

            public OpcNodeId DurationGood {
                get {
                    return ObjectIds.AggregateFunction_DurationGood;
                }
            }

            public OpcNodeId DurationInStateNonZero {
                get {
                    return ObjectIds.AggregateFunction_DurationInStateNonZero;
                }
            }

            public OpcNodeId DurationInStateZero {
                get {
                    return ObjectIds.AggregateFunction_DurationInStateZero;
                }
            }

            public OpcNodeId End {
                get {
                    return ObjectIds.AggregateFunction_End;
                }
            }

            public OpcNodeId EndBound {
                get {
                    return ObjectIds.AggregateFunction_EndBound;
                }
            }

            public OpcNodeId Interpolative {
                get {
                    return ObjectIds.AggregateFunction_Interpolative;
                }
            }

            public OpcNodeId Maximum {
                get {
                    return ObjectIds.AggregateFunction_Maximum;
                }
            }

            /// <summary>
            /// Separate from Maximum. It reads the distinct ObjectIds member that has the 2 suffix,
            /// so the two properties give different identifiers; the same holds for every other
            /// pair with and without that suffix in this class.
            /// </summary>
            public OpcNodeId Maximum2 {
                get {
                    return ObjectIds.AggregateFunction_Maximum2;
                }
            }

            public OpcNodeId MaximumActualTime {
                get {
                    return ObjectIds.AggregateFunction_MaximumActualTime;
                }
            }

            public OpcNodeId MaximumActualTime2 {
                get {
                    return ObjectIds.AggregateFunction_MaximumActualTime2;
                }
            }

            public OpcNodeId Minimum {
                get {
                    return ObjectIds.AggregateFunction_Minimum;
                }
            }

            public OpcNodeId Minimum2 {
                get {
                    return ObjectIds.AggregateFunction_Minimum2;
                }
            }

            public OpcNodeId MinimumActualTime {
                get {
                    return ObjectIds.AggregateFunction_MinimumActualTime;
                }
            }

            public OpcNodeId MinimumActualTime2 {
                get {
                    return ObjectIds.AggregateFunction_MinimumActualTime2;
                }
            }

            public OpcNodeId NumberOfTransitions {
                get {
                    return ObjectIds.AggregateFunction_NumberOfTransitions;
                }
            }

            public OpcNodeId PercentBad {
                get {
                    return ObjectIds.AggregateFunction_PercentBad;
                }
            }

            public OpcNodeId PercentGood {
                get {
                    return ObjectIds.AggregateFunction_PercentGood;
                }
            }

            public OpcNodeId Range {
                get {
                    return ObjectIds.AggregateFunction_Range;
                }
            }

            public OpcNodeId Range2 {
                get {
                    return ObjectIds.AggregateFunction_Range2;
                }
            }

            /// <summary>
            /// StandardDeviationPopulation and StandardDeviationSample read different ObjectIds
            /// members, as do VariancePopulation and VarianceSample further down.
            /// </summary>
            public OpcNodeId StandardDeviationPopulation {
                get {
                    return ObjectIds.AggregateFunction_StandardDeviationPopulation;
                }
            }

            public OpcNodeId StandardDeviationSample {
                get {
                    return ObjectIds.AggregateFunction_StandardDeviationSample;
                }
            }

            public OpcNodeId Start {
                get {
                    return ObjectIds.AggregateFunction_Start;
                }
            }

            public OpcNodeId StartBound {
                get {
                    return ObjectIds.AggregateFunction_StartBound;
                }
            }

            public OpcNodeId TimeAverage {
                get {
                    return ObjectIds.AggregateFunction_TimeAverage;
                }
            }

            public OpcNodeId TimeAverage2 {
                get {
                    return ObjectIds.AggregateFunction_TimeAverage2;
                }
            }

            public OpcNodeId Total {
                get {
                    return ObjectIds.AggregateFunction_Total;
                }
            }

            public OpcNodeId Total2 {
                get {
                    return ObjectIds.AggregateFunction_Total2;
                }
            }

            public OpcNodeId VariancePopulation {
                get {
                    return ObjectIds.AggregateFunction_VariancePopulation;
                }
            }

            public OpcNodeId VarianceSample {
                get {
                    return ObjectIds.AggregateFunction_VarianceSample;
                }
            }

            public OpcNodeId WorstQuality {
                get {
                    return ObjectIds.AggregateFunction_WorstQuality;
                }
            }

            public OpcNodeId WorstQuality2 {
                get {
                    return ObjectIds.AggregateFunction_WorstQuality2;
                }
            }
        }

        /// <summary>
        /// A node identifier with a single child path. The ShelvingState identifier comes from
        /// ObjectIds on each access.
        /// </summary>
        public class OpcAlarmConditionType : OpcNodeId {

            /// <summary>
            /// The literal becomes this object's own identifier through the base constructor. Only
            /// code inside the assembly can create more instances.
            /// </summary>
            internal OpcAlarmConditionType()
                : base(2915u) {
            }

            public OpcNodeId ShelvingState {
                get {
                    return ObjectIds.AlarmConditionType_ShelvingState;
                }
            }
        }

        /// <summary>
        /// Its only child, LimitState, is read from the ExclusiveLimitAlarmType_ member of
        /// ObjectIds.
        /// </summary>
        public class OpcExclusiveLimitAlarmType : OpcNodeId {

            internal OpcExclusiveLimitAlarmType()
                : base(9341u) {
            }

            public OpcNodeId LimitState {
                get {
                    return ObjectIds.ExclusiveLimitAlarmType_LimitState;
                }
            }
        }

        /// <summary>
        /// Exposes states and transitions as separate identifiers, so the code that uses it can
        /// address a single state or a single transition directly.
        /// </summary>
        public class OpcExclusiveLimitStateMachineType : OpcNodeId {

            internal OpcExclusiveLimitStateMachineType()
                : base(9318u) {
            }

            public OpcNodeId High {
                get {
                    return ObjectIds.ExclusiveLimitStateMachineType_High;
                }
            }

            public OpcNodeId HighHigh {
                get {
                    return ObjectIds.ExclusiveLimitStateMachineType_HighHigh;
                }
            }

            /// <summary>
            /// HighHighToHigh and HighToHighHigh read different ObjectIds members, so each
            /// direction between the two states has its own identifier. LowLowToLow and LowToLowLow
            /// below follow the same rule.
            /// </summary>
            public OpcNodeId HighHighToHigh {
                get {
                    return ObjectIds.ExclusiveLimitStateMachineType_HighHighToHigh;
                }
            }

            public OpcNodeId HighToHighHigh {
                get {
                    return ObjectIds.ExclusiveLimitStateMachineType_HighToHighHigh;
                }
            }

            public OpcNodeId Low {
                get {
                    return ObjectIds.ExclusiveLimitStateMachineType_Low;
                }
            }

            public OpcNodeId LowLow {
                get {
                    return ObjectIds.ExclusiveLimitStateMachineType_LowLow;
                }
            }

            public OpcNodeId LowLowToLow {
                get {
                    return ObjectIds.ExclusiveLimitStateMachineType_LowLowToLow;
                }
            }

            public OpcNodeId LowToLowLow {
                get {
                    return ObjectIds.ExclusiveLimitStateMachineType_LowToLowLow;
                }
            }
        }

        /// <summary>
        /// A node identifier built from an ObjectIds member and not from a numeric literal. It adds
        /// one child path, AggregateConfiguration.
        /// </summary>
        public class OpcHAConfiguration : OpcNodeId {

            internal OpcHAConfiguration()
                : base(ObjectIds.HAConfiguration) {
            }

            public OpcNodeId AggregateConfiguration {
                get {
                    return ObjectIds.HAConfiguration_AggregateConfiguration;
                }
            }
        }

        /// <summary>
        /// The base value is a numeric literal. The two properties read the
        /// HistoricalDataConfigurationType_ members of ObjectIds, not the HAConfiguration_ ones.
        /// </summary>
        public class OpcHistoricalDataConfigurationType : OpcNodeId {

            internal OpcHistoricalDataConfigurationType()
                : base(2318u) {
            }

            /// <summary>
            /// Shares its name with OpcHAConfiguration.AggregateConfiguration, but it reads a
            /// different ObjectIds member.
            /// </summary>
            public OpcNodeId AggregateConfiguration {
                get {
                    return ObjectIds.HistoricalDataConfigurationType_AggregateConfiguration;
                }
            }

            public OpcNodeId AggregateFunctions {
                get {
                    return ObjectIds.HistoricalDataConfigurationType_AggregateFunctions;
                }
            }
        }

        /// <summary>
        /// Its base value comes from ObjectIds.HistoryServerCapabilities. Its one child reads the
        /// HistoryServerCapabilities_ member, which differs from the one that
        /// OpcHistoryServerCapabilitiesType reads.
        /// </summary>
        public class OpcHistoryServerCapabilities : OpcNodeId {

            internal OpcHistoryServerCapabilities()
                : base(ObjectIds.HistoryServerCapabilities) {
            }

            public OpcNodeId AggregateFunctions {
                get {
                    return ObjectIds.HistoryServerCapabilities_AggregateFunctions;
                }
            }
        }

        /// <summary>
        /// Same shape as OpcHistoryServerCapabilities, but anchored at a numeric literal and
        /// reading the HistoryServerCapabilitiesType_ member.
        /// </summary>
        public class OpcHistoryServerCapabilitiesType : OpcNodeId {

            internal OpcHistoryServerCapabilitiesType()
                : base(2330u) {
            }

            public OpcNodeId AggregateFunctions {
                get {
                    return ObjectIds.HistoryServerCapabilitiesType_AggregateFunctions;
                }
            }
        }

        /// <summary>
        /// Each of the five properties reads its own ModellingRule_ member of ObjectIds on every
        /// call.
        /// </summary>
        public class OpcModellingRule : OpcNodeId {

            internal OpcModellingRule()
                : base(77u) {
            }

            public OpcNodeId ExposesItsArray {
                get {
                    return ObjectIds.ModellingRule_ExposesItsArray;
                }
            }

            public OpcNodeId Mandatory {
                get {
                    return ObjectIds.ModellingRule_Mandatory;
                }
            }

            public OpcNodeId MandatoryPlaceholder {
                get {
                    return ObjectIds.ModellingRule_MandatoryPlaceholder;
                }
            }

            public OpcNodeId Optional {
                get {
                    return ObjectIds.ModellingRule_Optional;
                }
            }

            public OpcNodeId OptionalPlaceholder {
                get {
                    return ObjectIds.ModellingRule_OptionalPlaceholder;
                }
            }
        }

        /// <summary>
        /// Its one child path, NamespaceFile, is read from ObjectIds on each access.
        /// </summary>
        public class OpcNamespaceMetadataType : OpcNodeId {

            internal OpcNamespaceMetadataType()
                : base(11616u) {
            }

            public OpcNodeId NamespaceFile {
                get {
                    return ObjectIds.NamespaceMetadataType_NamespaceFile;
                }
            }
        }

        /// <summary>
        /// Adds nothing to OpcNodeId except a fixed identifier and an internal constructor.
        /// </summary>
        public class OpcNamespacesType : OpcNodeId {

            internal OpcNamespacesType()
                : base(11645u) {
            }
        }

        /// <summary>
        /// Gives separate identifiers for the program states, the transitions between them and
        /// FinalResultData. None of them is cached.
        /// </summary>
        public class OpcProgramStateMachineType : OpcNodeId {

            internal OpcProgramStateMachineType()
                : base(2391u) {
            }

            public OpcNodeId FinalResultData {
                get {
                    return ObjectIds.ProgramStateMachineType_FinalResultData;
                }
            }

            public OpcNodeId Halted {
                get {
                    return ObjectIds.ProgramStateMachineType_Halted;
                }
            }

            /// <summary>
            /// Transition properties read the ObjectIds member with the same name pattern, so
            /// HaltedToReady and ReadyToHalted give different identifiers.
            /// </summary>
            public OpcNodeId HaltedToReady {
                get {
                    return ObjectIds.ProgramStateMachineType_HaltedToReady;
                }
            }

            public OpcNodeId Ready {
                get {
                    return ObjectIds.ProgramStateMachineType_Ready;
                }
            }

            public OpcNodeId ReadyToHalted {
                get {
                    return ObjectIds.ProgramStateMachineType_ReadyToHalted;
                }
            }

            public OpcNodeId ReadyToRunning {
                get {
                    return ObjectIds.ProgramStateMachineType_ReadyToRunning;
                }
            }

            public OpcNodeId Running {
                get {
                    return ObjectIds.ProgramStateMachineType_Running;
                }
            }

            public OpcNodeId RunningToHalted {
                get {
                    return ObjectIds.ProgramStateMachineType_RunningToHalted;
                }
            }

            public OpcNodeId RunningToReady {
                get {
                    return ObjectIds.ProgramStateMachineType_RunningToReady;
                }
            }

            public OpcNodeId RunningToSuspended {
                get {
                    return ObjectIds.ProgramStateMachineType_RunningToSuspended;
                }
            }

            public OpcNodeId Suspended {
                get {
                    return ObjectIds.ProgramStateMachineType_Suspended;
                }
            }

            public OpcNodeId SuspendedToHalted {
                get {
                    return ObjectIds.ProgramStateMachineType_SuspendedToHalted;
                }
            }

            public OpcNodeId SuspendedToReady {
                get {
                    return ObjectIds.ProgramStateMachineType_SuspendedToReady;
                }
            }

            public OpcNodeId SuspendedToRunning {
                get {
                    return ObjectIds.ProgramStateMachineType_SuspendedToRunning;
                }
            }
        }

        /// <summary>
        /// A node identifier that, unlike the other nested classes, keeps two child objects in
        /// fields. Capabilities and Diagnostics return the same instance on every call, while
        /// Namespaces, ServerRedundancy and VendorServerInfo read ObjectIds each time.
        /// </summary>
        public class OpcServer : OpcNodeId {

            /// <summary>
            /// Set once in the constructor and never replaced; the readonly modifier keeps it from
            /// being reassigned after construction.
            /// </summary>
            private readonly OpcCapabilities capabilities;

            private readonly OpcDiagnostics diagnostics;

            /// <summary>
            /// The base identifier comes from ObjectIds.Server. The children are created after the
            /// base constructor has run, so they exist by the time any property can be read.
            /// </summary>
            internal OpcServer()
                : base(ObjectIds.Server) {
                // The fully qualified name picks this class's own OpcCapabilities, which is a
                // different type from OpcServerType.OpcCapabilities even though both have the same
                // simple name.
                this.capabilities = new OpcObjectTypes.OpcServer.OpcCapabilities();
                this.diagnostics = new OpcObjectTypes.OpcServer.OpcDiagnostics();
            }

            /// <summary>
            /// Returns the cached child, so reference comparisons between two reads of this
            /// property hold.
            /// </summary>
            public OpcObjectTypes.OpcServer.OpcCapabilities Capabilities {
                get {
                    return this.capabilities;
                }
            }

            public OpcObjectTypes.OpcServer.OpcDiagnostics Diagnostics {
                get {
                    return this.diagnostics;
                }
            }

            /// <summary>
            /// Not cached: every read goes back to ObjectIds.Server_Namespaces.
            /// </summary>
            public OpcNodeId Namespaces {
                get {
                    return ObjectIds.Server_Namespaces;
                }
            }

            public OpcNodeId ServerRedundancy {
                get {
                    return ObjectIds.Server_ServerRedundancy;
                }
            }

            public OpcNodeId VendorServerInfo {
                get {
                    return ObjectIds.Server_VendorServerInfo;
                }
            }

            /// <summary>
            /// A node identifier anchored at ObjectIds.Server_ServerCapabilities. Its two
            /// properties read the matching Server_ServerCapabilities_ members.
            /// </summary>
            public class OpcCapabilities : OpcNodeId {

                /// <summary>
                /// Internal, so outside the assembly the only instance is the one that OpcServer
                /// creates.
                /// </summary>
                internal OpcCapabilities()
                    : base(ObjectIds.Server_ServerCapabilities) {
                }

                public OpcNodeId AggregateFunctions {
                    get {
                        return ObjectIds.Server_ServerCapabilities_AggregateFunctions;
                    }
                }

                public OpcNodeId ModellingRules {
                    get {
                        return ObjectIds.Server_ServerCapabilities_ModellingRules;
                    }
                }
            }

            /// <summary>
            /// A node identifier anchored at ObjectIds.Server_ServerDiagnostics, with one child
            /// path that reads the Server_ServerDiagnostics_ member.
            /// </summary>
            public class OpcDiagnostics : OpcNodeId {

                internal OpcDiagnostics()
                    : base(ObjectIds.Server_ServerDiagnostics) {
                }

                public OpcNodeId SessionsDiagnosticsSummary {
                    get {
                        return ObjectIds.Server_ServerDiagnostics_SessionsDiagnosticsSummary;
                    }
                }
            }
        }

        /// <summary>
        /// Not derived from OpcNodeId, so it has no identifier of its own and only groups three
        /// child identifiers read from ServerCapabilitiesType_ members of ObjectIds.
        /// </summary>
        public class OpcServerCapabilitiesType {

            internal OpcServerCapabilitiesType() {
            }

            public OpcNodeId AggregateFunctions {
                get {
                    return ObjectIds.ServerCapabilitiesType_AggregateFunctions;
                }
            }

            public OpcNodeId ModellingRules {
                get {
                    return ObjectIds.ServerCapabilitiesType_ModellingRules;
                }
            }

            /// <summary>
            /// This is the one class in this file that offers OperationLimits. Neither
            /// OpcCapabilities class has this property.
            /// </summary>
            public OpcNodeId OperationLimits {
                get {
                    return ObjectIds.ServerCapabilitiesType_OperationLimits;
                }
            }
        }

        /// <summary>
        /// Like OpcServerCapabilitiesType, it is a plain holder rather than an OpcNodeId, and it
        /// offers a single child path.
        /// </summary>
        public class OpcServerDiagnosticsType {

            internal OpcServerDiagnosticsType() {
            }

            public OpcNodeId SessionsDiagnosticsSummary {
                get {
                    return ObjectIds.ServerDiagnosticsType_SessionsDiagnosticsSummary;
                }
            }
        }

        /// <summary>
        /// Mirrors OpcServer: it caches the two child objects in readonly fields and reads the
        /// other children from ObjectIds on each call, but its own value is a numeric literal and
        /// every member read comes from ServerType_ entries.
        /// </summary>
        public class OpcServerType : OpcNodeId {

            private readonly OpcCapabilities capabilities;

            private readonly OpcDiagnostics diagnostics;

            /// <summary>
            /// The base constructor runs first with the literal, and then the two nested children
            /// are created and stored.
            /// </summary>
            internal OpcServerType()
                : base(2004u) {
                this.capabilities = new OpcObjectTypes.OpcServerType.OpcCapabilities();
                this.diagnostics = new OpcObjectTypes.OpcServerType.OpcDiagnostics();
            }

            /// <summary>
            /// Returns the instance built in the constructor; it is the same object on every read.
            /// </summary>
            public OpcObjectTypes.OpcServerType.OpcCapabilities Capabilities {
                get {
                    return this.capabilities;
                }
            }

            public OpcObjectTypes.OpcServerType.OpcDiagnostics Diagnostics {
                get {
                    return this.diagnostics;
                }
            }

            /// <summary>
            /// Not cached; it reads ObjectIds.ServerType_Namespaces on every access.
            /// </summary>
            public OpcNodeId Namespaces {
                get {
                    return ObjectIds.ServerType_Namespaces;
                }
            }

            public OpcNodeId ServerRedundancy {
                get {
                    return ObjectIds.ServerType_ServerRedundancy;
                }
            }

            public OpcNodeId VendorServerInfo {
                get {
                    return ObjectIds.ServerType_VendorServerInfo;
                }
            }

            /// <summary>
            /// Anchored at ObjectIds.ServerType_ServerCapabilities. It is a distinct type from
            /// OpcServer.OpcCapabilities, so values of the two cannot be assigned to each other.
            /// </summary>
            public class OpcCapabilities : OpcNodeId {

                internal OpcCapabilities()
                    : base(ObjectIds.ServerType_ServerCapabilities) {
                }

                public OpcNodeId AggregateFunctions {
                    get {
                        return ObjectIds.ServerType_ServerCapabilities_AggregateFunctions;
                    }
                }

                public OpcNodeId ModellingRules {
                    get {
                        return ObjectIds.ServerType_ServerCapabilities_ModellingRules;
                    }
                }
            }

            /// <summary>
            /// Anchored at ObjectIds.ServerType_ServerDiagnostics, with one child that reads the
            /// matching ServerType_ServerDiagnostics_ member.
            /// </summary>
            public class OpcDiagnostics : OpcNodeId {

                internal OpcDiagnostics()
                    : base(ObjectIds.ServerType_ServerDiagnostics) {
                }

                public OpcNodeId SessionsDiagnosticsSummary {
                    get {
                        return ObjectIds.ServerType_ServerDiagnostics_SessionsDiagnosticsSummary;
                    }
                }
            }
        }

        /// <summary>
        /// Gives the identifiers of the three shelving states and of each transition between them.
        /// The getters read ObjectIds every time.
        /// </summary>
        public class OpcShelvedStateMachineType : OpcNodeId {

            internal OpcShelvedStateMachineType()
                : base(2929u) {
            }

            public OpcNodeId OneShotShelved {
                get {
                    return ObjectIds.ShelvedStateMachineType_OneShotShelved;
                }
            }

            /// <summary>
            /// Each transition pair, such as OneShotShelvedToTimedShelved and
            /// TimedShelvedToOneShotShelved, reads two different ObjectIds members, one per
            /// direction.
            /// </summary>
            public OpcNodeId OneShotShelvedToTimedShelved {
                get {
                    return ObjectIds.ShelvedStateMachineType_OneShotShelvedToTimedShelved;
                }
            }

            public OpcNodeId OneShotShelvedToUnshelved {
                get {
                    return ObjectIds.ShelvedStateMachineType_OneShotShelvedToUnshelved;
                }
            }

            public OpcNodeId TimedShelved {
                get {
                    return ObjectIds.ShelvedStateMachineType_TimedShelved;
                }
            }

            public OpcNodeId TimedShelvedToOneShotShelved {
                get {
                    return ObjectIds.ShelvedStateMachineType_TimedShelvedToOneShotShelved;
                }
            }

            public OpcNodeId TimedShelvedToUnshelved {
                get {
                    return ObjectIds.ShelvedStateMachineType_TimedShelvedToUnshelved;
                }
            }

            public OpcNodeId Unshelved {
                get {
                    return ObjectIds.ShelvedStateMachineType_Unshelved;
                }
            }

            public OpcNodeId UnshelvedToOneShotShelved {
                get {
                    return ObjectIds.ShelvedStateMachineType_UnshelvedToOneShotShelved;
                }
            }

            public OpcNodeId UnshelvedToTimedShelved {
                get {
                    return ObjectIds.ShelvedStateMachineType_UnshelvedToTimedShelved;
                }
            }
        }

        /// <summary>
        /// Not derived from OpcNodeId. The XmlSchema field therefore supplies no identifier of its
        /// own and serves only as the start of the TypeSystem path.
        /// </summary>
        public class OpcXmlSchema {

            /// <summary>
            /// Internal, so outside the assembly the only instance is the one held by
            /// OpcObjectTypes.XmlSchema.
            /// </summary>
            internal OpcXmlSchema() {
            }

            /// <summary>
            /// Reads ObjectIds.XmlSchema_TypeSystem on every access and stores nothing.
            /// </summary>
            public OpcNodeId TypeSystem {
                get {
                    return ObjectIds.XmlSchema_TypeSystem;
                }
            }
        }
    }
}
