#pragma warning disable 1591

[System.Diagnostics.DebuggerNonUserCodeAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
internal sealed class LocalizedStrings
{
    
    private static global::System.Resources.ResourceManager resourceManager;
    
    private static global::System.Globalization.CultureInfo culture;
    
    internal LocalizedStrings()
    {
    }
    
    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    internal static global::System.Resources.ResourceManager GetResourceManager()
    {
        if ((LocalizedStrings.resourceManager == null))
        {
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(ResourceStringCache.Lookup(414794276), typeof(LocalizedStrings).Assembly);
            LocalizedStrings.resourceManager = temp;
        }
        return LocalizedStrings.resourceManager;
    }
    
    /// <summary>
    ///   Overrides the current thread's CurrentUICulture property for all
    ///   resource lookups using this strongly typed resource class.
    /// </summary>
    internal static global::System.Globalization.CultureInfo GetCulture()
    {
        return LocalizedStrings.culture;
    }
    
    internal static void SetCulture(global::System.Globalization.CultureInfo value)
    {
        LocalizedStrings.culture = value;
    }

    internal static string GetResourceText1()
    {
        return LocalizedStrings.GetResourceManager().GetString(ResourceStringCache.Lookup(414795253), LocalizedStrings.culture);
    }
    
    internal static string GetResourceText2()
    {
        return LocalizedStrings.GetResourceManager().GetString(ResourceStringCache.Lookup(414795167), LocalizedStrings.culture);
    }
    
    internal static string GetResourceText3()
    {
        return LocalizedStrings.GetResourceManager().GetString(ResourceStringCache.Lookup(414795140), LocalizedStrings.culture);
    }
    
    internal static string GetResourceText4()
    {
        return LocalizedStrings.GetResourceManager().GetString(ResourceStringCache.Lookup(414794708), LocalizedStrings.culture);
    }
}
