using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// The members of the node manager that its <see cref="OpcNodeManagerProxy"/> asks for.
    /// </summary>
    public abstract partial class OpcNodeManager
    {
        #region Properties

        /// <summary>
        /// Gets or sets the options of the node sets imported by the node manager.
        /// </summary>
        internal OpcNodeSetImportOptions NodeSetImportOptions
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a value indicating whether the methods of the node manager are called on a worker thread.
        /// </summary>
        internal virtual bool UseAsyncMethodCalls => false;

        #endregion

        #region Methods

        /// <summary>
        /// Reads the history of the node in the order asked for, at most <paramref name="maxCount"/> values.
        /// </summary>
        /// <returns>
        /// The values; <b>null</b> if the node keeps no history.
        /// </returns>
        protected internal virtual IEnumerable<OpcHistoryValue> ReadHistory(
            OpcContext context,
            IOpcNode node,
            DateTime? startTime,
            DateTime? endTime,
            bool timeFlowsBackward,
            uint? maxCount,
            OpcReadHistoryOptions options)
        {
            var values = ReadHistory(node, startTime, endTime, options);
            if (values == null)
            {
                return null;
            }

            if (timeFlowsBackward)
            {
                values = values.Reverse();
            }

            if (maxCount.HasValue)
            {
                values = values.Take((int)maxCount.Value);
            }

            return values;
        }

        /// <summary>
        /// Reads the event history of the node.
        /// </summary>
        /// <returns>
        /// The events; <b>null</b> if the node keeps no event history.
        /// </returns>
        protected internal virtual IEnumerable<OpcEvent> ReadEventHistory(
            OpcContext context,
            IOpcNode node,
            OpcEventFilter filter,
            DateTime? startTime,
            DateTime? endTime,
            bool timeFlowsBackward,
            uint? maxCount)
        {
            var eventHistoryProvider = node as IOpcEventHistoryProvider;
            if (eventHistoryProvider == null)
            {
                return null;
            }

            return eventHistoryProvider.ReadEventHistory(context, filter, startTime, endTime, timeFlowsBackward, maxCount);
        }

        #endregion
    }
}
