using System.Globalization;
using System.Resources;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides the texts of the status formatting. The texts of the resources are not part of the code:
    /// the formats hold only the values formatted into them, and the resource manager has no texts (a
    /// lookup gives <c>null</c>, so no description is added to a status).
    /// </summary>
    internal static class Strings
    {
        /// <summary>
        /// The format of a status with a description: {0} the code value, {1} the code, {2} the description.
        /// </summary>
        internal static string OpcStatusToStringResult => "{1} ({0}): {2}";

        /// <summary>
        /// The format of a status without a description: {0} the code value, {1} the code.
        /// </summary>
        internal static string OpcStatusToStringResultWithoutInfo => "{1} ({0})";

        internal static string ErrorHistoryValueWithIndexIsOutOfRange => "ErrorHistoryValueWithIndexIsOutOfRange: {0}";
        internal static string ErrorHistoryValueWithSameTimestampAlreadyExists => "ErrorHistoryValueWithSameTimestampAlreadyExists: {0}";
        internal static string ErrorHistoryValueWithTimestampIsOutOfRange => "ErrorHistoryValueWithTimestampIsOutOfRange: {0}";
        internal static string ErrorHistoryValueWithTimestampIsUnavailable => "ErrorHistoryValueWithTimestampIsUnavailable: {0}";

        /// <summary>
        /// Gets the resource manager of the status descriptions.
        /// </summary>
        internal static ResourceManager ResourceManager { get; } = new EmptyResourceManager();

        private sealed class EmptyResourceManager : ResourceManager
        {
            public override string GetString(string name) => null;

            public override string GetString(string name, CultureInfo culture) => null;
        }
    }
}
