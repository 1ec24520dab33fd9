namespace Lorvirix {
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [System.Reflection.Obfuscation(StripAfterObfuscation = false)]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class GuardResources {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal GuardResources() {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    resourceMan = ResourceManagerFactory.CreateResources<GuardResources>(AssemblyProvider.GetAssembly(), ResourceStringCache.Lookup(414896131));
                }

                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string StringIsEmpty {
            get { return ResourceManager.GetString(ResourceStringCache.Lookup(414896183), resourceCulture); }
        }
    }
}
