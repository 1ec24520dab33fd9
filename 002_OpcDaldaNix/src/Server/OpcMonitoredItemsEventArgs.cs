/*
 * Event data for a batch of monitored items and their nodes, with the context of the call.
 */
using System;

namespace Opc.DaldaNix.Server
{
    public class OpcMonitoredItemsEventArgs : EventArgs
    {
        private readonly OpcContext      _context;
        private readonly OpcMonitoredItem[] _items;
        private readonly IOpcNode[]        _nodes;

        public OpcContext       Context { get => _context; }
        public OpcMonitoredItem[] Items   { get => _items; }
        public IOpcNode[]        Nodes   { get => _nodes;}

        /// <summary>
        /// The arrays are stored as given, not copied, so later changes by the caller show through;
        /// their lengths are not compared with each other.
        /// </summary>
        public OpcMonitoredItemsEventArgs(OpcContext context, OpcMonitoredItem[] items, IOpcNode[] nodes)
        {
            ArgumentValidator.ThrowIfNull(context, nameof(context), false);
            ArgumentValidator.ThrowIfNull(items,   nameof(items),   false);
            ArgumentValidator.ThrowIfNull(nodes,   nameof(nodes),   false);

            _context = context;
            _items   = items;
            _nodes   = nodes;
        }
    }
}
