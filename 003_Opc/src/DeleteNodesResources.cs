#nullable enable
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
internal sealed class DeleteNodesResources
{
    private static global::System.Resources.ResourceManager? resourceManager;

    private static global::System.Globalization.CultureInfo? resourceCulture;

    internal DeleteNodesResources()
    {
    }

    internal static global::System.Resources.ResourceManager GetResourceManager()
    {
        if (resourceManager == null)
        {
            resourceManager = new global::System.Resources.ResourceManager("Opc.DaldaNix.Content.Core.Services.Specialized.DeleteNodes.OpcDeleteNodesResources", typeof(global::DeleteNodesResources).Assembly);
        }
        return resourceManager;
    }

    internal static global::System.Globalization.CultureInfo? GetResourceCulture()
    {
        return resourceCulture;
    }

    internal static void SetResourceCulture(CultureInfo? culture)
    {
        resourceCulture = culture;
    }

    internal static string BadNodeIdInvalid()
    {
        return GetResourceManager().GetString("BadNodeIdInvalid", resourceCulture);
    }

    internal static string BadNodeIdUnknown()
    {
        return GetResourceManager().GetString("BadNodeIdUnknown", resourceCulture);
    }

    internal static string BadNoDeleteRights()
    {
        return GetResourceManager().GetString("BadNoDeleteRights", resourceCulture);
    }

    internal static string BadUserAccessDenied()
    {
        return GetResourceManager().GetString("BadUserAccessDenied", resourceCulture);
    }

    internal static string UncertainReferenceNotDeleted()
    {
        return GetResourceManager().GetString("UncertainReferenceNotDeleted", resourceCulture);
    }
}
#nullable disable
