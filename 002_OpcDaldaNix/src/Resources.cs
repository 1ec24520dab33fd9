/*
 * Holds the SDK's message texts as static string properties, each returning the resource name
 * itself, followed by a colon and positional placeholders when callers format values into it.
 * Callers that need an instance reach the single shared DefaultResources through
 * Resources.Default, and OpcResources holds two more texts in the same form. Nothing is loaded at
 * run time, so the texts are the same in every culture.
 */
namespace Opc.DaldaNix
{
    // The texts of these resources are not part of the code; each text is made from the name of its
    // resource (and the placeholders of the values a caller formats into it).

    /// <summary>
    /// Provides the texts of the messages of the SDK.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Texts without placeholders come back unchanged from string.Format, because extra
        /// arguments are ignored.
        /// </summary>
        internal static string Error_InvalidEnumValue => "Error_InvalidEnumValue";
        internal static string Error_NeutralCultureNotSupported => "Error_NeutralCultureNotSupported";
        /// <summary>
        /// The _2 suffix matches the two placeholders. Formatting with the values X and Y gives
        /// "Error_RetrieveSpecialFolderFailed_2: X Y", and passing only one value makes
        /// string.Format throw a FormatException.
        /// </summary>
        internal static string Error_RetrieveSpecialFolderFailed_2 => "Error_RetrieveSpecialFolderFailed_2: {0} {1}";
        internal static string Error_SpecialFolderNotFound_2 => "Error_SpecialFolderNotFound_2: {0} {1}";
        internal static string Error_SpecialFolderWriteProtected_2 => "Error_SpecialFolderWriteProtected_2: {0} {1}";
        /// <summary>
        /// The history read texts have no placeholders, so they carry no start time, end time or
        /// value count.
        /// </summary>
        internal static string OpcReadNodeHistory_InvalidEndTime => "OpcReadNodeHistory_InvalidEndTime";
        internal static string OpcReadNodeHistory_InvalidStartTime => "OpcReadNodeHistory_InvalidStartTime";
        internal static string OpcReadNodeHistory_NoStartOrEndTime => "OpcReadNodeHistory_NoStartOrEndTime";
        internal static string OpcReadNodeHistory_NoStartOrEndTimeAndNoNumberOfValues => "OpcReadNodeHistory_NoStartOrEndTimeAndNoNumberOfValues";
        internal static string OpcReadNodeHistory_NoStartTimeOrEndTime => "OpcReadNodeHistory_NoStartTimeOrEndTime";
        internal static string OpcSubscription_NotCreated => "OpcSubscription_NotCreated";
        internal static string OpcUa_DeserializeTypeDictionaryError => "OpcUa_DeserializeTypeDictionaryError";
        internal static string OpcUa_SerializeTypeDictionaryError => "OpcUa_SerializeTypeDictionaryError";
        /// <summary>
        /// The one placeholder takes the value the caller reports about the invalid data.
        /// </summary>
        internal static string OpcUa_TypeDictionaryHasInvalidData => "OpcUa_TypeDictionaryHasInvalidData: {0}";
        internal static string OpcUa_TypeDictionaryHasNoData => "OpcUa_TypeDictionaryHasNoData";
        internal static string ReadBufferOutOfRangeException => "ReadBufferOutOfRangeException";
        internal static string ReadNodeActionNotSupportedException => "ReadNodeActionNotSupportedException";
        internal static string SeekNodeActionNotSupportedException => "SeekNodeActionNotSupportedException";
        internal static string SeekOriginNotSupportedException => "SeekOriginNotSupportedException";
        internal static string ServerHostingContinue => "ServerHostingContinue";
        internal static string ServerNotStarted => "ServerNotStarted";
        internal static string ServerOperationNotStopped => "ServerOperationNotStopped";
        internal static string ServerResumeException => "ServerResumeException";
        internal static string ServerStartFailed => "ServerStartFailed";
        internal static string ServerStartWithoutAddresses => "ServerStartWithoutAddresses";
        internal static string ServerStarted => "ServerStarted";
        internal static string ServerStarting => "ServerStarting";
        internal static string ServerStopException => "ServerStopException";
        internal static string ServerSuspendException => "ServerSuspendException";
        internal static string ServerUriNotSupported => "ServerUriNotSupported";
        internal static string SetNodeLengthActionNotSupportedException => "SetNodeLengthActionNotSupportedException";
        /// <summary>
        /// Formatting with 3 gives "Text_ListCountFormatExact: 3". Text_ListEmpty is the text to
        /// use when there is no count.
        /// </summary>
        internal static string Text_ListCountFormatExact => "Text_ListCountFormatExact: {0}";
        internal static string Text_ListEmpty => "Text_ListEmpty";
        internal static string WriteNodeActionNotSupportedException => "WriteNodeActionNotSupportedException";
        internal static string WriteNodeValueDifferentInvalidException => "WriteNodeValueDifferentInvalidException";

        /// <summary>
        /// Gets the default instance of the texts used as an instance.
        /// </summary>
        internal static DefaultResources Default { get; } = new DefaultResources();

        /// <summary>
        /// Provides the texts used through an instance.
        /// </summary>
        internal sealed class DefaultResources
        {
            /// <summary>
            /// Reached as Resources.Default.MSG_ExceptionMessageContext. Its two placeholders are
            /// filled by position, the same as the static texts.
            /// </summary>
            internal string MSG_ExceptionMessageContext => "MSG_ExceptionMessageContext: {0} {1}";
        }
    }

    /// <summary>
    /// Provides the texts of the messages of the SDK (the same as <see cref="Resources"/>).
    /// </summary>
    internal static class OpcResources
    {
        internal static string CultureMustNotBeNeutral => "CultureMustNotBeNeutral";
        /// <summary>
        /// Takes three values, and formatting it with fewer throws a FormatException.
        /// </summary>
        internal static string OpcNodeAccessContextFormat => "OpcNodeAccessContextFormat: {0} {1} {2}";
    }
}
