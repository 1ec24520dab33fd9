/*
 * Lists the assemblies loaded in an application domain, leaving out the runtime library, this
 * library, BouncyCastle and any assembly whose full name starts with one of several framework or
 * vendor prefixes or contains "Hidden" or "Private".
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

internal static class AssemblyExtensions
{
    public static Assembly[] GetNonSystemAssemblies(this AppDomain domain)
    {
        Guard.ThrowIfNullDeep(domain, nameof(domain), false);

        // Excluded by identity, so they are left out whatever their names are.
        Assembly[] assemblies = new[]
        {
            typeof(string).Assembly, // System
            typeof(AssemblyExtensions).Assembly, // Library
            typeof(Org.BouncyCastle.Crypto.IVerifier).Assembly // BouncyCastle
        };

        return domain
            .GetAssemblies()
            .Select(a => new
            {
                Key = a,
                Value = a.FullName
            })
            .Where(a =>
            {
                // The prefix checks ignore case, but the two Contains checks are case-sensitive
                // and scan the whole full name, which includes the version, culture and key token
                // as well as the simple name.
                return !assemblies.Contains(a.Key) && // no notable assemblies
                    !a.Value.StartsWith("System.", StringComparison.OrdinalIgnoreCase) && // no system assemblies
                    !a.Value.StartsWith("NETStandard.", StringComparison.OrdinalIgnoreCase) && // no .NET assemblies
                    !a.Value.StartsWith("Microsoft.", StringComparison.OrdinalIgnoreCase) && // no .NET assemblies
                    !a.Value.StartsWith("Lorvirix.", StringComparison.OrdinalIgnoreCase) && // no vendor assemblies
                    !a.Value.Contains("Hidden") && // no hidden assemblies
                    !a.Value.Contains("Private"); // no private assemblies
            })
            .Select(a => a.Key)
            .ToArray();
    }
}
