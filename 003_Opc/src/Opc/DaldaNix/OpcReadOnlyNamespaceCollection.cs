using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a read-only collection of <see cref="OpcNamespace"/> instances.
    /// </summary>
    public class OpcReadOnlyNamespaceCollection : ReadOnlyCollection<OpcNamespace>, IOpcNamespaceResolver
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadOnlyNamespaceCollection"/> class.
        /// </summary>
        /// <param name="list">
        /// The native <see cref="System.Collections.Generic.IList{T}"/> to wrap.
        /// </param>
        public OpcReadOnlyNamespaceCollection(IList<OpcNamespace> list) : base(list)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Resolves the specified namespace by its content or index.
        /// </summary>
        /// <param name="source">
        /// An <see cref="OpcNamespace"/> containing the source namespace.
        /// </param>
        /// <returns>
        /// An <see cref="OpcNamespace"/> containing the namespace with an resolved answer.
        /// </returns>
        public OpcNamespace Resolve(OpcNamespace source) => NamespaceLookup.a(this, source);

        /// <summary>
        /// Resolves the specified namespace by its value.
        /// </summary>
        /// <param name="namespaceValue">
        /// A <see cref="String"/> containing the namespace value to lookup.
        /// </param>
        /// <returns>
        /// The index of the namespace.
        /// </returns>
        public Int32 ResolveIndex(String namespaceValue) => NamespaceLookup.a(this, namespaceValue);

        /// <summary>
        /// Resolves the specified namespace by its value.
        /// </summary>
        /// <param name="namespaceIndex">
        /// An <c>Int32</c> containing the namespace index to lookup.
        /// </param>
        /// <returns>
        /// The value of the namespace or <c>NULL</c> if it could not be found.
        /// </returns>
        public String ResolveValue(Int32 namespaceIndex) => NamespaceLookup.a(this, namespaceIndex);

        #endregion
    }
}
