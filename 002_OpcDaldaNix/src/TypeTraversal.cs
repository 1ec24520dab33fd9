using System;
using System.Collections.Generic;

internal static partial class TypeTraversal {

    /// <summary>
    /// Enumerates the given types together with all types reachable from them.
    /// </summary>
    /// <param name="types">The types to enumerate.</param>
    /// <returns>A sequence containing all types in <paramref name="types"/> and their reachable types.</returns>
    internal static IEnumerable<Type> Traverse(IEnumerable<Type> types) {
        // Depth first: each type is yielded before anything reachable from it. No visited set is
        // kept, so a type reachable by two paths is yielded twice, and a cycle never ends.
        foreach (var type in types) {
            yield return type;

            // Each level nests another lazy iterator, so deep type chains cost one iterator per
            // level.
            foreach (var innerType in Traverse(type.GetNestedTypesSafe())) {
                yield return innerType;
            }
        }
    }

    /// <summary>
    /// Enumerates the given types together with all types reachable from them which match the predicate.
    /// </summary>
    /// <param name="types">The types to enumerate.</param>
    /// <param name="predicate">The predicate a type has to match to be returned.</param>
    /// <returns>A sequence containing all matching types in <paramref name="types"/> and their reachable types.</returns>
    internal static IEnumerable<Type> Traverse(IEnumerable<Type> types, Func<Type, bool> predicate) {
        foreach (var type in types) {
            // A type that fails the predicate is still descended into, so matches below it are
            // returned.
            if (predicate(type)) {
                yield return type;
            }

            foreach (var innerType in Traverse(type.GetNestedTypesSafe(), predicate)) {
                yield return innerType;
            }
        }
    }
}
