using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
internal sealed class AddNodesResources
{
    static ResourceManager resourceMan;
    static CultureInfo culture;

    internal AddNodesResources()
    {
    }

    /// <summary>
    ///   Returns the static cached <see cref="ResourceManager"/> instance being used by this class.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static ResourceManager GetResourceManager()
    {
        if (object.ReferenceEquals(resourceMan, null))
        {
            resourceMan =
                new ResourceManager("Opc.DaldaNix.Content.Core.Services.Specialized.AddNodes.OpcAddNodesResources", typeof(AddNodesResources).Assembly);
        }

        return resourceMan;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static CultureInfo GetCulture()
    {
        return culture;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static void SetCulture(CultureInfo value)
    {
        culture = value;
    }

    /// <summary>
    ///   Looks up the localized string for BadBrowseNameDuplicated.
    /// </summary>
    internal static string GetBadBrowseNameDuplicatedMessage() {
        return GetResourceManager().GetString("BadBrowseNameDuplicated", culture);
    }

    /// <summary>
    ///   Looks up the localized string for BadBrowseNameInvalid.
    /// </summary>
    internal static string GetBadBrowseNameInvalidMessage() {
        return GetResourceManager().GetString("BadBrowseNameInvalid", culture);
    }

    /// <summary>
    ///   Looks up the localized string for BadNodeAttributesInvalid.
    /// </summary>
    internal static string GetBadNodeAttributesInvalidMessage() {
        return GetResourceManager().GetString("BadNodeAttributesInvalid", culture);
    }

    /// <summary>
    ///   Looks up the localized string for BadNodeClassInvalid.
    /// </summary>
    internal static string GetBadNodeClassInvalidMessage() {
        return GetResourceManager().GetString("BadNodeClassInvalid", culture);
    }

    /// <summary>
    ///   Looks up the localized string for BadNodeIdRejected.
    /// </summary>
    internal static string GetBadNodeIdRejectedMessage() {
        return GetResourceManager().GetString("BadNodeIdRejected", culture);
    }

    /// <summary>
    ///   Looks up the localized string for BadParentNodeIdInvalid.
    /// </summary>
    internal static string GetBadParentNodeIdInvalidMessage() {
        return GetResourceManager().GetString("BadParentNodeIdInvalid", culture);
    }

    /// <summary>
    ///   Looks up the localized string for BadReferenceNotAllowed.
    /// </summary>
    internal static string GetBadReferenceNotAllowedMessage() {
        return GetResourceManager().GetString("BadReferenceNotAllowed", culture);
    }

    /// <summary>
    ///   Looks up the localized string for BadReferenceTypeIdInvalid.
    /// </summary>
    internal static string GetBadReferenceTypeIdInvalidMessage() {
        return GetResourceManager().GetString("BadReferenceTypeIdInvalid", culture);
    }

    /// <summary>
    ///   Looks up the localized string for BadTypeDefinitionInvalid.
    /// </summary>
    internal static string GetBadTypeDefinitionInvalidMessage() {
        return GetResourceManager().GetString("BadTypeDefinitionInvalid", culture);
    }

    /// <summary>
    ///   Looks up the localized string for BadUserAccessDenied.
    /// </summary>
    internal static string GetBadUserAccessDeniedMessage() {
        return GetResourceManager().GetString("BadUserAccessDenied", culture);
    }
}
