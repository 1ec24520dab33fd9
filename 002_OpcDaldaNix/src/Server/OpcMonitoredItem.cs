/*
 * Wraps a stack MonitoredItem and exposes its settings as read-only properties. The constructor
 * stores the wrapper in the item's Handle, and the implicit conversion from MonitoredItem reads
 * that Handle first, so repeated conversions of the same item return the same wrapper and keep its
 * cached filter. The explicit conversion gives back the stack item.
 */
using Opc.Ua;
using Opc.Ua.Server;

using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Opc.DaldaNix.Server
{
    public class OpcMonitoredItem : IOpcContainer<MonitoredItem>, IOpcContainer
    {
        private readonly MonitoredItem _content;
        /// <summary>
        /// Cached wrapper for the stack filter, replaced by the Filter getter when it no longer
        /// matches.
        /// </summary>
        private OpcMonitoringFilter    _filter;

        public OpcAttribute Attribute
        {
            get => (OpcAttribute)_content.AttributeId;
        }

        MonitoredItem IOpcContainer<MonitoredItem>.Content => _content;
        object IOpcContainer.Content => _content;

        public OpcMonitoringFilter Filter
        {
            get
            {
                var filter = _content.Filter;

                // Compares the cached wrapper's content with the item's current filter; when the
                // stack holds a different filter object, a new wrapper replaces the cache,
                // otherwise the cached one is returned.
                if (ContainerUnwrapper.ContentOrDefault(_filter) != filter) {
                    // Picks the most specific wrapper: event and data-change filters get their own
                    // types, any other filter the general one, and no filter clears the cache.
                    if (filter == null)
                        _filter = null;
                    else if (filter is EventFilter eventFilter)
                        _filter = new OpcEventFilter(eventFilter);
                    else if (filter is DataChangeFilter dataChangeFilter)
                        _filter = new OpcDataChangeFilter(dataChangeFilter);
                    else
                        _filter = new OpcMonitoringFilter(filter);
                }

                return _filter;
            }
        }

        public bool IsMonitoringEnabled
        {
            // Any mode other than Disabled, such as Sampling or Reporting, counts as enabled.
            get => _content.MonitoringMode != MonitoringMode.Disabled;
        }

        public OpcMonitoringMode Mode
        {
            get => (OpcMonitoringMode)_content.MonitoringMode;
        }

        public OpcNodeId NodeId
        {
            get => (OpcNodeId)_content.NodeId;
        }

        public long QueueSize
        {
            get => _content.QueueSize;
        }

        public double SamplingInterval
        {
            get => _content.SamplingInterval;
        }

        public OpcSession Session
        {
            get => (OpcSession)_content.Session;
        }

        private OpcMonitoredItem(MonitoredItem content)
        {
            ArgumentValidator.ThrowIfNull(content, nameof(content), false);

            _content = content;
            // Setting Handle here lets the implicit conversion find this wrapper again; anything
            // that later overwrites Handle makes the next conversion build a new wrapper.
            _content.Handle = this;
        }

        /// <summary>
        /// Returns the wrapper of the stack item (see the conversion from <see cref="MonitoredItem"/>).
        /// </summary>
        internal static OpcMonitoredItem Wrap(MonitoredItem item) => item;

        [SuppressMessage("Microsoft.Usage", "CA2225:OperatorOverloadsHaveNamedAlternates")]
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcMonitoredItem(MonitoredItem value)
        {
            if (value == null)
                return null;

            // A Handle holding anything other than an OpcMonitoredItem leads to a new wrapper,
            // whose constructor then replaces that Handle value.
            return
                (value.Handle as OpcMonitoredItem) ??
                (new OpcMonitoredItem(value));
        }

        [SuppressMessage("Microsoft.Usage", "CA2225:OperatorOverloadsHaveNamedAlternates")]
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static explicit operator MonitoredItem(OpcMonitoredItem value)
        {
            if (value == null)
                return null;

            // Returns the same stack object the wrapper was built from.
            return value._content;
        }
    }
}
