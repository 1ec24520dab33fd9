/*
 * Holds the fixed English message texts used by the OPC UA client for connection, disconnection,
 * missing-address and endpoint-security failures. Each one is a static property that returns a
 * constant string.
 */
namespace Opc.DaldaNix.Client {

    internal static class OpcClientResourcesDictionary {

        internal static string CouldNotConnect {
            get {
                return "Could not connect to OPC UA server.";
            }
        }

        internal static string CouldNotDisconnect {
            get {
                return "Could not disconnect from OPC UA server.";
            }
        }

        internal static string MissingServerAddress {
            get {
                return "The ServerAddress must be specified.";
            }
        }
        /// <summary>
        /// This message is for the case where no endpoint offered by the server matches the policy
        /// set in Security.EndpointPolicy.
        /// </summary>
        internal static string SecurityChecksFailed {
            get {
                return "The server does not offer an endpoint its policy configuration matches the endpoint policy configuration set-up in Security.EndpointPolicy.";
            }
        }

    }

}
