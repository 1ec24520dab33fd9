#nullable enable
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
internal sealed class CallMethodsResources
{
    private static global::System.Resources.ResourceManager? resourceManager;

    private static global::System.Globalization.CultureInfo? resourceCulture;

    internal CallMethodsResources()
    {
    }

    internal static global::System.Resources.ResourceManager GetResourceManager()
    {
        if (resourceManager == null)
        {
            resourceManager = new global::System.Resources.ResourceManager("Opc.DaldaNix.Content.Core.Services.Specialized.CallMethods.OpcCallMethodsResources", typeof(global::CallMethodsResources).Assembly);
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

    internal static string BadConditionAlreadyDisabled()
    {
        return GetResourceManager().GetString("BadConditionAlreadyDisabled", resourceCulture);
    }

    internal static string BadConditionAlreadyEnabled()
    {
        return GetResourceManager().GetString("BadConditionAlreadyEnabled", resourceCulture);
    }

    internal static string BadConditionAlreadyShelved()
    {
        return GetResourceManager().GetString("BadConditionAlreadyShelved", resourceCulture);
    }

    internal static string BadConditionBranchAlreadyAcked()
    {
        return GetResourceManager().GetString("BadConditionBranchAlreadyAcked", resourceCulture);
    }

    internal static string BadConditionBranchAlreadyConfirmed()
    {
        return GetResourceManager().GetString("BadConditionBranchAlreadyConfirmed", resourceCulture);
    }

    internal static string BadConditionNotShelved()
    {
        return GetResourceManager().GetString("BadConditionNotShelved", resourceCulture);
    }

    internal static string BadDialogNotActive()
    {
        return GetResourceManager().GetString("BadDialogNotActive", resourceCulture);
    }

    internal static string BadDialogResponseInvalid()
    {
        return GetResourceManager().GetString("BadDialogResponseInvalid", resourceCulture);
    }

    internal static string BadEventIdUnknown()
    {
        return GetResourceManager().GetString("BadEventIdUnknown", resourceCulture);
    }

    internal static string BadMethodInvalid()
    {
        return GetResourceManager().GetString("BadMethodInvalid", resourceCulture);
    }

    internal static string BadNodeIdInvalid()
    {
        return GetResourceManager().GetString("BadNodeIdInvalid", resourceCulture);
    }

    internal static string BadRefreshInProgress()
    {
        return GetResourceManager().GetString("BadRefreshInProgress", resourceCulture);
    }

    internal static string BadShelvingTimeOutOfRange()
    {
        return GetResourceManager().GetString("BadShelvingTimeOutOfRange", resourceCulture);
    }
}
#nullable disable
