/*
 * Wraps an OPC UA ConditionState in a node object that exposes the condition's standard fields and
 * its AddComment, Enable and Disable methods. Each scalar field is paired with a private value
 * field and a cached child-node wrapper. While the node is applied, the value's getter pulls from
 * the state and its setter writes to both places; otherwise only the field is used, and
 * PreserveAndCreate later pushes the stored fields into newly built child wrappers. Each wrapper
 * getter rebuilds its wrapper whenever the state's child object changes. A method call goes to the
 * server through the client when the context's owner is an OpcClient. Otherwise it goes into the
 * ConditionState handlers, which come back through AddCommentNodeCallback and
 * EnableDisableCallback to the overridable Core methods and the user callbacks.
 */
using Opc.Ua;
using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// An OPC UA node-set that represents the base condition of all A&C events.
    /// </summary>
    [OpcEventType(typeof(OpcCondition))]
    public class OpcConditionNode : OpcEventNode, IStateBacked<ConditionState>, IOpcContainer<ConditionState>, IOpcContainer
    {
        /// <summary>
        /// Invoked by AddCommentCore; while it is null, every comment request is reported as Good
        /// without running any user code.
        /// </summary>
        private OpcAddCommentCallback m_addCommentCallback;
        /// <summary>
        /// Holds the wrapper around the state's AddComment method; AddCommentNode replaces it
        /// whenever the MethodState it wraps is no longer the state's current one.
        /// </summary>
        private OpcAddCommentMethodNode m_addCommentNode;
        /// <summary>
        /// Each value field below holds the last known value of one condition field, and the node
        /// field after it caches the wrapper for the matching child variable. The value field is
        /// what the getter returns when the node is not applied, and what PreserveAndCreate writes
        /// into the child when it is created.
        /// </summary>
        private OpcNodeId m_branchId;
        private OpcNodeIdPropertyNode m_branchIdNode;
        private string m_clientUserId;
        private OpcPropertyNode<string> m_clientUserIdNode;
        private OpcText m_comment;
        private OpcTextConditionVariableNode m_commentNode;
        private OpcNodeId m_conditionClassId;
        private OpcNodeIdPropertyNode m_conditionClassIdNode;
        private OpcText m_conditionClassName;
        private OpcTextPropertyNode m_conditionClassNameNode;
        private string m_conditionName;
        private OpcPropertyNode<string> m_conditionNameNode;
        /// <summary>
        /// Invoked by DisableCore through EnableDisableCallback; null means a disable request
        /// succeeds with Good.
        /// </summary>
        private OpcNodeFunc<OpcConditionNode> m_disableCallback;
        private OpcActionMethodNode m_disableNode;
        /// <summary>
        /// Invoked by EnableCore through EnableDisableCallback; null means an enable request
        /// succeeds with Good.
        /// </summary>
        private OpcNodeFunc<OpcConditionNode> m_enableCallback;
        private OpcActionMethodNode m_enableNode;
        /// <summary>
        /// Set to true by InitializeDefaults. It has no public setter, so it only changes by being
        /// refreshed from EnabledState.Id. PreserveAndCreate passes it to SetEnableState.
        /// </summary>
        private bool      m_isEnabled;
        private OpcTwoStateVariableNode m_isEnabledNode;
        /// <summary>
        /// Set to true by InitializeDefaults and copied into the Retain property when the children
        /// are created.
        /// </summary>
        private bool      m_isRetained;
        private OpcPropertyNode<bool> m_isRetainedNode;
        /// <summary>
        /// Kept as the enum and cast to ushort whenever it is compared with or written to the
        /// LastSeverity variable.
        /// </summary>
        private OpcEventSeverity  m_lastSeverity;
        private OpcConditionVariableNode<ushort> m_lastSeverityNode;
        /// <summary>
        /// Compared with the state through its unwrapped StatusCode, not by reference.
        /// </summary>
        private OpcStatus         m_quality;
        private OpcStatusConditionVariableNode m_qualityNode;
        /// <summary>
        /// Runs once for the type, before first use, and registers how a bare ConditionState is
        /// built and initialized for this node type.
        /// </summary>
        static OpcConditionNode()
        {
            // The factory creates a parentless ConditionState. The initializer makes sure it has
            // an EnabledState child, because IsEnabled, IsEnabledNode and SetEnableState in
            // PreserveAndCreate all work through that child.
            OpcNode.RegisterFactoryWithInitializer<ConditionState>(
                new Func<OpcContext, NodeState>(context => new ConditionState(null)),
                new Action<OpcContext, NodeState>((context, node) =>
                {
                    ConditionState condition = (ConditionState)node;
                    TwoStateVariableState enabledState = condition.EnabledState;
                    // Records whether EnabledState was created here, since only a new instance
                    // still needs its Create call; an EnabledState that already exists is
                    // completed but not created again.
                    bool isNewEnabledState = enabledState == null;
                    if (enabledState == null)
                    {
                        enabledState = new TwoStateVariableState(condition);
                        condition.EnabledState = enabledState;
                    }
                    // The two optional properties are checked separately, so an existing
                    // EnabledState that lacks either one still receives it.
                    if (enabledState.TransitionTime == null)
                    {
                        enabledState.TransitionTime = new PropertyState<DateTime>(enabledState);
                    }
                    if (enabledState.EffectiveDisplayName == null)
                    {
                        enabledState.EffectiveDisplayName = new PropertyState<LocalizedText>(enabledState);
                    }
                    if (isNewEnabledState)
                    {
                        // Create comes last so the TransitionTime and EffectiveDisplayName
                        // children attached above exist when the variable is created. The
                        // browse-name key is the same one FindChildNode maps to IsEnabledNode.
                        enabledState.Create(ContainerUnwrapper.ContentOrDefault<ISystemContext>(context), null, (QualifiedName)StringTable.Lookup(415048395), null, false);
                    }
                }));
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcConditionNode"/> class.
        /// </summary>
        /// <param name="name">The node name.</param>
        public OpcConditionNode(OpcName name)
            : this(name, null) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcConditionNode"/> class.
        /// </summary>
        /// <param name="name">The node name.</param>
        /// <param name="id">The node identifier.</param>
        public OpcConditionNode(OpcName name, OpcNodeId id)
            : this((IOpcNode)null, name, id) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcConditionNode"/> class.
        /// </summary>
        /// <param name="parent">The parent node the new node should be added to.</param>
        /// <param name="name">The node name.</param>
        public OpcConditionNode(IOpcNode parent, OpcName name)
            : this(parent, name, null) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcConditionNode"/> class.
        /// </summary>
        /// <param name="parent">The parent node the new node should be added to.</param>
        /// <param name="name">The node name.</param>
        /// <param name="id">The node identifier.</param>
        public OpcConditionNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(new ConditionState(NodeStateBinder.ToNodeState(parent)), parent, name, id) { }
        /// <summary>
        /// Builds a fresh parentless ConditionState; the constructors below wrap a state that
        /// already exists.
        /// </summary>
        internal OpcConditionNode()
           : this(new ConditionState(null)) { }
        /// <summary>
        /// Takes the name from the state's BrowseName, and the node id from its NodeId in the next
        /// constructor; with null content both are null.
        /// </summary>
        internal OpcConditionNode(ConditionState content)
            : this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null) { }
        internal OpcConditionNode(ConditionState content, OpcName name)
            : this(content, name, content != null ? NodeIdConverter.ToOpcNodeId(content.NodeId) : null) { }
        /// <summary>
        /// Finds the parent node from the node the state is bound to, so a wrapped state keeps its
        /// place in the tree.
        /// </summary>
        internal OpcConditionNode(ConditionState content, OpcName name, OpcNodeId id)
            : this(content, NodeStateBinder.GetParentNode(content), name, id) { }
        internal OpcConditionNode(ConditionState content, IOpcNode parent, OpcName name)
            : this(content, parent, name, content != null ? NodeIdConverter.ToOpcNodeId(content.NodeId) : null) { }
        /// <summary>
        /// Every constructor chain ends here, and the base class takes ownership of the content
        /// state.
        /// </summary>
        internal OpcConditionNode(ConditionState content, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, parent, name, id) { }
        /// <summary>
        /// Gets or sets the callback notified when the add comment method to the condition is invoked.
        /// </summary>
        /// <value>
        /// The node function callback invoked on an add comment method call.
        /// </value>
        public OpcAddCommentCallback AddCommentCallback
        {
            get => m_addCommentCallback;
            set => m_addCommentCallback = value;
        }
        /// <summary>
        /// Returns null when the state has no AddComment child. Otherwise it returns a wrapper
        /// bound to the OpcMethodContext overload of AddCommentNodeCallback, so a client call runs
        /// through the state's comment handling.
        /// </summary>
        public OpcAddCommentMethodNode AddCommentNode
        {
            get
            {
                var methodExisted = GetState<ConditionState>()?.AddComment;
                // The check is a reference comparison between the state's current method and the
                // one inside the cached wrapper, so the cache survives until the state's child
                // object is replaced or removed.
                if (!ReferenceEquals(ContainerUnwrapper.ContentOrDefault(m_addCommentNode), methodExisted))
                {
                    if (methodExisted == null)
                    {
                        m_addCommentNode = null;
                    }
                    else
                    {
                        m_addCommentNode = new OpcAddCommentMethodNode(methodExisted, AddCommentNodeCallback);
                    }
                }
                return m_addCommentNode;
            }
        }
        /// <summary>
        /// Goes straight to the state with no cached field and no null check, so it needs a
        /// ConditionState to be present.
        /// </summary>
        public bool AutoReportChanges
        {
            get => GetState<ConditionState>().AutoReportStateChanges;
            set => GetState<ConditionState>().AutoReportStateChanges = value;
        }
        public OpcNodeId BranchId
        {
            get
            {
                // Refreshes the field from the state only while the node is applied; otherwise the
                // value stored by the setter is returned unchanged.
                if (IsApplied())
                {
                    var valueExisted = GetState<ConditionState>()?.BranchId?.Value;
                    // This is a reference comparison, so the cached OpcNodeId is replaced whenever
                    // the state holds a different NodeId object, even one equal in value.
                    if (!ReferenceEquals(ContainerUnwrapper.ContentOrDefault(m_branchId), valueExisted))
                    {
                        m_branchId = (OpcNodeId)valueExisted;
                    }
                }
                return m_branchId;
            }
            set
            {
                if (IsApplied())
                {
                    var content = GetState<ConditionState>()?.BranchId;
                    if (content != null)
                    {
                        // The OpcNodeId is resolved to its underlying NodeId container; a null
                        // value, or one without a container, writes null into the state.
                        content.Value = ContainerLookup.Resolve<IOpcContainer<NodeId>>(value)?.Content;
                    }
                }
                // The field is written in both branches, so a value set before the node is applied
                // is kept and later copied into the BranchId property by PreserveAndCreate.
                m_branchId = value;
            }
        }
        /// <summary>
        /// This follows the same lazy pattern as AddCommentNode. The wrapper built here uses the
        /// one-argument constructor, while PreserveAndCreate also passes the browse name and a null
        /// id.
        /// </summary>
        public OpcNodeIdPropertyNode BranchIdNode
        {
            get
            {
                var variableExisted = GetState<ConditionState>()?.BranchId;
                if (!ReferenceEquals(ContainerUnwrapper.ContentOrDefault(m_branchIdNode), variableExisted))
                {
                    if (variableExisted == null)
                    {
                        m_branchIdNode = null;
                    }
                    else
                    {
                        m_branchIdNode = new OpcNodeIdPropertyNode(variableExisted);
                    }
                }
                return m_branchIdNode;
            }
        }
        public string ClientUserId
        {
            get
            {
                if (IsApplied())
                {
                    var valueExisted = GetState<ConditionState>()?.ClientUserId?.Value;
                    // Uses string inequality, so the cached string is replaced only when the text
                    // differs; null against null counts as equal.
                    if (m_clientUserId != valueExisted)
                    {
                        m_clientUserId = valueExisted;
                    }
                }
                return m_clientUserId;
            }
            set
            {
                if (IsApplied())
                {
                    var content = GetState<ConditionState>()?.ClientUserId;
                    if (content != null)
                    {
                        // Writes the state only when the ClientUserId child exists; in every case
                        // the field keeps the value for later use by PreserveAndCreate.
                        content.Value = value;
                    }
                }
                m_clientUserId = value;
            }
        }
        public OpcPropertyNode<string> ClientUserIdNode
        {
            get
            {
                var variableExisted = GetState<ConditionState>()?.ClientUserId;
                if (!ReferenceEquals(ContainerUnwrapper.ContentOrDefault(m_clientUserIdNode), variableExisted))
                {
                    if (variableExisted == null)
                    {
                        m_clientUserIdNode = null;
                    }
                    else
                    {
                        m_clientUserIdNode = new OpcPropertyNode<string>(variableExisted);
                    }
                }
                return m_clientUserIdNode;
            }
        }
        public OpcText Comment
        {
            get
            {
                if (IsApplied())
                {
                    var valueExisted = GetState<ConditionState>()?.Comment?.Value;
                    // Unwraps the cached OpcText to a LocalizedText and compares it with the
                    // state's value; on a mismatch the cache is rebuilt by converting the state
                    // value.
                    if (ContainerUnwrapper.ContentOrDefault<LocalizedText>(m_comment) != valueExisted)
                    {
                        m_comment = (OpcText)valueExisted;
                    }
                }
                return m_comment;
            }
            set
            {
                if (IsApplied())
                {
                    var content = GetState<ConditionState>()?.Comment;
                    if (content != null)
                    {
                        // Converts the OpcText with an explicit cast before storing it in the
                        // Comment condition variable.
                        content.Value = (LocalizedText)value;
                    }
                }
                m_comment = value;
            }
        }
        /// <summary>
        /// The wrapper type is a condition variable wrapper, matching the Comment child's variable
        /// type rather than a plain property.
        /// </summary>
        public OpcTextConditionVariableNode CommentNode
        {
            get
            {
                var variableExisted = GetState<ConditionState>()?.Comment;
                if (!ReferenceEquals(ContainerUnwrapper.ContentOrDefault(m_commentNode), variableExisted))
                {
                    if (variableExisted == null)
                    {
                        m_commentNode = null;
                    }
                    else
                    {
                        m_commentNode = new OpcTextConditionVariableNode(variableExisted);
                    }
                }
                return m_commentNode;
            }
        }
        public OpcNodeId ConditionClassId
        {
            get
            {
                if (IsApplied())
                {
                    var valueExisted = GetState<ConditionState>()?.ConditionClassId?.Value;
                    // Like BranchId, this refresh is by reference, so a new NodeId object in the
                    // state always replaces the cache.
                    if (!ReferenceEquals(ContainerUnwrapper.ContentOrDefault(m_conditionClassId), valueExisted))
                    {
                        m_conditionClassId = (OpcNodeId)valueExisted;
                    }
                }
                return m_conditionClassId;
            }
            set
            {
                if (IsApplied())
                {
                    var content = GetState<ConditionState>()?.ConditionClassId;
                    if (content != null)
                    {
                        // Converts the node id in the same way as the BranchId setter; an
                        // unresolvable or null id clears the state's value.
                        content.Value = ContainerLookup.Resolve<IOpcContainer<NodeId>>(value)?.Content;
                    }
                }
                m_conditionClassId = value;
            }
        }
        public OpcNodeIdPropertyNode ConditionClassIdNode
        {
            get
            {
                var variableExisted = GetState<ConditionState>()?.ConditionClassId;
                if (!ReferenceEquals(ContainerUnwrapper.ContentOrDefault(m_conditionClassIdNode), variableExisted))
                {
                    if (variableExisted == null)
                    {
                        m_conditionClassIdNode = null;
                    }
                    else
                    {
                        m_conditionClassIdNode = new OpcNodeIdPropertyNode(variableExisted);
                    }
                }
                return m_conditionClassIdNode;
            }
        }
        public OpcText ConditionClassName
        {
            get
            {
                if (IsApplied())
                {
                    var valueExisted = GetState<ConditionState>()?.ConditionClassName?.Value;
                    // Compares the unwrapped LocalizedText with the state's value, as the Comment
                    // getter does.
                    if (ContainerUnwrapper.ContentOrDefault<LocalizedText>(m_conditionClassName) != valueExisted)
                    {
                        m_conditionClassName = (OpcText)valueExisted;
                    }
                }
                return m_conditionClassName;
            }
            set
            {
                if (IsApplied())
                {
                    var content = GetState<ConditionState>()?.ConditionClassName;
                    if (content != null)
                    {
                        // Unwraps the OpcText to its LocalizedText content before storing it.
                        content.Value = ContainerUnwrapper.ContentOrDefault<LocalizedText>(value);
                    }
                }
                m_conditionClassName = value;
            }
        }
        public OpcTextPropertyNode ConditionClassNameNode
        {
            get
            {
                var variableExisted = GetState<ConditionState>()?.ConditionClassName;
                if (!ReferenceEquals(ContainerUnwrapper.ContentOrDefault(m_conditionClassNameNode), variableExisted))
                {
                    if (variableExisted == null)
                    {
                        m_conditionClassNameNode = null;
                    }
                    else
                    {
                        m_conditionClassNameNode = new OpcTextPropertyNode(variableExisted);
                    }
                }
                return m_conditionClassNameNode;
            }
        }
        public string ConditionName
        {
            get
            {
                if (IsApplied())
                {
                    var valueExisted = GetState<ConditionState>()?.ConditionName?.Value;
                    // object.Equals treats two nulls as equal and compares strings by value, so
                    // the cache only changes when the name text changes.
                    if (!Equals(m_conditionName, valueExisted))
                    {
                        m_conditionName = valueExisted;
                    }
                }
                return m_conditionName;
            }
            set
            {
                if (IsApplied())
                {
                    var content = GetState<ConditionState>()?.ConditionName;
                    if (content != null)
                    {
                        // The state is written only while applied; before that, PreserveAndCreate
                        // uses this field, or SymbolicName when the field is still null.
                        content.Value = value;
                    }
                }
                m_conditionName = value;
            }
        }
        public OpcPropertyNode<string> ConditionNameNode
        {
            get
            {
                var variableExisted = GetState<ConditionState>()?.ConditionName;
                if (!ReferenceEquals(ContainerUnwrapper.ContentOrDefault(m_conditionNameNode), variableExisted))
                {
                    if (variableExisted == null)
                    {
                        m_conditionNameNode = null;
                    }
                    else
                    {
                        m_conditionNameNode = new OpcPropertyNode<string>(variableExisted);
                    }
                }
                return m_conditionNameNode;
            }
        }
        /// <summary>
        /// Exposes the wrapped state through the container interface so that container lookups used
        /// by other code can reach the ConditionState.
        /// </summary>
        ConditionState IOpcContainer<ConditionState>.Content
            => GetState<ConditionState>();
        /// <summary>
        /// Gets or sets the callback notified when the disable method to the condition is invoked.
        /// </summary>
        /// <value>
        /// The node function callback invoked on an disable method call.
        /// </value>
        public OpcNodeFunc<OpcConditionNode> DisableCallback
        {
            get => m_disableCallback;
            set => m_disableCallback = value;
        }
        /// <summary>
        /// Wraps the state's Disable method with DisableNodeCallback, so a client call on this
        /// wrapper runs the state's OnDisableCalled.
        /// </summary>
        public OpcActionMethodNode DisableNode
        {
            get
            {
                var methodExisted = GetState<ConditionState>()?.Disable;
                if (!ReferenceEquals(ContainerUnwrapper.ContentOrDefault(m_disableNode), methodExisted))
                {
                    if (methodExisted == null)
                    {
                        m_disableNode = null;
                    }
                    else
                    {
                        m_disableNode = new OpcActionMethodNode(methodExisted, DisableNodeCallback);
                    }
                }
                return m_disableNode;
            }
        }
        /// <summary>
        /// Gets or sets the callback notified when the enable method to the condition is invoked.
        /// </summary>
        /// <value>
        /// The node function callback invoked on an enable method call.
        /// </value>
        public OpcNodeFunc<OpcConditionNode> EnableCallback
        {
            get => m_enableCallback;
            set => m_enableCallback = value;
        }
        /// <summary>
        /// Wraps the state's Enable method with EnableNodeCallback, so a client call on this
        /// wrapper runs the state's OnEnableCalled.
        /// </summary>
        public OpcActionMethodNode EnableNode
        {
            get
            {
                var methodExisted = GetState<ConditionState>()?.Enable;
                if (!ReferenceEquals(ContainerUnwrapper.ContentOrDefault(m_enableNode), methodExisted))
                {
                    if (methodExisted == null)
                    {
                        m_enableNode = null;
                    }
                    else
                    {
                        m_enableNode = new OpcActionMethodNode(methodExisted, EnableNodeCallback);
                    }
                }
                return m_enableNode;
            }
        }
        /// <summary>
        /// Read-only: the enabled state is changed through Enable and Disable, not set directly.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                if (IsApplied())
                {
                    var valueExisted = GetState<ConditionState>()?.EnabledState?.Id?.Value;
                    // The comparison uses a nullable bool. When the state has no Id value,
                    // HasValue is false and the cache is kept; for example, a field of true with a
                    // null Id still returns true.
                    if (m_isEnabled != valueExisted && valueExisted.HasValue)
                    {
                        m_isEnabled = valueExisted.GetValueOrDefault();
                    }
                }
                return m_isEnabled;
            }
        }
        public OpcTwoStateVariableNode IsEnabledNode
        {
            get
            {
                var variableExisted = GetState<ConditionState>()?.EnabledState;
                if (!ReferenceEquals(ContainerUnwrapper.ContentOrDefault(m_isEnabledNode), variableExisted))
                {
                    if (variableExisted == null)
                    {
                        m_isEnabledNode = null;
                    }
                    else
                    {
                        m_isEnabledNode = new OpcTwoStateVariableNode(variableExisted);
                    }
                }
                return m_isEnabledNode;
            }
        }
        /// <summary>
        /// Reads and writes the state's Retain property, falling back to the field as the other
        /// value properties do.
        /// </summary>
        public bool IsRetained
        {
            get
            {
                if (IsApplied())
                {
                    var valueExisted = GetState<ConditionState>()?.Retain?.Value;
                    // As with IsEnabled, a null Retain value leaves the cached flag unchanged.
                    if (m_isRetained != valueExisted && valueExisted.HasValue)
                    {
                        m_isRetained = valueExisted.GetValueOrDefault();
                    }
                }
                return m_isRetained;
            }
            set
            {
                if (IsApplied())
                {
                    var content = GetState<ConditionState>()?.Retain;
                    if (content != null)
                    {
                        content.Value = value;
                    }
                }
                m_isRetained = value;
            }
        }
        public OpcPropertyNode<bool> IsRetainedNode
        {
            get
            {
                var variableExisted = GetState<ConditionState>()?.Retain;
                if (!ReferenceEquals(ContainerUnwrapper.ContentOrDefault(m_isRetainedNode), variableExisted))
                {
                    if (variableExisted == null)
                    {
                        m_isRetainedNode = null;
                    }
                    else
                    {
                        m_isRetainedNode = new OpcPropertyNode<bool>(variableExisted);
                    }
                }
                return m_isRetainedNode;
            }
        }
        public OpcEventSeverity LastSeverity
        {
            get
            {
                if (IsApplied())
                {
                    var state = GetState<ConditionState>();
                    var valueExisted = state?.LastSeverity?.Value;
                    // The enum is cast to ushort for the comparison. For example, a field of 500
                    // and a state value of 500 leave the cache alone, while a state value of 700
                    // replaces it. A null state value keeps the cache.
                    if ((ushort)m_lastSeverity != valueExisted && valueExisted.HasValue)
                    {
                        m_lastSeverity = (OpcEventSeverity)valueExisted.Value;
                    }
                }
                return m_lastSeverity;
            }
            set
            {
                if (IsApplied())
                {
                    var content = GetState<ConditionState>()?.LastSeverity;
                    if (content != null)
                    {
                        // Stores the enum's ushort value in the LastSeverity variable.
                        content.Value = (ushort)value;
                    }
                }
                m_lastSeverity = value;
            }
        }
        public OpcConditionVariableNode<ushort> LastSeverityNode
        {
            get
            {
                var variableExisted = GetState<ConditionState>()?.LastSeverity;
                if (!ReferenceEquals(ContainerUnwrapper.ContentOrDefault(m_lastSeverityNode), variableExisted))
                {
                    if (variableExisted == null)
                    {
                        m_lastSeverityNode = null;
                    }
                    else
                    {
                        m_lastSeverityNode = new OpcConditionVariableNode<ushort>(variableExisted);
                    }
                }
                return m_lastSeverityNode;
            }
        }
        public OpcStatus Quality
        {
            get
            {
                if (IsApplied())
                {
                    var state = GetState<ConditionState>();
                    var valueExisted = state?.Quality?.Value;
                    // HasValue is checked first, so the StatusCode comparison only runs when the
                    // state really holds a quality; otherwise the cached status is returned.
                    if (valueExisted.HasValue && ContainerUnwrapper.ContentOrDefault<StatusCode>(m_quality) != valueExisted.Value)
                    {
                        m_quality = (OpcStatus)valueExisted.Value;
                    }
                }
                return m_quality;
            }
            set
            {
                if (IsApplied())
                {
                    var content = GetState<ConditionState>()?.Quality;
                    if (content != null)
                    {
                        // Unwraps the OpcStatus to its StatusCode before storing it.
                        content.Value = ContainerUnwrapper.ContentOrDefault<StatusCode>(value);
                    }
                }
                m_quality = value;
            }
        }
        public OpcStatusConditionVariableNode QualityNode
        {
            get
            {
                var variableExisted = GetState<ConditionState>()?.Quality;
                if (!ReferenceEquals(ContainerUnwrapper.ContentOrDefault(m_qualityNode), variableExisted))
                {
                    if (variableExisted == null)
                    {
                        m_qualityNode = null;
                    }
                    else
                    {
                        m_qualityNode = new OpcStatusConditionVariableNode(variableExisted);
                    }
                }
                return m_qualityNode;
            }
        }
        /// <summary>
        /// Gives the node the Condition event type as its type definition when no other is
        /// supplied.
        /// </summary>
        protected override OpcNodeId DefaultTypeDefinitionId
            => OpcEventTypes.Condition;
        /// <summary>
        /// Adds a comment to the condition.
        /// </summary>
        /// <param name="context">An <see cref="OpcContext"/> used for the method call containing the client who calls the method.</param>
        /// <param name="comment">The comment to add.</param>
        public void AddComment(OpcContext context, OpcText comment)
            => AddComment(context, EventId, comment);
        /// <summary>
        /// Adds a comment to the condition.
        /// </summary>
        /// <param name="context">An <see cref="OpcContext"/> used for the method call containing the client who calls the method.</param>
        /// <param name="eventId">The unique identifier of the event to comment.</param>
        /// <param name="comment">The comment to add.</param>
        public void AddComment(OpcContext context, byte[] eventId, OpcText comment)
        {
            // Both the context and the event id are validated; the comment itself is not checked
            // and is passed on as given.
            ArgumentValidator.ThrowIfNull(context, StringTable.Lookup(414793879), false);
            ArgumentValidator.ThrowIfNull(eventId, StringTable.Lookup(414791314), false);
            // Add comment to condition by calling method on a client connection
            if (context.Owner is Opc.DaldaNix.Client.OpcClient client)
            {
                // Invoking method explicitly using the provided client.
                client.CallMethod(
                    Id,
                    (OpcNodeId)MethodIds.ConditionType_AddComment,
                    new object[] { eventId, ContainerUnwrapper.ContentOrDefault<LocalizedText>(comment) });
                // On the client path the request has already gone to the server, so this node's
                // local state is not touched.
                return;
            }
            // On the server path the stack's OnAddCommentCalled is invoked; it dispatches to the
            // OnAddComment delegate that PreserveAndCreate sets to AddCommentNodeCallback.
            try
            {
                var result = GetState<ConditionState>().OnAddCommentCalled(
                    ContainerUnwrapper.ContentOrDefault<ISystemContext>(context),
                    ContainerUnwrapper.ContentOrDefault<MethodState>(m_addCommentNode),
                    ContainerLookup.Resolve<IOpcContainer<NodeId>>(Id)?.Content,
                    eventId,
                    (LocalizedText)comment);
                // A bad status from the stack is raised as an OpcException, so a rejected comment
                // reaches the caller as an exception instead of a return value.
                if (OpcStatusCodeExtensions.IsBadStatus(result.StatusCode))
                {
                    throw new OpcException(context, (OpcResult)result);
                }
            }
            catch (ServiceResultException exception)
            {
                // Stack exceptions are rewrapped with their service result and the caller's
                // context.
                throw new OpcException(context, exception);
            }
            catch (OpcException)
            {
                // This catch must come before the general one, so that an OpcException is rethrown
                // unchanged instead of being wrapped a second time with Bad.
                throw;
            }
            catch (Exception exception)
            {
                // Any other failure becomes an OpcException with Bad status that carries the
                // original exception.
                throw new OpcException(context, OpcStatusCode.Bad, exception);
            }
        }
        /// <summary>
        /// Gives the branch a new node id built from a random GUID.
        /// </summary>
        public OpcConditionNode CreateBranch(OpcContext context)
            => CreateBranch(context, new OpcNodeId(Guid.NewGuid()));
        public OpcConditionNode CreateBranch(OpcContext context, OpcNodeId branchId)
        {
            ArgumentValidator.ThrowIfNull(context, StringTable.Lookup(414793879), false);
            ArgumentValidator.ThrowIfNull(branchId, StringTable.Lookup(414777852), false);
            // CreateBranchCore decides the node type. When it returns null, nothing is copied or
            // attached and null is returned.
            var branch = CreateBranchCore();
            if (branch != null)
            {
                // Copy "non-updateable" property values
                branch.EventId = this.EventId;
                // The BranchId setter always stores the id in the branch's field, and
                // PreserveAndCreate later copies that field into the branch's BranchId property.
                // The other assignments copy this condition's event identity and timing onto the
                // branch.
                branch.BranchId = branchId;
                branch.Time = this.Time;
                branch.ReceiveTime = this.ReceiveTime;
                branch.Severity = this.Severity;
                branch.SourceNodeId = this.SourceNodeId;
                branch.SourceName = this.SourceName;
                // The branch is attached last, into this node's namespace, so all of the values
                // copied above are already set when its state is created.
                branch.Attach(context, this.Namespace);
            }
            return branch;
        }
        /// <summary>
        /// Disables the state of the condition.
        /// </summary>
        /// <param name="context">An <see cref="OpcContext"/> used for the method call containing the client who calls the method.</param>
        public void Disable(OpcContext context)
        {
            // Only the context is required; Disable takes no arguments.
            ArgumentValidator.ThrowIfNull(context, StringTable.Lookup(414793879), false);
            // Disable condition by calling method on a client connection
            if (context.Owner is Opc.DaldaNix.Client.OpcClient client)
            {
                // Invoking method explicitly using the provided client.
                client.CallMethod(
                    Id,
                    (OpcNodeId)MethodIds.ConditionType_Disable);
                // As with AddComment, the client path returns right after the remote call.
                return;
            }
            try
            {
                // The method object comes from the cached field, and null is passed for both the
                // object id and the input arguments. The stack then calls OnEnableDisable with
                // enable set to false, which reaches DisableCore.
                var result = GetState<ConditionState>().OnDisableCalled(
                    ContainerUnwrapper.ContentOrDefault<ISystemContext>(context),
                    ContainerUnwrapper.ContentOrDefault<MethodState>(m_disableNode),
                    null,
                    null);
                // Bad results and exceptions are turned into OpcException in the same way as in
                // AddComment.
                if (OpcStatusCodeExtensions.IsBadStatus(result.StatusCode))
                {
                    throw new OpcException(context, (OpcResult)result);
                }
            }
            catch (ServiceResultException exception)
            {
                throw new OpcException(context, exception);
            }
            catch (OpcException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new OpcException(context, OpcStatusCode.Bad, exception);
            }
        }
        /// <summary>
        /// Enables the state of the condition.
        /// </summary>
        /// <param name="context">An <see cref="OpcContext"/> used for the method call containing the client who calls the method.</param>
        public void Enable(OpcContext context)
        {
            // Enable follows the same flow as Disable, with OnEnableCalled reaching EnableCore
            // through EnableDisableCallback.
            ArgumentValidator.ThrowIfNull(context, StringTable.Lookup(414793879), false);
            // Enable condition by calling method on a client connection
            if (context.Owner is Opc.DaldaNix.Client.OpcClient client)
            {
                // Invoking method explicitly using the provided client.
                client.CallMethod(
                    Id,
                    (OpcNodeId)MethodIds.ConditionType_Enable);
                return;
            }
            try
            {
                var result = GetState<ConditionState>().OnEnableCalled(
                    ContainerUnwrapper.ContentOrDefault<ISystemContext>(context),
                    ContainerUnwrapper.ContentOrDefault<MethodState>(m_enableNode),
                    null,
                    null);
                if (OpcStatusCodeExtensions.IsBadStatus(result.StatusCode))
                {
                    // A bad status, such as the stack refusing the enable request, is raised to
                    // the caller as an OpcException.
                    throw new OpcException(context, (OpcResult)result);
                }
            }
            catch (ServiceResultException exception)
            {
                throw new OpcException(context, exception);
            }
            catch (OpcException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new OpcException(context, OpcStatusCode.Bad, exception);
            }
        }
        /// <summary>
        /// Adds a comment to the condition.
        /// </summary>
        /// <param name="context">An <see cref="OpcContext"/> used for the method call containing the client who calls the method.</param>
        /// <param name="eventId">The unique identifier of the event to comment.</param>
        /// <param name="comment">The comment to add.</param>
        /// <returns>
        /// An <see cref="OpcStatusCode"/> indicating a good or bad result.
        /// </returns>
        protected virtual OpcStatusCode AddCommentCore(OpcNodeContext<OpcConditionNode> context, byte[] eventId, OpcText comment)
            => m_addCommentCallback?.Invoke(context, eventId, comment) ?? OpcStatusCode.Good;
        /// <summary>
        /// The default branch is a plain OpcConditionNode that reuses this node's Name and Id; a
        /// subclass can override this to return its own type, or null to prevent branching.
        /// </summary>
        protected virtual OpcConditionNode CreateBranchCore()
            => new OpcConditionNode(Name, Id);
        /// <summary>
        /// Disables the state of the condition.
        /// </summary>
        /// <param name="context">An <see cref="OpcContext"/> used for the method call containing the client who calls the method.</param>
        /// <returns>
        /// An <see cref="OpcStatusCode"/> indicating a good or bad result.
        /// </returns>
        protected virtual OpcStatusCode DisableCore(OpcNodeContext<OpcConditionNode> context)
            => m_disableCallback?.Invoke(context) ?? OpcStatusCode.Good;
        /// <summary>
        /// Enables the state of the condition.
        /// </summary>
        /// <param name="context">An <see cref="OpcContext"/> used for the method call containing the client who calls the method.</param>
        /// <returns>
        /// An <see cref="OpcStatusCode"/> indicating a good or bad result.
        /// </returns>
        protected virtual OpcStatusCode EnableCore(OpcNodeContext<OpcConditionNode> context)
            => m_enableCallback?.Invoke(context) ?? OpcStatusCode.Good;
        protected override void InitializeDefaults()
        {
            // The base defaults are applied first, then the condition starts out enabled and
            // retained unless these fields are set before the children are created.
            base.InitializeDefaults();
            m_isEnabled = true;
            m_isRetained = true;
        }
        /// <summary>
        /// Resolves a child browse name to its lazily refreshed wrapper. Each key is compared in
        /// turn, and the first match returns its wrapper. Names matching none of them fall through
        /// to the base event node's lookup.
        /// </summary>
        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            if (name == (OpcName)StringTable.Lookup(415041939))
            {
                return AddCommentNode;
            }
            if (name == (OpcName)StringTable.Lookup(415042006))
            {
                return BranchIdNode;
            }
            if (name == (OpcName)StringTable.Lookup(414997986))
            {
                return ClientUserIdNode;
            }
            if (name == (OpcName)StringTable.Lookup(415004031))
            {
                return CommentNode;
            }
            if (name == (OpcName)StringTable.Lookup(415048528))
            {
                return ConditionClassIdNode;
            }
            if (name == (OpcName)StringTable.Lookup(415048571))
            {
                return ConditionClassNameNode;
            }
            if (name == (OpcName)StringTable.Lookup(415048457))
            {
                return ConditionNameNode;
            }
            if (name == (OpcName)StringTable.Lookup(415042036))
            {
                return DisableNode;
            }
            if (name == (OpcName)StringTable.Lookup(415042022))
            {
                return EnableNode;
            }
            // This is the key the static initializer uses as the browse name when it creates
            // EnabledState, so a newly created EnabledState is found here.
            if (name == (OpcName)StringTable.Lookup(415048395))
            {
                return IsEnabledNode;
            }
            if (name == (OpcName)StringTable.Lookup(415048414))
            {
                return IsRetainedNode;
            }
            if (name == (OpcName)StringTable.Lookup(415041985))
            {
                return LastSeverityNode;
            }
            if (name == (OpcName)StringTable.Lookup(415048509))
            {
                return QualityNode;
            }
            return base.FindChildNode(context, name);
        }
        private protected override void PreserveAndCreate(OpcContext context)
        {
            // The base creates the state and its children first; the child lookups below depend on
            // them.
            base.PreserveAndCreate(context);
            var content = GetState<ConditionState>();
            // Routes the stack's comment and enable/disable handling to this node, so both local
            // calls and client calls end up in the Core methods.
            content.OnAddComment = AddCommentNodeCallback;
            content.OnEnableDisable = EnableDisableCallback;
            // Each child the state provides gets a wrapper named after its browse name with a null
            // id. A child the state lacks is skipped, and its cached field keeps its value.
            var addCommentMethod = content.AddComment;
            if (addCommentMethod != null)
            {
                m_addCommentNode = new OpcAddCommentMethodNode(
                        addCommentMethod,
                        (OpcName)addCommentMethod.BrowseName,
                        OpcNodeId.Null,
                        AddCommentNodeCallback);
            }
            var branchIdVariable = content.BranchId;
            if (branchIdVariable != null)
            {
                m_branchIdNode = new OpcNodeIdPropertyNode(
                    branchIdVariable,
                    (OpcName)branchIdVariable.BrowseName,
                    OpcNodeId.Null);
                // Writes the value stored before creation into the new child, so values set early
                // are not lost once the node is applied.
                m_branchIdNode.Value = m_branchId;
            }
            var clientUserIdVariable = content.ClientUserId;
            if (clientUserIdVariable != null)
            {
                m_clientUserIdNode = new OpcPropertyNode<string>(
                    clientUserIdVariable,
                    (OpcName)clientUserIdVariable.BrowseName,
                    OpcNodeId.Null);
                m_clientUserIdNode.Value = m_clientUserId;
            }
            var commentVariable = content.Comment;
            if (commentVariable != null)
            {
                m_commentNode = new OpcTextConditionVariableNode(
                    commentVariable,
                    (OpcName)commentVariable.BrowseName,
                    OpcNodeId.Null);
                m_commentNode.Value = m_comment;
            }
            var conditionClassIdVariable = content.ConditionClassId;
            if (conditionClassIdVariable != null)
            {
                m_conditionClassIdNode = new OpcNodeIdPropertyNode(
                    conditionClassIdVariable,
                    (OpcName)conditionClassIdVariable.BrowseName,
                    OpcNodeId.Null);
                m_conditionClassIdNode.Value = m_conditionClassId;
            }
            var conditionClassNameVariable = content.ConditionClassName;
            if (conditionClassNameVariable != null)
            {
                m_conditionClassNameNode = new OpcTextPropertyNode(
                    conditionClassNameVariable,
                    (OpcName)conditionClassNameVariable.BrowseName,
                    OpcNodeId.Null);
                m_conditionClassNameNode.Value = m_conditionClassName;
            }
            var conditionNameProperty = content.ConditionName;
            if (conditionNameProperty != null)
            {
                m_conditionNameNode = new OpcPropertyNode<string>(
                    conditionNameProperty,
                    (OpcName)conditionNameProperty.BrowseName,
                    OpcNodeId.Null);
                // When no condition name was set, the node's SymbolicName is used instead.
                m_conditionNameNode.Value = m_conditionName ?? SymbolicName;
            }
            var enableMethod = content.Enable;
            if (enableMethod != null)
            {
                m_enableNode = new OpcActionMethodNode(
                        enableMethod,
                        (OpcName)enableMethod.BrowseName,
                        OpcNodeId.Null,
                        EnableNodeCallback);
            }
            var disableMethod = content.Disable;
            if (disableMethod != null)
            {
                m_disableNode = new OpcActionMethodNode(
                        disableMethod,
                        (OpcName)disableMethod.BrowseName,
                        OpcNodeId.Null,
                        DisableNodeCallback);
            }
            var enabledStateVariable = content.EnabledState;
            if (enabledStateVariable != null)
            {
                m_isEnabledNode = new OpcTwoStateVariableNode(
                    enabledStateVariable,
                    (OpcName)enabledStateVariable.BrowseName,
                    OpcNodeId.Null);
                // The enabled flag is written to the two-state variable's Id through VariableId.
                m_isEnabledNode.VariableId = m_isEnabled;
            }
            var retainProperty = content.Retain;
            if (retainProperty != null)
            {
                m_isRetainedNode = new OpcPropertyNode<bool>(
                    retainProperty,
                    (OpcName)retainProperty.BrowseName,
                    OpcNodeId.Null);
                m_isRetainedNode.Value = m_isRetained;
            }
            var lastSeverityVariable = content.LastSeverity;
            if (lastSeverityVariable != null)
            {
                m_lastSeverityNode = new OpcConditionVariableNode<ushort>(
                    lastSeverityVariable,
                    (OpcName)lastSeverityVariable.BrowseName,
                    OpcNodeId.Null);
                // The severity enum is stored as its ushort value.
                m_lastSeverityNode.Value = (ushort)m_lastSeverity;
            }
            var qualityVariable = content.Quality;
            if (qualityVariable != null)
            {
                m_qualityNode = new OpcStatusConditionVariableNode(
                    qualityVariable,
                    (OpcName)qualityVariable.BrowseName,
                    OpcNodeId.Null);
                m_qualityNode.Value = m_quality;
            }
            // These run after the wrappers are built and push the enabled flag and the event's
            // Severity into the state through the stack's own helpers.
            content.SetEnableState(ContainerUnwrapper.ContentOrDefault<ISystemContext>(context), m_isEnabled);
            content.SetSeverity(ContainerUnwrapper.ContentOrDefault<ISystemContext>(context), (EventSeverity)Severity);
        }
        /// <summary>
        /// Receives the stack's OnAddComment calls. It builds a node context from the system
        /// context's owner, runs AddCommentCore and converts the returned status code into a
        /// ServiceResult. Exceptions of every kind become results, so none of them escapes into the
        /// stack.
        /// </summary>
        private ServiceResult AddCommentNodeCallback(ISystemContext systemContext, ConditionState eventState, byte[] eventId, LocalizedText comment)
        {
            var result = ServiceResult.Good;
            try
            {
                var nodeContext = new OpcNodeContext<OpcConditionNode>(OpcContext.ForContext(systemContext).Owner, systemContext, this);
                // The OpcStatusCode is cast to its uint value to form the ServiceResult. For
                // example, a null AddCommentCallback gives Good, and so a Good result.
                result = new ServiceResult((uint)AddCommentCore(nodeContext, eventId, (OpcText)comment));
            }
            catch (ServiceResultException exception)
            {
                result = exception.Result;
            }
            catch (OpcException exception)
            {
                // An OpcException is turned back into the ServiceResult it carries.
                result = ContainerUnwrapper.ContentOrDefault<ServiceResult>(exception.Result);
            }
            catch (Exception exception)
            {
                result = new ServiceResult(exception);
            }
            return result;
        }
        /// <summary>
        /// This overload is bound to the AddComment method wrapper, and the delegate type at each
        /// use decides which overload is chosen. It forwards the client call into
        /// OnAddCommentCalled, which in turn reaches the overload above, and stores the outcome in
        /// the method context without throwing.
        /// </summary>
        private void AddCommentNodeCallback(OpcMethodContext methodContext, byte[] eventId, OpcText comment)
        {
            var content = GetState<ConditionState>();
            methodContext.Result = (OpcResult)content.OnAddCommentCalled(
                ContainerUnwrapper.ContentOrDefault<ISystemContext>(methodContext),
                ContainerUnwrapper.ContentOrDefault<MethodState>(m_addCommentNode),
                ContainerLookup.Resolve<IOpcContainer<NodeId>>(Id)?.Content,
                eventId,
                (LocalizedText)comment);
        }
        /// <summary>
        /// This is the client-call entry point for Disable: it runs the state's OnDisableCalled and
        /// records the stack's result in the method context.
        /// </summary>
        private void DisableNodeCallback(OpcMethodContext methodContext)
        {
            var content = GetState<ConditionState>();
            methodContext.Result = (OpcResult)content.OnDisableCalled(
                ContainerUnwrapper.ContentOrDefault<ISystemContext>(methodContext),
                ContainerUnwrapper.ContentOrDefault<MethodState>(m_disableNode),
                null,
                null);
        }
        /// <summary>
        /// This is the client-call entry point for Enable: it runs the state's OnEnableCalled and
        /// records the stack's result in the method context.
        /// </summary>
        private void EnableNodeCallback(OpcMethodContext methodContext)
        {
            var content = GetState<ConditionState>();
            methodContext.Result = (OpcResult)content.OnEnableCalled(
                ContainerUnwrapper.ContentOrDefault<ISystemContext>(methodContext),
                ContainerUnwrapper.ContentOrDefault<MethodState>(m_enableNode),
                null,
                null);
        }
        /// <summary>
        /// Receives the stack's OnEnableDisable calls and uses the enable flag to choose between
        /// EnableCore and DisableCore. The status is converted to a ServiceResult, and exceptions
        /// are turned into results in the same way as in AddCommentNodeCallback.
        /// </summary>
        private ServiceResult EnableDisableCallback(ISystemContext systemContext, ConditionState eventState, bool enable)
        {
            var result = ServiceResult.Good;
            try
            {
                var nodeContext = new OpcNodeContext<OpcConditionNode>(OpcContext.ForContext(systemContext).Owner, systemContext, this);
                OpcStatusCode opcResult = OpcStatusCode.Good;
                if (enable)
                {
                    opcResult = EnableCore(nodeContext);
                }
                else
                {
                    opcResult = DisableCore(nodeContext);
                }
                // For example, a DisableCallback that returns a bad code produces a bad
                // ServiceResult, which the stack hands back to the caller.
                result = new ServiceResult((uint)opcResult);
            }
            catch (ServiceResultException exception)
            {
                result = exception.Result;
            }
            catch (OpcException exception)
            {
                result = ContainerUnwrapper.ContentOrDefault<ServiceResult>(exception.Result);
            }
            catch (Exception exception)
            {
                result = new ServiceResult(exception);
            }
            return result;
        }
    }
}
