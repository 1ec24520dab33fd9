/*
 * Static helpers that map between namespace entries, their positions in a namespace list and their
 * value strings, so that a context can implement namespace resolution over a plain list. Every
 * value comparison ignores case.
 */
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    internal static class OpcNamespaceResolveMethods
    {
        public static OpcNamespace Resolve(IList<OpcNamespace> namespaces, OpcNamespace source)
        {
            Opc.ThrowIfNull(namespaces, nameof(namespaces));
            Opc.ThrowIfNull(source, nameof(source));

            // An index inside the list wins over the value. Index 0 and out-of-range indexes fall
            // through to the value match below. For example, Index 2 in a list of three returns
            // namespaces[2] without comparing any values.
            if (source.Index > 0 && source.Index < namespaces.Count)
                return namespaces[source.Index];

            var sourceValue = source.Value;

            if (sourceValue != null) {
                // Returns the first entry whose value matches ignoring case, so duplicate values
                // resolve to the lowest index, and null when nothing matches.
                for (var i = 0; i < namespaces.Count; i++) {
                    var @namespace = namespaces[i].Value;

                    if (string.Equals(sourceValue, @namespace, StringComparison.OrdinalIgnoreCase))
                        return namespaces[i];
                }
            }

            return null;
        }

        public static int ResolveIndex(IList<OpcNamespace> namespaces, string namespaceValue)
        {
            Opc.ThrowIfNull(namespaces, nameof(namespaces));

            // A null value yields -1, the same result as no match. The loop below returns the
            // position of the first case-insensitive match.
            if (namespaceValue == null)
                return -1;

            for (var i = 0; i < namespaces.Count; i++) {
                var namespaceEntry = namespaces[i].Value;

                if (string.Equals(namespaceValue, namespaceEntry, StringComparison.OrdinalIgnoreCase))
                    return i;
            }

            return -1;
        }

        public static string ResolveValue(IList<OpcNamespace> namespaces, int namespaceIndex)
        {
            Opc.ThrowIfNull(namespaces, nameof(namespaces));

            // Both bounds are checked here, so an index out of range returns null.
            if (namespaceIndex >= 0 && namespaceIndex < namespaces.Count)
                return namespaces[namespaceIndex].Value;

            return null;
        }
    }
}
