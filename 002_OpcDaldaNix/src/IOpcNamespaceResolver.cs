using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an object that resolves namespaces.
    /// </summary>
    public interface IOpcNamespaceResolver
    {
        /// <summary>
        /// Resolves the namespace specified.
        /// </summary>
        OpcNamespace Resolve(OpcNamespace @namespace);

        /// <summary>
        /// Gets the index of the namespace of the URI specified.
        /// </summary>
        int ResolveIndex(string uri);

        /// <summary>
        /// Gets the URI of the namespace of the index specified.
        /// </summary>
        string ResolveValue(int index);
    }
}
