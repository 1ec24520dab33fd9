using System;
using System.ComponentModel;
using System.Diagnostics;
using Opc.Ua;
using Opc.Ua.Client;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents the overall status of a monitored item on an OPC server.
    /// </summary>
    public class OpcMonitoredItemStatus : IOpcContainer<MonitoredItemStatus>, IOpcContainer
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly MonitoredItemStatus content;

        private OpcMonitoringFilter filter;

        /// <summary>
        /// Wraps a stack status object; the wrapped content is never replaced, only its filter
        /// wrapper is recreated.
        /// </summary>
        internal OpcMonitoredItemStatus(MonitoredItemStatus content)
        {
            ArgumentGuard.NotNull(content, nameof(content), false);

            this.content = content;
        }

        /// <summary>
        /// Gets an attribute of the node being monitored.
        /// </summary>
        public OpcAttribute Attribute
        {
            get { return (OpcAttribute)this.content.AttributeId; }
        }

        MonitoredItemStatus IOpcContainer<MonitoredItemStatus>.Content
        {
            get { return this.content; }
        }

        Object IOpcContainer.Content
        {
            get { return this.content; }
        }

        /// <summary>
        /// Gets QualifiedName that indicates a way to request the monitored item values is encoded.
        /// </summary>
        public OpcName Encoding
        {
            get { return (OpcName)this.content.DataEncoding; }
        }

        /// <summary>
        /// Gets the result of the command execution.
        /// </summary>
        /// <seealso cref="OpcResult"/>
        public OpcResult Error
        {
            get { return (OpcResult)this.content.Error; }
        }

        /// <summary>
        /// Gets the filter that defines the conditions for reporting notifications.
        /// </summary>
        public OpcMonitoringFilter Filter
        {
            get
            {
                var filter = this.content.Filter;

                if (filter == null)
                {
                    this.filter = null;
                }
                else if (ContainerUnwrapper.ContentOrDefault<MonitoringFilter>(this.filter) != filter)
                {
                    // Event filters are tested first, then data change filters; any other filter
                    // gets the generic wrapper so its kind is never lost to null.
                    var eventFilter = filter as EventFilter;
                    if (eventFilter != null)
                    {
                        this.filter = new OpcEventFilter(eventFilter);
                    }
                    else
                    {
                        var dataChangeFilter = filter as DataChangeFilter;
                        if (dataChangeFilter != null)
                        {
                            this.filter = new OpcDataChangeFilter(dataChangeFilter);
                        }
                        else
                        {
                            this.filter = new OpcMonitoringFilter(filter);
                        }
                    }
                }

                return this.filter;
            }
        }

        /// <summary>
        /// Gets the server assigned unique identifier for the monitored item.
        /// </summary>
        public Int64 Id
        {
            get { return this.content.Id; }
        }

        /// <summary>
        /// Gets a numeric range that is applied to the value before it is encoded.
        /// </summary>
        public String IndexRange
        {
            get { return this.content.IndexRange; }
        }

        /// <summary>
        /// Gets whether the monitored item object is created.
        /// </summary>
        public Boolean IsCreated
        {
            get { return this.content.Created; }
        }

        /// <summary>
        /// Gets whether sampling is enabled for the monitored item object.
        /// </summary>
        public OpcMonitoringMode MonitoringMode
        {
            get { return (OpcMonitoringMode)this.content.MonitoringMode; }
        }

        /// <summary>
        /// Gets the Node being monitored.
        /// </summary>
        public OpcNodeId NodeId
        {
            get { return (OpcNodeId)this.content.NodeId; }
        }

        /// <summary>
        /// Get whether to Discard the oldest or newest value if the queue is full.
        /// </summary>
        public OpcMonitoredItemQueueMode QueueMode
        {
            get
            {
                // DiscardOldest false maps to DiscardLatest, matching the setter on the monitored
                // item.
                if (!this.content.DiscardOldest)
                {
                    return OpcMonitoredItemQueueMode.DiscardLatest;
                }

                return OpcMonitoredItemQueueMode.DiscardOldest;
            }
        }

        /// <summary>
        /// Gets the size of the queue used to buffer data change notifications.
        /// </summary>
        public Int64 QueueSize
        {
            get { return this.content.QueueSize; }
        }

        /// <summary>
        /// Gets the actual publishing interval that the OPC server revised to.
        /// </summary>
        public Double SamplingInterval
        {
            get { return this.content.SamplingInterval; }
        }
    }
}
