using System;
using System.Collections.Generic;

internal static partial class TypeHierarchy
{
    /// <summary>
    /// Returns the direct ancestors of a type: its base type, if any, and its interfaces.
    /// </summary>
    private static IEnumerable<Type> GetSuperTypes(Type type)
    {
        if (type.BaseType != null)
            yield return type.BaseType;

        foreach (var interfaceType in type.GetInterfaces())
            yield return interfaceType;
    }
}
