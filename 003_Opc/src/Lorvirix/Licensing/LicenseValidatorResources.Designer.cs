namespace Lorvirix.Licensing
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [System.Reflection.Obfuscation(StripAfterObfuscation=false)]
    internal class LicenseValidatorResources
    {
        
        private static System.Resources.ResourceManager resourceMan;
        
        private static System.Globalization.CultureInfo resourceCulture;
        
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LicenseValidatorResources()
        {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    resourceMan = ResourceManagerFactory.Create<LicenseValidatorResources>(ProductNames.GetNamespaceName(), "Lorvirix.License.Validator");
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
        
        internal static string LicenseFeatureIsMissing
        {
            get
            {
                return ResourceManager.GetString("LicenseFeatureIsMissing", resourceCulture);
            }
        }
        
        internal static string LicenseIsExpired
        {
            get
            {
                return ResourceManager.GetString("LicenseIsExpired", resourceCulture);
            }
        }
        
        internal static string LicenseIsExpired_InEvaluation
        {
            get
            {
                return ResourceManager.GetString("LicenseIsExpired_InEvaluation", resourceCulture);
            }
        }
        
        internal static string LicenseIsInvalid
        {
            get
            {
                return ResourceManager.GetString("LicenseIsInvalid", resourceCulture);
            }
        }
        
        internal static string LicenseIsInvalid_InstancesExceeded
        {
            get
            {
                return ResourceManager.GetString("LicenseIsInvalid_InstancesExceeded", resourceCulture);
            }
        }
        
        internal static string LicenseIsInvalid_MachineCodeInvalid
        {
            get
            {
                return ResourceManager.GetString("LicenseIsInvalid_MachineCodeInvalid", resourceCulture);
            }
        }
        
        internal static string LicenseIsInvalid_RuntimeExceeded
        {
            get
            {
                return ResourceManager.GetString("LicenseIsInvalid_RuntimeExceeded", resourceCulture);
            }
        }
        
        internal static string LicenseOptionIsMissing
        {
            get
            {
                return ResourceManager.GetString("LicenseOptionIsMissing", resourceCulture);
            }
        }
        
        internal static string LicenseSupportIsExpired
        {
            get
            {
                return ResourceManager.GetString("LicenseSupportIsExpired", resourceCulture);
            }
        }
    }
}
