using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Opc.DaldaNix.Services
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode]
    internal class OpcAddNodesResources
    {
        private static ResourceManager resourceMan;
        
        private static CultureInfo resourceCulture;
        
        internal OpcAddNodesResources()
        {
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null)) {
                    ResourceManager temp = new ResourceManager("Opc.DaldaNix.Content.Core.Services.Specialized.AddNodes.OpcAddNodesResources", typeof(OpcAddNodesResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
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

        internal static string BadBrowseNameDuplicated
        {
            get
            {
                return ResourceManager.GetString("BadBrowseNameDuplicated", resourceCulture);
            }
        }

        internal static string BadBrowseNameInvalid
        {
            get
            {
                return ResourceManager.GetString("BadBrowseNameInvalid", resourceCulture);
            }
        }
        
        internal static string BadNodeAttributesInvalid
        {
            get
            {
                return ResourceManager.GetString("BadNodeAttributesInvalid", resourceCulture);
            }
        }
        
        internal static string BadNodeClassInvalid
        {
            get
            {
                return ResourceManager.GetString("BadNodeClassInvalid", resourceCulture);
            }
        }
        
        internal static string BadNodeIdRejected
        {
            get
            {
                return ResourceManager.GetString("BadNodeIdRejected", resourceCulture);
            }
        }
        
        internal static string BadParentNodeIdInvalid
        {
            get
            {
                return ResourceManager.GetString("BadParentNodeIdInvalid", resourceCulture);
            }
        }
        
        internal static string BadReferenceNotAllowed
        {
            get
            {
                return ResourceManager.GetString("BadReferenceNotAllowed", resourceCulture);
            }
        }
        
        internal static string BadReferenceTypeIdInvalid
        {
            get
            {
                return ResourceManager.GetString("BadReferenceTypeIdInvalid", resourceCulture);
            }
        }
        
        internal static string BadTypeDefinitionInvalid
        {
            get
            {
                return ResourceManager.GetString("BadTypeDefinitionInvalid", resourceCulture);
            }
        }
        
        internal static string BadUserAccessDenied
        {
            get
            {
                return ResourceManager.GetString("BadUserAccessDenied", resourceCulture);
            }
        }
    }
}
