/*
 * Uses reflection to list an assembly's types that match a predicate, or to flatten a type array
 * together with all of its nested types. It also reports the license status of three products for
 * an assembly.
 */
using Opc.Ua;
using Opc.Ua.Com.Client;
using Opc.DaldaNix;
using Opc.DaldaNix.Classic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

internal static partial class TypeFilters
{
    #region メソッド

    internal static IEnumerable<Type> GetTypes(Assembly assembly, Func<Type, bool> predicate)
    {
        // The method is an iterator, so a null predicate is reported only when enumeration starts,
        // not when the method is called.
        ArgumentGuard.NotNull(predicate, StringResolver.GetString(1130598920), false);

        foreach (var type in GetAllTypes(assembly))
        {
            if (predicate(type))
                yield return type;
        }
    }

    /// <summary>
    /// Walks the types depth-first with each type before its nested types. For example, A
    /// containing B, which contains C, yields A, B, C.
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

    #endregion
}

internal static partial class LicenseProducts
{
    #region メソッド

    internal static IEnumerable<(LicensedProduct, bool, bool)> GetLicenseStatuses(Assembly assembly)
    {
        // Each tuple holds the product, whether a license key is set, and whether the assembly is
        // licensed. A set key does not imply the second flag.
        yield return (FrameworkProduct, !string.IsNullOrEmpty(Opc.DaldaNix.Licenser.LicenseKey), FrameworkProduct.IsLicensed(assembly));
        yield return (ClientProduct, !string.IsNullOrEmpty(Opc.DaldaNix.Client.Licenser.LicenseKey), ClientProduct.IsLicensed(assembly));
        yield return (ServerProduct, !string.IsNullOrEmpty(Opc.DaldaNix.Server.Licenser.LicenseKey), ServerProduct.IsLicensed(assembly));
    }

    #endregion
}
