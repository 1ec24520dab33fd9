namespace Lorvirix.Licensing {
    [System.Reflection.Obfuscation(StripAfterObfuscation = false)]
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    internal class LicenseValidatorResources {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal LicenseValidatorResources() {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    resourceMan = ResourceManagerFactory.CreateResources<LicenseValidatorResources>(AssemblyProvider.GetAssembly(), ResourceStringCache.Lookup(414898256));
                }

                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string LicenseFeatureIsMissing {
            get { return ResourceManager.GetString(ResourceStringCache.Lookup(414898288), resourceCulture); }
        }

        internal static string LicenseIsExpired {
            get { return ResourceManager.GetString(ResourceStringCache.Lookup(414898194), resourceCulture); }
        }

        internal static string LicenseIsExpired_InEvaluation {
            get { return ResourceManager.GetString(ResourceStringCache.Lookup(414898181), resourceCulture); }
        }

        internal static string LicenseIsInvalid {
            get { return ResourceManager.GetString(ResourceStringCache.Lookup(414899161), resourceCulture); }
        }

        internal static string LicenseIsInvalid_InstancesExceeded {
            get { return ResourceManager.GetString(ResourceStringCache.Lookup(414899136), resourceCulture); }
        }

        internal static string LicenseIsInvalid_MachineCodeInvalid {
            get { return ResourceManager.GetString(ResourceStringCache.Lookup(414899097), resourceCulture); }
        }

        internal static string LicenseIsInvalid_RuntimeExceeded {
            get { return ResourceManager.GetString(ResourceStringCache.Lookup(414899127), resourceCulture); }
        }

        internal static string LicenseOptionIsMissing {
            get { return ResourceManager.GetString(ResourceStringCache.Lookup(414899022), resourceCulture); }
        }

        internal static string LicenseSupportIsExpired {
            get { return ResourceManager.GetString(ResourceStringCache.Lookup(414899051), resourceCulture); }
        }
    }
}
