using System.Collections.Generic;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a page of historized OPC UA nodes.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the historized node to be enumerated.
    /// </typeparam>
    public interface IOpcNodeHistoryPage<T> : IEnumerable<T> where T : OpcHistoryValue
    {
        /// <summary>
        /// This gives the values of one node within this page only.
        /// </summary>
        IEnumerable<T> this[OpcNodeId nodeId] { get; }

        /// <summary>
        /// This is the position of the page in the navigator, and it is the value passed as
        /// pageIndex.
        /// </summary>
        int Index { get; }

        /// <summary>
        /// Each node id maps to a single value here, while ToValuesDictionary keeps all of them.
        /// </summary>
        IDictionary<OpcNodeId, T> ToValueDictionary();

        IDictionary<OpcNodeId, IEnumerable<T>> ToValuesDictionary();
    }
}
