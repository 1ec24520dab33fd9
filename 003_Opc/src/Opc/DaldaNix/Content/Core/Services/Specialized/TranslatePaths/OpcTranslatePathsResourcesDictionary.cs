/*
 * Supplies fixed English detail texts for status codes of the path-translation service, read by
 * GetDetails for TranslatePaths through a reflection lookup on the exact OpcStatusCode member
 * name.
 */
namespace Opc.DaldaNix.Content.Core.Services.Specialized.TranslatePaths {

    internal static class OpcTranslatePathsResourcesDictionary {

        internal static string BadBrowseNameInvalid {
            get {
                return "This code indicates that a TargetName was missing in a RelativePath.";
            }
        }

        /// <summary>
        /// Empty text is treated as missing, so BadNodeIdInvalid and BadNodeIdUnknown fall back to
        /// the general description, while the other six properties return their own text.
        /// </summary>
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

        internal static string BadNoMatch {
            get {
                return "The requested relativePath cannot be resolved to a target to return.";
            }
        }

        internal static string BadNothingToDo {
            get {
                return "This code indicates that the relativePath contained an empty list.";
            }
        }

        internal static string BadQueryTooComplex {
            get {
                return "The requested operation requires too many resources in the server.";
            }
        }

        internal static string BadTooManyMatches {
            get {
                return "The requested operation has too many matches to return. Users should use queries for large" +
                    " result sets. Servers should allow at least 10 matches before returning this error code.";
            }
        }

        /// <summary>
        /// Not a Bad code, yet it is looked up the same way, so any status name, good or uncertain,
        /// can carry a detail text.
        /// </summary>
        internal static string UncertainReferenceOutOfServer {
            get {
                return "The path element has targets which are in another server.";
            }
        }
    }
}
