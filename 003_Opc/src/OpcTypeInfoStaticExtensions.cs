/*
 * Flattens types together with their nested types, depth-first. Each type comes before its nested
 * types, which are read through GetNestedTypesSafe and recursed into.
 */
using System;
using System.Collections.Generic;
using static TypeNameHelper;

/// <summary>
/// Provides static helper methods and extensions for <see cref="Type"/> instances.
/// </summary>
internal static partial class OpcTypeInfoStaticExtensions
{
    public static IEnumerable<Type> Flatten(
        IEnumerable<Type> types,
        Func<Type, Boolean> filter)
    {
        foreach (Type type in types)
        {
            // The filter decides only whether this type itself is yielded. The nested types of a
            // rejected type are still visited.
            if (filter(type))
                yield return type;
            foreach (Type nestedType in Flatten(GetNestedTypesSafe(type), filter))
                yield return nestedType;
        }
    }

    public static IEnumerable<Type> Flatten(
        IEnumerable<Type> types)
    {
        foreach (Type type in types)
        {
            yield return type;
            foreach (Type nestedType in Flatten(GetNestedTypesSafe(type)))
                yield return nestedType;
        }
    }
}
