using Opc.Ua;
using System.ComponentModel;
using System.Diagnostics;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a status of the monitored item.
    /// </summary>
    /// <seealso cref="OpcMonitoringMode"/>
    public class OpcMonitoredItemStatus : IOpcContainer<Opc.Ua.Client.MonitoredItemStatus>, IOpcContainer
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Opc.Ua.Client.MonitoredItemStatus _content;

        /// <summary>
        /// Cached wrapper for the status filter, rebuilt only when the underlying filter object
        /// changes.
        /// </summary>
        private OpcMonitoringFilter _filter;

        #region Constructors

        internal OpcMonitoredItemStatus(Opc.Ua.Client.MonitoredItemStatus content)
        {
            Guard.ThrowIfNullDeep(content, nameof(content), false);

            _content = content;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the <see cref="OpcAttribute"/> that is monitored by the item.
        /// </summary>
        /// <returns>
        /// The <see cref="OpcAttribute"/> that is monitored by the item.
        /// </returns>
        public OpcAttribute Attribute
        {
            get { return (OpcAttribute)_content.AttributeId; }
        }

        /// <summary>
        /// Gets the value of the content property.
        /// </summary>
        /// <value>
        /// The value of the content property.
        /// </value>
        Opc.Ua.Client.MonitoredItemStatus IOpcContainer<Opc.Ua.Client.MonitoredItemStatus>.Content
        {
            get { return _content; }
        }

        object IOpcContainer.Content
        {
            get { return _content; }
        }

        /// <summary>
        /// Gets the name of the encoding that is used for reporting changes.
        /// </summary>
        /// <returns>
        /// The name of the encoding that is used for reporting changes.
        /// </returns>
        public OpcName Encoding
        {
            get { return (OpcName)_content.DataEncoding; }
        }

        /// <summary>
        /// Gets the error result code.
        /// </summary>
        /// <returns>
        /// The error result code.
        /// </returns>
        public OpcResult Error
        {
            get { return (OpcResult)_content.Error; }
        }

        /// <summary>
        /// Gets the filter for the monitored item.
        /// </summary>
        /// <value>
        /// The filter for the monitored item.
        /// </value>
        public OpcMonitoringFilter Filter
        {
            get
            {
                var content = _content.Filter;
                if (content == null)
                {
                    _filter = null;
                }
                else
                {
                    // Keeps the same wrapper instance while the stack filter object is unchanged,
                    // so the same object is returned on repeated reads.
                    if (!ReferenceEquals(ContainerExtensions.GetContent<MonitoringFilter>(_filter), content))
                    {
                        if (content is EventFilter ef)
                            _filter = new OpcEventFilter(ef);
                        else if (content is DataChangeFilter dcf)
                            _filter = new OpcDataChangeFilter(dcf);
                        else
                            _filter = new OpcMonitoringFilter(content);
                    }
                }
                return _filter;
            }
        }

        /// <summary>
        /// Gets the identifier that is assigned to the item.
        /// </summary>
        /// <returns>
        /// The identifier that is assigned to the item.
        /// </returns>
        public long Id
        {
            get { return _content.Id; }
        }

        /// <summary>
        /// Gets a range of entries in an array or a substring in a string.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This setting can be applied to the following attributes only when the value is an array,
        /// a string, or a structure containing array and string fields:
        /// </para>
        /// <para>
        /// <See cref="OpcAttribute.Value"/>, <see cref="OpcAttribute.ArrayDimensions"/>, <see cref="OpcAttribute.UserAccessLevel"/>,
        /// <see cref="OpcAttribute.AccessLevel"/>.
        /// </para>
        /// <para>
        /// If this parameter is not specified, the full array, string, or structure is returned.
        /// </para>
        /// </remarks>
        /// <returns>
        /// The NumericRange parameter is encoded as a string except when it is used in the data
        /// change filter in the CreateMonitoredItems service. In this case, it is encoded in the
        /// data change filter if the indexRange for the MonitoredItem is non-null.
        /// </returns>
        public string IndexRange
        {
            get { return _content.IndexRange; }
        }

        /// <summary>
        /// Gets a value that indicates whether a monitored item is created (registered) on the
        /// remote OPC server.
        /// </summary>
        /// <returns>
        /// If the item is created (registered) on the remote OPC server, the return value is
        /// <see langword="true"/>; otherwise, the return value is <see langword="false"/>.
        /// </returns>
        public bool IsCreated
        {
            get { return _content.Created; }
        }

        /// <summary>
        /// Gets a value that indicates the monitoring mode associated with a monitored item.
        /// </summary>
        /// <returns>
        /// A value that indicates the monitoring mode associated with a monitored item.
        /// </returns>
        public OpcMonitoringMode MonitoringMode
        {
            get { return (OpcMonitoringMode)_content.MonitoringMode; }
        }

        /// <summary>
        /// Gets the OPC node ID that is the identifier for the monitored item.
        /// </summary>
        /// <value>
        /// The OPC node ID that is the identifier for the monitored item.
        /// </value>
        public OpcNodeId NodeId
        {
            get { return (OpcNodeId)_content.NodeId; }
        }

        /// <summary>
        /// Gets a value that indicates the queue mode that is associated with a monitored
        /// item.
        /// </summary>
        /// <returns>
        /// A member of <see cref="OpcMonitoredItemQueueMode"/> enumeration that indicates the
        /// queue mode that is associated with a monitored item.
        /// </returns>
        public OpcMonitoredItemQueueMode QueueMode
        {
            get { return _content.DiscardOldest ? OpcMonitoredItemQueueMode.DiscardOldest : OpcMonitoredItemQueueMode.DiscardLatest; }
        }

        /// <summary>
        /// Gets a value that indicates the longest queue of notifications that the client accepts
        /// for the item.
        /// </summary>
        /// <returns>
        /// The longest queue of notifications that the client accepts for the item.
        /// </returns>
        public long QueueSize
        {
            get { return _content.QueueSize; }
        }

        /// <summary>
        /// Gets a value that indicates the sampling interval that is associated with the monitored
        /// item.
        /// </summary>
        /// <returns>
        /// The sampling interval that is associated with the monitored item.
        /// </returns>
        public double SamplingInterval
        {
            get { return _content.SamplingInterval; }
        }

        #endregion
    }
}
