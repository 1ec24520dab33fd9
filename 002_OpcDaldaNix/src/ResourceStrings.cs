using System.Globalization;
using System.Resources;

[System.Diagnostics.DebuggerNonUserCode]
[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
internal sealed partial class ResourceStrings {
    private static ResourceManager resourceManager;
    private static CultureInfo culture;

    internal ResourceStrings() {
    }

    internal static ResourceManager GetResourceManager() {
        if (resourceManager == null) {
            resourceManager = new ResourceManager(ResourceStringCache.Lookup(414893129), typeof(ResourceStrings).Assembly);
        }

        return resourceManager;
    }

    internal static CultureInfo GetCulture() {
        return culture;
    }

    internal static void SetCulture(CultureInfo value) {
        culture = value;
    }

    internal static string GetDefaultMessage() {
        return GetResourceManager().GetString(ResourceStringCache.Lookup(414893069), culture);
    }
}
