using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Resources;

/// <summary>
///   A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
internal sealed class AddReferencesResources
{
    private static global::System.Resources.ResourceManager resourceMan;

    private static global::System.Globalization.CultureInfo resourceCulture;

    internal AddReferencesResources()
    {
    }

    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    internal static global::System.Resources.ResourceManager GetResourceManager()
    {
        if (object.ReferenceEquals(resourceMan, null))
        {
            resourceMan = new global::System.Resources.ResourceManager("Opc.DaldaNix.Content.Core.Services.Specialized.AddReferences.OpcAddReferencesResources", typeof(AddReferencesResources).Assembly);
        }
        return resourceMan;
    }

    internal static global::System.Globalization.CultureInfo GetCulture()
    {
        return resourceCulture;
    }

    /// <summary>
    ///   Overrides the current thread's CurrentUICulture property for all
    ///   resource lookups using this strongly typed resource class.
    /// </summary>
    internal static void SetCulture(global::System.Globalization.CultureInfo value)
    {
        resourceCulture = value;
    }

    internal static string BadDuplicateReferenceNotAllowed()
    {
        return GetResourceManager().GetString("BadDuplicateReferenceNotAllowed", resourceCulture);
    }

    internal static string BadInvalidSelfReference()
    {
        return GetResourceManager().GetString("BadInvalidSelfReference", resourceCulture);
    }

    internal static string BadNodeClassInvalid()
    {
        return GetResourceManager().GetString("BadNodeClassInvalid", resourceCulture);
    }

    internal static string BadReferenceLocalOnly()
    {
        return GetResourceManager().GetString("BadReferenceLocalOnly", resourceCulture);
    }

    internal static string BadReferenceNotAllowed()
    {
        return GetResourceManager().GetString("BadReferenceNotAllowed", resourceCulture);
    }

    internal static string BadReferenceTypeIdInvalid()
    {
        return GetResourceManager().GetString("BadReferenceTypeIdInvalid", resourceCulture);
    }

    internal static string BadServerUriInvalid()
    {
        return GetResourceManager().GetString("BadServerUriInvalid", resourceCulture);
    }

    internal static string BadSourceNodeIdInvalid()
    {
        return GetResourceManager().GetString("BadSourceNodeIdInvalid", resourceCulture);
    }

    internal static string BadTargetNodeIdInvalid()
    {
        return GetResourceManager().GetString("BadTargetNodeIdInvalid", resourceCulture);
    }

    internal static string BadUserAccessDenied()
    {
        return GetResourceManager().GetString("BadUserAccessDenied", resourceCulture);
    }
}
