using System;
using System.Collections.Generic;
using Opc.DaldaNix;

/// <summary>
/// Resolves namespaces against a list of namespaces in which the position of a namespace is its index.
/// </summary>
internal static class NamespaceLookup
{
    /// <summary>
    /// Gets the namespace specified with the index and the value it has in the list, or the namespace
    /// itself when the list does not hold it.
    /// </summary>
    public static OpcNamespace Resolve(IList<OpcNamespace> namespaces, OpcNamespace source)
    {
        if ((object)source == null || namespaces == null)
            return source;

        if (source.Value != null)
        {
            int index = ResolveIndex(namespaces, source.Value);
            return index < 0 ? source : Get(namespaces, index, source.Value);
        }

        string value = ResolveValue(namespaces, source.Index);
        return value == null ? source : Get(namespaces, source.Index, value);
    }

    /// <summary>
    /// Gets the shared namespace of the index and value; when the process-wide caches hold another
    /// namespace under the index or the value (one of another server), the list's own entry.
    /// </summary>
    private static OpcNamespace Get(IList<OpcNamespace> namespaces, int index, string value)
    {
        OpcNamespace shared = OpcNamespace.Get(index, value);
        return shared.Index == index && string.Equals(shared.Value, value, StringComparison.Ordinal) ? shared : namespaces[index];
    }

    /// <summary>
    /// Gets the index of the namespace of the value specified in the list, or -1.
    /// </summary>
    public static int ResolveIndex(IList<OpcNamespace> namespaces, string namespaceValue)
    {
        if (namespaces == null || namespaceValue == null)
            return -1;

        for (int index = 0; index < namespaces.Count; index++)
        {
            if (string.Equals(namespaces[index]?.Value, namespaceValue, StringComparison.Ordinal))
                return index;
        }

        return -1;
    }

    /// <summary>
    /// Gets the value of the namespace at the index specified in the list, or <c>null</c>.
    /// </summary>
    public static string ResolveValue(IList<OpcNamespace> namespaces, int namespaceIndex)
    {
        if (namespaces == null || namespaceIndex < 0 || namespaceIndex >= namespaces.Count)
            return null;

        return namespaces[namespaceIndex]?.Value;
    }

    public static int GetNamespaceIndex(IList<OpcNamespace> namespaces, string namespaceValue) => ResolveIndex(namespaces, namespaceValue);

    public static string GetNamespaceValue(IList<OpcNamespace> namespaces, int namespaceIndex) => ResolveValue(namespaces, namespaceIndex);

    public static OpcNamespace a(IList<OpcNamespace> namespaces, OpcNamespace source) => Resolve(namespaces, source);

    public static int a(IList<OpcNamespace> namespaces, string namespaceValue) => ResolveIndex(namespaces, namespaceValue);

    public static string a(IList<OpcNamespace> namespaces, int namespaceIndex) => ResolveValue(namespaces, namespaceIndex);
}
