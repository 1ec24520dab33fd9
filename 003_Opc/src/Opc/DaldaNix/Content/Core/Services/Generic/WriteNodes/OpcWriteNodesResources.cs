namespace Opc.DaldaNix.Content.Core.Services.Generic.WriteNodes {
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
    internal class OpcWriteNodesResources {

        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal OpcWriteNodesResources() {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    ResourceManager temp = new ResourceManager("Opc.DaldaNix.Content.Core.Services.Specialized.WriteNodes.OpcWr" +
                            "iteNodesResources", typeof(OpcWriteNodesResources).Assembly);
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

        internal static string BadDataEncodingUnsupported {
            get {
                return ResourceManager.GetString("BadDataEncodingUnsupported", resourceCulture);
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

        internal static string BadLocaleNotSupported {
            get {
                return ResourceManager.GetString("BadLocaleNotSupported", resourceCulture);
            }
        }

        internal static string BadNoCommunication {
            get {
                return ResourceManager.GetString("BadNoCommunication", resourceCulture);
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

        internal static string BadNotWritable {
            get {
                return ResourceManager.GetString("BadNotWritable", resourceCulture);
            }
        }

        internal static string BadOutOfRange {
            get {
                return ResourceManager.GetString("BadOutOfRange", resourceCulture);
            }
        }

        internal static string BadTooManyOperations {
            get {
                return ResourceManager.GetString("BadTooManyOperations", resourceCulture);
            }
        }

        internal static string BadTypeMismatch {
            get {
                return ResourceManager.GetString("BadTypeMismatch", resourceCulture);
            }
        }

        internal static string BadUserAccessDenied {
            get {
                return ResourceManager.GetString("BadUserAccessDenied", resourceCulture);
            }
        }

        internal static string BadWriteNotSupported {
            get {
                return ResourceManager.GetString("BadWriteNotSupported", resourceCulture);
            }
        }

        internal static string GoodCompletesAsynchronously {
            get {
                return ResourceManager.GetString("GoodCompletesAsynchronously", resourceCulture);
            }
        }
    }
}
