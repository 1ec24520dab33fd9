/*
 * Event data carrying one monitored item together with the node it watches and the context of the
 * call.
 */
using System;

namespace Opc.DaldaNix.Server
{
    public class OpcMonitoredItemEventArgs : EventArgs
    {
        private readonly OpcContext      _context;
        private readonly OpcMonitoredItem _item;
        private readonly IOpcNode        _node;

        public OpcContext      Context { get => _context; }
        public OpcMonitoredItem Item    { get => _item;  }
        public IOpcNode        Node    { get => _node; }

        /// <summary>
        /// All three arguments are required, so handlers can read each property without null
        /// checks.
        /// </summary>
        public OpcMonitoredItemEventArgs(OpcContext context, OpcMonitoredItem item, IOpcNode node)
        {
            ArgumentValidator.ThrowIfNull(context, nameof(context), false);
            ArgumentValidator.ThrowIfNull(item,    nameof(item),    false);
            ArgumentValidator.ThrowIfNull(node,    nameof(node),    false);

            _context = context;
            _item    = item;
            _node    = node;
        }
    }
}
