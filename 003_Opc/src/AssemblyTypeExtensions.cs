/*
 * Enumerates an assembly's types without failing on types that can't be loaded, then passes them,
 * optionally filtered by a caller's predicate, through TypeHierarchy.GetParents. The two public
 * methods guard against null input before the shared loader runs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

internal static class AssemblyTypeExtensions
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IEnumerable<Type> GetLoadableTypes(this Assembly assembly)
    {
        // fail-safe type enumeration
        IEnumerable<Type> types = null;

        // Exceptions other than ReflectionTypeLoadException still propagate. The method has no
        // null guard of its own, so a null assembly throws NullReferenceException here.
        try 
        { 
            types = assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException ex)
        {
            // ReflectionTypeLoadException.Types holds null in each slot whose type failed to load,
            // so those slots are dropped and the types that did load are kept.
            types = ex.Types.Where(t => t != null);
        }

        return types;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IEnumerable<Type> GetAssemblyTypes(this Assembly assembly)
    {
        Guard.ThrowIfNullDeep(assembly, nameof(assembly), false);

        return TypeHierarchy.GetParents(assembly.GetLoadableTypes());
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IEnumerable<Type> GetFilteredTypes(this Assembly assembly, Func<Type, bool> predicate)
    {
        Guard.ThrowIfNullDeep(assembly, nameof(assembly), false);
        Guard.ThrowIfNullDeep(predicate, nameof(predicate), false);
        
        return TypeHierarchy.GetParents(assembly.GetLoadableTypes(), predicate);
    }
}
