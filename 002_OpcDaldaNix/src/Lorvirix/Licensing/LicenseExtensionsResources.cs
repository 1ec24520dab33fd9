namespace Lorvirix.Licensing {
    [System.Reflection.Obfuscation(StripAfterObfuscation = false)]
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class LicenseExtensionsResources {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal LicenseExtensionsResources() {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    resourceMan = ResourceManagerFactory.CreateResources<LicenseExtensionsResources>(AssemblyProvider.GetAssembly(), ResourceStringCache.Lookup(414898668));
                }

                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ContactByOem {
            get { return ResourceManager.GetString(ResourceStringCache.Lookup(414898582), resourceCulture); }
        }

        internal static string ContactByLorvirix {
            get { return ResourceManager.GetString(ResourceStringCache.Lookup(414898565), resourceCulture); }
        }

        internal static string EvaluationNote {
            get { return ResourceManager.GetString(ResourceStringCache.Lookup(414898604), resourceCulture); }
        }

        internal static string EvaluationSolution {
            get { return ResourceManager.GetString(ResourceStringCache.Lookup(414898513), resourceCulture); }
        }

        internal static string ExpiredNote {
            get { return ResourceManager.GetString(ResourceStringCache.Lookup(414898558), resourceCulture); }
        }

        internal static string ExpiredSolution {
            get { return ResourceManager.GetString(ResourceStringCache.Lookup(414898540), resourceCulture); }
        }

        internal static string Message {
            get { return ResourceManager.GetString(ResourceStringCache.Lookup(415008559), resourceCulture); }
        }

        internal static string SupportExpiredNote {
            get { return ResourceManager.GetString(ResourceStringCache.Lookup(414898454), resourceCulture); }
        }

        internal static string SupportExpiredSolution {
            get { return ResourceManager.GetString(ResourceStringCache.Lookup(414898495), resourceCulture); }
        }

        internal static string Title {
            get { return ResourceManager.GetString(ResourceStringCache.Lookup(415010211), resourceCulture); }
        }
    }
}
