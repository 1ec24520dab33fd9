/*
 * Gets the types of an assembly while tolerating types that fail to load, and passes them to
 * TypeExtensions.TraverseTypes, optionally with a predicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Opc.DaldaNix
{
    internal static class AssemblyExtensions
    {
        public static IEnumerable<Type> GetLoadableTypes(this Assembly assembly)
        {
            IEnumerable<Type> types = null;

            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // When loading fails for some types, the exception's Types array holds null in
                // their places; those are dropped so only the types that did load are returned.
                types = ex.Types.Where(item => item != null);
            }

            return types;
        }

        public static IEnumerable<Type> TraverseTypes(this Assembly assembly)
        {
            Guard.ArgumentNotNull(assembly, nameof(assembly));

            return TypeExtensions.TraverseTypes(GetLoadableTypes(assembly));
        }

        public static IEnumerable<Type> TraverseTypes(this Assembly assembly, Func<Type, Boolean> predicate)
        {
            Guard.ArgumentNotNull(assembly, nameof(assembly));
            Guard.ArgumentNotNull(predicate, nameof(predicate));

            return TypeExtensions.TraverseTypes(GetLoadableTypes(assembly), predicate);
        }
    }
}
