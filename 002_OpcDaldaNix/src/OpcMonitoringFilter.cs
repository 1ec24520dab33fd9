using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Base class for filters that are use to determine the significance of OPC UA node value changes.
    /// </summary>
    public class OpcMonitoringFilter : IOpcContainer<MonitoringFilter>
    {
        private readonly MonitoringFilter _content;

        internal OpcMonitoringFilter(MonitoringFilter content)
        {
            // Null content is rejected, so the Content accessors never return null.
            ArgumentGuard.a(content, ResourceStringCache.Lookup(414809105), false);
            _content = content;
        }

        /// <summary>
        /// Derived filters start from an empty stack MonitoringFilter.
        /// </summary>
        protected OpcMonitoringFilter()
            : this(new MonitoringFilter())
        {
        }

        MonitoringFilter IOpcContainer<MonitoringFilter>.Content
        {
            get { return _content; }
        }

        Object IOpcContainer.Content
        {
            get { return _content; }
        }
    }
}
