/*
 * Wraps a stack monitoring filter behind the library's container interfaces, which both return
 * that same stack object. Derived types either pass their own stack filter to the internal
 * constructor or get an empty base filter from the protected one.
 */
using System;
using Opc.Ua;

namespace Opc.DaldaNix {

    /// Represents an OPC monitoring filter.
    public class OpcMonitoringFilter : IOpcContainer<MonitoringFilter>, IOpcContainer {

        internal OpcMonitoringFilter(MonitoringFilter content) {

            Guard.ThrowIfNullDeep(content, nameof(content), false);

            this.content = content;
        }

        /// Initializes a new instance of the OpcMonitoringFilter class.
        protected OpcMonitoringFilter() : this(new MonitoringFilter()) { }

        MonitoringFilter IOpcContainer<MonitoringFilter>.Content {

            get {
                return content;
            }
        }

        Object IOpcContainer.Content {

            get {
                return content;
            }
        }

        private readonly MonitoringFilter content;
    }
}
