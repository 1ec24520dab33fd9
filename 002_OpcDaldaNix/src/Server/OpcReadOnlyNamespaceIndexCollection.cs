using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Provides a read-only (immutable) version of a namespace indexes collection.
    /// </summary>
    public class OpcReadOnlyNamespaceIndexCollection : ReadOnlyCollection<Int32>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadOnlyNamespaceIndexCollection"/> class that is a
        /// read-only wrapper around the specified list.
        /// </summary>
        /// 
        /// <param name="list">
        /// The list to wrap.
        /// </param>
        public OpcReadOnlyNamespaceIndexCollection(IList<Int32> list) : base(list) { }
    }
}
