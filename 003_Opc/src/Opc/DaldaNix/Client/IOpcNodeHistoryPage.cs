/*
 * One page of history values of type T, with its index. Values are readable per node or as
 * dictionaries keyed by node id.
 */
using System.Collections;
using System.Collections.Generic;

namespace Opc.DaldaNix.Client
{
    public interface IOpcNodeHistoryPage<T> : IEnumerable<T> where T : OpcHistoryValue
    {
        IEnumerable<T> this[OpcNodeId nodeId] { get; }

        int Index { get; }

        IDictionary<OpcNodeId, T> ToValueDictionary();

        /// <summary>
        /// ToValueDictionary maps each node to a single T, while this method maps each node to a
        /// sequence of T.
        /// </summary>
        IDictionary<OpcNodeId, IEnumerable<T>> ToValuesDictionary();
    }
}
