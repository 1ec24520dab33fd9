/*
 * Supplies fixed English detail texts for status codes returned by the write-nodes service, one
 * static read-only property per code. OpcServiceTypeExtensions.GetString finds a property by
 * reflection using the exact OpcStatusCode member name, trims its text, and treats empty text as
 * absent, so GetDetails then falls back to the code's general description.
 */
namespace Opc.DaldaNix.Content.Core.Services.Generic.WriteNodes {

    /// <summary>
    /// Property names must match OpcStatusCode member names exactly and must stay static and
    /// non-public. A renamed or public property is not found by the lookup, and its text is
    /// silently replaced by the general description.
    /// </summary>
    internal static class OpcWriteNodesResourcesDictionary {

        internal static string BadAttributeInvalid {
            get {
                // Empty text, so the lookup treats this code as having no write-specific detail.
                return "";
            }
        }

        internal static string BadDataEncodingUnsupported {
            get {
                return "";
            }
        }

        internal static string BadIndexRangeInvalid {
            get {
                return "";
            }
        }

        internal static string BadIndexRangeNoData {
            get {
                return "";
            }
        }

        internal static string BadLocaleNotSupported {
            get {
                return "The locale in the requested write operation is not supported.";
            }
        }

        internal static string BadNoCommunication {
            get {
                return "";
            }
        }

        internal static string BadNodeIdInvalid {
            get {
                return "";
            }
        }

        internal static string BadNodeIdUnknown {
            get {
                return "";
            }
        }

        internal static string BadNothingToDo {
            get {
                return "";
            }
        }

        internal static string BadNotWritable {
            get {
                return "";
            }
        }

        internal static string BadOutOfRange {
            get {
                // Returned after trimming when a WriteNodes result carries BadOutOfRange. The two
                // literals are joined at compile time into one sentence.
                return "If a client attempts to write a value outside the valid range like a value not contained in " +
                    "the enumeration data type of a node, the server shall return this status for that node.";
            }
        }

        internal static string BadTooManyOperations {
            get {
                return "";
            }
        }

        internal static string BadTypeMismatch {
            get {
                return "";
            }
        }

        internal static string BadUserAccessDenied {
            get {
                return "";
            }
        }

        internal static string BadWriteNotSupported {
            get {
                return "The requested write operation is not supported. If a client attempts to write any value, qua" +
                    "lity, timestamp combination and the server does not support the requested combination (which co" +
                    "uld be a single quantity such as just timestamp), then the server shall not perform any write o" +
                    "n this node and shall return this status for that node.";
            }
        }

        internal static string GoodCompletesAsynchronously {
            get {
                return "The value was successfully written to an intermediate system but the server does not know if" +
                    " the data source was updated properly.";
            }
        }
    }
}
