using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Provides a read-only (immutable) version of a namespace URIs collection.
    /// </summary>
    public class OpcReadOnlyNamespaceUriCollection : ReadOnlyCollection<Uri>
    {
        /// <summary>
        /// Represents a read-only collection of namespace URIs.
        /// </summary>
        /// 
        /// <value>
        /// An empty read-only collection of namespace URIs.
        /// </value>
        public static readonly OpcReadOnlyNamespaceUriCollection Empty =
            new OpcReadOnlyNamespaceUriCollection(new List<Uri>());

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadOnlyNamespaceUriCollection"/> class that is a
        /// read-only wrapper around the specified list.
        /// </summary>
        /// 
        /// <param name="list">
        /// The list to wrap.
        /// </param>
        public OpcReadOnlyNamespaceUriCollection(IList<Uri> list) : base(list) { }
    }
}
