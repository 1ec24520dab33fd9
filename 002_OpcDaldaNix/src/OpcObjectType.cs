/*
 * Lists OPC UA standard object and event types as int values, numbered explicitly and ordered by
 * name from 0 to 108. Because every number is written out, adding or reordering members leaves the
 * existing values unchanged, while editing a number changes what any cast or stored integer maps
 * to. Casting an integer that no member carries yields an unnamed value that Enum.IsDefined
 * rejects.
 */
namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify the different OPC UA standard
    /// object types.
    /// </summary>
    public enum OpcObjectType
    {
        /// <summary>
        /// Zero, so default(OpcObjectType) and an unassigned field read as this member, not as an
        /// empty or unknown type.
        /// </summary>
        AcknowledgeableConditionType = 0,
        AddressSpaceFileType = 1,
        AggregateConfigurationType = 2,
        AggregateFunctionType = 3,
        AlarmConditionType = 4,
        AuditActivateSessionEventType = 5,
        AuditAddNodesEventType = 6,
        AuditAddReferencesEventType = 7,
        AuditCancelEventType = 8,
        AuditCertificateDataMismatchEventType = 9,
        AuditCertificateEventType = 10,
        AuditCertificateExpiredEventType = 11,
        AuditCertificateInvalidEventType = 12,
        AuditCertificateMismatchEventType = 13,
        AuditCertificateRevokedEventType = 14,
        AuditCertificateUntrustedEventType = 15,
        AuditChannelEventType = 16,
        AuditConditionAcknowledgeEventType = 17,
        AuditConditionCommentEventType = 18,
        AuditConditionConfirmEventType = 19,
        AuditConditionEnableEventType = 20,
        AuditConditionEventType = 21,
        AuditConditionRespondEventType = 22,
        AuditConditionShelvingEventType = 23,
        AuditCreateSessionEventType = 24,
        AuditDeleteNodesEventType = 25,
        AuditDeleteReferencesEventType = 26,
        AuditEventType = 27,
        AuditHistoryAtTimeDeleteEventType = 28,
        AuditHistoryDeleteEventType = 29,
        AuditHistoryEventDeleteEventType = 30,
        AuditHistoryEventUpdateEventType = 31,
        AuditHistoryRawModifyDeleteEventType = 32,
        AuditHistoryUpdateEventType = 33,
        AuditHistoryValueUpdateEventType = 34,
        AuditNodeManagementEventType = 35,
        AuditOpenSecureChannelEventType = 36,
        AuditProgramTransitionEventType = 37,
        AuditSecurityEventType = 38,
        AuditSessionEventType = 39,
        AuditUpdateEventType = 40,
        AuditUpdateMethodEventType = 41,
        AuditUpdateStateEventType = 42,
        AuditUrlMismatchEventType = 43,
        AuditWriteUpdateEventType = 44,
        BaseConditionClassType = 45,
        BaseEventType = 46,
        BaseModelChangeEventType = 47,
        /// <summary>
        /// The numbers follow name order, not any type hierarchy: BaseObjectType is 48 and sits
        /// after the audit and event types.
        /// </summary>
        BaseObjectType = 48,
        ConditionType = 49,
        DataTypeEncodingType = 50,
        DataTypeSystemType = 51,
        DeviceFailureEventType = 52,
        DialogConditionType = 53,
        DiscreteAlarmType = 54,
        EventQueueOverflowEventType = 55,
        ExclusiveDeviationAlarmType = 56,
        ExclusiveLevelAlarmType = 57,
        ExclusiveLimitAlarmType = 58,
        ExclusiveLimitStateMachineType = 59,
        ExclusiveRateOfChangeAlarmType = 60,
        FileType = 61,
        FiniteStateMachineType = 62,
        FolderType = 63,
        GeneralModelChangeEventType = 64,
        HistoricalDataConfigurationType = 65,
        HistoryServerCapabilitiesType = 66,
        InitialStateType = 67,
        LimitAlarmType = 68,
        /// <summary>
        /// The numbering skips 69 just before this member: (OpcObjectType)69 has no name, its
        /// ToString gives "69", and Enum.IsDefined returns false for it.
        /// </summary>
        MaintenanceConditionClassType = 70,
        ModellingRuleType = 71,
        NamespaceMetadataType = 72,
        NamespacesType = 73,
        NonExclusiveDeviationAlarmType = 74,
        NonExclusiveLevelAlarmType = 75,
        NonExclusiveLimitAlarmType = 76,
        NonExclusiveRateOfChangeAlarmType = 77,
        NonTransparentNetworkRedundancyType = 78,
        NonTransparentRedundancyType = 79,
        OffNormalAlarmType = 80,
        OperationLimitsType = 81,
        ProcessConditionClassType = 82,
        ProgramStateMachineType = 83,
        ProgramTransitionAuditEventType = 84,
        ProgramTransitionEventType = 85,
        ProgressEventType = 86,
        RefreshEndEventType = 87,
        RefreshRequiredEventType = 88,
        RefreshStartEventType = 89,
        SemanticChangeEventType = 90,
        ServerCapabilitiesType = 91,
        ServerDiagnosticsType = 92,
        ServerRedundancyType = 93,
        ServerType = 94,
        SessionDiagnosticsObjectType = 95,
        /// <summary>
        /// The numbering skips 96 before this member, with the same effect as the gap at 69 after
        /// LimitAlarmType.
        /// </summary>
        ShelvedStateMachineType = 97,
        StateMachineType = 98,
        StateType = 99,
        SystemConditionClassType = 100,
        SystemEventType = 101,
        SystemOffNormalAlarmType = 102,
        SystemStatusChangeEventType = 103,
        TransitionEventType = 104,
        TransitionType = 105,
        TransparentRedundancyType = 106,
        TripAlarmType = 107,
        /// <summary>
        /// The highest value is 108, yet there are 107 members, because the numbers 69 and 96 are
        /// skipped.
        /// </summary>
        VendorServerInfoType = 108,
    }
}
