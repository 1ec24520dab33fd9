using System;
using System.Collections.Generic;
namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Defines a read-only, paged enumerator provides access to the event history
    /// of the specified type.
    /// </summary>
    /// <typeparam name="T">The event type.</typeparam>
    public interface IOpcEventHistoryNavigator<T>
        : IEnumerable<T>,
          IDisposable
        where T : OpcEvent

    {
        /// <summary>
        /// Gets a collection of all OPC UA events with the specified node identifier.
        /// </summary>
        IEnumerable<T> this[OpcNodeId nodeId]
        { get; }

        /// <summary>
        /// Gets a collection of OPC UA events on the current page.
        /// </summary>
        IOpcEventHistoryPage<T> CurrentPage
        { get; }

        void Close();
        bool MoveNextPage();

        /// <summary>
        /// Holds one event per node identifier; use ToEventsDictionary when a node has several
        /// events.
        /// </summary>
        IDictionary<OpcNodeId, T> ToEventDictionary();
        IDictionary<OpcNodeId, T> ToEventDictionary(int pageIndex);

        /// <summary>
        /// Groups all events per node identifier; the int overload limits this to one page.
        /// </summary>
        IDictionary<OpcNodeId, IEnumerable<T>> ToEventsDictionary();
        IDictionary<OpcNodeId, IEnumerable<T>> ToEventsDictionary(int pageIndex);
    }
}
