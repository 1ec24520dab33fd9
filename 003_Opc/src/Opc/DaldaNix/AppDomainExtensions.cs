/*
 * Lists the assemblies loaded into an app domain, leaving out the core library, the BouncyCastle
 * and Newtonsoft.Json assemblies, and any assembly whose full name starts with System.,
 * netstandard. or Microsoft., or contains Hidden or Private.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Opc.DaldaNix
{
    internal static class AppDomainExtensions
    {
        public static Assembly[] GetUserAssemblies(this AppDomain domain, Boolean includeLorvirix = false)
        {
            Guard.ArgumentNotNull(domain, nameof(domain));

            var excludedAssemblies = new List<Assembly>
            {
                typeof(String).Assembly,
                typeof(Org.BouncyCastle.Crypto.IVerifier).Assembly,
                typeof(Newtonsoft.Json.Required).Assembly
            };

            // The assembly that holds this class is kept out unless includeLorvirix is true.
            if (!includeLorvirix)
                excludedAssemblies.Add(typeof(AppDomainExtensions).Assembly);

            // The prefix checks ignore case, while the Hidden and Private checks are
            // case-sensitive, so a name containing hidden in lowercase passes the filter.
            return domain.GetAssemblies()
                .Select(assembly => new { Assembly = assembly, Name = assembly.FullName })
                .Where(item => !excludedAssemblies.Contains(item.Assembly)
                    && !item.Name.StartsWith("System.", StringComparison.OrdinalIgnoreCase)
                    && !item.Name.StartsWith("netstandard.", StringComparison.OrdinalIgnoreCase)
                    && !item.Name.StartsWith("Microsoft.", StringComparison.OrdinalIgnoreCase)
                    && !item.Name.Contains("Hidden")
                    && !item.Name.Contains("Private"))
                .Select(item => item.Assembly)
                .ToArray();
        }
    }
}
