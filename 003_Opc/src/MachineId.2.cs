using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;

internal static partial class MachineIdProvider
{
    private static partial class WindowsMachineId
    {
        /// <summary>
        /// Returns the hashed identifiers built from the properties of the WMI class instances.
        /// </summary>
        /// <param name="algorithm">The algorithm used to hash the identifiers.</param>
        /// <param name="className">The name of the WMI class.</param>
        /// <param name="orderProperty">The property to order the instances by or null.</param>
        /// <param name="filter">The filter which selects the instances to use.</param>
        /// <param name="properties">The properties which make up an identifier.</param>
        /// <returns>The hashed identifiers.</returns>
        private static IEnumerable<byte[]> QueryPropertyHashes(
                HashAlgorithm algorithm,
                string className,
                string orderProperty,
                Func<ManagementBaseObject, bool> filter,
                string[] properties)
        {
            // Instances are fetched lazily when first enumerated; ordering makes the hash sequence
            // stable across runs when the WMI order differs.
            IEnumerable<ManagementBaseObject> instances = new ManagementClass(className)
                    .GetInstances()
                    .Cast<ManagementBaseObject>();

            if (orderProperty != null)
                instances = instances.OrderBy(instance => instance.GetPropertyValue(orderProperty));

            foreach (var instance in instances)
            {
                if (!filter(instance))
                    continue;

                var identifier = new StringBuilder();

                foreach (var property in properties)
                {
                    // A property that throws or is missing counts as absent and adds nothing to
                    // the identifier.
                    object value = null;

                    try
                    {
                        value = instance.GetPropertyValue(property);
                    }
                    catch
                    {
                    }

                    if (value != null)
                    {
                        var text = value.ToString();

                        if (!string.IsNullOrEmpty(text))
                        {
                            // Each value is prefixed with its length times eight and a dash, e.g.
                            // "ABC" becomes "24-ABC", so adjacent values cannot run together into
                            // the same string.
                            identifier.AppendFormat(CultureInfo.InvariantCulture, "{0}-", text.Length << 3);
                            identifier.Append(text);
                        }
                    }
                }

                // Instances where every property was null or empty yield no hash at all.
                if (identifier.Length > 0)
                    yield return ComputeHash(algorithm, identifier.ToString());
            }
        }
    }
}
