namespace Opc.DaldaNix.Content.Core.Services.Specialized.SubscribeNodes {
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Reflection;
    using System.Resources;

    /// <summary>
    ///   Strongly-typed and parameterized string resources used by Opc.DaldaNix.Client for the translation purposes.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode()]
    internal class OpcSubscribeNodesResources {

        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal OpcSubscribeNodesResources() {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    ResourceManager temp = new ResourceManager("Opc.DaldaNix.Content.Core.Services.Specialized.SubscribeNodes" +
                            ".OpcSubscribeNodesResources", typeof(OpcSubscribeNodesResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string BadAttributeInvalid {
            get {
                return ResourceManager.GetString("BadAttributeInvalid", resourceCulture);
            }
        }

        internal static string BadDataEncodingInvalid {
            get {
                return ResourceManager.GetString("BadDataEncodingInvalid", resourceCulture);
            }
        }

        internal static string BadDataEncodingUnsupported {
            get {
                return ResourceManager.GetString("BadDataEncodingUnsupported", resourceCulture);
            }
        }

        internal static string BadFilterNotAllowed {
            get {
                return ResourceManager.GetString("BadFilterNotAllowed", resourceCulture);
            }
        }

        internal static string BadIndexRangeInvalid {
            get {
                return ResourceManager.GetString("BadIndexRangeInvalid", resourceCulture);
            }
        }

        internal static string BadIndexRangeNoData {
            get {
                return ResourceManager.GetString("BadIndexRangeNoData", resourceCulture);
            }
        }

        internal static string BadMonitoredItemFilterInvalid {
            get {
                return ResourceManager.GetString("BadMonitoredItemFilterInvalid", resourceCulture);
            }
        }

        internal static string BadMonitoredItemFilterUnsupported {
            get {
                return ResourceManager.GetString("BadMonitoredItemFilterUnsupported", resourceCulture);
            }
        }

        internal static string BadMonitoringModeInvalid {
            get {
                return ResourceManager.GetString("BadMonitoringModeInvalid", resourceCulture);
            }
        }

        internal static string BadNodeIdInvalid {
            get {
                return ResourceManager.GetString("BadNodeIdInvalid", resourceCulture);
            }
        }

        internal static string BadNodeIdUnknown {
            get {
                return ResourceManager.GetString("BadNodeIdUnknown", resourceCulture);
            }
        }

        internal static string BadNothingToDo {
            get {
                return ResourceManager.GetString("BadNothingToDo", resourceCulture);
            }
        }

        internal static string BadSubscriptionIdInvalid {
            get {
                return ResourceManager.GetString("BadSubscriptionIdInvalid", resourceCulture);
            }
        }

        internal static string BadTimestampsToReturnInvalid {
            get {
                return ResourceManager.GetString("BadTimestampsToReturnInvalid", resourceCulture);
            }
        }

        internal static string BadTooManyMonitoredItems {
            get {
                return ResourceManager.GetString("BadTooManyMonitoredItems", resourceCulture);
            }
        }

        internal static string BadTooManyOperations {
            get {
                return ResourceManager.GetString("BadTooManyOperations", resourceCulture);
            }
        }

        internal static string BadTooManySubscriptions {
            get {
                return ResourceManager.GetString("BadTooManySubscriptions", resourceCulture);
            }
        }
    }
}
