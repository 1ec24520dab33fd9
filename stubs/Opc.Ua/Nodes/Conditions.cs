// Stand-in of the OPC UA stack, written from this project's callers (not the stack's source) and
// the conditions and alarms model of the public OPC UA specification (part 9).
using System;
using System.Collections.Generic;
using System.Threading;

namespace Opc.Ua
{
    #region Enumerations and delegates
    /// <summary>The severities of events (1 to 1000).</summary>
    public enum EventSeverity
    {
        Max = 1000,
        High = 800,
        MediumHigh = 700,
        Medium = 500,
        MediumLow = 400,
        Low = 200,
        Min = 1
    }

    /// <summary>The limits an exclusive or non-exclusive limit alarm is in.</summary>
    [Flags]
    public enum LimitAlarmStates
    {
        Inactive = 0x0,
        HighHigh = 0x1,
        High = 0x2,
        Low = 0x4,
        LowLow = 0x8
    }

    public delegate ServiceResult ConditionEnableEventHandler(ISystemContext context, ConditionState condition, bool enabling);
    public delegate ServiceResult ConditionAddCommentEventHandler(ISystemContext context, ConditionState condition, byte[] eventId, LocalizedText comment);
    public delegate ServiceResult DialogResponseEventHandler(ISystemContext context, DialogConditionState dialog, int selectedResponse);
    public delegate ServiceResult AlarmConditionShelveEventHandler(ISystemContext context, AlarmConditionState alarm, bool shelving, bool oneShot, double shelvingTime);
    public delegate ServiceResult AlarmConditionTimedUnshelveEventHandler(ISystemContext context, AlarmConditionState alarm);
    #endregion

    #region Events
    /// <summary>An event: the fields every event has.</summary>
    public partial class BaseEventState : BaseObjectState
    {
        public BaseEventState(NodeState parent) : base(parent)
        {
        }

        public PropertyState<byte[]> EventId { get => m_eventId; set => SetChild(ref m_eventId, value); }
        public PropertyState<NodeId> EventType { get => m_eventType; set => SetChild(ref m_eventType, value); }
        public PropertyState<NodeId> SourceNode { get => m_sourceNode; set => SetChild(ref m_sourceNode, value); }
        public PropertyState<string> SourceName { get => m_sourceName; set => SetChild(ref m_sourceName, value); }
        public PropertyState<DateTime> Time { get => m_time; set => SetChild(ref m_time, value); }
        public PropertyState<DateTime> ReceiveTime { get => m_receiveTime; set => SetChild(ref m_receiveTime, value); }
        public PropertyState<TimeZoneDataType> LocalTime { get => m_localTime; set => SetChild(ref m_localTime, value); }
        public PropertyState<LocalizedText> Message { get => m_message; set => SetChild(ref m_message, value); }
        public PropertyState<ushort> Severity { get => m_severity; set => SetChild(ref m_severity, value); }

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.BaseEventType;

        protected override void Initialize(ISystemContext context)
        {
            if (EventId == null) EventId = new PropertyState<byte[]>(this);
            if (EventType == null) EventType = new PropertyState<NodeId>(this);
            if (SourceNode == null) SourceNode = new PropertyState<NodeId>(this);
            if (SourceName == null) SourceName = new PropertyState<string>(this);
            if (Time == null) Time = new PropertyState<DateTime>(this);
            if (ReceiveTime == null) ReceiveTime = new PropertyState<DateTime>(this);
            if (Message == null) Message = new PropertyState<LocalizedText>(this);
            if (Severity == null) Severity = new PropertyState<ushort>(this);
            base.Initialize(context);

            if (NodeId.IsNull(EventType.Value)) EventType.Value = TypeDefinitionId;
        }

        /// <summary>Fills the fields of a new event.</summary>
        public void Initialize(ISystemContext context, NodeState source, EventSeverity severity, LocalizedText message)
        {
            if (!Initialized)
            {
                Create(context, null, new QualifiedName(GetType().Name), null, false);
            }

            EventId.Value = Guid.NewGuid().ToByteArray();
            EventType.Value = TypeDefinitionId;
            // This stub never sets LocalTime and never creates it in Initialize(context), unlike
            // the stack, whose Initialize fills LocalTime with the server's time zone.
            Time.Value = DateTime.UtcNow;
            ReceiveTime.Value = Time.Value;
            Severity.Value = (ushort)severity;
            Message.Value = message;

            if (source != null)
            {
                SourceNode.Value = source.NodeId;
                SourceName.Value = source.BrowseName?.Name;
            }
        }

        private PropertyState<byte[]> m_eventId;
        private PropertyState<NodeId> m_eventType;
        private PropertyState<NodeId> m_sourceNode;
        private PropertyState<string> m_sourceName;
        private PropertyState<DateTime> m_time;
        private PropertyState<DateTime> m_receiveTime;
        private PropertyState<TimeZoneDataType> m_localTime;
        private PropertyState<LocalizedText> m_message;
        private PropertyState<ushort> m_severity;
    }

    public partial class AuditEventState : BaseEventState
    {
        public AuditEventState(NodeState parent) : base(parent) { }
        public PropertyState<DateTime> ActionTimeStamp { get => GetChild<PropertyState<DateTime>>(); set => SetChild(value); }
        public PropertyState<bool> Status { get => GetChild<PropertyState<bool>>(); set => SetChild(value); }
        public PropertyState<string> ServerId { get => GetChild<PropertyState<string>>(); set => SetChild(value); }
        public PropertyState<string> ClientAuditEntryId { get => GetChild<PropertyState<string>>(); set => SetChild(value); }
        public PropertyState<string> ClientUserId { get => GetChild<PropertyState<string>>(); set => SetChild(value); }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.AuditEventType;
    }

    public partial class AuditSecurityEventState : AuditEventState
    {
        public AuditSecurityEventState(NodeState parent) : base(parent) { }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.AuditSecurityEventType;
    }

    public partial class AuditSessionEventState : AuditSecurityEventState
    {
        public AuditSessionEventState(NodeState parent) : base(parent) { }
        public PropertyState<NodeId> SessionId { get => GetChild<PropertyState<NodeId>>(); set => SetChild(value); }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.AuditSessionEventType;
    }

    public partial class AuditCreateSessionEventState : AuditSessionEventState
    {
        public AuditCreateSessionEventState(NodeState parent) : base(parent) { }
        public PropertyState<string> SecureChannelId { get => GetChild<PropertyState<string>>(); set => SetChild(value); }
        public PropertyState<byte[]> ClientCertificate { get => GetChild<PropertyState<byte[]>>(); set => SetChild(value); }
        public PropertyState<string> ClientCertificateThumbprint { get => GetChild<PropertyState<string>>(); set => SetChild(value); }
        public PropertyState<double> RevisedSessionTimeout { get => GetChild<PropertyState<double>>(); set => SetChild(value); }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.AuditCreateSessionEventType;
    }

    public partial class AuditUrlMismatchEventState : AuditCreateSessionEventState
    {
        public AuditUrlMismatchEventState(NodeState parent) : base(parent) { }
        public PropertyState<string> EndpointUrl { get => m_endpointUrl; set => SetChild(ref m_endpointUrl, value); }

        private PropertyState<string> m_endpointUrl;
    }

    public partial class AuditUpdateEventState : AuditEventState
    {
        public AuditUpdateEventState(NodeState parent) : base(parent) { }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.AuditUpdateEventType;
    }

    public partial class AuditWriteUpdateEventState : AuditUpdateEventState
    {
        public AuditWriteUpdateEventState(NodeState parent) : base(parent) { }
        public PropertyState<uint> AttributeId { get => m_attributeId; set => SetChild(ref m_attributeId, value); }
        public PropertyState<string> IndexRange { get => m_indexRange; set => SetChild(ref m_indexRange, value); }
        public PropertyState OldValue { get => m_oldValue; set => SetChild(ref m_oldValue, value); }
        public PropertyState NewValue { get => m_newValue; set => SetChild(ref m_newValue, value); }

        private PropertyState<uint> m_attributeId;
        private PropertyState<string> m_indexRange;
        private PropertyState m_oldValue;
        private PropertyState m_newValue;
    }

    public partial class AuditUpdateMethodEventState : AuditEventState
    {
        public AuditUpdateMethodEventState(NodeState parent) : base(parent) { }
        public PropertyState<NodeId> MethodId { get => m_methodId; set => SetChild(ref m_methodId, value); }
        public PropertyState<Variant[]> InputArguments { get => m_inputArguments; set => SetChild(ref m_inputArguments, value); }

        private PropertyState<NodeId> m_methodId;
        private PropertyState<Variant[]> m_inputArguments;
    }

    public partial class AuditUpdateStateEventState : AuditUpdateMethodEventState
    {
        public AuditUpdateStateEventState(NodeState parent) : base(parent) { }
        public PropertyState OldStateId { get => m_oldStateId; set => SetChild(ref m_oldStateId, value); }
        public PropertyState NewStateId { get => m_newStateId; set => SetChild(ref m_newStateId, value); }

        private PropertyState m_oldStateId;
        private PropertyState m_newStateId;
    }
    #endregion

    #region Condition variables and methods
    /// <summary>A variable of a condition with the time its value changed at its source.</summary>
    public partial class ConditionVariableState : BaseDataVariableState
    {
        public ConditionVariableState(NodeState parent) : base(parent)
        {
        }

        public PropertyState<DateTime> SourceTimestamp { get => GetChild<PropertyState<DateTime>>(); set => SetChild(value); }

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => VariableTypeIds.ConditionVariableType;

        protected override void Initialize(ISystemContext context)
        {
            if (SourceTimestamp == null) SourceTimestamp = new PropertyState<DateTime>(this);
            base.Initialize(context);
        }
    }

    /// <summary>A condition variable holding values of T.</summary>
    public partial class ConditionVariableState<T> : ConditionVariableState
    {
        public ConditionVariableState(NodeState parent) : base(parent)
        {
            SetTypeOf<T>();
        }

        public new T Value
        {
            get => VariableTypes.As<T>(base.Value);
            set => base.Value = value;
        }
    }

    /// <summary>The AddComment, Acknowledge and Confirm methods (an event id and a comment in).</summary>
    public partial class AddCommentMethodState : MethodState
    {
        public AddCommentMethodState(NodeState parent) : base(parent)
        {
        }

        public new static NodeState Construct(NodeState parent) => new AddCommentMethodState(parent);

        protected override void Initialize(ISystemContext context)
        {
            if (InputArguments == null) InputArguments = ConditionMethods.Arguments(this, "EventId", DataTypeIds.ByteString, "Comment", DataTypeIds.LocalizedText);
            base.Initialize(context);
        }

        /// <summary>Called with the event id and comment.</summary>
        public Func<ISystemContext, MethodState, NodeId, byte[], LocalizedText, ServiceResult> OnCall;

        protected override ServiceResult Call(ISystemContext context, NodeId objectId, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (OnCall == null || Handle is INodeInvocationProvider)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            return OnCall(context, this, objectId, inputArguments.Count > 0 ? inputArguments[0] as byte[] : null, inputArguments.Count > 1 ? inputArguments[1] as LocalizedText : null);
        }
    }

    /// <summary>The Respond method of a dialog (the index of the response in).</summary>
    public partial class DialogResponseMethodState : MethodState
    {
        public DialogResponseMethodState(NodeState parent) : base(parent)
        {
        }

        public Func<ISystemContext, MethodState, NodeId, int, ServiceResult> OnCall;

        protected override void Initialize(ISystemContext context)
        {
            if (InputArguments == null) InputArguments = ConditionMethods.Arguments(this, "SelectedResponse", DataTypeIds.Int32);
            base.Initialize(context);
        }

        protected override ServiceResult Call(ISystemContext context, NodeId objectId, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (OnCall == null || Handle is INodeInvocationProvider)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            return OnCall(context, this, objectId, inputArguments.Count > 0 ? Convert.ToInt32(inputArguments[0]) : 0);
        }
    }

    /// <summary>The TimedShelve method of an alarm (the shelving time in ms in).</summary>
    public partial class TimedShelveMethodState : MethodState
    {
        public TimedShelveMethodState(NodeState parent) : base(parent)
        {
        }

        public Func<ISystemContext, MethodState, NodeId, double, ServiceResult> OnCall;

        protected override void Initialize(ISystemContext context)
        {
            if (InputArguments == null) InputArguments = ConditionMethods.Arguments(this, "ShelvingTime", DataTypeIds.Duration);
            base.Initialize(context);
        }

        protected override ServiceResult Call(ISystemContext context, NodeId objectId, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (OnCall == null || Handle is INodeInvocationProvider)
            {
                return base.Call(context, objectId, inputArguments, outputArguments);
            }

            return OnCall(context, this, objectId, inputArguments.Count > 0 ? Convert.ToDouble(inputArguments[0]) : 0);
        }
    }

    /// <summary>The declared input arguments of the condition methods.</summary>
    internal static class ConditionMethods
    {
        /// <summary>An InputArguments property of the method: pairs of name and data type.</summary>
        public static PropertyState<Argument[]> Arguments(MethodState method, params object[] nameAndType)
        {
            var arguments = new Argument[nameAndType.Length / 2];
            for (int i = 0; i < arguments.Length; i++)
            {
                arguments[i] = new Argument { Name = (string)nameAndType[2 * i], DataType = (NodeId)nameAndType[2 * i + 1], ValueRank = ValueRanks.Scalar };
            }

            return new PropertyState<Argument[]>(method) { Value = arguments };
        }
    }
    #endregion

    #region ConditionState
    /// <summary>A condition: an event with a state that can be enabled, commented and retained.</summary>
    public partial class ConditionState : BaseEventState
    {
        public ConditionState(NodeState parent) : base(parent)
        {
        }

        #region Children
        public PropertyState<NodeId> ConditionClassId { get => GetChild<PropertyState<NodeId>>(); set => SetChild(value); }
        public PropertyState<LocalizedText> ConditionClassName { get => GetChild<PropertyState<LocalizedText>>(); set => SetChild(value); }
        public PropertyState<string> ConditionName { get => GetChild<PropertyState<string>>(); set => SetChild(value); }
        public PropertyState<NodeId> BranchId { get => GetChild<PropertyState<NodeId>>(); set => SetChild(value); }
        public PropertyState<bool> Retain { get => GetChild<PropertyState<bool>>(); set => SetChild(value); }
        public TwoStateVariableState EnabledState { get => GetChild<TwoStateVariableState>(); set => SetChild(value); }
        public ConditionVariableState<StatusCode> Quality { get => GetChild<ConditionVariableState<StatusCode>>(); set => SetChild(value); }
        public ConditionVariableState<ushort> LastSeverity { get => GetChild<ConditionVariableState<ushort>>(); set => SetChild(value); }
        public ConditionVariableState<LocalizedText> Comment { get => GetChild<ConditionVariableState<LocalizedText>>(); set => SetChild(value); }
        public PropertyState<string> ClientUserId { get => GetChild<PropertyState<string>>(); set => SetChild(value); }
        public MethodState Disable { get => GetChild<MethodState>(); set => SetChild(value); }
        public MethodState Enable { get => GetChild<MethodState>(); set => SetChild(value); }
        public AddCommentMethodState AddComment { get => GetChild<AddCommentMethodState>(); set => SetChild(value); }
        #endregion

        /// <summary>Whether each change of state is reported as an event.</summary>
        public bool AutoReportStateChanges { get; set; }

        public ConditionEnableEventHandler OnEnableDisable;
        public ConditionAddCommentEventHandler OnAddComment;

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.ConditionType;

        protected override void Initialize(ISystemContext context)
        {
            if (ConditionClassId == null) ConditionClassId = new PropertyState<NodeId>(this);
            if (ConditionClassName == null) ConditionClassName = new PropertyState<LocalizedText>(this);
            if (ConditionName == null) ConditionName = new PropertyState<string>(this);
            if (BranchId == null) BranchId = new PropertyState<NodeId>(this);
            if (Retain == null) Retain = new PropertyState<bool>(this);
            if (EnabledState == null) EnabledState = new TwoStateVariableState(this);
            if (Quality == null) Quality = new ConditionVariableState<StatusCode>(this);
            if (LastSeverity == null) LastSeverity = new ConditionVariableState<ushort>(this);
            if (Comment == null) Comment = new ConditionVariableState<LocalizedText>(this);
            if (ClientUserId == null) ClientUserId = new PropertyState<string>(this);
            if (Disable == null) Disable = new MethodState(this);
            if (Enable == null) Enable = new MethodState(this);
            if (AddComment == null) AddComment = new AddCommentMethodState(this);

            base.Initialize(context);

            foreach (var child in this.GetChildren())
            {
                if (child is BaseInstanceState instance && !instance.Initialized)
                {
                    instance.Create(context, null, instance.BrowseName, null, false);
                }
            }

            ConditionClassId.Value = ConditionClassId.Value ?? ObjectTypeIds.BaseConditionClassType;
            Quality.Value = StatusCodes.Good;
            SetEnableState(context, true);
        }

        protected override void OnAfterCreate(ISystemContext context, NodeState node)
        {
            base.OnAfterCreate(context, node);
            if (Enable != null) Enable.OnCallMethod2 = (c, m, o, i, r) => OnEnableCalled(c, m, i, r);
            if (Disable != null) Disable.OnCallMethod2 = (c, m, o, i, r) => OnDisableCalled(c, m, i, r);
            if (AddComment != null) AddComment.OnCall = OnAddCommentCalled;
            // a client calls the methods by the ids of the type's methods.
            if (Enable != null) Enable.MethodDeclarationId = MethodIds.ConditionType_Enable;
            if (Disable != null) Disable.MethodDeclarationId = MethodIds.ConditionType_Disable;
            if (AddComment != null) AddComment.MethodDeclarationId = MethodIds.ConditionType_AddComment;
        }

        /// <summary>Whether the condition is enabled.</summary>
        public bool IsEnabled => EnabledState?.Id?.Value == true;

        #region State changes
        /// <summary>Enables or disables the condition.</summary>
        public virtual void SetEnableState(ISystemContext context, bool enabled)
        {
            EnabledState?.SetState(context, enabled, "Enabled", "Disabled");
            UpdateRetain();
            UpdateEffectiveState(context);
        }

        /// <summary>Sets the severity; the old one goes to LastSeverity.</summary>
        public virtual void SetSeverity(ISystemContext context, EventSeverity severity)
        {
            if (LastSeverity != null && Severity != null)
            {
                LastSeverity.Value = Severity.Value;
            }

            if (Severity != null)
            {
                Severity.Value = (ushort)severity;
            }
        }

        /// <summary>Sets the comment and the user who made it.</summary>
        public virtual void SetComment(ISystemContext context, LocalizedText comment, string clientUserId)
        {
            if (Comment != null)
            {
                Comment.Value = comment;
                if (Comment.SourceTimestamp != null) Comment.SourceTimestamp.Value = DateTime.UtcNow;
            }

            if (ClientUserId != null)
            {
                ClientUserId.Value = clientUserId;
            }
        }

        /// <summary>Whether the condition is to be retained (kept for refresh).</summary>
        protected virtual bool GetRetainState()
        {
            return IsEnabled;
        }

        internal void UpdateRetain()
        {
            if (Retain != null)
            {
                Retain.Value = GetRetainState();
            }
        }

        /// <summary>Lets subtypes update the state shown for the condition.</summary>
        protected virtual void UpdateEffectiveState(ISystemContext context)
        {
        }

        /// <summary>Reports the state of the condition as a new event when asked to.</summary>
        internal void ReportStateChange(ISystemContext context, bool ignoreDisabledState)
        {
            // ReportStateChange is internal and not virtual in this stub, unlike the stack, where
            // it is public and virtual, so subtypes and callers outside the assembly can override
            // or call it there.
            if (!AutoReportStateChanges || !ignoreDisabledState && !IsEnabled)
            {
                return;
            }

            EventId.Value = Guid.NewGuid().ToByteArray();
            Time.Value = DateTime.UtcNow;
            ReceiveTime.Value = Time.Value;
            ClearChangeMasks(context, true);
            ReportSnapshot(context);
        }

        /// <summary>Reports a copy of the condition as an event (where events can be reported).</summary>
        partial void ReportSnapshot(ISystemContext context);
        #endregion

        #region Method handlers
        /// <summary>Handles Enable.</summary>
        public ServiceResult OnEnableCalled(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return EnableOrDisable(context, true);
        }

        /// <summary>Handles Disable.</summary>
        public ServiceResult OnDisableCalled(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return EnableOrDisable(context, false);
        }

        private ServiceResult EnableOrDisable(ISystemContext context, bool enable)
        {
            if (IsEnabled == enable)
            {
                return new ServiceResult(enable ? StatusCodes.BadConditionAlreadyEnabled : StatusCodes.BadConditionAlreadyDisabled);
            }

            if (OnEnableDisable != null)
            {
                var result = OnEnableDisable(context, this, enable);
                if (ServiceResult.IsBad(result)) return result;
            }

            SetEnableState(context, enable);
            ReportStateChange(context, true);
            return ServiceResult.Good;
        }

        /// <summary>Handles AddComment for the event with the id given.</summary>
        public ServiceResult OnAddCommentCalled(ISystemContext context, MethodState method, NodeId objectId, byte[] eventId, LocalizedText comment)
        {
            if (!IsEnabled)
            {
                return new ServiceResult(StatusCodes.BadConditionDisabled);
            }

            if (eventId != null && EventId?.Value != null && !AreEqual(eventId, EventId.Value))
            {
                return new ServiceResult(StatusCodes.BadEventIdUnknown);
            }

            if (OnAddComment != null)
            {
                var result = OnAddComment(context, this, eventId, comment);
                if (ServiceResult.IsBad(result)) return result;
            }

            SetComment(context, comment, GetUserName(context));
            ReportStateChange(context, false);
            return ServiceResult.Good;
        }

        internal static string GetUserName(ISystemContext context)
        {
            string name = null;
            ReadUserName(context, ref name);
            return name;
        }

        /// <summary>Gives the display name of the context's user.</summary>
        static partial void ReadUserName(ISystemContext context, ref string name);

        internal static bool AreEqual(byte[] a, byte[] b)
        {
            if (a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++) if (a[i] != b[i]) return false;
            return true;
        }
        #endregion
    }

    /// <summary>A condition that can be acknowledged and confirmed.</summary>
    public partial class AcknowledgeableConditionState : ConditionState
    {
        public AcknowledgeableConditionState(NodeState parent) : base(parent)
        {
        }

        public TwoStateVariableState AckedState { get => GetChild<TwoStateVariableState>(); set => SetChild(value); }
        public TwoStateVariableState ConfirmedState { get => GetChild<TwoStateVariableState>(); set => SetChild(value); }
        public AddCommentMethodState Acknowledge { get => GetChild<AddCommentMethodState>(); set => SetChild(value); }
        public AddCommentMethodState Confirm { get => GetChild<AddCommentMethodState>(); set => SetChild(value); }

        public ConditionAddCommentEventHandler OnAcknowledge;
        public ConditionAddCommentEventHandler OnConfirm;

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.AcknowledgeableConditionType;

        protected override void Initialize(ISystemContext context)
        {
            if (AckedState == null) AckedState = new TwoStateVariableState(this);
            if (Acknowledge == null) Acknowledge = new AddCommentMethodState(this);
            base.Initialize(context);
            SetAcknowledgedState(context, true);
        }

        protected override void OnAfterCreate(ISystemContext context, NodeState node)
        {
            base.OnAfterCreate(context, node);
            if (Acknowledge != null) Acknowledge.OnCall = OnAcknowledgeCalled;
            if (Confirm != null) Confirm.OnCall = OnConfirmCalled;
            if (Acknowledge != null) Acknowledge.MethodDeclarationId = MethodIds.AcknowledgeableConditionType_Acknowledge;
            if (Confirm != null) Confirm.MethodDeclarationId = MethodIds.AcknowledgeableConditionType_Confirm;
        }

        public virtual void SetAcknowledgedState(ISystemContext context, bool acknowledged)
        {
            AckedState?.SetState(context, acknowledged, "Acknowledged", "Unacknowledged");
            UpdateRetain();
        }

        public virtual void SetConfirmedState(ISystemContext context, bool confirmed)
        {
            ConfirmedState?.SetState(context, confirmed, "Confirmed", "Unconfirmed");
            UpdateRetain();
        }

        protected override bool GetRetainState()
        {
            return base.GetRetainState() && (AckedState?.Id?.Value == false || ConfirmedState?.Id?.Value == false);
        }

        /// <summary>Handles Acknowledge.</summary>
        public ServiceResult OnAcknowledgeCalled(ISystemContext context, MethodState method, NodeId objectId, byte[] eventId, LocalizedText comment)
        {
            return AcknowledgeOrConfirm(context, eventId, comment, AckedState, OnAcknowledge, StatusCodes.BadConditionBranchAlreadyAcked, SetAcknowledgedState);
        }

        /// <summary>Handles Confirm.</summary>
        public ServiceResult OnConfirmCalled(ISystemContext context, MethodState method, NodeId objectId, byte[] eventId, LocalizedText comment)
        {
            return AcknowledgeOrConfirm(context, eventId, comment, ConfirmedState, OnConfirm, StatusCodes.BadConditionBranchAlreadyConfirmed, SetConfirmedState);
        }

        private ServiceResult AcknowledgeOrConfirm(ISystemContext context, byte[] eventId, LocalizedText comment, TwoStateVariableState state, ConditionAddCommentEventHandler handler, uint alreadyDone, Action<ISystemContext, bool> setState)
        {
            if (!IsEnabled)
            {
                return new ServiceResult(StatusCodes.BadConditionDisabled);
            }

            if (eventId != null && EventId?.Value != null && !AreEqual(eventId, EventId.Value))
            {
                return new ServiceResult(StatusCodes.BadEventIdUnknown);
            }

            if (state?.Id?.Value == true)
            {
                return new ServiceResult(alreadyDone);
            }

            if (handler != null)
            {
                var result = handler(context, this, eventId, comment);
                if (ServiceResult.IsBad(result)) return result;
            }

            setState(context, true);
            SetComment(context, comment, GetUserName(context));
            ReportStateChange(context, false);
            return ServiceResult.Good;
        }
    }
    #endregion

    #region Alarms
    /// <summary>An alarm: it can be active, suppressed and shelved.</summary>
    public partial class AlarmConditionState : AcknowledgeableConditionState
    {
        public AlarmConditionState(NodeState parent) : base(parent)
        {
        }

        public TwoStateVariableState ActiveState { get => GetChild<TwoStateVariableState>(); set => SetChild(value); }
        public PropertyState<NodeId> InputNode { get => GetChild<PropertyState<NodeId>>(); set => SetChild(value); }
        public TwoStateVariableState SuppressedState { get => GetChild<TwoStateVariableState>(); set => SetChild(value); }
        public ShelvedStateMachineState ShelvingState { get => GetChild<ShelvedStateMachineState>(); set => SetChild(value); }
        public PropertyState<bool> SuppressedOrShelved { get => GetChild<PropertyState<bool>>(); set => SetChild(value); }
        public PropertyState<double> MaxTimeShelved { get => GetChild<PropertyState<double>>(); set => SetChild(value); }

        public AlarmConditionShelveEventHandler OnShelve;
        public AlarmConditionTimedUnshelveEventHandler OnTimedUnshelve;

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.AlarmConditionType;

        protected override void Initialize(ISystemContext context)
        {
            if (ActiveState == null) ActiveState = new TwoStateVariableState(this);
            if (InputNode == null) InputNode = new PropertyState<NodeId>(this);
            if (SuppressedOrShelved == null) SuppressedOrShelved = new PropertyState<bool>(this);
            base.Initialize(context);
            SetActiveState(context, false);
            SetShelvingState(context, false, false, 0);
        }

        protected override void OnAfterCreate(ISystemContext context, NodeState node)
        {
            base.OnAfterCreate(context, node);

            if (ShelvingState != null)
            {
                if (ShelvingState.OneShotShelve != null) ShelvingState.OneShotShelve.OnCallMethod2 = (c, m, o, i, r) => OnOneShotShelve(c, m, i, r);
                if (ShelvingState.Unshelve != null) ShelvingState.Unshelve.OnCallMethod2 = (c, m, o, i, r) => OnUnshelve(c, m, i, r);
                if (ShelvingState.TimedShelve != null) ShelvingState.TimedShelve.OnCall = OnTimedShelve;
            }
        }

        public bool IsActive => ActiveState?.Id?.Value == true;

        public virtual void SetActiveState(ISystemContext context, bool active)
        {
            ActiveState?.SetState(context, active, "Active", "Inactive");
            UpdateRetain();
        }

        public virtual void SetSuppressedState(ISystemContext context, bool suppressed)
        {
            SuppressedState?.SetState(context, suppressed, "Suppressed", "Unsuppressed");
            UpdateSuppressedOrShelved();
        }

        /// <summary>Shelves (timed or one shot) or unshelves the alarm.</summary>
        public virtual void SetShelvingState(ISystemContext context, bool shelved, bool oneShot, double shelvingTime)
        {
            m_unshelveTimer?.Dispose();
            m_unshelveTimer = null;
            m_shelved = shelved;

            var shelving = ShelvingState;

            if (shelving != null)
            {
                var name = !shelved ? "Unshelved" : oneShot ? "OneShotShelved" : "TimedShelved";
                uint stateId = !shelved ? ObjectIdUnshelved : oneShot ? ObjectIdOneShotShelved : ObjectIdTimedShelved;
                shelving.SetState(context, new NodeId(stateId), new QualifiedName(name), 0, null, null);

                if (shelving.UnshelveTime != null)
                {
                    // In this stub UnshelveTime keeps the full shelving time it was set to and
                    // does not count down, unlike the stack, which reports the milliseconds left
                    // until unshelving each time the value is read.
                    shelving.UnshelveTime.Value = shelved && !oneShot ? shelvingTime : shelved ? double.MaxValue : 0;
                }
            }

            if (shelved && !oneShot && shelvingTime > 0)
            {
                m_unshelveTimer = new Timer(_ => OnUnshelveTimerExpired(context), null, (long)Math.Min(shelvingTime, int.MaxValue), Timeout.Infinite);
            }

            UpdateSuppressedOrShelved();
        }

        private void OnUnshelveTimerExpired(ISystemContext context)
        {
            lock (this)
            {
                if (!m_shelved) return;
                var result = OnTimedUnshelve?.Invoke(context, this);
                if (ServiceResult.IsBad(result)) return;
                SetShelvingState(context, false, false, 0);
                ReportStateChange(context, false);
            }
        }

        private void UpdateSuppressedOrShelved()
        {
            if (SuppressedOrShelved != null)
            {
                SuppressedOrShelved.Value = m_shelved || SuppressedState?.Id?.Value == true;
            }
        }

        protected override bool GetRetainState()
        {
            return IsEnabled && (IsActive || base.GetRetainState());
        }

        #region Shelving handlers
        /// <summary>Handles OneShotShelve.</summary>
        public ServiceResult OnOneShotShelve(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return Shelve(context, true, true, 0);
        }

        /// <summary>Handles TimedShelve with the shelving time in milliseconds.</summary>
        public ServiceResult OnTimedShelve(ISystemContext context, MethodState method, NodeId objectId, double shelvingTime)
        {
            if (shelvingTime <= 0 || MaxTimeShelved != null && MaxTimeShelved.Value > 0 && shelvingTime > MaxTimeShelved.Value)
            {
                return new ServiceResult(StatusCodes.BadShelvingTimeOutOfRange);
            }

            return Shelve(context, true, false, shelvingTime);
        }

        /// <summary>Handles Unshelve.</summary>
        public ServiceResult OnUnshelve(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!m_shelved)
            {
                return new ServiceResult(StatusCodes.BadConditionNotShelved);
            }

            return Shelve(context, false, false, 0);
        }

        private ServiceResult Shelve(ISystemContext context, bool shelving, bool oneShot, double shelvingTime)
        {
            if (!IsEnabled)
            {
                return new ServiceResult(StatusCodes.BadConditionDisabled);
            }

            if (OnShelve != null)
            {
                var result = OnShelve(context, this, shelving, oneShot, shelvingTime);
                if (ServiceResult.IsBad(result)) return result;
            }

            SetShelvingState(context, shelving, oneShot, shelvingTime);
            ReportStateChange(context, false);
            return ServiceResult.Good;
        }
        #endregion

        private const uint ObjectIdUnshelved = 2930, ObjectIdTimedShelved = 2932, ObjectIdOneShotShelved = 2933;
        private bool m_shelved;
        private Timer m_unshelveTimer;
    }

    /// <summary>An alarm with limits.</summary>
    public partial class LimitAlarmState : AlarmConditionState
    {
        public LimitAlarmState(NodeState parent) : base(parent) { }
        public PropertyState<double> HighHighLimit { get => GetChild<PropertyState<double>>(); set => SetChild(value); }
        public PropertyState<double> HighLimit { get => GetChild<PropertyState<double>>(); set => SetChild(value); }
        public PropertyState<double> LowLimit { get => GetChild<PropertyState<double>>(); set => SetChild(value); }
        public PropertyState<double> LowLowLimit { get => GetChild<PropertyState<double>>(); set => SetChild(value); }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.LimitAlarmType;
    }

    /// <summary>A limit alarm that is in one limit at a time.</summary>
    public partial class ExclusiveLimitAlarmState : LimitAlarmState
    {
        public ExclusiveLimitAlarmState(NodeState parent) : base(parent) { }
        public ExclusiveLimitStateMachineState LimitState { get => GetChild<ExclusiveLimitStateMachineState>(); set => SetChild(value); }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.ExclusiveLimitAlarmType;

        protected override void Initialize(ISystemContext context)
        {
            if (LimitState == null) LimitState = new ExclusiveLimitStateMachineState(this);
            base.Initialize(context);
        }

        /// <summary>Puts the alarm in a limit (Inactive leaves all limits).</summary>
        public void SetLimitState(ISystemContext context, LimitAlarmStates limit)
        {
            uint stateId = 0;
            string name = null;

            switch (limit)
            {
                case LimitAlarmStates.HighHigh: stateId = 9329; name = "HighHigh"; break;
                case LimitAlarmStates.High: stateId = 9331; name = "High"; break;
                case LimitAlarmStates.Low: stateId = 9333; name = "Low"; break;
                case LimitAlarmStates.LowLow: stateId = 9335; name = "LowLow"; break;
            }

            if (LimitState != null)
            {
                LimitState.SetState(context, stateId == 0 ? null : new NodeId(stateId), name == null ? null : new QualifiedName(name), 0, null, null);
                if (name == null && LimitState.CurrentState != null) LimitState.CurrentState.Value = null;
            }

            SetActiveState(context, limit != LimitAlarmStates.Inactive);
        }
    }

    /// <summary>A limit alarm that can be in several limits at once.</summary>
    public partial class NonExclusiveLimitAlarmState : LimitAlarmState
    {
        public NonExclusiveLimitAlarmState(NodeState parent) : base(parent) { }
        public TwoStateVariableState HighHighState { get => GetChild<TwoStateVariableState>(); set => SetChild(value); }
        public TwoStateVariableState HighState { get => GetChild<TwoStateVariableState>(); set => SetChild(value); }
        public TwoStateVariableState LowState { get => GetChild<TwoStateVariableState>(); set => SetChild(value); }
        public TwoStateVariableState LowLowState { get => GetChild<TwoStateVariableState>(); set => SetChild(value); }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.NonExclusiveLimitAlarmType;

        /// <summary>Puts the alarm in the limits given.</summary>
        public void SetLimitState(ISystemContext context, LimitAlarmStates limit)
        {
            HighHighState?.SetState(context, (limit & LimitAlarmStates.HighHigh) != 0, "HighHigh active", "HighHigh inactive");
            HighState?.SetState(context, (limit & LimitAlarmStates.High) != 0, "High active", "High inactive");
            LowState?.SetState(context, (limit & LimitAlarmStates.Low) != 0, "Low active", "Low inactive");
            LowLowState?.SetState(context, (limit & LimitAlarmStates.LowLow) != 0, "LowLow active", "LowLow inactive");
            SetActiveState(context, limit != LimitAlarmStates.Inactive);
        }
    }

    public partial class ExclusiveLevelAlarmState : ExclusiveLimitAlarmState
    {
        public ExclusiveLevelAlarmState(NodeState parent) : base(parent) { }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.ExclusiveLevelAlarmType;
    }

    public partial class ExclusiveDeviationAlarmState : ExclusiveLimitAlarmState
    {
        public ExclusiveDeviationAlarmState(NodeState parent) : base(parent) { }
        public PropertyState<NodeId> SetpointNode { get => GetChild<PropertyState<NodeId>>(); set => SetChild(value); }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.ExclusiveDeviationAlarmType;

        protected override void Initialize(ISystemContext context)
        {
            if (SetpointNode == null) SetpointNode = new PropertyState<NodeId>(this);
            base.Initialize(context);
        }
    }

    public partial class ExclusiveRateOfChangeAlarmState : ExclusiveLimitAlarmState
    {
        public ExclusiveRateOfChangeAlarmState(NodeState parent) : base(parent) { }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.ExclusiveRateOfChangeAlarmType;
    }

    public partial class NonExclusiveLevelAlarmState : NonExclusiveLimitAlarmState
    {
        public NonExclusiveLevelAlarmState(NodeState parent) : base(parent) { }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.NonExclusiveLevelAlarmType;
    }

    public partial class NonExclusiveDeviationAlarmState : NonExclusiveLimitAlarmState
    {
        public NonExclusiveDeviationAlarmState(NodeState parent) : base(parent) { }
        public PropertyState<NodeId> SetpointNode { get => GetChild<PropertyState<NodeId>>(); set => SetChild(value); }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.NonExclusiveDeviationAlarmType;

        protected override void Initialize(ISystemContext context)
        {
            if (SetpointNode == null) SetpointNode = new PropertyState<NodeId>(this);
            base.Initialize(context);
        }
    }

    public partial class NonExclusiveRateOfChangeAlarmState : NonExclusiveLimitAlarmState
    {
        public NonExclusiveRateOfChangeAlarmState(NodeState parent) : base(parent) { }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.NonExclusiveRateOfChangeAlarmType;
    }

    public partial class DiscreteAlarmState : AlarmConditionState
    {
        public DiscreteAlarmState(NodeState parent) : base(parent) { }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.DiscreteAlarmType;
    }

    public partial class OffNormalAlarmState : DiscreteAlarmState
    {
        public OffNormalAlarmState(NodeState parent) : base(parent) { }
        public PropertyState<NodeId> NormalState { get => GetChild<PropertyState<NodeId>>(); set => SetChild(value); }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.OffNormalAlarmType;

        protected override void Initialize(ISystemContext context)
        {
            if (NormalState == null) NormalState = new PropertyState<NodeId>(this);
            base.Initialize(context);
        }
    }

    public partial class TripAlarmState : OffNormalAlarmState
    {
        public TripAlarmState(NodeState parent) : base(parent) { }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.TripAlarmType;
    }
    #endregion

    #region DialogConditionState
    /// <summary>A dialog: a prompt with response options a client answers.</summary>
    public partial class DialogConditionState : ConditionState
    {
        public DialogConditionState(NodeState parent) : base(parent)
        {
        }

        public TwoStateVariableState DialogState { get => GetChild<TwoStateVariableState>(); set => SetChild(value); }
        public PropertyState<LocalizedText> Prompt { get => GetChild<PropertyState<LocalizedText>>(); set => SetChild(value); }
        public PropertyState<LocalizedText[]> ResponseOptionSet { get => GetChild<PropertyState<LocalizedText[]>>(); set => SetChild(value); }
        public PropertyState<int> DefaultResponse { get => GetChild<PropertyState<int>>(); set => SetChild(value); }
        public PropertyState<int> OkResponse { get => GetChild<PropertyState<int>>(); set => SetChild(value); }
        public PropertyState<int> CancelResponse { get => GetChild<PropertyState<int>>(); set => SetChild(value); }
        public PropertyState<int> LastResponse { get => GetChild<PropertyState<int>>(); set => SetChild(value); }
        public DialogResponseMethodState Respond { get => GetChild<DialogResponseMethodState>(); set => SetChild(value); }

        public DialogResponseEventHandler OnRespond;

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.DialogConditionType;

        protected override void Initialize(ISystemContext context)
        {
            if (DialogState == null) DialogState = new TwoStateVariableState(this);
            if (Prompt == null) Prompt = new PropertyState<LocalizedText>(this);
            if (ResponseOptionSet == null) ResponseOptionSet = new PropertyState<LocalizedText[]>(this);
            if (DefaultResponse == null) DefaultResponse = new PropertyState<int>(this);
            if (OkResponse == null) OkResponse = new PropertyState<int>(this);
            if (CancelResponse == null) CancelResponse = new PropertyState<int>(this);
            if (LastResponse == null) LastResponse = new PropertyState<int>(this);
            if (Respond == null) Respond = new DialogResponseMethodState(this);
            base.Initialize(context);
            DialogState.SetState(context, false, "Active", "Inactive");
        }

        protected override void OnAfterCreate(ISystemContext context, NodeState node)
        {
            base.OnAfterCreate(context, node);
            if (Respond != null) Respond.OnCall = OnRespondCalled;
            if (Respond != null) Respond.MethodDeclarationId = MethodIds.DialogConditionType_Respond;
        }

        public bool IsActive => DialogState?.Id?.Value == true;

        /// <summary>Opens the dialog.</summary>
        public void Activate(ISystemContext context)
        {
            DialogState?.SetState(context, true, "Active", "Inactive");
            UpdateRetain();
        }

        /// <summary>Takes a response: the dialog closes.</summary>
        public void SetResponse(ISystemContext context, int response)
        {
            if (LastResponse != null) LastResponse.Value = response;
            DialogState?.SetState(context, false, "Active", "Inactive");
            UpdateRetain();
        }

        protected override bool GetRetainState()
        {
            return IsEnabled && IsActive;
        }

        /// <summary>Handles Respond with the index of the chosen option.</summary>
        public ServiceResult OnRespondCalled(ISystemContext context, MethodState method, NodeId objectId, int selectedResponse)
        {
            if (!IsEnabled)
            {
                return new ServiceResult(StatusCodes.BadConditionDisabled);
            }

            if (!IsActive)
            {
                return new ServiceResult(StatusCodes.BadDialogNotActive);
            }

            var options = ResponseOptionSet?.Value;

            if (selectedResponse < 0 || options != null && selectedResponse >= options.Length)
            {
                return new ServiceResult(StatusCodes.BadDialogResponseInvalid);
            }

            if (OnRespond != null)
            {
                var result = OnRespond(context, this, selectedResponse);
                if (ServiceResult.IsBad(result)) return result;
            }

            SetResponse(context, selectedResponse);
            ReportStateChange(context, false);
            return ServiceResult.Good;
        }
    }
    #endregion
}
