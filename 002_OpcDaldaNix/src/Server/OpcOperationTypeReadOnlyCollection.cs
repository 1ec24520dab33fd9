using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Provides a read-only (immutable) version of a <see cref="OpcOperationType"/> collection.
    /// </summary>
    public class OpcOperationTypeReadOnlyCollection : ReadOnlyCollection<OpcOperationType>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcOperationTypeReadOnlyCollection"/> class that is a
        /// read-only wrapper around the specified list.
        /// </summary>
        /// 
        /// <param name="list">
        /// The list to wrap.
        /// </param>
        public OpcOperationTypeReadOnlyCollection(IList<OpcOperationType> list) : base(list) { }
    }
}
