using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Defines a read-only collection provides access to a page of the OPC UA
    /// historizing event history of the specified type.
    /// </summary>
    /// <typeparam name="T">The event type.</typeparam>
    public interface IOpcEventHistoryPage<T>
        : IEnumerable<T>
        where T : OpcEvent
    {
        /// <summary>
        /// Gets a collection of all OPC UA events with the specified node identifier.
        /// </summary>
        IEnumerable<T> this[OpcNodeId nodeId]
        { get; }

        /// <summary>
        /// Gets the position of this page within the entire OPC UA historizing
        /// event history. If an index was specified for this page while reading
        /// the historizing event history, the specified index is returned;
        /// otherwise, zero.
        /// </summary>
        int Index
        { get; }

        /// <summary>
        /// Maps each node identifier to a single event, so it can hold only one event per node.
        /// </summary>
        IDictionary<OpcNodeId, T> ToEventDictionary();
        /// <summary>
        /// Keeps every event on this page, grouped by node identifier, as the indexer does for one
        /// node.
        /// </summary>
        IDictionary<OpcNodeId, IEnumerable<T>> ToEventsDictionary();
    }
}
