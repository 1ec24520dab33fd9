/*
 * Turns an optional service type and a status code into a human-readable detail message.
 * GetDetails picks a per-service dictionary class and asks GetString to read, by reflection, the
 * static non-public string property named after the status code. Any null, missing, non-string or
 * blank result, or a null service type, ends in the status code's own GetDescription text.
 */
namespace Opc.DaldaNix.Services
{
    using Opc.DaldaNix.Content.Core.Services.Generic.CallMethods;
    using Opc.DaldaNix.Content.Core.Services.Generic.ReadNodes;
    using Opc.DaldaNix.Content.Core.Services.Generic.WriteNodes;
    using Opc.DaldaNix.Content.Core.Services.Specialized.AddNodes;
    using Opc.DaldaNix.Content.Core.Services.Specialized.AddReferences;
    using Opc.DaldaNix.Content.Core.Services.Specialized.DeleteNodes;
    using Opc.DaldaNix.Content.Core.Services.Specialized.DeleteReferences;
    using Opc.DaldaNix.Content.Core.Services.Specialized.SubscribeNodes;
    using Opc.DaldaNix.Content.Core.Services.Specialized.TranslatePaths;
    using System;
    using System.Reflection;

    /// <summary>
    ///   Defines a set of OPC UA service type extension methods.
    /// </summary>
    internal static class OpcServiceTypeExtensions {

        /// <summary>
        ///   Gets the details message for the specified status code related to the service type.
        /// </summary>
        /// <param name="serviceType">
        ///   The OPC UA service type to be used for the message retrieval.
        /// </param>
        /// <param name="statusCode">
        ///   The OPC UA status code to be used for the message retrieval.
        /// </param>
        /// <returns>
        ///   A <see cref="String"/> representing the details message.
        /// </returns>
        public static String GetDetails(this OpcServiceType? serviceType, OpcStatusCode statusCode) {
            String details = null;

            // With no service context, only the status code's generic description applies.
            if (serviceType == null) {
                details = statusCode.GetDescription();
            }
            else {
                // Service types with no branch here leave details null and take the general
                // description below.
                if (serviceType == OpcServiceType.ReadNodes) {
                    details = GetString(typeof(OpcReadNodesResourcesDictionary), statusCode);
                }
                else if (serviceType == OpcServiceType.WriteNodes) {
                    details = GetString(typeof(OpcWriteNodesResourcesDictionary), statusCode);
                }
                else if (serviceType == OpcServiceType.CallMethods) {
                    details = GetString(typeof(OpcCallMethodsResourcesDictionary), statusCode);
                }
                else if (serviceType == OpcServiceType.AddNodes) {
                    details = GetString(typeof(OpcAddNodesResourcesDictionary), statusCode);
                }
                else if (serviceType == OpcServiceType.DeleteNodes) {
                    details = GetString(typeof(OpcDeleteNodesResourcesDictionary), statusCode);
                }
                else if (serviceType == OpcServiceType.AddReferences) {
                    details = GetString(typeof(OpcAddReferencesResourcesDictionary), statusCode);
                }
                else if (serviceType == OpcServiceType.DeleteReferences) {
                    details = GetString(typeof(OpcDeleteReferencesResourcesDictionary), statusCode);
                }
                else if (serviceType == OpcServiceType.TranslatePaths) {
                    details = GetString(typeof(OpcTranslatePathsResourcesDictionary), statusCode);
                }
                else if (serviceType == OpcServiceType.CreateSubscription ||
                        serviceType == OpcServiceType.ModifySubscription ||
                        serviceType == OpcServiceType.DeleteSubscription) {
                    // The three subscription service types share one dictionary.
                    details = GetString(typeof(OpcSubscribeNodesResourcesDictionary), statusCode);
                }

                // For example, WriteNodes with BadOutOfRange returns that dictionary's range text.
                // WriteNodes with BadNodeIdUnknown gets an empty property, GetString turns it into
                // null, and this fallback supplies the general description.
                if (details == null) {
                    details = statusCode.GetDescription();
                }
            }

            return details;
        }

        private static String GetString(Type dictionaryType, OpcStatusCode statusCode) {
            String details = null;

            // A value that is not a named member, such as a raw number cast to OpcStatusCode, has
            // no name to look up and yields null.
            if (Enum.IsDefined(typeof(OpcStatusCode), statusCode)) {
                var name = Enum.GetName(typeof(OpcStatusCode), statusCode);
                // BindingFlags.NonPublic matches the internal properties of the dictionary
                // classes. A missing property stops the chain at ?., and a non-string value
                // becomes null through as.
                details = dictionaryType
                    .GetProperty(name, BindingFlags.Static | BindingFlags.NonPublic)?
                        .GetValue(null) as String;
                // Trimming before the emptiness check makes whitespace-only text count as absent
                // too.
                details = details?.Trim();

                if (String.IsNullOrEmpty(details)) {
                    details = null;
                }
            }

            return details;
        }
    }
}
