/*
 * An immutable license type made of an id, a name and a description, compared by all three.
 * Standard, with id 0, is the predefined instance.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Mime;
using System.Runtime.CompilerServices;

using Opc.DaldaNix;

[Preserve]
internal sealed class LicenseType
    : ILicenseType
{
    private readonly int id;
    private readonly string name;
    private readonly string description;

    public LicenseType(int id, string name, string description)
    {
        this.id = id;
        // Null name or description become empty strings, so Equals, GetHashCode and ToString never
        // meet a null.
        this.name = name ?? string.Empty;
        this.description = description ?? string.Empty;
    }

    public static readonly LicenseType Standard =
        new LicenseType(0, "Standard", "Enables mandatory features in the product and represents the default type of license.");

    public int GetTypeId()
    {
        return this.id;
    }

    public string Name
    { 
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get 
        {
            return this.name;
        }
    }

    public string Description
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get
        {
            return this.description;
        }
    }

    public override bool Equals(object obj)
    {
        // Ordinal comparison of all three parts: two instances with the same id but different
        // descriptions are not equal.
        if (obj is LicenseType n)
        {
            return GetTypeId().Equals(n.GetTypeId()) &&
                string.Equals(Name, n.Name, StringComparison.Ordinal) &&
                string.Equals(Description, n.Description, StringComparison.Ordinal);
        }

        return false;
    }

    public override int GetHashCode()
    {
        // XOR of the three parts' hashes, so instances that are equal always hash alike. The
        // string hashes in .NET may differ between processes, so the value shouldn't be stored.
        return GetTypeId() ^ Name.GetHashCode() ^ Description.GetHashCode();
    }

    public override string ToString()
    {
        return Name;
    }
}
