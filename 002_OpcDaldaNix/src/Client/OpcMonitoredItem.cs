using System;
using System.ComponentModel;
using System.Diagnostics;
using Opc.Ua;
using Opc.Ua.Client;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Specifies an basic monitored object on an OPC server.
    /// </summary>
    public class OpcMonitoredItem : IOpcContainer<MonitoredItem>, IOpcContainer, IStackObjectContainer<MonitoredItem>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private volatile MonitoredItem content;

        private OpcMonitoringFilter filter;
        private OpcDataChangeDataSetItem changeDataSetItem;
        private OpcEventDataSetItem eventDataSetItem;
        private OpcNotification notification;
        private OpcMonitoredItemStatus status;
        private OpcSubscription subscription;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMonitoredItem"/> class.
        /// </summary>
        public OpcMonitoredItem(OpcNodeId nodeId, OpcAttribute attribute)
            : this(new MonitoredItem())
        {
            // Identifies the Node being monitored.
            NodeId = nodeId;

            // The identifier of the attribute of The Node being monitored.
            Attribute = attribute;

            // Whether to discard current values or the new value if the queue is full.
            QueueMode = OpcMonitoredItemQueueMode.DiscardOldest;

            // The size of the monitored item queue for storing most recent change values and events.
            QueueSize = 1000;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMonitoredItem"/> class.
        /// </summary>
        public OpcMonitoredItem(OpcNodeId nodeId, OpcAttribute attribute, OpcMonitoringFilter filter)
            : this(nodeId, attribute)
        {
            Filter = filter;
        }

        internal OpcMonitoredItem(MonitoredItem content)
        {
            ArgumentGuard.NotNull(content, nameof(content), false);

            InitializeContent(content);
        }

        /// <summary>
        /// Raised when the OPC server reports a data change for a monitored item.
        /// </summary>
        public event OpcDataChangeReceivedEventHandler DataChangeReceived;

        /// <summary>
        /// Raised when the OPC server reports a event for a monitored item.
        /// </summary>
        public event OpcEventReceivedEventHandler EventReceived;

        /// <summary>
        /// Gets or sets the attributes that are subscribed to when the monitored item is created.
        /// </summary>
        public OpcAttribute Attribute
        {
            get { return (OpcAttribute)this.content.AttributeId; }
            set { this.content.AttributeId = (UInt32)value; }
        }

        /// <summary>
        /// Gets or sets the number of data cache values stored which the client application has configured the monitored item to queue locally.
        /// </summary>
        public Int32 CacheQueueSize
        {
            get { return this.content.CacheQueueSize; }
            set { this.content.CacheQueueSize = value; }
        }

        /// <summary>
        /// A unique client handle is used to identify notifications coming from the server.
        /// </summary>
        public Int64 ClientID
        {
            get { return this.content.ClientHandle; }
        }

        MonitoredItem IOpcContainer<MonitoredItem>.Content
        {
            get { return this.content; }
        }

        Object IOpcContainer.Content
        {
            get { return this.content; }
        }

        /// <summary>
        /// Gets or sets a human-readable string that represents the monitored item.
        /// </summary>
        public String DisplayName
        {
            get { return this.content.DisplayName; }
            set { this.content.DisplayName = value; }
        }

        /// <summary>
        /// Gets or sets a QualifiedName that indicates a way to request the monitored item values are encoded.
        /// </summary>
        public OpcName Encoding
        {
            get { return (OpcName)this.content.Encoding; }
            set { this.content.Encoding = ContainerUnwrapper.ContentOrDefault<QualifiedName>(value); }
        }

        /// <summary>
        /// Gets or sets the filter that defines the conditions for reporting notifications.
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

            set
            {
                if (value == null)
                {
                    this.content.Filter = null;
                    this.filter = null;
                }
                else
                {
                    // Stores the unwrapped stack filter, so the wrapper is what reads hand back
                    // until the stack filter is replaced.
                    this.content.Filter = ContainerUnwrapper.ContentOrDefault<MonitoringFilter>(value);
                    this.filter = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a numeric range that is applied to the value before it is encoded.
        /// </summary>
        public String IndexRange
        {
            get { return this.content.IndexRange; }
            set { this.content.IndexRange = value; }
        }

        /// <summary>
        /// Gets whether the monitored item object is created.
        /// </summary>
        public Boolean IsCreated
        {
            get { return this.content.Created; }
        }

        /// <summary>
        /// Gets whether the attributes of the monitored item object are modified.
        /// </summary>
        public Boolean IsModified
        {
            get { return this.content.AttributesModified; }
        }

        /// <summary>
        /// Gets the last data change notification from the OPC server.
        /// </summary>
        /// <seealso cref="OpcDataChangeDataSetItem"/>
        public OpcDataChangeDataSetItem LastDataChange
        {
            get
            {
                var notification = this.content.LastValue as MonitoredItemNotification;

                if (notification != null)
                {
                    // As with Filter, a new data set item is created only when the last value
                    // instance differs; LastDataChange and LastEvent are mutually exclusive views
                    // of the same LastValue.
                    if (ContainerUnwrapper.ContentOrDefault<MonitoredItemNotification>(this.changeDataSetItem) != notification)
                    {
                        this.changeDataSetItem = new OpcDataChangeDataSetItem(notification);
                    }
                }
                else
                {
                    this.changeDataSetItem = null;
                }

                return this.changeDataSetItem;
            }
        }

        /// <summary>
        /// Gets the last event notification from the OPC server.
        /// </summary>
        /// <seealso cref="OpcEventDataSetItem"/>
        public OpcEventDataSetItem LastEvent
        {
            get
            {
                var eventFields = this.content.LastValue as EventFieldList;

                if (eventFields != null)
                {
                    if (ContainerUnwrapper.ContentOrDefault<EventFieldList>(this.eventDataSetItem) != eventFields)
                    {
                        this.eventDataSetItem = new OpcEventDataSetItem(eventFields);
                    }
                }
                else
                {
                    this.eventDataSetItem = null;
                }

                return this.eventDataSetItem;
            }
        }

        /// <summary>
        /// Gets the last notification from the OPC server.
        /// </summary>
        /// <seealso cref="OpcNotification"/>
        public OpcNotification LastNotification
        {
            get
            {
                var lastMessage = this.content.LastMessage;

                if (lastMessage == null)
                {
                    this.notification = null;
                }
                else if (ContainerUnwrapper.ContentOrDefault<NotificationMessage>(this.notification) != lastMessage)
                {
                    this.notification = new OpcNotification(lastMessage);
                }

                return this.notification;
            }
        }

        /// <summary>
        /// Gets or sets whether sampling is enabled for the monitored item object.
        /// </summary>
        public OpcMonitoringMode MonitoringMode
        {
            get { return (OpcMonitoringMode)this.content.MonitoringMode; }
            set { this.content.MonitoringMode = (MonitoringMode)value; }
        }

        /// <summary>
        /// Gets or sets the node category where this monitored item is applied.
        /// </summary>
        public OpcNodeCategory NodeCategory
        {
            get { return (OpcNodeCategory)this.content.NodeClass; }
            set { this.content.NodeClass = (NodeClass)value; }
        }

        /// <summary>
        /// Gets or sets the Node being monitored.
        /// </summary>
        public OpcNodeId NodeId
        {
            get { return (OpcNodeId)this.content.StartNodeId; }
            set { this.content.StartNodeId = (NodeId)value; }
        }

        /// <summary>
        /// Gets or sets whether to discard the oldest or newest value if the queue is full.
        /// </summary>
        public OpcMonitoredItemQueueMode QueueMode
        {
            get
            {
                if (!this.content.DiscardOldest)
                {
                    return OpcMonitoredItemQueueMode.DiscardLatest;
                }

                return OpcMonitoredItemQueueMode.DiscardOldest;
            }

            set
            {
                this.content.DiscardOldest = (value == OpcMonitoredItemQueueMode.DiscardOldest);
            }
        }

        /// <summary>
        /// Gets or sets the size of the monitored item queue for storing most recent change values and events.
        /// </summary>
        public Int64 QueueSize
        {
            get { return this.content.QueueSize; }
            // The value is cast to UInt32 unchecked, so negative or larger values wrap instead of
            // throwing.
            set { this.content.QueueSize = (UInt32)value; }
        }

        /// <summary>
        /// Gets or sets the symbolic path to Node being monitored relative to the NodeId.
        /// </summary>
        public String RelativePath
        {
            get { return this.content.RelativePath; }
            set { this.content.RelativePath = value; }
        }

        /// <summary>
        /// Get the NodeId of the node after applying the relative path.
        /// </summary>
        public OpcNodeId ResolvedNodeId
        {
            get { return (OpcNodeId)this.content.ResolvedNodeId; }
        }

        /// <summary>
        /// Gets or sets the interval that defines the fastest rate at which the monitored item values(the value attribute) should be sampled and evaluated by the OPC server.
        /// </summary>
        public Int32 SamplingInterval
        {
            get { return this.content.SamplingInterval; }
            set { this.content.SamplingInterval = value; }
        }

        /// <summary>
        /// Gets the status of the current MonitoredItem monitoring instance.
        /// </summary>
        public OpcMonitoredItemStatus Status
        {
            get
            {
                var status = this.content.Status;

                if (status == null)
                {
                    this.status = null;
                }
                else if (ContainerUnwrapper.ContentOrDefault<MonitoredItemStatus>(this.status) != status)
                {
                    this.status = new OpcMonitoredItemStatus(status);
                }

                return this.status;
            }
        }

        /// <summary>
        /// Gets the subscription object that owns this monitored item.
        /// </summary>
        public OpcSubscription Subscription
        {
            get { return this.subscription; }
        }

        internal void SetSubscription(OpcSubscription subscription)
        {
            this.subscription = subscription;
        }

        /// <summary>
        /// Gets or sets the custom object bound to this monitored item.
        /// </summary>
        public Object Tag
        {
            get { return this.content.Handle; }
            set { this.content.Handle = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerHidden]
        ITransition<MonitoredItem> IStackObjectContainer<MonitoredItem>.ExchangeContent(MonitoredItem value)
        {
            return new DelegateTransition<MonitoredItem>(this.content, value, InitializeContent);
        }

        public override String ToString()
        {
            // With a relative path the resolved node id is also shown, since NodeId is then only
            // the start node.
            if (this.RelativePath == null)
            {
                return String.Format("Name: {0}, NodeId: {1}, Attribute: {2}", DisplayName ?? "(No Name)", this.NodeId, this.Attribute);
            }
            else
            {
                return String.Format("Name: {0}, NodeId: {1}, NodePath: {2}, Attribute: {3}", DisplayName ?? "(No Name)", this.NodeId, this.ResolvedNodeId, this.Attribute);
            }
        }

        /// <summary>
        /// Occurs when the OPC UA client receives a data change notification in the subscription from the OPC UA server.
        /// </summary>
        /// <param name="e">The parameters from the data change notification.</param>
        protected virtual void OnDataChangeReceived(OpcDataChangeReceivedEventArgs e)
        {
            this.DataChangeReceived?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs when the OPC UA client receives a event notification in the subscription from the OPC UA server.
        /// </summary>
        /// <param name="e">The parameters from the event notification.</param>
        protected virtual void OnEventReceived(OpcEventReceivedEventArgs e)
        {
            this.EventReceived?.Invoke(this, e);
        }

        private void InitializeContent(MonitoredItem value)
        {
            // Rebinding the same content is a no-op; otherwise the old content loses the handler
            // and back reference before the new one gains them.
            if (this.content != value)
            {
                if (this.content != null)
                {
                    this.content.Notification -= OnMonitoredItemNotification;
                    this.content.Container = null;
                }

                this.content = value;

                // Removes before adding so the handler is never attached twice to the same
                // content.
                this.content.Notification -= OnMonitoredItemNotification;
                this.content.Notification += OnMonitoredItemNotification;
                this.content.Container = this;
            }
        }

        private OpcEvent GetServerEvent(OpcEventNodeView node)
        {
            var eventTypeId = node.EventTypeId;

            // Uses a known event class for the type id first; only if none matches is a registered
            // client type looked up.
            var eventObject = OpcEvent.CreateFromNodeId(eventTypeId, node);
            if (eventObject == null)
            {
                var associatedEventType = GetServerEventType(eventTypeId);
                if (associatedEventType != null)
                {
                    eventObject = OpcEvent.CreateFromType(associatedEventType, node);
                }
            }

            return eventObject;
        }

        private Type GetServerEventType(OpcNodeId eventTypeId)
        {
            var eventType = default(Type);

            // Assumes the item belongs to a subscription; event notifications before
            // SetSubscription would fail here.
            var client = Subscription.Client;

            if (!(eventTypeId is null) && client.TryGetRegisteredType(eventTypeId, out var descriptor))
            {
                if (descriptor.Item2 == eventTypeId)
                {
                    eventType = descriptor.Item1;
                }
                else
                {
                    eventType = descriptor.Item1;
                }
            }

            if (eventType == null)
            {
                // Unregistered event types fall back to the base OpcEvent type, so an event object
                // is still built.
                eventType = typeof(OpcEvent);
            }

            return eventType;
        }

        private void OnMonitoredItemNotification(MonitoredItem sender, MonitoredItemNotificationEventArgs e)
        {
            // Event field lists and data change values are dispatched separately; any other
            // notification value is ignored.
            if (e.NotificationValue is EventFieldList eventFields)
            {
                OnEventChanged(new OpcEventDataSetItem(eventFields));
                return;
            }

            if (e.NotificationValue is MonitoredItemNotification notification)
            {
                OnDataChanged(new OpcDataChangeDataSetItem(notification));
            }
        }

        private void OnDataChanged(OpcDataChangeDataSetItem dataChangeDataItem)
        {
            var dataChangeArgs = new OpcDataChangeReceivedEventArgs(this, dataChangeDataItem);

            OnDataChangeReceived(dataChangeArgs);

            // A handler that sets Handled stops the notification from also reaching the
            // subscription's dispatcher.
            if (!dataChangeArgs.Handled)
            {
                this.subscription.DispatchDataChange(dataChangeArgs);
            }
        }

        private void OnEventChanged(OpcEventDataSetItem eventDataItem)
        {
            var eventFilter = Status.Filter as OpcEventFilter;
            if (eventFilter == null)
            {
                // Without a server-reported event filter, an empty field selection is used so the
                // view can still be created.
                eventFilter = new OpcEventFilter(Array.Empty<OpcSimpleAttributeOperand>());
            }

            var eventFieldView = new OpcEventNodeView(this.subscription.Client.SystemContext, eventDataItem, eventFilter);
            // Events whose type id cannot be read from the fields are dropped without raising any
            // event.
            if (!(eventFieldView.EventTypeId is null))
            {
                var eventObject = GetServerEvent(eventFieldView);

                var eventArgs = new OpcEventReceivedEventArgs(this, eventObject);

                OnEventReceived(eventArgs);

                if (!eventArgs.Handled)
                {
                    this.subscription.DispatchEvent(eventArgs);
                }
            }
        }
    }
}
