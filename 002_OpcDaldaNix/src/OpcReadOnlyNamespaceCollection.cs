#region Using Directives

using System.Collections.Generic;
using System.Collections.ObjectModel;

using Opc.Ua;

#endregion

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of namespaces that are readonly and provide resolve functionality.
    /// </summary>
    public class OpcReadOnlyNamespaceCollection : ReadOnlyCollection<OpcNamespace>, IOpcNamespaceResolver
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadOnlyNamespaceCollection" /> class.
        /// </summary>
        /// <param name="list">The list.</param>
        public OpcReadOnlyNamespaceCollection(IList<OpcNamespace> list)
                : base(list)
        { }

        #endregion

        #region IOpcNamespaceResolver Members

        /// <summary>
        /// Resolves the namespace specified against the namespaces of this collection.
        /// </summary>
        /// <param name="source">The namespace to resolve.</param>
        /// <returns>The resolved namespace.</returns>
        public OpcNamespace Resolve(OpcNamespace source)
        {
            // Every lookup is handed to NamespaceLookup with this collection as the list of
            // namespaces to search.
            return NamespaceLookup.Resolve(this, source);
        }

        /// <summary>
        /// Resolves the index of the namespace with the value specified.
        /// </summary>
        /// <param name="namespaceValue">The namespace value.</param>
        /// <returns>The index of the namespace.</returns>
        public int ResolveIndex(string namespaceValue)
        {
            // Resolves against the collection's current order, so the index depends on the
            // position of the entries in the list.
            return NamespaceLookup.ResolveIndex(this, namespaceValue);
        }

        /// <summary>
        /// Resolves the value of the namespace with the index specified.
        /// </summary>
        /// <param name="namespaceIndex">The namespace index.</param>
        /// <returns>The value of the namespace.</returns>
        public string ResolveValue(int namespaceIndex)
        {
            // The index refers to a position in this collection.
            return NamespaceLookup.ResolveValue(this, namespaceIndex);
        }

        #endregion
    }
}
