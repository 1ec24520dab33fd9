using Opc.Ua;

namespace Opc.DaldaNix
{
    using System;

    /// <summary>
    /// Represents a node on OPC UA server, which will create and monitor events.
    /// </summary>
    [OpcEventType(typeof(OpcEvent))]
    public class OpcEventNode : OpcObjectNode, IStateHolder<BaseEventState>, IOpcContainer<BaseEventState>
    {
        /// <summary>
        /// Each property is mirrored in a field so values set before the node is applied are kept
        /// and later written into the native state in PreserveAndCreate.
        /// </summary>
        byte[] m_eventId;
        OpcPropertyNode<byte[]> m_eventIdNode;
        OpcNodeId m_eventTypeId;
        OpcNodeIdPropertyNode m_eventTypeIdNode;
        OpcText m_message;
        OpcTextPropertyNode m_messageNode;
        DateTime m_receiveTime;
        OpcPropertyNode<DateTime> m_receiveTimeNode;
        OpcEventSeverity m_severity;
        OpcPropertyNode<ushort> m_severityNode;
        string m_sourceName;
        OpcPropertyNode<string> m_sourceNameNode;
        OpcNodeId m_sourceNodeId;
        OpcNodeIdPropertyNode m_sourceNodeIdNode;
        DateTime m_time;
        OpcPropertyNode<DateTime> m_timeNode;

        /// <summary>
        /// Registers factories so native BaseEventState and NodeEventState instances are wrapped
        /// with a parentless NodeEventState.
        /// </summary>
        static OpcEventNode()
        {
            RegisterFactory<BaseEventState>(context => new NodeEventState(null));
            RegisterFactory<NodeEventState>(context => new NodeEventState(null));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventNode"/> class with the specified name.
        /// </summary>
        public OpcEventNode(OpcName name)
            : this(name, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventNode"/> class with the specified name and
        /// node identifier.
        /// </summary>
        public OpcEventNode(OpcName name, OpcNodeId id)
            : this((IOpcNode)null, name, id)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventNode"/> class with
        /// the specified parent, name and node identifier.
        /// </summary>
        public OpcEventNode(IOpcNode parent, OpcName name)
            : this(parent, name, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventNode"/> class with
        /// the specified parent, name and node identifier.
        /// </summary>
        public OpcEventNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(new NodeEventState(parent), parent, name, id)
        {
        }

        internal OpcEventNode()
            : this(new NodeEventState(null))
        {
        }

        internal OpcEventNode(BaseEventState content)
            : this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null)
        {
        }

        internal OpcEventNode(BaseEventState content, OpcName name)
            : this(content, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null)
        {
        }

        internal OpcEventNode(BaseEventState content, OpcName name, OpcNodeId id)
            : this(content, NodeStateExtensions.GetParentNode(content), name, id)
        {
        }

        internal OpcEventNode(BaseEventState content, IOpcNode parent, OpcName name)
            : this(content, parent, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null)
        {
        }

        internal OpcEventNode(BaseEventState content, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, parent, name, id)
        {
        }

        BaseEventState IOpcContainer<BaseEventState>.Content
            => GetState<BaseEventState>();

        /// <summary>
        /// Gets or sets the byte array used to create a globally unique identifier for the event.
        /// </summary>
        public byte[] EventId
        {
            // Once applied, the native property is authoritative and the cached field is refreshed
            // from it; before that, only the field is used.
            get
            {
                if (IsApplied())
                {
                    var value = GetState<BaseEventState>()?.EventId?.Value;

                    if (!ReferenceEquals(m_eventId, value))
                    {
                        m_eventId = value;
                    }
                }

                return m_eventId;
            }
            // Writes go to the native property when it exists and always to the field, so the
            // value survives until the node is applied.
            set
            {
                if (IsApplied())
                {
                    var propertyState = GetState<BaseEventState>()?.EventId;

                    if (propertyState != null)
                    {
                        propertyState.Value = value;
                    }
                }

                m_eventId = value;
            }
        }

        /// <summary>
        /// Gets the root node for the property representing the byte array used to
        /// create a globally unique identifier for the event.
        /// </summary>
        public OpcPropertyNode<byte[]> EventIdNode
        {
            get
            {
                var propertyState = GetState<BaseEventState>()?.EventId;

                // The wrapper is rebuilt only when the native property instance changes, and
                // cleared when the property is absent, so repeated reads return the same wrapper.
                if (((IOpcContainer)m_eventIdNode)?.Content != propertyState)
                {
                    if (propertyState == null)
                    {
                        m_eventIdNode = null;
                    }
                    else
                    {
                        m_eventIdNode = new OpcPropertyNode<byte[]>(propertyState);
                    }
                }

                return m_eventIdNode;
            }
        }

        /// <summary>
        /// Gets or sets the identifier for the event type definition that the event is based on.
        /// </summary>
        public OpcNodeId EventTypeId
        {
            get
            {
                if (IsApplied())
                {
                    var value = GetState<BaseEventState>()?.EventType?.Value;

                    // Compared against the wrapped native NodeId so a new OpcNodeId is only built
                    // when the underlying value changed.
                    if (((IOpcContainer)m_eventTypeId)?.Content != value)
                    {
                        m_eventTypeId = (OpcNodeId)value;
                    }
                }

                return m_eventTypeId;
            }
            set
            {
                if (IsApplied())
                {
                    var propertyState = GetState<BaseEventState>()?.EventType;

                    if (propertyState != null)
                    {
                        // A null identifier clears the native value instead of throwing.
                        propertyState.Value = ((IOpcContainer<NodeId>)value)?.Content;
                    }
                }

                m_eventTypeId = value;
            }
        }

        /// <summary>
        /// Gets the root node for the property representing the identifier for the event type definition that the
        /// event is based on.
        /// </summary>
        public OpcNodeIdPropertyNode EventTypeIdNode
        {
            get
            {
                var propertyState = GetState<BaseEventState>()?.EventType;

                if (((IOpcContainer)m_eventTypeIdNode)?.Content != propertyState)
                {
                    if (propertyState == null)
                    {
                        m_eventTypeIdNode = null;
                    }
                    else
                    {
                        m_eventTypeIdNode = new OpcNodeIdPropertyNode(propertyState);
                    }
                }

                return m_eventTypeIdNode;
            }
        }

        /// <summary>
        /// Gets or sets the text description for the event.
        /// </summary>
        public OpcText Message
        {
            get
            {
                if (IsApplied())
                {
                    var value = GetState<BaseEventState>()?.Message?.Value;

                    if (((IOpcContainer<LocalizedText>)m_message)?.Content != value)
                    {
                        m_message = (OpcText)value;
                    }
                }

                return m_message;
            }
            set
            {
                if (IsApplied())
                {
                    var propertyState = GetState<BaseEventState>()?.Message;

                    if (propertyState != null)
                    {
                        propertyState.Value = (LocalizedText)value;
                    }
                }

                m_message = value;
            }
        }

        /// <summary>
        /// Gets the root node for the property representing the text description for the event.
        /// </summary>
        public OpcTextPropertyNode MessageNode
        {
            get
            {
                var propertyState = GetState<BaseEventState>()?.Message;

                if (((IOpcContainer)m_messageNode)?.Content != propertyState)
                {
                    if (propertyState == null)
                    {
                        m_messageNode = null;
                    }
                    else
                    {
                        m_messageNode = new OpcTextPropertyNode(propertyState);
                    }
                }

                return m_messageNode;
            }
        }

        /// <summary>
        /// Gets or sets the time the underlying event source node received the event.
        /// </summary>
        public DateTime ReceiveTime
        {
            get
            {
                if (IsApplied())
                {
                    var value = GetState<BaseEventState>()?.ReceiveTime?.Value;

                    // A missing native value keeps the cached time instead of resetting it to the
                    // default.
                    if (m_receiveTime != value && value.HasValue)
                    {
                        m_receiveTime = value.Value;
                    }
                }

                return m_receiveTime;
            }
            set
            {
                if (IsApplied())
                {
                    var propertyState = GetState<BaseEventState>()?.ReceiveTime;

                    if (propertyState != null)
                    {
                        propertyState.Value = value;
                    }
                }

                m_receiveTime = value;
            }
        }

        /// <summary>
        /// Gets the root node for the property representing the time the underlying event source node received the event.
        /// </summary>
        public OpcPropertyNode<DateTime> ReceiveTimeNode
        {
            get
            {
                var propertyState = GetState<BaseEventState>()?.ReceiveTime;

                if (((IOpcContainer)m_receiveTimeNode)?.Content != propertyState)
                {
                    if (propertyState == null)
                    {
                        m_receiveTimeNode = null;
                    }
                    else
                    {
                        m_receiveTimeNode = new OpcPropertyNode<DateTime>(propertyState);
                    }
                }

                return m_receiveTimeNode;
            }
        }

        /// <summary>
        /// Gets or sets the level of urgency for the event.
        /// </summary>
        public OpcEventSeverity Severity
        {
            get
            {
                if (IsApplied())
                {
                    var value = GetState<BaseEventState>()?.Severity?.Value;

                    // Severity is stored natively as ushort; an absent value leaves the cached
                    // severity unchanged.
                    if ((ushort)m_severity != value && value.HasValue)
                    {
                        m_severity = (OpcEventSeverity)value.Value;
                    }
                }

                return m_severity;
            }
            set
            {
                if (IsApplied())
                {
                    var propertyState = GetState<BaseEventState>()?.Severity;

                    if (propertyState != null)
                    {
                        propertyState.Value = (ushort)value;
                    }
                }

                m_severity = value;
            }
        }

        /// <summary>
        /// Gets the root node for the property representing the level of urgency for the event.
        /// </summary>
        [CLSCompliant(false)]
        public OpcPropertyNode<ushort> SeverityNode
        {
            get
            {
                var propertyState = GetState<BaseEventState>()?.Severity;

                if (((IOpcContainer)m_severityNode)?.Content != propertyState)
                {
                    if (propertyState == null)
                    {
                        m_severityNode = null;
                    }
                    else
                    {
                        m_severityNode = new OpcPropertyNode<ushort>(propertyState);
                    }
                }

                return m_severityNode;
            }
        }

        /// <summary>
        /// Gets or sets a human-readable explanation of which node the event is originated from.
        /// </summary>
        public string SourceName
        {
            get
            {
                if (IsApplied())
                {
                    var value = GetState<BaseEventState>()?.SourceName?.Value;

                    if (m_sourceName != value)
                    {
                        m_sourceName = value;
                    }
                }

                return m_sourceName;
            }
            set
            {
                if (IsApplied())
                {
                    var propertyState = GetState<BaseEventState>()?.SourceName;

                    if (propertyState != null)
                    {
                        propertyState.Value = value;
                    }
                }

                m_sourceName = value;
            }
        }

        /// <summary>
        /// Gets the root node for the property representing the a human-readable explanation
        /// of which node the event is originated from.
        /// </summary>
        public OpcPropertyNode<string> SourceNameNode
        {
            get
            {
                var propertyState = GetState<BaseEventState>()?.SourceName;

                if (((IOpcContainer)m_sourceNameNode)?.Content != propertyState)
                {
                    if (propertyState == null)
                    {
                        m_sourceNameNode = null;
                    }
                    else
                    {
                        m_sourceNameNode = new OpcPropertyNode<string>(propertyState);
                    }
                }

                return m_sourceNameNode;
            }
        }

        /// <summary>
        /// Gets or sets the  identifier for the node or object from which the event originated.
        /// </summary>
        public OpcNodeId SourceNodeId
        {
            get
            {
                if (IsApplied())
                {
                    var value = GetState<BaseEventState>()?.SourceNode?.Value;

                    if (((IOpcContainer)m_sourceNodeId)?.Content != value)
                    {
                        m_sourceNodeId = (OpcNodeId)value;
                    }
                }

                return m_sourceNodeId;
            }
            set
            {
                if (IsApplied())
                {
                    var propertyState = GetState<BaseEventState>()?.SourceNode;

                    if (propertyState != null)
                    {
                        propertyState.Value = ((IOpcContainer<NodeId>)value)?.Content;
                    }
                }

                m_sourceNodeId = value;
            }
        }

        /// <summary>
        /// Gets the root node for the property representing the identifier for the node or object from which the event originated.
        /// </summary>
        public OpcNodeIdPropertyNode SourceNodeIdNode
        {
            get
            {
                var propertyState = GetState<BaseEventState>()?.SourceNode;

                if (((IOpcContainer)m_sourceNodeIdNode)?.Content != propertyState)
                {
                    if (propertyState == null)
                    {
                        m_sourceNodeIdNode = null;
                    }
                    else
                    {
                        m_sourceNodeIdNode = new OpcNodeIdPropertyNode(propertyState);
                    }
                }

                return m_sourceNodeIdNode;
            }
        }

        /// <summary>
        /// Gets or sets the time when the underlying event source generated the event if the source has a mechanism
        /// for providing time, and if not, the time is the same as ReceiveTime.
        /// </summary>
        public DateTime Time
        {
            get
            {
                if (IsApplied())
                {
                    var value = GetState<BaseEventState>()?.Time?.Value;

                    if (m_time != value && value.HasValue)
                    {
                        m_time = value.Value;
                    }
                }

                return m_time;
            }
            set
            {
                if (IsApplied())
                {
                    var propertyState = GetState<BaseEventState>()?.Time;

                    if (propertyState != null)
                    {
                        propertyState.Value = value;
                    }
                }

                m_time = value;
            }
        }

        /// <summary>
        /// Gets the root node for the property representing the time when the underlying event
        /// source generated the event if the source has a mechanism for providing time, and
        /// if not, the time is the same as ReceiveTime.
        /// </summary>
        public OpcPropertyNode<DateTime> TimeNode
        {
            get
            {
                var propertyState = GetState<BaseEventState>()?.Time;

                if (((IOpcContainer)m_timeNode)?.Content != propertyState)
                {
                    if (propertyState == null)
                    {
                        m_timeNode = null;
                    }
                    else
                    {
                        m_timeNode = new OpcPropertyNode<DateTime>(propertyState);
                    }
                }

                return m_timeNode;
            }
        }

        /// <summary>
        /// Gets the typed default object type definition id.
        /// </summary>
        protected override OpcNodeId DefaultTypeDefinitionId
            => OpcEventTypes.Event;

        /// <summary>
        /// Creates new event based on the current state of the event node.
        /// </summary>
        public OpcEvent CreateEvent(OpcContext context)
        {
            // Attaching to the owner namespace is serialized on the owner object so concurrent
            // callers don't apply the same node twice.
            lock (context.Owner)
            {
                if (!IsApplied())
                {
                    AttachToOwnNamespace(context);
                }
            }

            // The snapshot captures the current property values, so later changes to the node do
            // not alter this event.
            var snapshot = OpcEventNodeSnapshot.Create(context, this);
            var evnt = CreateEventCore(context, snapshot);

            // A derived CreateEventCore may return null; a plain OpcEvent over the snapshot is
            // used then.
            if (evnt == null)
            {
                evnt = new OpcEvent(snapshot);
            }

            return evnt;
        }

        /// <summary>
        /// Triggers the event of the current state of the event node.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="context"/> is <see langword="null" />.</exception>
        public void ReportEvent(OpcContext context)
        {
            ArgumentGuard.Argument(context, nameof(context), false);

            ReportEvent(context, CreateEvent(context));
        }

        /// <summary>
        /// Triggers the event of the current state of the event node, which will pop up
        /// on the specified monitored events and by on the specified source node.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="context"/> is <see langword="null" />.</exception>
        public void ReportEventFrom(OpcContext context, IOpcNode source)
        {
            ArgumentGuard.Argument(context, nameof(context), false);
            ArgumentGuard.Argument(source, nameof(source), false);

            // Source id and name are set and applied before the event is created, so the snapshot
            // carries this source.
            SourceNodeId = source.Id;
            SourceName = source.SymbolicName;
            ApplyChanges(context, true);

            ReportEvent(context, CreateEvent(context));
        }

        /// <summary>
        /// Returns a new event object based on the specified snapshot of the event node.
        /// </summary>
        protected virtual OpcEvent CreateEventCore(OpcContext context, OpcEventNodeSnapshot snapshot)
        {
            // Builds the event through the node's runtime type, so subclasses get their own event
            // type without overriding.
            return OpcEvent.CreateFromType(GetType(), snapshot);
        }

        /// <summary>
        /// Initializes the content with default values.
        /// </summary>
        protected override void InitializeDefaults()
        {
            base.InitializeDefaults();

            // Each node starts with a fresh 16-byte id from a new Guid, and ReceiveTime equals
            // Time until one is set.
            m_eventId = Guid.NewGuid().ToByteArray();
            m_time = DateTime.UtcNow;
            m_receiveTime = m_time;
            m_severity = OpcEventSeverity.Low;
            // With no parent, the source id and name stay null.
            m_sourceNodeId = Parent?.Id;
            m_sourceName = Parent?.SymbolicName;
        }

        /// <summary>
        /// Standard event property browse names map to the typed property wrappers before falling
        /// back to the base lookup.
        /// </summary>
        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            if (name == BrowseNames.EventId)
            {
                return EventIdNode;
            }

            if (name == BrowseNames.EventType)
            {
                return EventTypeIdNode;
            }

            if (name == BrowseNames.Message)
            {
                return MessageNode;
            }

            if (name == BrowseNames.ReceiveTime)
            {
                return ReceiveTimeNode;
            }

            if (name == BrowseNames.Severity)
            {
                return SeverityNode;
            }

            if (name == BrowseNames.SourceName)
            {
                return SourceNameNode;
            }

            if (name == BrowseNames.SourceNode)
            {
                return SourceNodeIdNode;
            }

            if (name == BrowseNames.Time)
            {
                return TimeNode;
            }

            return base.FindChildNode(context, name);
        }

        /// <summary>
        /// After the base creates the native state, each present native property gets a wrapper
        /// seeded from the value cached before the node was applied.
        /// </summary>
        private protected override void PreserveAndCreate(OpcContext context)
        {
            base.PreserveAndCreate(context);

            var basenode = GetState<BaseEventState>();

            var eventId = basenode.EventId;
            if (eventId != null)
            {
                m_eventIdNode = new OpcPropertyNode<byte[]>(eventId, (OpcName)eventId.BrowseName, OpcNodeId.Null);
                m_eventIdNode.Value = m_eventId;
            }

            var eventType = basenode.EventType;
            if (eventType != null)
            {
                m_eventTypeIdNode = new OpcNodeIdPropertyNode(eventType, (OpcName)eventType.BrowseName, OpcNodeId.Null);
                // Event type falls back from the explicit id to the node's type definition, then
                // to the default event type.
                m_eventTypeIdNode.Value = m_eventTypeId ?? TypeDefinitionId ?? DefaultTypeDefinitionId;
            }

            var localTime = basenode.LocalTime;
            // The local time is filled in only when the property exists and has no value yet.
            if (localTime != null && localTime != null && localTime.Value == null)
            {
                localTime.Value = Utils.GetTimeZoneInfo();
            }

            var sourceNode = basenode.SourceNode;
            if (sourceNode != null)
            {
                m_sourceNodeIdNode = new OpcNodeIdPropertyNode(sourceNode, (OpcName)sourceNode.BrowseName, OpcNodeId.Null);
                m_sourceNodeIdNode.Value = m_sourceNodeId;
            }

            var sourceName = basenode.SourceName;
            if (sourceName != null)
            {
                m_sourceNameNode = new OpcPropertyNode<string>(sourceName, (OpcName)sourceName.BrowseName, OpcNodeId.Null);
                m_sourceNameNode.Value = m_sourceName;
            }

            var receiveTime = basenode.ReceiveTime;
            if (receiveTime != null)
            {
                m_receiveTimeNode = new OpcPropertyNode<DateTime>(receiveTime, (OpcName)receiveTime.BrowseName, OpcNodeId.Null);
                m_receiveTimeNode.Value = m_receiveTime;
            }

            var time = basenode.Time;
            if (time != null)
            {
                m_timeNode = new OpcPropertyNode<DateTime>(time, (OpcName)time.BrowseName, OpcNodeId.Null);
                m_timeNode.Value = m_time;
            }

            var message = basenode.Message;
            if (message != null)
            {
                m_messageNode = new OpcTextPropertyNode(message, (OpcName)message.BrowseName, OpcNodeId.Null);
                m_messageNode.Value = m_message;
            }

            var severity = basenode.Severity;
            if (severity != null)
            {
                m_severityNode = new OpcPropertyNode<ushort>(severity, (OpcName)severity.BrowseName, OpcNodeId.Null);
                m_severityNode.Value = (ushort)m_severity;
            }
        }

        /// <summary>
        /// Native event state created with the given wrapper's parent as its native parent.
        /// </summary>
        internal sealed class NodeEventState : BaseEventState
        {
            public NodeEventState(IOpcNode parent)
                : base(NodeStateExtensions.ToNodeState(parent))
            {
            }
        }
    }
}
