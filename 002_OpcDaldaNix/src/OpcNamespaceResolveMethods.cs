/*
 * Maps between a namespace's position in an ordered list, its string value and the OpcNamespace
 * entry itself. Value comparisons ignore case, and lookups return null or -1 instead of failing
 * when nothing matches.
 */
using System;
using System.Runtime.CompilerServices;

namespace Opc.DaldaNix
{
    internal static class OpcNamespaceResolveMethods
    {
        public static OpcNamespace Resolve(System.Collections.Generic.IList<OpcNamespace> namespaces, OpcNamespace source)
        {
            Guard.NotNull(namespaces, MC.Q(""), false);
            Guard.NotNull(source, MC.Q(""), false);

            // Index 0 is left out of this shortcut, so a source with index 0 or an out-of-range
            // index falls through to the value search. For example, index 3 in a list of 5 returns
            // namespaces[3] without comparing values.
            if (source.Index > 0 && source.Index < namespaces.Count)
            {
                return namespaces[source.Index];
            }

            var namespaceValue = source.Value;

            if (namespaceValue != null)
            {
                // The first entry that matches ignoring case wins; a null source value or no match
                // gives null.
                for (int i = 0; i < namespaces.Count; i++)
                {
                    var @namespace = namespaces[i].Value;

                    if (String.Equals(namespaceValue, @namespace, StringComparison.OrdinalIgnoreCase))
                    {
                        return namespaces[i];
                    }
                }
            }

            return null;
        }

        public static int ResolveIndex(System.Collections.Generic.IList<OpcNamespace> namespaces, string namespaceValue)
        {
            Guard.NotNull(namespaces, MC.Q(""), false);

            if (namespaceValue == null)
            {
                return -1;
            }

            // Returns the position of the first entry equal to the value ignoring case, for
            // example 2 when only the third entry matches.
            for (int i = 0; i < namespaces.Count; i++)
            {
                var @namespace = namespaces[i].Value;

                if (String.Equals(namespaceValue, @namespace, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }

        public static string ResolveValue(System.Collections.Generic.IList<OpcNamespace> namespaces, int namespaceIndex)
        {
            Guard.NotNull(namespaces, MC.Q(""), false);

            // Negative or too large indexes give null instead of throwing.
            if (namespaceIndex >= 0 && namespaceIndex < namespaces.Count)
            {
                return namespaces[namespaceIndex].Value;
            }

            return null;
        }
    }
}
