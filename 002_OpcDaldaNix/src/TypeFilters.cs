using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Lists the types of an assembly, nested types included. Its members stood in
/// Opc.DaldaNix.Advanced.4.cs beside renamed copies of other classes, which are left out of the
/// build; the one member they read and nobody declared, GetAllTypes, is written here.
/// </summary>
internal static partial class TypeFilters
{
    #region Methods

    /// <summary>
    /// Filters the assembly's types lazily; the predicate is checked when enumeration starts, not
    /// when this is called.
    /// </summary>
    internal static IEnumerable<Type> GetTypes(Assembly assembly, Func<Type, bool> predicate)
    {
        ArgumentGuard.NotNull(predicate, StringResolver.GetString(1130598920), false);

        foreach (var type in GetAllTypes(assembly))
        {
            if (predicate(type))
                yield return type;
        }
    }

    /// <summary>
    /// Depth-first: each type is followed immediately by its nested types, recursively. For A
    /// containing B containing C, then D, the order is A, B, C, D.
    /// </summary>
    internal static IEnumerable<Type> GetTypes(Type[] types)
    {
        for (var index = 0; index < types.Length; index++)
        {
            var type = types[index];

            yield return type;

            foreach (var nestedType in GetTypes(type.GetNestedTypes()))
                yield return nestedType;
        }
    }

    /// <summary>
    /// Every type of the assembly: its top-level types, each followed by its nested types.
    /// </summary>
    private static IEnumerable<Type> GetAllTypes(Assembly assembly)
    {
        return GetTypes(Array.FindAll(assembly.GetTypes(), type => !type.IsNested));
    }

    #endregion
}
