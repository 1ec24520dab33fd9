/*
 * Holds detail texts for node unregistration, one static property per status code name; both
 * properties return empty text.
 */
namespace Opc.DaldaNix.Content.Core.Services.Specialized.UnregisterNodes {

    internal static class OpcUnregisterNodesResourcesDictionary {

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
    }
}
