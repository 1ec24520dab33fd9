using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a forward-only cursor of historized OPC UA nodes.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the historized node to be enumerated.
    /// </typeparam>
    public interface IOpcNodeHistoryNavigator<T> : IEnumerable<T>, IDisposable where T : OpcHistoryValue
    {
        /// <summary>
        /// The indexer returns all values for one node as a sequence, not as a single value.
        /// </summary>
        IEnumerable<T> this[OpcNodeId nodeId] { get; }

        /// <summary>
        /// This is the page the cursor is positioned on. The cursor is forward-only, so moving to
        /// the next page replaces it.
        /// </summary>
        IOpcNodeHistoryPage<T> CurrentPage { get; }

        void Close();

        /// <summary>
        /// This returns false once no further page can be read.
        /// </summary>
        bool MoveNextPage();

        /// <summary>
        /// This keeps one value per node id, while ToValuesDictionary keeps every value of a node.
        /// </summary>
        IDictionary<OpcNodeId, T> ToValueDictionary();

        /// <summary>
        /// The pageIndex argument selects a page by its Index instead of the current page.
        /// </summary>
        IDictionary<OpcNodeId, T> ToValueDictionary(int pageIndex);

        IDictionary<OpcNodeId, IEnumerable<T>> ToValuesDictionary();

        IDictionary<OpcNodeId, IEnumerable<T>> ToValuesDictionary(int pageIndex);
    }
}
