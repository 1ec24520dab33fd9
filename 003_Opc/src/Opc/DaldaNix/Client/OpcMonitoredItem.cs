using Opc.Ua;
using Opc.Ua.Client;
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a monitored item.
    /// </summary>
    /// <seealso cref="OpcSubscription"/>
    /// <seealso cref="OpcMonitoredItemCollection"/>
    /// <seealso cref="OpcMonitoredItemReadOnlyCollection"/>
    public class OpcMonitoredItem : IOpcContainer<MonitoredItem>, IOpcContainer, IStackObjectContainer<MonitoredItem>
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private volatile MonitoredItem _content;

        private OpcMonitoringFilter _filter;

        private OpcDataChangeDataSetItem _dataChange;

        private OpcEventDataSetItem _event;

        private OpcNotification _notification;

        private OpcMonitoredItemStatus _status;

        private OpcDataChangeReceivedEventHandler _dataChangeReceived;
        private OpcEventReceivedEventHandler _eventReceived;
        private OpcSubscription _subscription;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMonitoredItem"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// A valid <see cref="OpcNodeId"/> of the node about which information should be monitored.
        /// </param>
        /// <param name="attribute">
        /// The attribute of the node about which information should be monitored.
        /// </param>
        public OpcMonitoredItem(OpcNodeId nodeId, OpcAttribute attribute) : this(new MonitoredItem())
        {
            // Assign initial property values.
            NodeId = nodeId;
            Attribute = attribute;
            // New items drop the oldest entries when the queue is full and keep up to 1000
            // notifications.
            QueueMode = OpcMonitoredItemQueueMode.DiscardOldest;
            QueueSize = 1000;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMonitoredItem"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// A valid <see cref="OpcNodeId"/> of the node about which information can be monitored.
        /// </param>
        /// <param name="attribute">
        /// The attribute of the node about which information should be monitored.
        /// </param>
        /// <param name="filter">
        /// An <see cref="OpcMonitoringFilter"/> object that represents a type of item filter.
        /// </param>
        public OpcMonitoredItem(OpcNodeId nodeId, OpcAttribute attribute, OpcMonitoringFilter filter) : this(nodeId, attribute)
        {
            // Assign initial property values.
            Filter = filter;
        }

        internal OpcMonitoredItem(MonitoredItem content)
        {
            Guard.ThrowIfNullDeep(content, nameof(content), false);

            ExchangeContent(content);
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs when the value of a data change notification for this monitored item is received.
        /// </summary>
        public event OpcDataChangeReceivedEventHandler DataChangeReceived
        {
            add
            {
                // Handlers are added with a compare-and-swap loop, so concurrent add and remove
                // calls do not lose each other's changes. The loop repeats until no other thread
                // changed the field between the read and the swap.
                var comparand = _dataChangeReceived;
                while (true)
                {
                    var compareExchange = comparand;
                    comparand = System.Threading.Interlocked.CompareExchange(
                        ref _dataChangeReceived,
                        (OpcDataChangeReceivedEventHandler)Delegate.Combine(compareExchange, value),
                        compareExchange);
                    if (comparand == compareExchange)
                    {
                        break;
                    }
                }
            }
            remove
            {
                // Removal uses the same lock free retry loop as adding.
                var comparand = _dataChangeReceived;
                while (true)
                {
                    var compareExchange = comparand;
                    comparand = System.Threading.Interlocked.CompareExchange(
                        ref _dataChangeReceived,
                        (OpcDataChangeReceivedEventHandler)Delegate.Remove(compareExchange, value),
                        compareExchange);
                    if (comparand == compareExchange)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when the value of an event notification for this monitored item is received.
        /// </summary>
        public event OpcEventReceivedEventHandler EventReceived
        {
            add
            {
                var comparand = _eventReceived;
                while (true)
                {
                    var compareExchange = comparand;
                    comparand = System.Threading.Interlocked.CompareExchange(
                        ref _eventReceived,
                        (OpcEventReceivedEventHandler)Delegate.Combine(compareExchange, value),
                        compareExchange);
                    if (comparand == compareExchange)
                    {
                        break;
                    }
                }
            }
            remove
            {
                var comparand = _eventReceived;
                while (true)
                {
                    var compareExchange = comparand;
                    comparand = System.Threading.Interlocked.CompareExchange(
                        ref _eventReceived,
                        (OpcEventReceivedEventHandler)Delegate.Remove(compareExchange, value),
                        compareExchange);
                    if (comparand == compareExchange)
                    {
                        break;
                    }
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the <see cref="OpcAttribute"/> of the node to which this monitored item
        /// is subscribed.
        /// </summary>
        /// <value>
        /// <see cref="OpcAttribute"/> value that specifies the node attribute to which this monitored
        /// item is subscribed. Note that not all of the <see cref="OpcAttribute"/> values are supported
        /// by the FX wrapper. See the Remarks section for a list of supported attributes. The default
        /// value is <see cref="OpcAttribute.Value"/>.
        /// </value>
        public OpcAttribute Attribute
        {
            get { return (OpcAttribute)_content.AttributeId; }
            set { _content.AttributeId = (uint)value; }
        }

        /// <summary>
        /// Gets or sets the local cache size for the item; the default value is -1 (disabled).
        /// </summary>
        /// <remarks>
        /// Gets or sets the local cache size for the item. The default value is -1 which indicates
        /// caching is disabled. 0 indicates that the client should cache as much data as the server
        /// tells it exists. Any positive value specifies the client's cache size. If the size specified
        /// by the client exceeds the size supported by the server an error will be returned when the
        /// createMonitoredItems call occurs.
        /// </remarks>
        public int CacheQueueSize
        {
            get { return _content.CacheQueueSize; }
            set { _content.CacheQueueSize = value; }
        }

        /// <summary>
        /// Gets the client handle that identifies the item.
        /// </summary>
        /// <returns>
        /// The client handle that identifies the item.
        /// </returns>
        public long ClientID
        {
            // The client handle is the key of OpcMonitoredItemCollection, so an item must not
            // change its handle while it is in such a collection.
            get { return _content.ClientHandle; }
        }

        MonitoredItem IOpcContainer<MonitoredItem>.Content
        {
            get { return _content; }
        }

        object IOpcContainer.Content
        {
            get { return _content; }
        }

        /// <summary>
        /// Gets or sets the display name of the monitored item.
        /// </summary>
        /// <value>
        /// The display name of the monitored item.
        /// </value>
        public string DisplayName
        {
            get { return _content.DisplayName; }
            set { _content.DisplayName = value; }
        }

        /// <summary>
        /// Gets or sets the encoding to be used when reporting event data.
        /// </summary>
        /// <value>
        /// An <see cref="OpcName"/> value to be used when reporting event data.
        /// </value>
        public OpcName Encoding
        {
            get { return (OpcName)_content.Encoding; }
            set { _content.Encoding = ContainerExtensions.GetContent<QualifiedName>(value); }
        }

        /// <summary>
        /// Gets or sets the filter to use when an Event is subscribed to or when a DataChange
        /// notification is registered.
        /// </summary>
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
                    // Wrappers are cached and rebuilt only when the underlying filter object is
                    // replaced, so repeated reads return the same instance.
                    if (!ReferenceEquals(ContainerExtensions.GetContent<MonitoringFilter>(_filter), content))
                    {
                        // The wrapper type follows the concrete stack filter, so callers can cast
                        // the result to OpcEventFilter or OpcDataChangeFilter.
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
            set
            {
                if (value == null)
                {
                    _content.Filter = null;
                    _filter = null;
                }
                else
                {
                    _content.Filter = ContainerExtensions.GetContent<MonitoringFilter>(value);
                    _filter = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a range of entries in an array or a substring in a string.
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
        /// <value>
        /// The NumericRange parameter is encoded as a string except when it is used in the data
        /// change filter in the CreateMonitoredItems service. In this case, it is encoded in the
        /// data change filter if the indexRange for the MonitoredItem is non-null.
        /// </value>
        public string IndexRange
        {
            get { return _content.IndexRange; }
            set { _content.IndexRange = value; }
        }

        /// <summary>
        /// Gets a value that indicates whether the item is created (registered) on the remote OPC
        /// server.
        /// </summary>
        /// <returns>
        /// If <see langword="true"/> the item is created (registered) on the remote OPC server; otherwise
        /// <see langword="false"/>. The default value is <see langword="false"/>.
        /// </returns>
        public bool IsCreated
        {
            get { return _content.Created; }
        }

        /// <summary>
        /// Gets a value that indicates whether the item needs to be updated on the remote OPC
        /// server.
        /// </summary>
        /// <returns>
        /// If <see langword="true"/> the item needs to be updated on the remote OPC server; otherwise
        /// <see langword="false"/>. The default value is <see langword="false"/>.
        /// </returns>
        public bool IsModified
        {
            get { return _content.AttributesModified; }
        }

        /// <summary>
        /// Gets the last received notification of the DataSetItem type that contains the monitored
        /// item.
        /// </summary>
        /// <returns>
        /// The last received notification of the DataSetItem type that contains the monitored
        /// item.
        /// </returns>
        public OpcDataChangeDataSetItem LastDataChange
        {
            get
            {
                // Holds a value only while the last notification was a data change; after an event
                // it returns null.
                if (_content.LastValue is MonitoredItemNotification notification)
                {
                    if (!ReferenceEquals(ContainerExtensions.GetContent<MonitoredItemNotification>(_dataChange), notification))
                    {
                        _dataChange = new OpcDataChangeDataSetItem(notification);
                    }
                }
                else
                {
                    _dataChange = null;
                }

                return _dataChange;
            }
        }

        /// <summary>
        /// Gets the last received notification of the EventFieldList type that contains the monitored
        /// item.
        /// </summary>
        /// <returns>
        /// The last received notification of the EventFieldList type that contains the monitored
        /// item.
        /// </returns>
        public OpcEventDataSetItem LastEvent
        {
            get
            {
                // Holds a value only while the last notification was an event; after a data change
                // it returns null.
                if (_content.LastValue is EventFieldList eventFields)
                {
                    if (!ReferenceEquals(ContainerExtensions.GetContent<EventFieldList>(_event), eventFields))
                    {
                        _event = new OpcEventDataSetItem(eventFields);
                    }
                }
                else
                {
                    _event = null;
                }

                return _event;
            }
        }

        /// <summary>
        /// Gets the last notification received by the monitored item.
        /// </summary>
        /// <returns>
        /// The last notification received by the monitored item.
        /// </returns>
        public OpcNotification LastNotification
        {
            get
            {
                var content = _content.LastMessage;
                if (content == null)
                {
                    _notification = null;
                }
                else
                {
                    if (!ReferenceEquals(ContainerExtensions.GetContent<NotificationMessage>(_notification), content))
                    {
                        _notification = new OpcNotification(content);
                    }
                }
                return _notification;
            }
        }

        /// <summary>
        /// Gets or sets the monitoring mode associated with the monitored item.
        /// </summary>
        /// <value>
        /// The monitoring mode associated with the monitored item.
        /// </value>
        public OpcMonitoringMode MonitoringMode
        {
            get { return (OpcMonitoringMode)_content.MonitoringMode; }
            set { _content.MonitoringMode = (Opc.Ua.MonitoringMode)value; }
        }

        /// <summary>
        /// Gets or sets the category of a node.
        /// </summary>
        /// <value>
        /// The node category.
        /// </value>
        public OpcNodeCategory NodeCategory
        {
            get { return (OpcNodeCategory)_content.NodeClass; }
            set { _content.NodeClass = (NodeClass)value; }
        }

        /// <summary>
        /// Gets or sets the OPC node ID that is the identifier for the monitored item.
        /// </summary>
        /// <value>
        /// The OPC node ID that is the identifier for the monitored item.
        /// </value>
        public OpcNodeId NodeId
        {
            get { return (OpcNodeId)_content.StartNodeId; }
            set { _content.StartNodeId = (Opc.Ua.NodeId)value; }
        }

        /// <summary>
        /// Gets or sets the queue mode for the monitored item.
        /// </summary>
        /// <value>
        /// A member of <see cref="OpcMonitoredItemQueueMode"/> enumeration that identifies the
        /// queue mode to associate with a monitored item.
        /// </value>
        public OpcMonitoredItemQueueMode QueueMode
        {
            get { return _content.DiscardOldest ? OpcMonitoredItemQueueMode.DiscardOldest : OpcMonitoredItemQueueMode.DiscardLatest; }
            set { _content.DiscardOldest = value == OpcMonitoredItemQueueMode.DiscardOldest; }
        }

        /// <summary>
        /// Gets or sets the maximum number of notifications that the client will accept for the
        /// monitored item.
        /// </summary>
        /// <value>
        /// The maximum number of notifications that the client will accept for the monitored
        /// item.
        /// </value>
        public long QueueSize
        {
            get { return _content.QueueSize; }
            // The value is cast to an unsigned 32 bit number without a check, so negative or too
            // large values wrap around.
            set { _content.QueueSize = (uint)value; }
        }

        /// <summary>
        /// Gets or sets the relative path.
        /// </summary>
        /// <value>
        /// The relative path.
        /// </value>
        public string RelativePath
        {
            get { return _content.RelativePath; }
            set { _content.RelativePath = value; }
        }

        /// <summary>
        /// Gets the resolved node ID of the monitored item.
        /// </summary>
        /// <value>
        /// The resolved node ID of the monitored item.
        /// </value>
        public OpcNodeId ResolvedNodeId
        {
            get { return (OpcNodeId)_content.ResolvedNodeId; }
        }

        /// <summary>
        /// Gets or sets the sampling interval associated with the monitored item.
        /// </summary>
        /// <value>
        /// The sampling interval associated with the monitored item.
        /// </value>
        public int SamplingInterval
        {
            get { return _content.SamplingInterval; }
            set { _content.SamplingInterval = value; }
        }

        /// <summary>
        /// Gets the status of a monitored item.
        /// </summary>
        /// <value>
        /// The status of the monitored item.
        /// </value>
        public OpcMonitoredItemStatus Status
        {
            get
            {
                var content = _content.Status;
                if (content == null)
                {
                    _status = null;
                }
                else
                {
                    if (!ReferenceEquals(ContainerExtensions.GetContent<MonitoredItemStatus>(_status), content))
                    {
                        _status = new OpcMonitoredItemStatus(content);
                    }
                }
                return _status;
            }
        }

        /// <summary>
        /// Gets the value of the Subscription property.
        /// </summary>
        /// <value>
        /// The subscription on wich the monitored item is created.
        /// </value>
        public OpcSubscription Subscription
        {
            get { return _subscription; }
        }

        internal void AssignSubscription(OpcSubscription subscription)
        {
            _subscription = subscription;
        }

        /// <summary>
        /// Gets or sets the user reference to the monitored item.
        /// </summary>
        public object Tag
        {
            get { return _content.Handle; }
            set { _content.Handle = value; }
        }

        #endregion

        #region Public Methods

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerHidden]
        ITransition<MonitoredItem> IStackObjectContainer<MonitoredItem>.ExchangeContent(MonitoredItem content)
        {
            // The exchange is returned as a transition instead of being done at once, so the
            // caller decides when the content is swapped.
            return new DelegateTransition<MonitoredItem>(_content, content, ExchangeContent);
        }

        /// <summary>
        /// Returns a string that represents the current monitored item.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/> that represents the current <see cref="OpcMonitoredItem"/>.
        /// </returns>
        public override string ToString()
        {
            return
                RelativePath == null ?
                    $"{DisplayName ?? "MonitoredItem"}: [{NodeId}]:{Attribute}" :
                    $"{DisplayName ?? "MonitoredItem"}: [{NodeId}]->[{ResolvedNodeId}]:{Attribute}";
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Raises the <see cref="DataChangeReceived"/> event.
        /// </summary>
        /// <param name="e">
        /// An <see cref="OpcDataChangeReceivedEventArgs"/> that provides the event data.
        /// </param>
        protected virtual void OnDataChangeReceived(OpcDataChangeReceivedEventArgs e)
        {
            _dataChangeReceived?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the <see cref="EventReceived"/> event.
        /// </summary>
        /// <param name="e">
        /// An <see cref="OpcEventReceivedEventArgs"/> that provides the event data.
        /// </param>
        protected virtual void OnEventReceived(OpcEventReceivedEventArgs e)
        {
            _eventReceived?.Invoke(this, e);
        }

        #endregion

        private void ExchangeContent(MonitoredItem content)
        {
            // Replacing the content moves the notification handler and the container link to the
            // new object, so only one stack item reports to this wrapper.
            if (!ReferenceEquals(_content, content))
            {
                if (!(_content is null))
                {
                    _content.Notification -= HandleMonitoredItemNotification;
                    _content.Container = null;
                }

                _content = content;

                // Removing before adding keeps the handler from being attached twice if the new
                // content already had it.
                _content.Notification -= HandleMonitoredItemNotification;
                _content.Notification += HandleMonitoredItemNotification;
                _content.Container = this;
            }
        }

        #region Private Methods

        private OpcEvent BuildEventUsingEventTypeDefiniton(OpcEventNodeView node)
        {
            var eventTypeId = node.EventTypeId;

            OpcEvent evt = OpcEvent.CreateFromTypeId(eventTypeId, node);

            // When no event class is registered for the type id, the type is resolved through the
            // client and the event is built from that type.
            if (evt == null)
            {
                var eventType = ResolveEventType(eventTypeId);
                if (eventType != null)
                {
                    evt = OpcEvent.CreateFromType(eventType, node);
                }
            }

            return evt;
        }

        private Type ResolveEventType(OpcNodeId eventTypeId)
        {
            Type result = null;

            // This needs a subscription; calling it before one is assigned throws.
            var client = Subscription.Client;
            if (!(eventTypeId is null) && client.a(eventTypeId, out (Type, OpcNodeId) t))
            {
                if (t.Item2 == eventTypeId)
                {
                    result = t.Item1;
                }
                else
                {
                    result = t.Item1;
                }
            }

            // Without a registered type the plain OpcEvent type is used, so an event is still
            // produced.
            if (result == null)
            {
                result = typeof(OpcEvent);
            }

            return result;
        }

        private void HandleMonitoredItemNotification(MonitoredItem sender, MonitoredItemNotificationEventArgs e)
        {
            // Notifications that are neither events nor data changes are ignored.
            if (e.NotificationValue is EventFieldList eventFields)
            {
                RaiseEvent(new OpcEventDataSetItem(eventFields));
            }
            else if (e.NotificationValue is MonitoredItemNotification notification)
            {
                RaiseDataChange(new OpcDataChangeDataSetItem(notification));
            }
        }

        private void RaiseDataChange(OpcDataChangeDataSetItem changed)
        {
            var args = new OpcDataChangeReceivedEventArgs(this, changed);

            OnDataChangeReceived(args);

            // Unhandled data changes are passed on to the subscription, so item handlers can
            // suppress routing by setting Handled.
            if (!args.Handled)
            {
                _subscription.RouteDataChange(args);
            }
        }

        private void RaiseEvent(OpcEventDataSetItem provided)
        {
            // Without an event filter on the status, an empty filter is used so the event view can
            // still be built.
            var filter = Status.Filter as OpcEventFilter ?? new OpcEventFilter(Array.Empty<OpcSimpleAttributeOperand>());

            var eventView = new OpcEventNodeView(Subscription.Client.SystemContext, provided, filter);

            // Event notifications without an event type id are dropped and raise nothing.
            if (!(eventView.EventTypeId is null))
            {
                var evt = BuildEventUsingEventTypeDefiniton(eventView);

                var args = new OpcEventReceivedEventArgs(this, evt);

                OnEventReceived(args);

                if (!args.Handled)
                {
                    _subscription.RouteEvent(args);
                }
            }
        }

        #endregion
    }
}
