/*
 * Gives names to 32-bit OPC UA status codes, stored as uint so values such as 0x80000000 fit
 * without a sign, which also makes the enum not CLS-compliant. The top two bits carry severity: 00
 * for Good, 01 for Uncertain and 10 for Bad, so (code & 0xC0000000) classifies any member. Bits 16
 * to 27 hold the sub-code, and the low 16 bits are zero in every member. Members are grouped as
 * Bad, Good and Uncertain and ordered by name within each group, not by number, and
 * default(OpcStatusCode) is Good.
 */
using System;


namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains constant definitions of data access statuses.
    /// </summary>
    [CLSCompliant(false)]
    public enum OpcStatusCode : uint
    {
        /// <summary>
        /// This is the bare Bad severity with sub-code 0; as a uint it is 2147483648, and cast to
        /// int it becomes int.MinValue, so signed comparisons rank every Bad code below Good.
        /// </summary>
        Bad = 0x80000000u,
        /// <summary>
        /// Sub-code example: 0x80DA0000 &gt;&gt; 16 is 0x80DA, and masking with 0x0FFF leaves
        /// 0x0DA; the leading 8 is the Bad severity.
        /// </summary>
        BadAggregateConfigurationRejected = 0x80DA0000u,
        BadAggregateInvalidInputs = 0x80D60000u,
        BadAggregateListMismatch = 0x80D40000u,
        BadAggregateNotSupported = 0x80D50000u,
        BadApplicationSignatureInvalid = 0x80580000u,
        BadArgumentsMissing = 0x80760000u,
        BadAttributeInvalid = 0x80350000u,
        BadBoundNotFound = 0x80D70000u,
        BadBoundNotSupported = 0x80D80000u,
        BadBrowseDirectionInvalid = 0x804D0000u,
        BadBrowseNameDuplicated = 0x80610000u,
        BadBrowseNameInvalid = 0x80600000u,
        /// <summary>
        /// Certificate codes fill sub-codes 0x012 to 0x01E, and BadSecurityChecksFailed at 0x013 is
        /// the only name in that run without Certificate in it.
        /// </summary>
        BadCertificateHostNameInvalid = 0x80160000u,
        BadCertificateInvalid = 0x80120000u,
        BadCertificateIssuerRevocationUnknown = 0x801C0000u,
        BadCertificateIssuerRevoked = 0x801E0000u,
        BadCertificateIssuerTimeInvalid = 0x80150000u,
        BadCertificateIssuerUseNotAllowed = 0x80190000u,
        BadCertificateRevocationUnknown = 0x801B0000u,
        BadCertificateRevoked = 0x801D0000u,
        BadCertificateTimeInvalid = 0x80140000u,
        BadCertificateUntrusted = 0x801A0000u,
        BadCertificateUriInvalid = 0x80170000u,
        BadCertificateUseNotAllowed = 0x80180000u,
        /// <summary>
        /// Sub-codes 0x001 to 0x011 are spread across the list by name, for example
        /// BadUnexpectedError 0x001, BadInternalError 0x002, BadCommunicationError 0x005 and
        /// BadTimeout 0x00A.
        /// </summary>
        BadCommunicationError = 0x80050000u,
        BadConditionAlreadyDisabled = 0x80980000u,
        BadConditionAlreadyEnabled = 0x80CC0000u,
        BadConditionAlreadyShelved = 0x80D10000u,
        BadConditionBranchAlreadyAcked = 0x80CF0000u,
        BadConditionBranchAlreadyConfirmed = 0x80D00000u,

        /// <summary>
        /// Result Code: The requested operation cannot be performed because a
        /// condition has been disabled.
        /// </summary>
        BadConditionDisabled = 0x80990000u,

        BadConditionNotShelved = 0x80D20000u,
        BadConfigurationError = 0x80890000u,
        BadConnectionClosed = 0x80AE0000u,
        BadConnectionRejected = 0x80AC0000u,
        BadContentFilterInvalid = 0x80480000u,
        BadContinuationPointInvalid = 0x804A0000u,

        /// <summary>
        /// A data encoding of requested type is unknown.
        /// </summary>
        BadDataEncodingInvalid = 0x80380000u,

        /// <summary>
        /// A data encoding of requested type is unsupported.
        /// </summary>
        BadDataEncodingUnsupported = 0x80390000u,

        BadDataLost = 0x809D0000u,

        /// <summary>
        /// A data type of requested type is unknown.
        /// </summary>
        BadDataTypeIdUnknown = 0x80110000u,

        BadDataUnavailable = 0x809E0000u,
        BadDeadbandFilterInvalid = 0x808E0000u,
        BadDecodingError = 0x80070000u,

        /// <summary>
        /// Indicates a device failure occurrence.
        /// </summary>
        BadDeviceFailure = 0x808B0000u,

        BadDialogNotActive = 0x80CD0000u,
        BadDialogResponseInvalid = 0x80CE0000u,
        BadDisconnect = 0x80AD0000u,

        /// <summary>
        /// OPC Security Specification: Secure Channel: Used when there is a
        ///  problem with the Discovery Url.
        /// </summary>
        BadDiscoveryUrlMissing = 0x80510000u,

        BadDuplicateReferenceNotAllowed = 0x80660000u,
        BadEncodingError = 0x80060000u,

        /// <summary>
        /// A data encoding limit was exceeded.
        /// </summary>
        BadEncodingLimitsExceeded = 0x80080000u,

        BadEndOfStream = 0x80B00000u,
        /// <summary>
        /// BadEntryExists (0x09F) and BadNoEntryExists (0x0A0) sit next to GoodEntryInserted
        /// (0x0A2) and GoodEntryReplaced (0x0A3), so sub-codes of different severities interleave
        /// and a sub-code alone does not give the severity.
        /// </summary>
        BadEntryExists = 0x809F0000u,
        BadEventFilterInvalid = 0x80470000u,
        BadEventIdUnknown = 0x809A0000u,
        BadEventNotAcknowledgeable = 0x80BB0000u,
        BadExpectedStreamToBlock = 0x80B40000u,
        BadFilterElementInvalid = 0x80C40000u,
        BadFilterLiteralInvalid = 0x80C50000u,
        BadFilterNotAllowed = 0x80450000u,
        BadFilterOperandCountMismatch = 0x80C30000u,
        BadFilterOperandInvalid = 0x80490000u,
        BadFilterOperatorInvalid = 0x80C10000u,
        BadFilterOperatorUnsupported = 0x80C20000u,
        BadHistoryOperationInvalid = 0x80710000u,
        BadHistoryOperationUnsupported = 0x80720000u,
        BadIdentityChangeNotSupported = 0x80C60000u,
        BadIdentityTokenInvalid = 0x80200000u,
        BadIdentityTokenRejected = 0x80210000u,
        BadIndexRangeInvalid = 0x80360000u,
        BadIndexRangeNoData = 0x80370000u,
        BadInsufficientClientProfile = 0x807C0000u,

        /// <summary>
        /// Indicates that an internal operation/check has failed.
        /// </summary>
        BadInternalError = 0x80020000u,

        /// <summary>
        /// Indicates the supplied argument is invalid.
        /// </summary>
        BadInvalidArgument = 0x80AB0000u,

        BadInvalidSelfReference = 0x80670000u,
        BadInvalidState = 0x80AF0000u,
        BadInvalidTimestamp = 0x80230000u,
        BadInvalidTimestampArgument = 0x80BD0000u,
        /// <summary>
        /// The top byte 0x81 still has its top bits at 10, so masking with 0xC0000000 gives
        /// 0x80000000 (Bad); the extra bit belongs to the sub-code 0x10E, so a test that compares
        /// only the top byte with 0x80 would misclassify these license codes.
        /// </summary>
        BadLicenseExpired = 0x810E0000u,
        BadLicenseLimitsExceeded = 0x810F0000u,
        BadLicenseNotAvailable = 0x81100000u,
        BadMaxAgeInvalid = 0x80700000u,
        BadMaxConnectionsReached = 0x80B70000u,
        BadMessageNotAvailable = 0x807B0000u,
        BadMethodInvalid = 0x80750000u,
        BadMonitoredItemFilterInvalid = 0x80430000u,
        BadMonitoredItemFilterUnsupported = 0x80440000u,
        BadMonitoredItemIdInvalid = 0x80420000u,
        BadMonitoringModeInvalid = 0x80410000u,
        BadNoCommunication = 0x80310000u,
        BadNoContinuationPoints = 0x804B0000u,
        /// <summary>
        /// BadNoData (0x09B) and GoodNoData (0x0A5) differ in sub-code as well as in severity, so
        /// clearing the severity bits of one does not produce the other.
        /// </summary>
        BadNoData = 0x809B0000u,
        BadNoDataAvailable = 0x80B10000u,
        BadNodeAttributesInvalid = 0x80620000u,
        BadNodeClassInvalid = 0x805F0000u,
        BadNodeIdExists = 0x805E0000u,
        BadNodeIdInvalid = 0x80330000u,
        BadNodeIdRejected = 0x805D0000u,
        BadNodeIdUnknown = 0x80340000u,
        BadNoDeleteRights = 0x80690000u,
        BadNodeNotInView = 0x804E0000u,
        BadNoEntryExists = 0x80A00000u,
        BadNoMatch = 0x806F0000u,
        BadNonceInvalid = 0x80240000u,
        BadNoSubscription = 0x80790000u,
        BadNotConnected = 0x808A0000u,
        BadNotFound = 0x803E0000u,

        /// <summary>
        /// Nothing to do.
        /// </summary>
        BadNothingToDo = 0x800F0000u,

        BadNotImplemented = 0x80400000u,
        BadNotReadable = 0x803A0000u,
        BadNotSupported = 0x803D0000u,
        BadNotTypeDefinition = 0x80C80000u,
        BadNotWritable = 0x803B0000u,
        BadNoValidCertificates = 0x80590000u,
        BadObjectDeleted = 0x803F0000u,
        BadOperationAbandoned = 0x80B30000u,

        /// <summary>
        /// Indicates an allocation failure occurred; unable to allocate memory.
        /// </summary>
        BadOutOfMemory = 0x80030000u,

        /// <summary>
        /// Indicates a value supplied as an input argument was out of range.
        /// </summary>
        BadOutOfRange = 0x803C0000u,

        BadOutOfService = 0x808D0000u,
        BadParentNodeIdInvalid = 0x805B0000u,
        BadProtocolVersionUnsupported = 0x80BE0000u,
        BadQueryTooComplex = 0x806E0000u,
        BadReferenceLocalOnly = 0x80680000u,
        BadReferenceNotAllowed = 0x805C0000u,
        BadReferenceTypeIdInvalid = 0x804C0000u,
        BadRefreshInProgress = 0x80970000u,
        BadRequestCancelledByClient = 0x802C0000u,
        BadRequestCancelledByRequest = 0x805A0000u,
        BadRequestHeaderInvalid = 0x802A0000u,
        BadRequestInterrupted = 0x80840000u,
        BadRequestTimeout = 0x80850000u,
        BadRequestTooLarge = 0x80B80000u,
        BadRequestTypeInvalid = 0x80530000u,
        BadResourceUnavailable = 0x80040000u,
        BadResponseTooLarge = 0x80B90000u,
        BadSecureChannelClosed = 0x80860000u,
        BadSecureChannelIdInvalid = 0x80220000u,
        BadSecureChannelTokenUnknown = 0x80870000u,
        BadSecurityChecksFailed = 0x80130000u,
        BadSecurityModeRejected = 0x80540000u,
        BadSecurityPolicyRejected = 0x80550000u,
        BadSempahoreFileMissing = 0x80520000u,
        BadSensorFailure = 0x808C0000u,
        BadSequenceNumberInvalid = 0x80880000u,
        BadSequenceNumberUnknown = 0x807A0000u,
        BadServerHalted = 0x800E0000u,
        BadServerIndexInvalid = 0x806A0000u,
        BadServerNameMissing = 0x80500000u,
        BadServerNotConnected = 0x800D0000u,
        BadServerUriInvalid = 0x804F0000u,
        BadServiceUnsupported = 0x800B0000u,
        BadSessionClosed = 0x80260000u,
        BadSessionIdInvalid = 0x80250000u,
        BadSessionNotActivated = 0x80270000u,
        /// <summary>
        /// 0x0D3 follows BadConditionAlreadyShelved (0x0D1) and BadConditionNotShelved (0x0D2)
        /// numerically, though the name order places them far apart.
        /// </summary>
        BadShelvingTimeOutOfRange = 0x80D30000u,
        BadShutdown = 0x800C0000u,
        BadSourceNodeIdInvalid = 0x80640000u,
        BadStateNotActive = 0x80BF0000u,
        BadStructureMissing = 0x80460000u,
        BadSubscriptionIdInvalid = 0x80280000u,
        BadSyntaxError = 0x80B60000u,
        BadTargetNodeIdInvalid = 0x80650000u,
        /// <summary>
        /// TCP transport codes occupy the contiguous sub-codes 0x07D to 0x083, from
        /// BadTcpServerTooBusy to BadTcpEndpointUrlInvalid, although they are listed here by name.
        /// </summary>
        BadTcpEndpointUrlInvalid = 0x80830000u,
        BadTcpInternalError = 0x80820000u,
        BadTcpMessageTooLarge = 0x80800000u,
        BadTcpMessageTypeInvalid = 0x807E0000u,
        BadTcpNotEnoughResources = 0x80810000u,
        BadTcpSecureChannelUnknown = 0x807F0000u,
        BadTcpServerTooBusy = 0x807D0000u,
        BadTimeout = 0x800A0000u,

        /// <summary>
        /// The requested timestamp is not supported.
        /// </summary>
        BadTimestampNotSupported = 0x80A10000u,

        BadTimestampsToReturnInvalid = 0x802B0000u,
        BadTooManyMatches = 0x806D0000u,
        /// <summary>
        /// 0x0DB is the highest sub-code under the 0x80 top byte; only the license codes,
        /// 0x810E0000 to 0x81100000, are numerically higher.
        /// </summary>
        BadTooManyMonitoredItems = 0x80DB0000u,
        BadTooManyOperations = 0x80100000u,
        BadTooManyPublishRequests = 0x80780000u,
        BadTooManySessions = 0x80560000u,
        BadTooManySubscriptions = 0x80770000u,
        BadTypeDefinitionInvalid = 0x80630000u,
        BadTypeMismatch = 0x80740000u,

        /// <summary>
        /// Indicates an unrecognized error.
        /// </summary>
        BadUnexpectedError = 0x80010000u,

        BadUnknownResponse = 0x80090000u,
        BadUserAccessDenied = 0x801F0000u,
        BadUserSignatureInvalid = 0x80570000u,
        BadViewIdUnknown = 0x806B0000u,
        BadViewParameterMismatch = 0x80CA0000u,
        BadViewTimestampInvalid = 0x80C90000u,
        BadViewVersionInvalid = 0x80CB0000u,
        BadWaitingForInitialData = 0x80320000u,
        BadWaitingForResponse = 0x80B20000u,
        BadWouldBlock = 0x80B50000u,
        /// <summary>
        /// This is the last Bad member; every member above has 0x80 or 0x81 as its top byte, so the
        /// whole Bad group gives (code &amp; 0xC0000000) == 0x80000000.
        /// </summary>
        BadWriteNotSupported = 0x80730000u,

        /// <summary>
        /// Operation completed successfully.
        /// </summary>
        Good = 0u,

        /// <summary>
        /// Good codes keep 0x00 as their top byte, so a Good code with a sub-code is nonzero: code
        /// == Good matches only the bare value, while (code &amp; 0xC0000000) == 0 accepts every
        /// Good member.
        /// </summary>
        GoodCallAgain = 0x00A90000u,

        /// <summary>
        /// Operation completed successfully at reduced accuracy.
        /// </summary>
        GoodClamped = 0x00300000u,

        GoodCommunicationEvent = 0x00A70000u,
        GoodCompletesAsynchronously = 0x002E0000u,
        GoodDataIgnored = 0x00D90000u,
        GoodEntryInserted = 0x00A20000u,
        GoodEntryReplaced = 0x00A30000u,
        GoodLocalOverride = 0x00960000u,
        GoodMoreData = 0x00A60000u,
        GoodNoData = 0x00A50000u,
        GoodNonCriticalTimeout = 0x00AA0000u,
        GoodOverload = 0x002F0000u,
        GoodResultsMayBeIncomplete = 0x00BA0000u,
        GoodShutdownEvent = 0x00A80000u,
        /// <summary>
        /// Sub-codes 0x02D to 0x030 run contiguously through GoodSubscriptionTransferred,
        /// GoodCompletesAsynchronously, GoodOverload and GoodClamped.
        /// </summary>
        GoodSubscriptionTransferred = 0x002D0000u,
        /// <summary>
        /// This is the bare Uncertain severity, 0x40000000; its top bits are 01, so even as a
        /// signed int it is positive (1073741824) and ranks above every Good code, the largest of
        /// which is 0x00D90000.
        /// </summary>
        Uncertain = 0x40000000u,
        UncertainDataSubNormal = 0x40A40000u,
        UncertainEngineeringUnitsExceeded = 0x40940000u,
        /// <summary>
        /// Worked check: 0x40920000 &amp; 0xC0000000 is 0x40000000, marking Uncertain, and
        /// (0x40920000 &gt;&gt; 16) &amp; 0x0FFF gives the sub-code 0x092.
        /// </summary>
        UncertainInitialValue = 0x40920000u,
        UncertainLastUsableValue = 0x40900000u,
        UncertainNoCommunicationLastUsableValue = 0x408F0000u,
        UncertainNotAllNodesAvailable = 0x40C00000u,
        UncertainReferenceNotDeleted = 0x40BC0000u,
        /// <summary>
        /// 0x06C is the lowest Uncertain sub-code; the rest of the group lies between 0x08F and
        /// 0x0C0.
        /// </summary>
        UncertainReferenceOutOfServer = 0x406C0000u,
        UncertainSensorNotAccurate = 0x40930000u,
        UncertainSubNormal = 0x40950000u,
        /// <summary>
        /// This member is listed last, but the highest value in the Uncertain group is
        /// UncertainNotAllNodesAvailable at 0x40C00000.
        /// </summary>
        UncertainSubstituteValue = 0x40910000u
    }
}
