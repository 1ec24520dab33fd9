/*
 * Supplies fixed English detail texts for status codes of the subscription services, and
 * GetDetails reads this class for CreateSubscription, ModifySubscription and DeleteSubscription
 * alike. Each static non-public property is found by reflection under the exact OpcStatusCode
 * member name. A property returning empty text counts as missing, so the caller falls back to the
 * code's general description.
 */
namespace Opc.DaldaNix.Content.Core.Services.Specialized.SubscribeNodes {

    /// <summary>
    /// Adding a property whose name is not a defined OpcStatusCode member has no effect, since the
    /// lookup starts from the enum name of the code.
    /// </summary>
    internal static class OpcSubscribeNodesResourcesDictionary {

        /// <summary>
        /// Only BadIndexRangeNoData, BadTooManyOperations and BadTooManySubscriptions return text
        /// here, so every other code listed falls back to its general description.
        /// </summary>
        internal static string BadAttributeInvalid {
            get {
                return "";
            }
        }

        internal static string BadDataEncodingInvalid {
            get {
                return "";
            }
        }

        internal static string BadDataEncodingUnsupported {
            get {
                return "";
            }
        }

        internal static string BadFilterNotAllowed {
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
                return "If the ArrayDimensions have a fixed length that can not change and no data exists within th" +
                    "e range of indexes specified, BadIndexRangeNoData is returned when creating a monitored item. O" +
                    "therwise if the length of the array is dynamic, the server shall return this status in a publis" +
                    "h response for the monitored item if no data exists within the range.";
            }
        }

        internal static string BadMonitoredItemFilterInvalid {
            get {
                return "";
            }
        }

        internal static string BadMonitoredItemFilterUnsupported {
            get {
                return "";
            }
        }

        internal static string BadMonitoringModeInvalid {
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

        internal static string BadSubscriptionIdInvalid {
            get {
                return "";
            }
        }

        internal static string BadTimestampsToReturnInvalid {
            get {
                return "";
            }
        }

        internal static string BadTooManyMonitoredItems {
            get {
                return "";
            }
        }

        internal static string BadTooManyOperations {
            get {
                // Keyed by BadTooManyOperations, so a subscription result with that code shows
                // this text.
                return "The server has reached its maximum number of monitored items.";
            }
        }

        internal static string BadTooManySubscriptions {
            get {
                return "The server has reached its maximum number of subscriptions.";
            }
        }
    }
}
