namespace Lorvirix.Licensing
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [System.Reflection.Obfuscation(StripAfterObfuscation=false)]
    internal class LicenseExtensionsResources
    {
        
        private static System.Resources.ResourceManager resourceMan;
        
        private static System.Globalization.CultureInfo resourceCulture;
        
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LicenseExtensionsResources()
        {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    resourceMan = ResourceManagerFactory.Create<LicenseExtensionsResources>(ProductNames.GetNamespaceName(), "Lorvirix.License");
                }
                return resourceMan;
            }
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        
        internal static string ContactByOem
        {
            get
            {
                return ResourceManager.GetString("ContactByOem", resourceCulture);
            }
        }
        
        internal static string ContactByLorvirix
        {
            get
            {
                return ResourceManager.GetString("ContactByLorvirix", resourceCulture);
            }
        }
        
        internal static string EvaluationNote
        {
            get
            {
                return ResourceManager.GetString("EvaluationNote", resourceCulture);
            }
        }
        
        internal static string EvaluationSolution
        {
            get
            {
                return ResourceManager.GetString("EvaluationSolution", resourceCulture);
            }
        }
        
        internal static string ExpiredNote
        {
            get
            {
                return ResourceManager.GetString("ExpiredNote", resourceCulture);
            }
        }
        
        internal static string ExpiredSolution
        {
            get
            {
                return ResourceManager.GetString("ExpiredSolution", resourceCulture);
            }
        }
        
        internal static string Message
        {
            get
            {
                return ResourceManager.GetString("Message", resourceCulture);
            }
        }
        
        internal static string SupportExpiredNote
        {
            get
            {
                return ResourceManager.GetString("SupportExpiredNote", resourceCulture);
            }
        }
        
        internal static string SupportExpiredSolution
        {
            get
            {
                return ResourceManager.GetString("SupportExpiredSolution", resourceCulture);
            }
        }
        
        internal static string Title
        {
            get
            {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
    }
}
