/*
 * Returns the public types of an assembly. Three of the methods call Assembly.GetExportedTypes
 * directly; the filtered overload passes its predicate on to TypeFilters.GetTypes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Lists the types of assemblies.
/// </summary>
internal static class AssemblyTypeLister
{
    public static IEnumerable<Type> ListTypes(Assembly assembly) => assembly.GetExportedTypes();

    public static IEnumerable<Type> ExportedEventTypes(Assembly assembly) => assembly.GetExportedTypes();

    public static IEnumerable<Type> a(Assembly assembly) => assembly.GetExportedTypes();

    public static IEnumerable<Type> GetTypes(Assembly assembly, Func<Type, bool> predicate) => TypeFilters.GetTypes(assembly, predicate);
}
