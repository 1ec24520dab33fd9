using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Client
{
    public interface IOpcEventHistoryNavigator<T> : IEnumerable<T>, IDisposable where T : OpcEvent
    {
        #region Indexers

        /// <summary>
        /// Returns a sequence because one node can have several events in the history.
        /// </summary>
        IEnumerable<T> this[OpcNodeId nodeId] { get; }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the current <see cref="IOpcEventHistoryPage{T}"/>.
        /// </summary>
        IOpcEventHistoryPage<T> CurrentPage { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Deletes the underlying event history continuation points of the associated <see cref="IOpcEventHistoryNavigator{T}"/> session.
        /// </summary>
        void Close();

        /// <summary>
        /// Requests an event history page with a continuation point. 
        /// </summary>
        Boolean MoveNextPage();

        /// <summary>
        /// Maps each node to a single event; the Events forms keep all of them.
        /// </summary>
        IDictionary<OpcNodeId, T> ToEventDictionary();

        /// <summary>
        /// pageIndex limits the dictionary to the events of one page.
        /// </summary>
        IDictionary<OpcNodeId, T> ToEventDictionary(Int32 pageIndex);

        IDictionary<OpcNodeId, IEnumerable<T>> ToEventsDictionary();

        IDictionary<OpcNodeId, IEnumerable<T>> ToEventsDictionary(Int32 pageIndex);
        #endregion
    }
}
