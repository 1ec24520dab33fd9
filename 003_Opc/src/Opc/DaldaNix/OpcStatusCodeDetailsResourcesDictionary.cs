using System;
using System.Linq;
using System.Reflection.Emit;

using Opc.Ua.v104;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Provides a collection of static and thread safe resources.
    /// </summary>
    internal static class OpcStatusCodeDetailsResourcesDictionary
    {
        /// <summary>
        ///   The operation failed.
        /// </summary>
        internal static string Bad => "The operation failed.";

        /// <summary>
        ///   The aggregate configuration is not valid for the specified node.
        /// </summary>
        internal static string BadAggregateConfigurationRejected => "The aggregate configuration is not valid for the specified node.";

        /// <summary>
        ///   The aggregate value could not be derived due to invalid data inputs.
        /// </summary>
        internal static string BadAggregateInvalidInputs => "The aggregate value could not be derived due to invalid data inputs.";

        /// <summary>
        ///   The requested number of aggregates does not match the requested number of node id's.
        /// </summary>
        internal static string BadAggregateListMismatch => "The requested number of aggregates does not match the requested number of node id's.";

        /// <summary>
        ///   The requested aggregate is not support by the server.
        /// </summary>
        internal static string BadAggregateNotSupported => "The requested aggregate is not support by the server.";

        /// <summary>
        ///   The signature generated with the client certificate is missing or invalid.
        /// </summary>
        internal static string BadApplicationSignatureInvalid => "The signature generated with the client certificate is missing or invalid.";

        /// <summary>
        ///   The client did not specify all of the input arguments for the method.
        /// </summary>
        internal static string BadArgumentsMissing => "The client did not specify all of the input arguments for the method.";

        /// <summary>
        ///   The attribute is not supported for the specified node.
        /// </summary>
        internal static string BadAttributeInvalid => "The attribute is not supported for the specified node.";

        /// <summary>
        ///   No data found to provide upper or lower bound value.
        /// </summary>
        internal static string BadBoundNotFound => "No data found to provide upper or lower bound value.";

        /// <summary>
        ///   The server cannot retrieve a bound for the variable.
        /// </summary>
        internal static string BadBoundNotSupported => "The server cannot retrieve a bound for the variable.";

        /// <summary>
        ///   The browse direction is not valid.
        /// </summary>
        internal static string BadBrowseDirectionInvalid => "The browse direction is not valid.";

        /// <summary>
        ///   The browse name is not unique among nodes that share the same relationship with the parent.
        /// </summary>
        internal static string BadBrowseNameDuplicated => "The browse name is not unique among nodes that share the same relationship with the parent.";

        /// <summary>
        ///   The browse name is invalid.
        /// </summary>
        internal static string BadBrowseNameInvalid => "The browse name is invalid.";

        /// <summary>
        ///   The host name used to connect to a server does not match a host name in the certificate.
        /// </summary>
        internal static string BadCertificateHostNameInvalid => "The host name used to connect to a server does not match a host name in the certificate.";

        /// <summary>
        ///   The certificate provided as a parameter is not valid.
        /// </summary>
        internal static string BadCertificateInvalid => "The certificate provided as a parameter is not valid.";

        /// <summary>
        ///   It was not possible to determine if the issuer certificate has been revoked.
        /// </summary>
        internal static string BadCertificateIssuerRevocationUnknown => "It was not possible to determine if the issuer certificate has been revoked.";

        /// <summary>
        ///   The issuer certificate has been revoked.
        /// </summary>
        internal static string BadCertificateIssuerRevoked => "The issuer certificate has been revoked.";

        /// <summary>
        ///   An issuer certificate has expired or is not yet valid.
        /// </summary>
        internal static string BadCertificateIssuerTimeInvalid => "An issuer certificate has expired or is not yet valid.";

        /// <summary>
        ///   The issuer certificate may not be used for the requested operation.
        /// </summary>
        internal static string BadCertificateIssuerUseNotAllowed => "The issuer certificate may not be used for the requested operation.";

        /// <summary>
        ///   It was not possible to determine if the certificate has been revoked.
        /// </summary>
        internal static string BadCertificateRevocationUnknown => "It was not possible to determine if the certificate has been revoked.";

        /// <summary>
        ///   The certificate has been revoked.
        /// </summary>
        internal static string BadCertificateRevoked => "The certificate has been revoked.";

        /// <summary>
        ///   The certificate has expired or is not yet valid.
        /// </summary>
        internal static string BadCertificateTimeInvalid => "The certificate has expired or is not yet valid.";

        /// <summary>
        ///   The certificate is not trusted.
        /// </summary>
        internal static string BadCertificateUntrusted => "The certificate is not trusted.";

        /// <summary>
        ///   The URI specified does not match the URI in the certificate.
        /// </summary>
        internal static string BadCertificateUriInvalid => "The URI specified does not match the URI in the certificate.";

        /// <summary>
        ///   The certificate may not be used for the requested operation.
        /// </summary>
        internal static string BadCertificateUseNotAllowed => "The certificate may not be used for the requested operation.";

        /// <summary>
        ///   A low level communication error occurred.
        /// </summary>
        internal static string BadCommunicationError => "A low level communication error occurred.";

        /// <summary>
        ///   This condition has already been disabled.
        /// </summary>
        internal static string BadConditionAlreadyDisabled => "This condition has already been disabled.";

        /// <summary>
        ///   This condition has already been enabled.
        /// </summary>
        internal static string BadConditionAlreadyEnabled => "This condition has already been enabled.";

        /// <summary>
        ///   The condition has already been shelved.
        /// </summary>
        internal static string BadConditionAlreadyShelved => "The condition has already been shelved.";

        /// <summary>
        ///   The condition branch has already been acknowledged.
        /// </summary>
        internal static string BadConditionBranchAlreadyAcked => "The condition branch has already been acknowledged.";

        /// <summary>
        ///   The condition branch has already been confirmed.
        /// </summary>
        internal static string BadConditionBranchAlreadyConfirmed => "The condition branch has already been confirmed.";

        /// <summary>
        ///   The property is not available, this condition is disabled.
        /// </summary>
        internal static string BadConditionDisabled => "The property is not available, this condition is disabled.";

        /// <summary>
        ///   The condition is not currently shelved.
        /// </summary>
        internal static string BadConditionNotShelved => "The condition is not currently shelved.";

        /// <summary>
        ///   There is a problem with the configuration that affects the usefulness of the value.
        /// </summary>
        internal static string BadConfigurationError => "There is a problem with the configuration that affects the usefulness of the value.";

        /// <summary>
        ///   The network connection has been closed.
        /// </summary>
        internal static string BadConnectionClosed => "The network connection has been closed.";

        /// <summary>
        ///   Could not establish a network connection to remote server.
        /// </summary>
        internal static string BadConnectionRejected => "Could not establish a network connection to remote server.";

        /// <summary>
        ///   The content filter is not valid.
        /// </summary>
        internal static string BadContentFilterInvalid => "The content filter is not valid.";

        /// <summary>
        ///   The continuation point provide is longer valid.
        /// </summary>
        internal static string BadContinuationPointInvalid => "The continuation point provide is longer valid.";

        /// <summary>
        ///   The data encoding is invalid.
        /// </summary>
        internal static string BadDataEncodingInvalid => "The data encoding is invalid.";

        /// <summary>
        ///   The server does not support the requested data encoding for the node.
        /// </summary>
        internal static string BadDataEncodingUnsupported => "The server does not support the requested data encoding for the node.";

        /// <summary>
        ///   Data is missing due to collection started/stopped/lost.
        /// </summary>
        internal static string BadDataLost => "Data is missing due to collection started/stopped/lost.";

        /// <summary>
        ///   The extension object cannot be (de)serialized because the data type id is not recognized.
        /// </summary>
        internal static string BadDataTypeIdUnknown => "The extension object cannot be (de)serialized because the data type id is not recognized.";

        /// <summary>
        ///   Expected data is unavailable for the requested time range due to an un-mounted volume, an off-line archive or tape,
        ///   or similar reason for temporary unavailability.
        /// </summary>
        internal static string BadDataUnavailable => "Expected data is unavailable for the requested time range due to an un-mounted volume, an off-line archive or tape, or similar reason for temporary unavailability.";

        /// <summary>
        ///   The deadband filter is not valid.
        /// </summary>
        internal static string BadDeadbandFilterInvalid => "The deadband filter is not valid.";

        /// <summary>
        ///   Decoding halted because of invalid data in the stream.
        /// </summary>
        internal static string BadDecodingError => "Decoding halted because of invalid data in the stream.";

        /// <summary>
        ///   The dialog condition is not active.
        /// </summary>
        internal static string BadDialogNotActive => "The dialog condition is not active.";

        /// <summary>
        ///   The response is not valid for the dialog.
        /// </summary>
        internal static string BadDialogResponseInvalid => "The response is not valid for the dialog.";

        /// <summary>
        ///   The server has disconnected from the client.
        /// </summary>
        internal static string BadDisconnect => "The server has disconnected from the client.";

        /// <summary>
        ///   No discovery URL was specified.
        /// </summary>
        internal static string BadDiscoveryUrlMissing => "No discovery URL was specified.";

        /// <summary>
        ///   The reference type between the nodes is already defined.
        /// </summary>
        internal static string BadDuplicateReferenceNotAllowed => "The reference type between the nodes is already defined.";

        /// <summary>
        ///   Encoding halted because of invalid data in the objects being serialized.
        /// </summary>
        internal static string BadEncodingError => "Encoding halted because of invalid data in the objects being serialized.";

        /// <summary>
        ///   The message encoding/decoding limits imposed by the stack have been exceeded.
        /// </summary>
        internal static string BadEncodingLimitsExceeded => "The message encoding/decoding limits imposed by the stack have been exceeded.";

        /// <summary>
        ///   Cannot move beyond end of the stream.
        /// </summary>
        internal static string BadEndOfStream => "Cannot move beyond end of the stream.";

        /// <summary>
        ///   The data or event was not successfully inserted because a matching entry exists.
        /// </summary>
        internal static string BadEntryExists => "The data or event was not successfully inserted because a matching entry exists.";

        /// <summary>
        ///   The event filter is not valid.
        /// </summary>
        internal static string BadEventFilterInvalid => "The event filter is not valid.";

        /// <summary>
        ///   The specified event id is not recognized.
        /// </summary>
        internal static string BadEventIdUnknown => "The specified event id is not recognized.";

        /// <summary>
        ///   The event cannot be acknowledged.
        /// </summary>
        internal static string BadEventNotAcknowledgeable => "The event cannot be acknowledged.";

        /// <summary>
        ///   The stream did not return all data requested (possibly because it is a non-blocking stream).
        /// </summary>
        internal static string BadExpectedStreamToBlock => "The stream did not return all data requested (possibly because it is a non-blocking stream).";

        /// <summary>
        ///   The referenced element is not a valid element in the content filter.
        /// </summary>
        internal static string BadFilterElementInvalid => "The referenced element is not a valid element in the content filter.";

        /// <summary>
        ///   The referenced literal is not a valid value.
        /// </summary>
        internal static string BadFilterLiteralInvalid => "The referenced literal is not a valid value.";

        /// <summary>
        ///   A monitoring filter cannot be used in combination with the attribute specified.
        /// </summary>
        internal static string BadFilterNotAllowed => "A monitoring filter cannot be used in combination with the attribute specified.";

        /// <summary>
        ///   The number of operands provided for the filter operator was less then expected for the operand provided.
        /// </summary>
        internal static string BadFilterOperandCountMismatch => "The number of operands provided for the filter operator was less then expected for the operand provided.";

        /// <summary>
        ///   The operand used in a content filter is not valid.
        /// </summary>
        internal static string BadFilterOperandInvalid => "The operand used in a content filter is not valid.";

        /// <summary>
        ///   An unregognized operator was provided in a filter.
        /// </summary>
        internal static string BadFilterOperatorInvalid => "An unregognized operator was provided in a filter.";

        /// <summary>
        ///   A valid operator was provided, but the server does not provide support for this filter operator.
        /// </summary>
        internal static string BadFilterOperatorUnsupported => "A valid operator was provided, but the server does not provide support for this filter operator.";

        /// <summary>
        ///   The history details parameter is not valid.
        /// </summary>
        internal static string BadHistoryOperationInvalid => "The history details parameter is not valid.";

        /// <summary>
        ///   The server does not support the requested operation.
        /// </summary>
        internal static string BadHistoryOperationUnsupported => "The server does not support the requested operation.";

        /// <summary>
        ///   The server does not support changing the user identity assigned to the session.
        /// </summary>
        internal static string BadIdentityChangeNotSupported => "The server does not support changing the user identity assigned to the session.";

        /// <summary>
        ///   The user identity token is not valid.
        /// </summary>
        internal static string BadIdentityTokenInvalid => "The user identity token is not valid.";

        /// <summary>
        ///   The user identity token is valid but the server has rejected it.
        /// </summary>
        internal static string BadIdentityTokenRejected => "The user identity token is valid but the server has rejected it.";

        /// <summary>
        ///   The syntax of the index range parameter is invalid.
        /// </summary>
        internal static string BadIndexRangeInvalid => "The syntax of the index range parameter is invalid.";

        /// <summary>
        ///   No data exists within the range of indexes specified.
        /// </summary>
        internal static string BadIndexRangeNoData => "No data exists within the range of indexes specified.";

        /// <summary>
        ///   The client of the current session does not support one or more profiles that are necessary for the subscription.
        /// </summary>
        internal static string BadInsufficientClientProfile => "The client of the current session does not support one or more profiles that are necessary for the subscription.";

        /// <summary>
        ///   An internal error occurred as a result of a programming or configuration error.
        /// </summary>
        internal static string BadInternalError => "An internal error occurred as a result of a programming or configuration error.";

        /// <summary>
        ///   One or more arguments are invalid.
        /// </summary>
        internal static string BadInvalidArgument => "One or more arguments are invalid.";

        /// <summary>
        ///   The server does not allow this type of self reference on this node.
        /// </summary>
        internal static string BadInvalidSelfReference => "The server does not allow this type of self reference on this node.";

        /// <summary>
        ///   The operation cannot be completed because the object is closed, uninitialized or in some other invalid state.
        /// </summary>
        internal static string BadInvalidState => "The operation cannot be completed because the object is closed, uninitialized or in some other invalid state.";

        /// <summary>
        ///   The timestamp is outside the range allowed by the server.
        /// </summary>
        internal static string BadInvalidTimestamp => "The timestamp is outside the range allowed by the server.";

        /// <summary>
        ///   The defined timestamp to return was invalid.
        /// </summary>
        internal static string BadInvalidTimestampArgument => "The defined timestamp to return was invalid.";

        /// <summary>
        ///   The max age parameter is invalid.
        /// </summary>
        internal static string BadMaxAgeInvalid => "The max age parameter is invalid.";

        /// <summary>
        ///   The operation could not be finished because all available connections are in use.
        /// </summary>
        internal static string BadMaxConnectionsReached => "The operation could not be finished because all available connections are in use.";

        /// <summary>
        ///   The requested notification message is no longer available.
        /// </summary>
        internal static string BadMessageNotAvailable => "The requested notification message is no longer available.";

        /// <summary>
        ///   The method id does not refer to a method for the specified object.
        /// </summary>
        internal static string BadMethodInvalid => "The method id does not refer to a method for the specified object.";

        /// <summary>
        ///   The monitored item filter parameter is not valid.
        /// </summary>
        internal static string BadMonitoredItemFilterInvalid => "The monitored item filter parameter is not valid.";

        /// <summary>
        ///   The server does not support the requested monitored item filter.
        /// </summary>
        internal static string BadMonitoredItemFilterUnsupported => "The server does not support the requested monitored item filter.";

        /// <summary>
        ///   The monitoring item id does not refer to a valid monitored item.
        /// </summary>
        internal static string BadMonitoredItemIdInvalid => "The monitoring item id does not refer to a valid monitored item.";

        /// <summary>
        ///   The monitoring mode is invalid.
        /// </summary>
        internal static string BadMonitoringModeInvalid => "The monitoring mode is invalid.";

        /// <summary>
        ///   Communication with the data source is defined, but not established, and there is no last known value available.
        /// </summary>
        internal static string BadNoCommunication => "Communication with the data source is defined, but not established, and there is no last known value available.";

        /// <summary>
        ///   The operation could not be processed because all continuation points have been allocated.
        /// </summary>
        internal static string BadNoContinuationPoints => "The operation could not be processed because all continuation points have been allocated.";

        /// <summary>
        ///   No data exists for the requested time range or event filter.
        /// </summary>
        internal static string BadNoData => "No data exists for the requested time range or event filter.";

        /// <summary>
        ///   No data is currently available for reading from a non-blocking stream.
        /// </summary>
        internal static string BadNoDataAvailable => "No data is currently available for reading from a non-blocking stream.";

        /// <summary>
        ///   The node attributes are not valid for the node class.
        /// </summary>
        internal static string BadNodeAttributesInvalid => "The node attributes are not valid for the node class.";

        /// <summary>
        ///   The node class is not valid.
        /// </summary>
        internal static string BadNodeClassInvalid => "The node class is not valid.";

        /// <summary>
        ///   The requested node id is already used by another node.
        /// </summary>
        internal static string BadNodeIdExists => "The requested node id is already used by another node.";

        /// <summary>
        ///   The syntax of the node id is not valid.
        /// </summary>
        internal static string BadNodeIdInvalid => "The syntax of the node id is not valid.";

        /// <summary>
        ///   The requested node id was reject because it was either invalid or server does not allow node ids to be specified by the client.
        /// </summary>
        internal static string BadNodeIdRejected => "The requested node id was reject because it was either invalid or server does not allow node ids to be specified by the client.";

        /// <summary>
        ///   The node id refers to a node that does not exist in the server address space.
        /// </summary>
        internal static string BadNodeIdUnknown => "The node id refers to a node that does not exist in the server address space.";

        /// <summary>
        ///   The server will not allow the node to be deleted.
        /// </summary>
        internal static string BadNoDeleteRights => "The server will not allow the node to be deleted.";

        /// <summary>
        ///   The node is not part of the view.
        /// </summary>
        internal static string BadNodeNotInView => "The node is not part of the view.";

        /// <summary>
        ///   The data or event was not successfully updated because no matching entry exists.
        /// </summary>
        internal static string BadNoEntryExists => "The data or event was not successfully updated because no matching entry exists.";

        /// <summary>
        ///   The requested operation has no match to return.
        /// </summary>
        internal static string BadNoMatch => "The requested operation has no match to return.";

        /// <summary>
        ///   The nonce does appear to be not a random value or it is not the correct length.
        /// </summary>
        internal static string BadNonceInvalid => "The nonce does appear to be not a random value or it is not the correct length.";

        /// <summary>
        ///   There is no subscription available for this session.
        /// </summary>
        internal static string BadNoSubscription => "There is no subscription available for this session.";

        /// <summary>
        ///   The variable should receive its value from another variable, but has never been configured to do so.
        /// </summary>
        internal static string BadNotConnected => "The variable should receive its value from another variable, but has never been configured to do so.";

        /// <summary>
        ///   A requested item was not found or a search operation ended without success.
        /// </summary>
        internal static string BadNotFound => "A requested item was not found or a search operation ended without success.";

        /// <summary>
        ///   There was nothing to do because the client passed a list of operations with no elements.
        /// </summary>
        internal static string BadNothingToDo => "There was nothing to do because the client passed a list of operations with no elements.";

        /// <summary>
        ///   Requested operation is not implemented.
        /// </summary>
        internal static string BadNotImplemented => "Requested operation is not implemented.";

        /// <summary>
        ///   The access level does not allow reading or subscribing to the Node.
        /// </summary>
        internal static string BadNotReadable => "The access level does not allow reading or subscribing to the Node.";

        /// <summary>
        ///   The requested operation is not supported.
        /// </summary>
        internal static string BadNotSupported => "The requested operation is not supported.";

        /// <summary>
        ///   The provided Nodeid was not a type definition nodeid.
        /// </summary>
        internal static string BadNotTypeDefinition => "The provided Nodeid was not a type definition nodeid.";

        /// <summary>
        ///   The access level does not allow writing to the node.
        /// </summary>
        internal static string BadNotWritable => "The access level does not allow writing to the node.";

        /// <summary>
        ///   The client did not provide at least one software certificate that is valid and meets the profile requirements for the server.
        /// </summary>
        internal static string BadNoValidCertificates => "The client did not provide at least one software certificate that is valid and meets the profile requirements for the server.";

        /// <summary>
        ///   The object cannot be used because it has been deleted.
        /// </summary>
        internal static string BadObjectDeleted => "The object cannot be used because it has been deleted.";

        /// <summary>
        ///   The asynchronous operation was abandoned by the caller.
        /// </summary>
        internal static string BadOperationAbandoned => "The asynchronous operation was abandoned by the caller.";

        /// <summary>
        ///   Not enough memory to complete the operation.
        /// </summary>
        internal static string BadOutOfMemory => "Not enough memory to complete the operation.";

        /// <summary>
        ///   The value was out of range.
        /// </summary>
        internal static string BadOutOfRange => "The value was out of range.";

        /// <summary>
        ///   The source of the data is not operational.
        /// </summary>
        internal static string BadOutOfService => "The source of the data is not operational.";

        /// <summary>
        ///   The parent node id does not to refer to a valid node.
        /// </summary>
        internal static string BadParentNodeIdInvalid => "The parent node id does not to refer to a valid node.";

        /// <summary>
        ///   The applications do not have compatible protocol versions.
        /// </summary>
        internal static string BadProtocolVersionUnsupported => "The applications do not have compatible protocol versions.";

        /// <summary>
        ///   The requested operation requires too many resources in the server.
        /// </summary>
        internal static string BadQueryTooComplex => "The requested operation requires too many resources in the server.";

        /// <summary>
        ///   The reference type is not valid for a reference to a remote server.
        /// </summary>
        internal static string BadReferenceLocalOnly => "The reference type is not valid for a reference to a remote server.";

        /// <summary>
        ///   The reference could not be created because it violates constraints imposed by the data model.
        /// </summary>
        internal static string BadReferenceNotAllowed => "The reference could not be created because it violates constraints imposed by the data model.";

        /// <summary>
        ///   The operation could not be processed because all continuation points have been allocated.
        /// </summary>
        internal static string BadReferenceTypeIdInvalid => "The operation could not be processed because all continuation points have been allocated.";

        /// <summary>
        ///   This condition refresh failed, a condition refresh operation is already in progress.
        /// </summary>
        internal static string BadRefreshInProgress => "This condition refresh failed, a condition refresh operation is already in progress.";

        /// <summary>
        ///   The request was cancelled by the client.
        /// </summary>
        internal static string BadRequestCancelledByClient => "The request was cancelled by the client.";

        /// <summary>
        ///   The request was cancelled by the client with the cancel service.
        /// </summary>
        internal static string BadRequestCancelledByRequest => "The request was cancelled by the client with the cancel service.";

        /// <summary>
        ///   The header for the request is missing or invalid.
        /// </summary>
        internal static string BadRequestHeaderInvalid => "The header for the request is missing or invalid.";

        /// <summary>
        ///   The request could not be sent because of a network interruption.
        /// </summary>
        internal static string BadRequestInterrupted => "The request could not be sent because of a network interruption.";

        /// <summary>
        ///   Timeout occurred while processing the request.
        /// </summary>
        internal static string BadRequestTimeout => "Timeout occurred while processing the request.";

        /// <summary>
        ///   The request message size exceeds limits set by the server.
        /// </summary>
        internal static string BadRequestTooLarge => "The request message size exceeds limits set by the server.";

        /// <summary>
        ///   The security token request type is not valid.
        /// </summary>
        internal static string BadRequestTypeInvalid => "The security token request type is not valid.";

        /// <summary>
        ///   An operating system resource is not available.
        /// </summary>
        internal static string BadResourceUnavailable => "An operating system resource is not available.";

        /// <summary>
        ///   The response message size exceeds limits set by the client.
        /// </summary>
        internal static string BadResponseTooLarge => "The response message size exceeds limits set by the client.";

        /// <summary>
        ///   The secure channel has been closed.
        /// </summary>
        internal static string BadSecureChannelClosed => "The secure channel has been closed.";

        /// <summary>
        ///   The specified secure channel is no longer valid.
        /// </summary>
        internal static string BadSecureChannelIdInvalid => "The specified secure channel is no longer valid.";

        /// <summary>
        ///   The token has expired or is not recognized.
        /// </summary>
        internal static string BadSecureChannelTokenUnknown => "The token has expired or is not recognized.";

        /// <summary>
        ///   An error occurred verifying security.
        /// </summary>
        internal static string BadSecurityChecksFailed => "An error occurred verifying security.";

        /// <summary>
        ///   The security mode does not meet the requirements set by the server.
        /// </summary>
        internal static string BadSecurityModeRejected => "The security mode does not meet the requirements set by the server.";

        /// <summary>
        ///   The security policy does not meet the requirements set by the server.
        /// </summary>
        internal static string BadSecurityPolicyRejected => "The security policy does not meet the requirements set by the server.";

        /// <summary>
        ///   The semaphore file specified by the client is not valid.
        /// </summary>
        internal static string BadSempahoreFileMissing => "The semaphore file specified by the client is not valid.";

        /// <summary>
        ///   There has been a failure in the sensor from which the value is derived by the device/data source.
        /// </summary>
        internal static string BadSensorFailure => "There has been a failure in the sensor from which the value is derived by the device/data source.";

        /// <summary>
        ///   The sequence number is not valid.
        /// </summary>
        internal static string BadSequenceNumberInvalid => "The sequence number is not valid.";

        /// <summary>
        ///   The sequence number is unknown to the server.
        /// </summary>
        internal static string BadSequenceNumberUnknown => "The sequence number is unknown to the server.";

        /// <summary>
        ///    The server has stopped and cannot process any requests.
        /// </summary>
        internal static string BadServerHalted => "The server has stopped and cannot process any requests.";

        /// <summary>
        ///   The server index is not valid.
        /// </summary>
        internal static string BadServerIndexInvalid => "The server index is not valid.";

        /// <summary>
        ///   No ServerName was specified.
        /// </summary>
        internal static string BadServerNameMissing => "No ServerName was specified.";

        /// <summary>
        ///   The operation could not complete because the client is not connected to the server.
        /// </summary>
        internal static string BadServerNotConnected => "The operation could not complete because the client is not connected to the server.";

        /// <summary>
        ///   The ServerUri is not a valid URI.
        /// </summary>
        internal static string BadServerUriInvalid => "The ServerUri is not a valid URI.";

        /// <summary>
        ///   The server does not support the requested service.
        /// </summary>
        internal static string BadServiceUnsupported => "The server does not support the requested service.";

        /// <summary>
        ///   The session was closed by the client.
        /// </summary>
        internal static string BadSessionClosed => "The session was closed by the client.";

        /// <summary>
        ///   The session id is not valid.
        /// </summary>
        internal static string BadSessionIdInvalid => "The session id is not valid.";

        /// <summary>
        ///   The session cannot be used because ActivateSession has not been called.
        /// </summary>
        internal static string BadSessionNotActivated => "The session cannot be used because ActivateSession has not been called.";

        /// <summary>
        ///   The shelving time not within an acceptable range.
        /// </summary>
        internal static string BadShelvingTimeOutOfRange => "The shelving time not within an acceptable range.";

        /// <summary>
        ///   The operation was cancelled because the application is shutting down.
        /// </summary>
        internal static string BadShutdown => "The operation was cancelled because the application is shutting down.";

        /// <summary>
        ///   The source node id does not reference a valid node.
        /// </summary>
        internal static string BadSourceNodeIdInvalid => "The source node id does not reference a valid node.";

        /// <summary>
        ///   The sub-state machine is not currently active.
        /// </summary>
        internal static string BadStateNotActive => "The sub-state machine is not currently active.";

        /// <summary>
        ///   A mandatory structured parameter was missing or null.
        /// </summary>
        internal static string BadStructureMissing => "A mandatory structured parameter was missing or null.";

        /// <summary>
        ///   The subscription id is not valid.
        /// </summary>
        internal static string BadSubscriptionIdInvalid => "The subscription id is not valid.";

        /// <summary>
        ///   A value had an invalid syntax.
        /// </summary>
        internal static string BadSyntaxError => "A value had an invalid syntax.";

        /// <summary>
        ///   The target node id does not reference a valid node.
        /// </summary>
        internal static string BadTargetNodeIdInvalid => "The target node id does not reference a valid node.";

        /// <summary>
        ///   The server does not recognize the query string specified.
        /// </summary>
        internal static string BadTcpEndpointUrlInvalid => "The server does not recognize the query string specified.";

        /// <summary>
        ///   An internal error occurred.
        /// </summary>
        internal static string BadTcpInternalError => "An internal error occurred.";

        /// <summary>
        ///   The size of the message specified in the header is too large.
        /// </summary>
        internal static string BadTcpMessageTooLarge => "The size of the message specified in the header is too large.";

        /// <summary>
        ///   The type of the message specified in the header invalid.
        /// </summary>
        internal static string BadTcpMessageTypeInvalid => "The type of the message specified in the header invalid.";

        /// <summary>
        ///   There are not enough resources to process the request.
        /// </summary>
        internal static string BadTcpNotEnoughResources => "There are not enough resources to process the request.";

        /// <summary>
        ///   The secure channel id and/or token id is not currently in use.
        /// </summary>
        internal static string BadTcpSecureChannelUnknown => "The secure channel id and/or token id is not currently in use.";

        /// <summary>
        ///   The server cannot process the request because it is too busy.
        /// </summary>
        internal static string BadTcpServerTooBusy => "The server cannot process the request because it is too busy.";

        /// <summary>
        ///   The operation timed out.
        /// </summary>
        internal static string BadTimeout => "The operation timed out.";

        /// <summary>
        ///   The client requested history using a timestamp format the server does not support
        ///   (i.e requested server timestamp when server only supports source timestamp).
        /// </summary>
        internal static string BadTimestampNotSupported => "The client requested history using a timestamp format the server does not support (i.e requested server timestamp when server only supports source timestamp).";

        /// <summary>
        ///   The timestamps to return parameter is invalid.
        /// </summary>
        internal static string BadTimestampsToReturnInvalid => "The timestamps to return parameter is invalid.";

        /// <summary>
        ///   The requested operation has too many matches to return.
        /// </summary>
        internal static string BadTooManyMatches => "The requested operation has too many matches to return.";

        /// <summary>
        ///   The request could not be processed because there are too many monitored items in the subscription.
        /// </summary>
        internal static string BadTooManyMonitoredItems => "The request could not be processed because there are too many monitored items in the subscription.";

        /// <summary>
        ///   The request could not be processed because it specified too many operations.
        /// </summary>
        internal static string BadTooManyOperations => "The request could not be processed because it specified too many operations.";

        /// <summary>
        ///   The server has reached the maximum number of queued publish requests.
        /// </summary>
        internal static string BadTooManyPublishRequests => "The server has reached the maximum number of queued publish requests.";

        /// <summary>
        ///   The server has reached its maximum number of sessions.
        /// </summary>
        internal static string BadTooManySessions => "The server has reached its maximum number of sessions.";

        /// <summary>
        ///   The server has reached its maximum number of subscriptions.
        /// </summary>
        internal static string BadTooManySubscriptions => "The server has reached its maximum number of subscriptions.";

        /// <summary>
        ///   The type definition node id does not reference an appropriate type node.
        /// </summary>
        internal static string BadTypeDefinitionInvalid => "The type definition node id does not reference an appropriate type node.";

        /// <summary>
        ///   The value supplied for the attribute is not of the same type as the attribute's value.
        /// </summary>
        internal static string BadTypeMismatch => "The value supplied for the attribute is not of the same type as the attribute's value.";

        /// <summary>
        ///   An unexpected error occurred.
        /// </summary>
        internal static string BadUnexpectedError => "An unexpected error occurred.";

        /// <summary>
        ///   An unrecognized response was received from the server.
        /// </summary>
        internal static string BadUnknownResponse => "An unrecognized response was received from the server.";

        /// <summary>
        ///   User does not have permission to perform the requested operation.
        /// </summary>
        internal static string BadUserAccessDenied => "User does not have permission to perform the requested operation.";

        /// <summary>
        ///   The user token signature is missing or invalid.
        /// </summary>
        internal static string BadUserSignatureInvalid => "The user token signature is missing or invalid.";

        /// <summary>
        ///   The view id does not refer to a valid view node.
        /// </summary>
        internal static string BadViewIdUnknown => "The view id does not refer to a valid view node.";

        /// <summary>
        ///   The view parameters are not consistent with each other.
        /// </summary>
        internal static string BadViewParameterMismatch => "The view parameters are not consistent with each other.";

        /// <summary>
        ///   The view timestamp is not available or not supported.
        /// </summary>
        internal static string BadViewTimestampInvalid => "The view timestamp is not available or not supported.";

        /// <summary>
        ///   The view version is not available or not supported.
        /// </summary>
        internal static string BadViewVersionInvalid => "The view version is not available or not supported.";

        /// <summary>
        ///   Waiting for the server to obtain values from the underlying data source.
        /// </summary>
        internal static string BadWaitingForInitialData => "Waiting for the server to obtain values from the underlying data source.";

        /// <summary>
        ///   The asynchronous operation is waiting for a response.
        /// </summary>
        internal static string BadWaitingForResponse => "The asynchronous operation is waiting for a response.";

        /// <summary>
        ///   Non blocking behaviour is required and the operation would block.
        /// </summary>
        internal static string BadWouldBlock => "Non blocking behaviour is required and the operation would block.";

        /// <summary>
        ///   The server not does support writing the combination of value, status and timestamps provided.
        /// </summary>
        internal static string BadWriteNotSupported => "The server not does support writing the combination of value, status and timestamps provided.";

        /// <summary>
        ///   The operation completed successfully.
        /// </summary>
        internal static string Good => "The operation completed successfully.";

        /// <summary>
        ///   The operation is not finished and needs to be called again.
        /// </summary>
        internal static string GoodCallAgain => "The operation is not finished and needs to be called again.";

        /// <summary>
        ///   The value written was accepted but was clamped.
        /// </summary>
        internal static string GoodClamped => "The value written was accepted but was clamped.";

        /// <summary>
        ///   The communication layer has raised an event.
        /// </summary>
        internal static string GoodCommunicationEvent => "The communication layer has raised an event.";

        /// <summary>
        ///   The processing will complete asynchronously.
        /// </summary>
        internal static string GoodCompletesAsynchronously => "The processing will complete asynchronously.";

        /// <summary>
        ///   The request pecifies fields which are not valid for the event type or cannot be saved by the historian.
        /// </summary>
        internal static string GoodDataIgnored => "The request pecifies fields which are not valid for the event type or cannot be saved by the historian.";

        /// <summary>
        ///   The data or event was successfully inserted into the historical database.
        /// </summary>
        internal static string GoodEntryInserted => "The data or event was successfully inserted into the historical database.";

        /// <summary>
        ///   The data or event field was successfully replaced in the historical database.
        /// </summary>
        internal static string GoodEntryReplaced => "The data or event field was successfully replaced in the historical database.";

        /// <summary>
        ///   The value has been overridden.
        /// </summary>
        internal static string GoodLocalOverride => "The value has been overridden.";

        /// <summary>
        ///   The data or event field was successfully replaced in the historical database.
        /// </summary>
        internal static string GoodMoreData => "The data or event field was successfully replaced in the historical database.";

        /// <summary>
        ///   No data exists for the requested time range or event filter.
        /// </summary>
        internal static string GoodNoData => "No data exists for the requested time range or event filter.";

        /// <summary>
        ///   A non-critical timeout occurred.
        /// </summary>
        internal static string GoodNonCriticalTimeout => "A non-critical timeout occurred.";

        /// <summary>
        ///   Sampling has slowed down due to resource limitations.
        /// </summary>
        internal static string GoodOverload => "Sampling has slowed down due to resource limitations.";

        /// <summary>
        ///   The server should have followed a reference to a node in a remote server but did not. The result set may be incomplete.
        /// </summary>
        internal static string GoodResultsMayBeIncomplete => "The server should have followed a reference to a node in a remote server but did not. The result set may be incomplete.";

        /// <summary>
        ///   The system is shutting down.
        /// </summary>
        internal static string GoodShutdownEvent => "The system is shutting down.";

        /// <summary>
        ///   The subscription was transferred to another session.
        /// </summary>
        internal static string GoodSubscriptionTransferred => "The subscription was transferred to another session.";

        /// <summary>
        ///   The operation completed however its outputs may not be usable.
        /// </summary>
        internal static string Uncertain => "The operation completed however its outputs may not be usable.";

        /// <summary>
        ///   The value is derived from multiple values and has less than the required number of Good values.
        /// </summary>
        internal static string UncertainDataSubNormal => "The value is derived from multiple values and has less than the required number of Good values.";

        /// <summary>
        ///   The value is outside of the range of values defined for this parameter.
        /// </summary>
        internal static string UncertainEngineeringUnitsExceeded => "The value is outside of the range of values defined for this parameter.";

        /// <summary>
        ///   The value is an initial value for a variable that normally receives its value from another variable.
        /// </summary>
        internal static string UncertainInitialValue => "The value is an initial value for a variable that normally receives its value from another variable.";

        /// <summary>
        ///   Whatever was updating this value has stopped doing so.
        /// </summary>
        internal static string UncertainLastUsableValue => "Whatever was updating this value has stopped doing so.";

        /// <summary>
        ///   Communication to the data source has failed. The variable value is the last value that had a good quality.
        /// </summary>
        internal static string UncertainNoCommunicationLastUsableValue => "Communication to the data source has failed. The variable value is the last value that had a good quality.";

        /// <summary>
        ///   The list of references may not be complete because the underlying system is not available.
        /// </summary>
        internal static string UncertainNotAllNodesAvailable => "The list of references may not be complete because the underlying system is not available.";

        /// <summary>
        ///   The server was not able to delete all target references.
        /// </summary>
        internal static string UncertainReferenceNotDeleted => "The server was not able to delete all target references.";

        /// <summary>
        ///   One of the references to follow in the relative path references to a node in the address space in another server.
        /// </summary>
        internal static string UncertainReferenceOutOfServer => "One of the references to follow in the relative path references to a node in the address space in another server.";

        /// <summary>
        ///   The value is at one of the sensor limits.
        /// </summary>
        internal static string UncertainSensorNotAccurate => "The value is at one of the sensor limits.";

        /// <summary>
        ///   The value is derived from multiple sources and has less than the required number of Good sources.
        /// </summary>
        internal static string UncertainSubNormal => "The value is derived from multiple sources and has less than the required number of Good sources.";

        /// <summary>
        ///   The value is an operational value that was manually overwritten.
        /// </summary>
        internal static string UncertainSubstituteValue => "The value is an operational value that was manually overwritten.";
    }
}
namespace Opc.DaldaNix
{
    using Opc.Ua.v104;
    using System;
    using System.Diagnostics;
    using System.Text;

    /// <summary>
    ///   Implements a structure field for class building and invocation.
    /// </summary>
    /// <remarks>
    ///   Structure fields are data fields defined on a structure resp. a structure
    ///   way of organizing other subpart data fields of primitive data content.
    /// </remarks>
    internal class OpcStructDataFieldInfo : OpcDataFieldInfo, IOpcContainer<StructureField>
    {
        /// <summary>
        ///   Contains a reference to the source of definition.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly StructureField content;

        /// <summary>
        ///   Holds the switch value to assign to matching instances to build and invoke.
        /// </summary>
        private readonly int switchValue;

        /// <summary>
        ///   Holds the cached instance of the <see cref="Length"/> property.
        /// </summary>
        private OpcMemberLength memberLength;

        /// <summary>
        ///   Holds the cached instance of the <see cref="Switch"/> property.
        /// </summary>
        private OpcMemberSwitch memberSwitch;

        #region Constructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcStructDataFieldInfo"/> class.
        /// </summary>
        /// <param name="content">The content of this field.</param>
        /// <param name="reflectedType">The reflected type.</param>
        /// <param name="declaringType">The declaring type.</param>
        /// <param name="fieldType">The field type.</param>
        /// <param name="name">The name of this field.</param>
        /// <param name="switchValue">
        ///   The switch value assigned that defines the type of the data.
        ///   Use <c>-1</c> to automatically determine the switch value.
        /// </param>
        public OpcStructDataFieldInfo(StructureField content, OpcDataTypeInfo reflectedType, OpcDataTypeInfo declaringType,
            OpcDataTypeInfo fieldType, string name, int switchValue)
            : base(reflectedType, declaringType, fieldType, name)
        {
            // Content is required because Documentation, Length, Switch and GetLength all
            // dereference it without a null check.
            Guard.ThrowIfNull(content, nameof(content));

            this.content = content;
            // The value is kept as given, including -1. The Switch getter resolves -1 lazily,
            // because the owning structure definition may still be incomplete at construction
            // time.
            this.switchValue = switchValue;
        }

        #endregion

        #region Properties

        /// <summary>
        ///   Gets the content of this field.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        StructureField IOpcContainer<StructureField>.Content => this.content;

        /// <summary>
        /// The non-generic container returns the same StructureField as the generic one, boxed as
        /// object.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object IOpcContainer.Content => this.content;

        /// <summary>
        ///   Gets the comment or documentation summary for this member
        ///   already transformed into a human readable format.
        /// </summary>
        public override string Documentation => this.content.Description.Text;

        /// <summary>
        ///   Gets the length hint for fields of array content.
        /// </summary>
        public override OpcMemberLength Length
        {
            get
            {
                // The length is cached on first use. When there are no dimensions, or more than
                // one, nothing is stored, and the property returns null and recomputes on each
                // access.
                if (this.memberLength == null)
                {
                    var arrayDimensions = this.content.ArrayDimensions;
                    // A length hint is given only for one-dimensional arrays. A null dimension
                    // list, an empty list, or a multi-dimensional list all yield null, and callers
                    // must use GetLength for those.
                    if (arrayDimensions != null && arrayDimensions.Count == 1)
                    {
                        // The single dimension value is passed through unchanged. Its conversion
                        // and any meaning of zero are left to OpcMemberLength.
                        this.memberLength = new OpcMemberLength(arrayDimensions[0]);
                    }
                }
                // The result may be null for fields without exactly one array dimension.
                return this.memberLength;
            }
        }

        /// <summary>
        ///   Gets the switch value of this field if it's a switch field.
        /// </summary>
        /// <seealso cref="switchValue"/>
        public override OpcMemberSwitch Switch
        {
            get
            {
                // The switch is computed once and then cached. A null result is not cached, so a
                // field that is neither switched nor optional repeats these checks on every read.
                if (this.memberSwitch == null)
                {
                    // An explicit switch value wins over the optional flag. The constructor treats
                    // -1 as the marker for "determine automatically", so only -1 falls through to
                    // the lookup below.
                    if (this.switchValue != -1)
                    {
                        // When the switch value is given explicitly, the field matches only
                        // instances whose selector equals it. This differs from the optional case,
                        // which builds the switch from a position index instead.
                        this.memberSwitch = OpcMemberSwitch.Equals(this.switchValue);
                    }
                    else if (this.content.IsOptional == true)
                    {
                        // Optional field, determine the correct switch value
                        // because the the field definition is expected to be
                        // a structure definition based on the reflected type.
                        if (this.ReflectedType is OpcDataTypeDefinitionInfo definition &&
                            definition.GetContent() is StructureDefinition structure)
                        {
                            // The switch index counts only the optional fields declared before
                            // this one in the structure definition, so mandatory fields never
                            // shift it. For fields A (optional), B (mandatory), C (optional) and D
                            // (optional), with this field being D, A and C are counted and the
                            // index is 2.
                            var index = 0;
                            var fields = structure.Fields;
                            for (int i = 0; i < fields.Count; i++)
                            {
                                var @field = fields[i];
                                // The match is by reference, not by value, so this field's content
                                // must be the very StructureField object held in the definition's
                                // field list. If it is not, the loop runs to the end and the index
                                // becomes the count of all optional fields in the structure.
                                if (ReferenceEquals(@field, this.content))
                                    break;

                                // IsOptional is compared to true, so a null or false flag counts
                                // the field as mandatory and leaves the index unchanged.
                                if (@field.IsOptional == true)
                                    ++index;
                            }

                            // The index is stored only when the reflected type is a data type
                            // definition whose content is a StructureDefinition. Otherwise the
                            // cache stays null, this getter returns null, and the same checks run
                            // again on the next access.
                            this.memberSwitch = new OpcMemberSwitch(index);
                        }
                    }
                }
                // The result may be null when the field has no explicit switch value and is either
                // mandatory or not declared in a structure definition.
                return this.memberSwitch;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        ///    Gets the array length of a specified dimension.
        /// </summary>
        /// <param name="dimension">
        ///   The index of the dimension to return.
        /// </param>
        /// <returns>
        ///   The size of the specified dimension.
        /// </returns>
        public override int GetLength(int dimension)
        {
            // Checks run before the dimension list is read. Whatever ValidateDimension rejects,
            // such as an out-of-range index, fails here before the zero fallback below is reached.
            ValidateDimension(dimension);

            var arrayDimensions = this.content.ArrayDimensions;
            // A missing dimension list, or an index at or past its count, returns 0 instead of
            // throwing. For a one-dimensional field, GetLength(1) therefore returns 0.
            if (arrayDimensions == null || dimension >= arrayDimensions.Count)
                return 0;

            // The stored dimension is converted through ToLength, so the returned size follows
            // that conversion and is not necessarily the raw dimension value.
            return ToLength(arrayDimensions[dimension]);
        }

        /// <summary>
        ///   Gets the value of this field from the specified instance of its declared type.
        /// </summary>
        /// <param name="instance">The instance to retrieve the value from</param>
        /// <returns>
        ///   The requested value of the target instance.
        /// </returns>
        public override object GetValue(object instance)
        {
            // Reading is delegated to the shared base helper, which resolves the value through
            // this field's metadata.
            return ReadMemberValue(this, instance);
        }

        /// <summary>
        ///   Sets the value of this field for a specified instance of its declared type.
        /// </summary>
        /// <param name="instance">The instance to change.</param>
        /// <param name="value">The value to set.</param>
        public override void SetValue(object instance, object value)
        {
            // Writing goes through the same shared helper used for reading, so get and set follow
            // the same rules for resolving the field on the instance.
            WriteMemberValue(this, instance, value);
        }

        #endregion
    }
}
