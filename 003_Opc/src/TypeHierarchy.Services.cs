using System;

internal static partial class TypeHierarchy
{
    /// <summary>
    /// Returns the name a service request type is shown under (its type name).
    /// </summary>
    internal static string GetTypeName(Type type) => type.Name;
}
