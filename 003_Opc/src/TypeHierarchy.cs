/*
 * Lazily walks type ancestry depth-first, yielding each type before recursing into what
 * GetSuperTypes returns for it, without deduplication.
 */
using System;
using System.Collections.Generic;

internal static partial class TypeHierarchy
{
#region Static methods
internal static IEnumerable<Type> GetParents(IEnumerable<Type> types)
{
foreach (var type in types)
{
yield return type;
foreach (var parentType in GetParents(GetSuperTypes(type)))
yield return parentType;
}
}
internal static IEnumerable<Type> GetParents(IEnumerable<Type> types, Func<Type, bool> predicate)
{
foreach (var type in types)
{
if (predicate(type))
yield return type;
// Recursion continues past types the predicate rejects, so matching ancestors above them are still
// yielded.
foreach (var parentType in GetParents(GetSuperTypes(type), predicate))
yield return parentType;
}
}
#endregion
}
