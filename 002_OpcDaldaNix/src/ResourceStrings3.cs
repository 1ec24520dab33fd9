/// <summary>
/// Strongly typed access to localized messages in the Opc.DaldaNix.Advanced.Resources.ResourceString
/// resource.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCode]
internal sealed class ResourceStrings3 {
    
    /// <summary>
    /// Created on the first GetResourceManager call and reused by every later lookup.
    /// </summary>
    private static global::System.Resources.ResourceManager resourceMan;
    
    /// <summary>
    /// Culture for every lookup here; while it is null, ResourceManager.GetString uses the current
    /// UI culture.
    /// </summary>
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    internal ResourceStrings3() {
    }

    internal static global::System.Resources.ResourceManager GetResourceManager() {
        if ((ResourceStrings3.resourceMan == null)) {
            // The manager reads the embedded resources under this base name from the assembly that
            // defines this class.
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Opc.DaldaNix.Advanced.Resources.ResourceString", typeof(ResourceStrings3).Assembly);
            ResourceStrings3.resourceMan = temp;
        }
        return ResourceStrings3.resourceMan;
    }

    /// <summary>
    /// Returns the culture passed to SetCulture, or null if none was set.
    /// </summary>
    internal static global::System.Globalization.CultureInfo GetCulture() {
        return ResourceStrings3.resourceCulture;
    }

    /// <summary>
    /// A new culture affects only strings fetched afterward.
    /// </summary>
    internal static void SetCulture(global::System.Globalization.CultureInfo culture) {
        ResourceStrings3.resourceCulture = culture;
    }

    /// <summary>
    /// Each GetMessage method looks up one fixed key when it is called and returns null if the
    /// resources hold no entry for that key.
    /// </summary>
    internal static string GetMessageA() {
        return ResourceStrings3.GetResourceManager().GetString("ArgumentValueOutOfRange_ArgumentException_Message", ResourceStrings3.resourceCulture);
    }

    internal static string GetMessageB() {
        return ResourceStrings3.GetResourceManager().GetString("FileArgument_ArgumentException_Message", ResourceStrings3.resourceCulture);
    }

    internal static string GetMessageC() {
        return ResourceStrings3.GetResourceManager().GetString("FileCreate_InvalidOperationException_Message", ResourceStrings3.resourceCulture);
    }

    internal static string GetMessageD() {
        return ResourceStrings3.GetResourceManager().GetString("FileDelete_InvalidOperationException_Message", ResourceStrings3.resourceCulture);
    }

    internal static string GetMessageE() {
        return ResourceStrings3.GetResourceManager().GetString("FileDoesNotExist_ArgumentException_Message", ResourceStrings3.resourceCulture);
    }

    internal static string GetMessageF() {
        return ResourceStrings3.GetResourceManager().GetString("StringArgumentEmpty_ArgumentException_Message", ResourceStrings3.resourceCulture);
    }
}
