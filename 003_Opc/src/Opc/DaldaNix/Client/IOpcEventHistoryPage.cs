/*
 * One page of event history results, which can be enumerated as events, looked up per node with
 * the indexer, or turned into dictionaries keyed by node id.
 */
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Client
{
    public interface IOpcEventHistoryPage<T> : IEnumerable<T> where T : OpcEvent
    {
        #region Indexers

        IEnumerable<T> this[OpcNodeId nodeId] { get; }
        #endregion

        #region Properties
        Int32 Index { get; }
        #endregion

        #region Methods
        IDictionary<OpcNodeId, T> ToEventDictionary();

        IDictionary<OpcNodeId, IEnumerable<T>> ToEventsDictionary();
        #endregion
    }
}
