using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Lists the types of an assembly, nested types included. The type lists themselves stand in
/// TypeFilters.LicenseProducts.cs; the one member they read and nobody declared, GetAllTypes, is
/// written here.
/// </summary>
internal static partial class TypeFilters
{
    #region Methods

    /// <summary>
    /// Every type of the assembly: its top-level types, each followed by its nested types.
    /// </summary>
    private static IEnumerable<Type> GetAllTypes(Assembly assembly)
    {
        return GetTypes(Array.FindAll(assembly.GetTypes(), type => !type.IsNested));
    }

    #endregion
}
