using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an event node which occurred due to an <c>Alarm</c>.
    /// </summary>
    [OpcEventType(typeof(OpcAlarmCondition))]
    public class OpcAlarmConditionNode : OpcAcknowledgeableConditionNode, IStateHolder<AlarmConditionState>, IOpcContainer<AlarmConditionState>
    {
        static OpcAlarmConditionNode()
        {
            // Registers how an AlarmConditionState is made and then completed, so instances built
            // through the node factory always have ActiveState (with TransitionTime and
            // EffectiveDisplayName), SuppressedState and ShelvingState present.
            OpcNode.RegisterFactoryWithInitializer<AlarmConditionState>(
                context => new AlarmConditionState(null),
                (context, state) =>
                {
                    var instanceState = (AlarmConditionState)state;
                    // Recorded before the null check below fills ActiveState, so Create runs only
                    // for an ActiveState made here and never again for one that already existed.
                    var isActiveStateCreated = instanceState.ActiveState == null;

                    if (instanceState.ActiveState == null)
                    {
                        var childState = new TwoStateVariableState(instanceState);

                        instanceState.ActiveState = childState;
                    }

                    if (instanceState.ActiveState.TransitionTime == null)
                    {
                        // Each child property is filled only when missing, so existing properties
                        // are kept and running the initializer again adds nothing.
                        instanceState.ActiveState.TransitionTime = new PropertyState<DateTime>(instanceState.ActiveState);
                    }

                    if (instanceState.ActiveState.EffectiveDisplayName == null)
                    {
                        instanceState.ActiveState.EffectiveDisplayName = new PropertyState<LocalizedText>(instanceState.ActiveState);
                    }

                    if (isActiveStateCreated)
                    {
                        // Create runs after TransitionTime and EffectiveDisplayName are attached,
                        // so these children already exist when ActiveState is set up under its
                        // standard browse name.
                        instanceState.ActiveState.Create(
                            OpcContainerExtensions.ContentOrDefault<ISystemContext>(context),
                            null,
                            Opc.Ua.BrowseNames.ActiveState,
                            null,
                            false);
                    }

                    if (instanceState.SuppressedState == null)
                    {
                        var childState = new TwoStateVariableState(instanceState);

                        instanceState.SuppressedState = childState;
                    }

                    if (instanceState.ShelvingState == null)
                    {
                        instanceState.ShelvingState = new ShelvedStateMachineState(instanceState);
                    }
                });
        }

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAlarmConditionNode"/> class.
        /// </summary>
        /// <param name="name">The browse name of the node.</param>
        public OpcAlarmConditionNode(OpcName name)
            : this(name, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAlarmConditionNode"/> class.
        /// </summary>
        /// <param name="name">The browse name of the node.</param>
        /// <param name="id">The node identifier of the node.</param>
        public OpcAlarmConditionNode(OpcName name, OpcNodeId id)
            : this((IOpcNode)null, name, id)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAlarmConditionNode"/> class.
        /// </summary>
        /// <param name="parent">The parent of the node.</param>
        /// <param name="name">The browse name of the node.</param>
        public OpcAlarmConditionNode(IOpcNode parent, OpcName name)
            : this(parent, name, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAlarmConditionNode"/> class.
        /// </summary>
        /// <param name="parent">The parent of the node.</param>
        /// <param name="name">The browse name of the node.</param>
        /// <param name="id">The node identifier of the node.</param>
        public OpcAlarmConditionNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(new AlarmConditionState(NodeStateExtensions.ToNodeState(parent)), parent, name, id)
        {
        }

        #endregion

        #region Internal Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAlarmConditionNode"/> class.
        /// </summary>
        internal OpcAlarmConditionNode()
             : this(new AlarmConditionState(null))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAlarmConditionNode"/> class.
        /// </summary>
        internal OpcAlarmConditionNode(AlarmConditionState content)
           : this(content, content?.BrowseName.ToOpcName())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAlarmConditionNode"/> class.
        /// </summary>
        internal OpcAlarmConditionNode(AlarmConditionState content, OpcName name)
            : this(content, name, content?.NodeId.ToOpcNodeId())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAlarmConditionNode"/> class.
        /// </summary>
        internal OpcAlarmConditionNode(AlarmConditionState content, OpcName name, OpcNodeId id)
            : this(content, NodeStateExtensions.GetParentNode(content), name, id)
        {
        }

        /// <summary>
        /// The id falls back to the state's NodeId when none is given.
        /// </summary>
        internal OpcAlarmConditionNode(AlarmConditionState content, IOpcNode parent, OpcName name)
            : this(content, parent, name, content?.NodeId.ToOpcNodeId())
        {
        }

        internal OpcAlarmConditionNode(AlarmConditionState content, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, parent, name, id)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Value indicating whether the condition has transitioned to the
        /// active state and not transitioned back to the inactive state.
        /// </summary>
        public bool IsActive
        {
            get
            {
                // Only once applied is the cached value refreshed from the state. A null reading
                // (state or child missing) leaves the last known value in place rather than
                // resetting it to false.
                if (this.IsApplied())
                {
                    var value = this.GetState<AlarmConditionState>()?.ActiveState?.Id?.Value;

                    if (this.isActive != value)
                    {
                        this.isActive = value ?? this.isActive;
                    }
                }

                return this.isActive;
            }
        }
        private bool isActive;

        /// <summary>
        /// The node used to parametrize the condition.
        /// </summary>
        /// <remarks>
        /// Changes to the value of this node may vary the condition.
        /// </remarks>
        public OpcTwoStateVariableNode IsActiveNode
        {
            get
            {
                var node = this.GetState<AlarmConditionState>()?.ActiveState;

                // Reuses the wrapper while it still wraps the same state object and builds a new
                // one only after the underlying child was replaced or removed. The same pattern
                // applies to the other node getters.
                if (OpcContainerExtensions.ContentOrDefault(this.isActiveNode) != node)
                {
                    if (node == null)
                    {
                        this.isActiveNode = null;
                    }
                    else
                    {
                        this.isActiveNode = new OpcTwoStateVariableNode(node);
                    }
                }

                return this.isActiveNode;
            }
        }
        private OpcTwoStateVariableNode isActiveNode;

        #endregion

        #region Public Properties

        /// <summary>
        /// Value indicating whether the condition is suppressed.
        /// </summary>
        public bool IsSuppressed
        {
            get
            {
                if (this.IsApplied())
                {
                    var value = this.GetState<AlarmConditionState>()?.SuppressedState?.Id?.Value;

                    if (this.isSuppressed != value)
                    {
                        this.isSuppressed = value ?? this.isSuppressed;
                    }
                }

                return this.isSuppressed;
            }
        }
        private bool isSuppressed;

        /// <summary>
        /// The node used to parametrize the condition.
        /// </summary>
        /// <remarks>
        /// Changes to the value of this node may vary the condition.
        /// </remarks>
        public OpcTwoStateVariableNode IsSuppressedNode
        {
            get
            {
                var node = this.GetState<AlarmConditionState>()?.SuppressedState;

                if (OpcContainerExtensions.ContentOrDefault(this.isSuppressedNode) != node)
                {
                    if (node == null)
                    {
                        this.isSuppressedNode = null;
                    }
                    else
                    {
                        this.isSuppressedNode = new OpcTwoStateVariableNode(node);
                    }
                }

                return this.isSuppressedNode;
            }
        }
        private OpcTwoStateVariableNode isSuppressedNode;

        #endregion

        #region Public Properties

        /// <summary>
        /// Value indicating whether the condition is suppressed or shelved.
        /// </summary>
        public bool IsSuppressedOrShelved
        {
            get
            {
                if (this.IsApplied())
                {
                    var value = this.GetState<AlarmConditionState>()?.SuppressedOrShelved?.Value;

                    if (this.isSuppressedOrShelved != value)
                    {
                        this.isSuppressedOrShelved = value ?? this.isSuppressedOrShelved;
                    }
                }

                return this.isSuppressedOrShelved;
            }
        }
        private bool isSuppressedOrShelved;

        /// <summary>
        /// The node used to store a bit indicating whether the alarm is suppressed
        /// or shelved.
        /// </summary>
        /// <remarks>
        /// Changes to the value of this node may vary the condition.
        /// </remarks>
        public OpcPropertyNode<bool> IsSuppressedOrShelvedNode
        {
            get
            {
                var node = this.GetState<AlarmConditionState>()?.SuppressedOrShelved;

                if (OpcContainerExtensions.ContentOrDefault(this.isSuppressedOrShelvedNode) != node)
                {
                    if (node == null)
                    {
                        this.isSuppressedOrShelvedNode = null;
                    }
                    else
                    {
                        this.isSuppressedOrShelvedNode = new OpcPropertyNode<bool>(node);
                    }
                }

                return this.isSuppressedOrShelvedNode;
            }
        }
        private OpcPropertyNode<bool> isSuppressedOrShelvedNode;

        #endregion

        #region IOpcContainer<AlarmConditionState> Members

        /// <summary>
        /// Exposes the underlying stack state as the container content.
        /// </summary>
        AlarmConditionState IOpcContainer<AlarmConditionState>.Content => this.GetState<AlarmConditionState>();

        #endregion

        #region Public Properties

        /// <summary>
        /// The node used to store the NodeId of the node that the AlarmCondition is
        /// monitoring
        /// </summary>
        public OpcNodeId InputNodeId
        {
            get
            {
                if (this.IsApplied())
                {
                    // Unlike the bool and double getters, a null here is copied into the cache, so
                    // a missing InputNode reads as null after applying.
                    var value = (OpcNodeId)this.GetState<AlarmConditionState>()?.InputNode?.Value;

                    if (this.inputNodeId != value)
                    {
                        this.inputNodeId = value;
                    }
                }

                return this.inputNodeId;
            }
            set
            {
                // Before the node is applied only the cache is set; PreserveAndCreate later copies
                // it into the InputNode property. After applying, both the state and the cache are
                // updated.
                if (this.IsApplied())
                {
                    var node = this.GetState<AlarmConditionState>()?.InputNode;

                    if (node != null)
                    {
                        node.Value = value?.ToNodeId();
                    }
                }

                this.inputNodeId = value;
            }
        }
        private OpcNodeId inputNodeId;

        /// <summary>
        /// The node used to parametrize the condition.
        /// </summary>
        /// <remarks>
        /// Changes to the value of this node may vary the condition.
        /// </remarks>
        public OpcNodeIdPropertyNode InputNodeIdNode
        {
            get
            {
                var node = this.GetState<AlarmConditionState>()?.InputNode;

                if (OpcContainerExtensions.ContentOrDefault(this.inputNodeIdNode) != node)
                {
                    if (node == null)
                    {
                        this.inputNodeIdNode = null;
                    }
                    else
                    {
                        this.inputNodeIdNode = new OpcNodeIdPropertyNode(node);
                    }
                }

                return this.inputNodeIdNode;
            }
        }
        private OpcNodeIdPropertyNode inputNodeIdNode;

        #endregion

        #region Public Properties

        /// <summary>
        /// The node used to store maximum amount of time in milliseconds that an
        /// alarm may be shelved.
        /// </summary>
        public double MaxTimeShelved
        {
            get
            {
                if (this.IsApplied())
                {
                    var value = this.GetState<AlarmConditionState>()?.MaxTimeShelved?.Value;

                    if (this.maxTimeShelved != value)
                    {
                        this.maxTimeShelved = value ?? this.maxTimeShelved;
                    }
                }

                return this.maxTimeShelved;
            }
            set
            {
                // Same rule as InputNodeId: the state is written only once applied, while the
                // cache is always kept so the value survives until creation.
                if (this.IsApplied())
                {
                    var node = this.GetState<AlarmConditionState>()?.MaxTimeShelved;

                    if (node != null)
                    {
                        node.Value = value;
                    }
                }

                this.maxTimeShelved = value;
            }
        }
        private double maxTimeShelved;

        /// <summary>
        /// The node used to hold the maximum time in milliseconds that an alarm may
        /// be shelved.
        /// </summary>
        /// <remarks>
        /// Changes to the value of this node may vary the condition.
        /// </remarks>
        public OpcPropertyNode<double> MaxTimeShelvedNode
        {
            get
            {
                var node = this.GetState<AlarmConditionState>()?.MaxTimeShelved;

                if (OpcContainerExtensions.ContentOrDefault(this.maxTimeShelvedNode) != node)
                {
                    if (node == null)
                    {
                        this.maxTimeShelvedNode = null;
                    }
                    else
                    {
                        this.maxTimeShelvedNode = new OpcPropertyNode<double>(node);
                    }
                }

                return this.maxTimeShelvedNode;
            }
        }
        private OpcPropertyNode<double> maxTimeShelvedNode;

        /// <summary>
        /// Called when the OneShotShelve method is called.
        /// </summary>
        public OpcNodeFunc<OpcAlarmConditionNode> OneShotShelveCallback
        {
            get => this.oneShotShelveCallback;
            set => this.oneShotShelveCallback = value;
        }
        private OpcNodeFunc<OpcAlarmConditionNode> oneShotShelveCallback;

        /// <summary>
        /// The root node for the alarm shelve state machine.
        /// </summary>
        public OpcShelvedStateMachineNode Shelving
        {
            get
            {
                var node = this.GetState<AlarmConditionState>()?.ShelvingState;

                // The wrapper is rebuilt only when the underlying ShelvingState object has
                // changed. The old wrapper's callbacks are cleared first, so a stale wrapper can
                // no longer route shelving calls to this node; the new wrapper then gets this
                // node's handlers.
                if (OpcContainerExtensions.ContentOrDefault(this.shelving) != node)
                {
                    if (this.shelving != null)
                    {
                        this.shelving.OneShotShelveCallback = null;
                        this.shelving.TimedShelveCallback = null;
                        this.shelving.UnshelveCallback = null;
                    }

                    if (node == null)
                    {
                        this.shelving = null;
                    }
                    else
                    {
                        this.shelving = new OpcShelvedStateMachineNode(node);
                    }

                    if (this.shelving != null)
                    {
                        this.shelving.OneShotShelveCallback = this.OnOneShotShelve;
                        this.shelving.TimedShelveCallback = this.OnTimedShelve;
                        this.shelving.UnshelveCallback = this.OnUnshelve;
                    }
                }

                return this.shelving;
            }
        }
        private OpcShelvedStateMachineNode shelving;

        /// <summary>
        /// Called when the TimedShelve method is called.
        /// </summary>
        public OpcNodeFunc<OpcAlarmConditionNode, TimeSpan> TimedShelveCallback
        {
            get => this.timedShelveCallback;
            set => this.timedShelveCallback = value;
        }
        private OpcNodeFunc<OpcAlarmConditionNode, TimeSpan> timedShelveCallback;

        /// <summary>
        /// Called when the TimedUnshelve method is called.
        /// </summary>
        public OpcNodeFunc<OpcAlarmConditionNode> TimedUnshelveCallback
        {
            get => this.timedUnshelveCallback;
            set => this.timedUnshelveCallback = value;
        }
        private OpcNodeFunc<OpcAlarmConditionNode> timedUnshelveCallback;

        /// <summary>
        /// Called when the Unshelve method is called.
        /// </summary>
        public OpcNodeFunc<OpcAlarmConditionNode> UnshelveCallback
        {
            get => this.unshelveCallback;
            set => this.unshelveCallback = value;
        }
        private OpcNodeFunc<OpcAlarmConditionNode> unshelveCallback;

        #endregion

        #region Protected Properties

        /// <inheritdoc/>
        protected override OpcNodeId DefaultTypeDefinitionId => OpcEventTypes.AlarmCondition;

        #endregion

        #region Protected Methods

        /// <inheritdoc/>
        protected override OpcConditionNode CreateBranchCore()
        {
            // A branch is a new, separate node with the same name and id; it gets no parent and
            // none of this node's callbacks.
            return new OpcAlarmConditionNode(
                this.Name,
                this.Id);
        }

        /// <summary>
        /// Called when the OneShotShelve method is called.
        /// </summary>
        /// <param name="context">
        /// The <see cref="OpcNodeContext{T}"/> object containing the context for
        /// this method invocation.
        /// </param>
        /// <returns>
        /// If <see cref="OpcStatusCode.Good"/>, the method was completed
        /// successfully. Otherwise, the method failed with the specified status
        /// code.
        /// </returns>
        protected virtual OpcStatusCode OneShotShelveCore(OpcNodeContext<OpcAlarmConditionNode> context)
        {
            var instance = this.GetState<AlarmConditionState>();

            // Every failure becomes an OpcException. A ServiceResultException keeps its status, an
            // OpcException passes through as is, and anything else is wrapped with Bad. The same
            // scheme is used in the other Core methods.
            try
            {
                // One-shot shelve: shelve set, one-shot set, no shelving time.
                instance.SetShelvingState(OpcContainerExtensions.ContentOrDefault<ISystemContext>(context), true, true, 0.0);
            }
            catch (ServiceResultException ex)
            {
                throw new OpcException(context, ex);
            }
            catch (OpcException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new OpcException(context, OpcStatusCode.Bad, ex);
            }

            // The callback runs only after the shelving state has already changed, so a non-Good
            // result from it is reported to the caller but does not undo the state change.
            var callback = this.oneShotShelveCallback;

            if (callback == null)
            {
                return OpcStatusCode.Good;
            }
            else
            {
                return callback.Invoke(context);
            }
        }

        /// <summary>
        /// Called when the TimedShelve method is called.
        /// </summary>
        /// <param name="context">
        /// The <see cref="OpcNodeContext{T}"/> object containing the context for
        /// this method invocation.
        /// </param>
        /// <param name="duration">
        /// Duration for which the alarm is shelved.
        /// </param>
        /// <returns>
        /// If <see cref="OpcStatusCode.Good"/>, the method was completed
        /// successfully. Otherwise, the method failed with the specified status
        /// code.
        /// </returns>
        protected virtual OpcStatusCode TimedShelveCore(OpcNodeContext<OpcAlarmConditionNode> context, TimeSpan duration)
        {
            var instance = this.GetState<AlarmConditionState>();

            try
            {
                // Timed shelve: the TimeSpan is passed as milliseconds, so 30 seconds becomes
                // 30000.0.
                instance.SetShelvingState(OpcContainerExtensions.ContentOrDefault<ISystemContext>(context), true, false, duration.TotalMilliseconds);
            }
            catch (ServiceResultException ex)
            {
                throw new OpcException(context, ex);
            }
            catch (OpcException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new OpcException(context, OpcStatusCode.Bad, ex);
            }

            var callback = this.timedShelveCallback;

            if (callback == null)
            {
                return OpcStatusCode.Good;
            }
            else
            {
                return callback.Invoke(context, duration);
            }
        }

        /// <summary>
        /// Called when the TimedUnshelve method is called.
        /// </summary>
        /// <param name="context">
        /// The <see cref="OpcNodeContext{T}"/> object containing the context for
        /// this method invocation.
        /// </param>
        /// <returns>
        /// If <see cref="OpcStatusCode.Good"/>, the method was completed
        /// successfully. Otherwise, the method failed with the specified status
        /// code.
        /// </returns>
        protected virtual OpcStatusCode TimedUnshelveCore(OpcNodeContext<OpcAlarmConditionNode> context)
        {
            var instance = this.GetState<AlarmConditionState>();

            try
            {
                // Makes the same state change as UnshelveCore; only the user callback invoked
                // afterwards differs.
                instance.SetShelvingState(OpcContainerExtensions.ContentOrDefault<ISystemContext>(context), false, false, 0.0);
            }
            catch (ServiceResultException ex)
            {
                throw new OpcException(context, ex);
            }
            catch (OpcException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new OpcException(context, OpcStatusCode.Bad, ex);
            }

            var callback = this.timedUnshelveCallback;

            if (callback == null)
            {
                return OpcStatusCode.Good;
            }
            else
            {
                return callback.Invoke(context);
            }
        }

        /// <summary>
        /// Called when the Unshelve method is called.
        /// </summary>
        /// <param name="context">
        /// The <see cref="OpcNodeContext{T}"/> object containing the context for
        /// this method invocation.
        /// </param>
        /// <returns>
        /// If <see cref="OpcStatusCode.Good"/>, the method was completed
        /// successfully. Otherwise, the method failed with the specified status
        /// code.
        /// </returns>
        protected virtual OpcStatusCode UnshelveCore(OpcNodeContext<OpcAlarmConditionNode> context)
        {
            var instance = this.GetState<AlarmConditionState>();

            try
            {
                // Unshelve clears both shelve and one-shot, with no shelving time.
                instance.SetShelvingState(OpcContainerExtensions.ContentOrDefault<ISystemContext>(context), false, false, 0.0);
            }
            catch (ServiceResultException ex)
            {
                throw new OpcException(context, ex);
            }
            catch (OpcException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new OpcException(context, OpcStatusCode.Bad, ex);
            }

            var callback = this.unshelveCallback;

            if (callback == null)
            {
                return OpcStatusCode.Good;
            }
            else
            {
                return callback.Invoke(context);
            }
        }

        #endregion

        #region OpcConditionNode Members

        /// <summary>
        /// Resolves the alarm-specific children through their wrapper getters, so lookups return
        /// the same cached wrappers; any other name is passed to the base class.
        /// </summary>
        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            if (name == Opc.Ua.BrowseNames.InputNode)
            {
                return this.InputNodeIdNode;
            }

            if (name == Opc.Ua.BrowseNames.ActiveState)
            {
                return this.IsActiveNode;
            }

            if (name == Opc.Ua.BrowseNames.SuppressedState)
            {
                return this.IsSuppressedNode;
            }

            if (name == Opc.Ua.BrowseNames.SuppressedOrShelved)
            {
                return this.IsSuppressedOrShelvedNode;
            }

            if (name == Opc.Ua.BrowseNames.MaxTimeShelved)
            {
                return this.MaxTimeShelvedNode;
            }

            if (name == Opc.Ua.BrowseNames.ShelvingState)
            {
                return this.Shelving;
            }

            return base.FindChildNode(context, name);
        }

        private protected override void PreserveAndCreate(OpcContext context)
        {
            base.PreserveAndCreate(context);

            var instance = this.GetState<AlarmConditionState>();

            // Connects the stack's shelving and timed unshelve hooks to this node, so both client
            // method calls and shelving timer expiry reach the overridable Core methods below.
            instance.OnShelve = this.OnOneShotShelve;
            instance.OnTimedUnshelve = this.OnTimedUnshelve;

            // initialize state for InputNode (AlarmCondition_InputNode)
            var inputNodeState = instance.InputNode;

            if (inputNodeState != null)
            {
                this.inputNodeIdNode = new OpcNodeIdPropertyNode(
                    inputNodeState,
                    (OpcName)inputNodeState.BrowseName,
                    OpcNodeId.Null);

                // Each wrapper made here takes the value cached while the node was not yet
                // applied, so values set before creation are not lost.
                this.inputNodeIdNode.Value = this.inputNodeId;
            }

            // initialize state for ActiveState (AlarmCondition_ActiveState)
            var activeState = instance.ActiveState;

            if (activeState != null)
            {
                this.isActiveNode = new OpcTwoStateVariableNode(
                    activeState,
                    (OpcName)activeState.BrowseName,
                    OpcNodeId.Null);

                this.isActiveNode.VariableId = this.isActive;
            }

            // initialize state for SuppressedState (AlarmCondition_SuppressedState)
            var suppressedState = instance.SuppressedState;

            if (suppressedState != null)
            {
                this.isSuppressedNode = new OpcTwoStateVariableNode(
                    suppressedState,
                    (OpcName)suppressedState.BrowseName,
                    OpcNodeId.Null);

                this.isSuppressedNode.VariableId = this.isSuppressed;
            }

            // initialize state for SuppressedOrShelved (AlarmCondition_SuppressedOrShelved)
            var suppressedOrShelvedState = instance.SuppressedOrShelved;

            if (suppressedOrShelvedState != null)
            {
                this.isSuppressedOrShelvedNode = new OpcPropertyNode<bool>(
                    suppressedOrShelvedState,
                    (OpcName)suppressedOrShelvedState.BrowseName,
                    OpcNodeId.Null);

                this.isSuppressedOrShelvedNode.Value = this.isSuppressedOrShelved;
            }

            // initialize state for MaxTimeShelved (AlarmCondition_MaxTimeShelved)
            var maxTimeShelvedState = instance.MaxTimeShelved;

            if (maxTimeShelvedState != null)
            {
                this.maxTimeShelvedNode = new OpcPropertyNode<double>(
                    maxTimeShelvedState,
                    (OpcName)maxTimeShelvedState.BrowseName,
                    OpcNodeId.Null);

                this.maxTimeShelvedNode.Value = this.maxTimeShelved;
            }

            // initialize state for ShelvingState (AlarmCondition_ShelvingState)
            var shelvingState = instance.ShelvingState;

            if (shelvingState != null)
            {
                // Detaches the previous wrapper before replacing it, for the same reason as in the
                // Shelving getter: only the current wrapper may forward shelving calls here.
                if (this.shelving != null)
                {
                    this.shelving.OneShotShelveCallback = null;
                    this.shelving.TimedShelveCallback = null;
                    this.shelving.UnshelveCallback = null;
                }

                this.shelving = new OpcShelvedStateMachineNode(
                    shelvingState,
                    (OpcName)shelvingState.BrowseName,
                    OpcNodeId.Null);

                this.shelving.OneShotShelveCallback = this.OnOneShotShelve;
                this.shelving.TimedShelveCallback = this.OnTimedShelve;
                this.shelving.UnshelveCallback = this.OnUnshelve;
            }

            // Runs last, after every wrapper has received its cached value, so the active state
            // set before the node was created is written into the stack state.
            instance.SetActiveState(OpcContainerExtensions.ContentOrDefault<ISystemContext>(context), this.isActive);
        }

        /// <summary>
        /// Bridges the shelving wrapper's OneShotShelve method to the stack, which then comes back
        /// through the OnShelve hook into the handler below. Only the status code of the result is
        /// kept.
        /// </summary>
        private OpcStatusCode OnOneShotShelve(OpcNodeContext<OpcShelvedStateMachineNode> context)
        {
            return
                (OpcStatusCode)this.GetState<AlarmConditionState>().OnOneShotShelve(
                    OpcContainerExtensions.ContentOrDefault<ISystemContext>(context),
                    OpcContainerExtensions.ContentOrDefault<MethodState>(this.shelving.OneShotShelveNode),
                    null,
                    null).StatusCode.Code;
        }

        /// <summary>
        /// Shared handler for every shelving request, wired to the state's OnShelve hook and
        /// reached through the OneShotShelve wrapper. The two flags select the hook: shelve with
        /// oneShotShelve gives one-shot, shelve without it gives timed, and neither flag gives
        /// unshelve. The remaining mix (not shelve but oneShotShelve) calls no hook and answers
        /// BadNotSupported. Exceptions never escape; each kind is turned into a ServiceResult so
        /// the stack receives a status instead of a throw.
        /// </summary>
        private ServiceResult OnOneShotShelve(ISystemContext context, AlarmConditionState source, bool shelve, bool oneShotShelve, double shelvingTime)
        {
            var result = ServiceResult.Good;

            try
            {
                var nodeContext = new OpcNodeContext<OpcAlarmConditionNode>(OpcContext.ForContext(context).Owner, context, this);
                // Default status for the one flag combination that matches no branch below.
                var statusCode = OpcStatusCode.BadNotSupported;

                if (shelve)
                {
                    if (oneShotShelve)
                    {
                        statusCode = OneShotShelveCore(nodeContext);
                    }
                    else
                    {
                        // The stack gives the shelving time in milliseconds; for example 90000.0
                        // becomes a TimeSpan of 1 minute 30 seconds.
                        statusCode = TimedShelveCore(nodeContext, TimeSpan.FromMilliseconds(shelvingTime));
                    }
                }
                else if (!oneShotShelve)
                {
                    statusCode = UnshelveCore(nodeContext);
                }

                result = new ServiceResult((uint)statusCode);
            }
            catch (ServiceResultException ex)
            {
                result = ex.Result;
            }
            catch (OpcException ex)
            {
                // An OpcException carries its own result; its ServiceResult content is passed back
                // unchanged.
                result = OpcContainerExtensions.ContentOrDefault<ServiceResult>(ex.Result);
            }
            catch (Exception ex)
            {
                result = new ServiceResult(ex);
            }

            return result;
        }

        /// <summary>
        /// Bridges TimedShelve to the stack, passing the shelving node's id as the object and the
        /// duration in milliseconds.
        /// </summary>
        private OpcStatusCode OnTimedShelve(OpcNodeContext<OpcShelvedStateMachineNode> context, TimeSpan maxTimeShelved)
        {
            return
                (OpcStatusCode)this.GetState<AlarmConditionState>().OnTimedShelve(
                    OpcContainerExtensions.ContentOrDefault<ISystemContext>(context),
                    OpcContainerExtensions.ContentOrDefault<MethodState>(this.shelving.TimedShelveNode),
                    ((IOpcContainer<NodeId>)this.shelving.Id)?.Content,
                    maxTimeShelved.TotalMilliseconds).StatusCode.Code;
        }

        /// <summary>
        /// Called by the stack when a timed shelve expires. It maps exceptions to a ServiceResult
        /// in the same way as the shelve handler.
        /// </summary>
        private ServiceResult OnTimedUnshelve(ISystemContext context, AlarmConditionState source)
        {
            var result = ServiceResult.Good;

            try
            {
                var nodeContext = new OpcNodeContext<OpcAlarmConditionNode>(OpcContext.ForContext(context).Owner, context, this);

                result = new ServiceResult((uint)this.TimedUnshelveCore(nodeContext));
            }
            catch (ServiceResultException ex)
            {
                result = ex.Result;
            }
            catch (OpcException ex)
            {
                result = OpcContainerExtensions.ContentOrDefault<ServiceResult>(ex.Result);
            }
            catch (Exception ex)
            {
                result = new ServiceResult(ex);
            }

            return result;
        }

        /// <summary>
        /// Bridges Unshelve to the stack in the same way as the one-shot bridge, again keeping only
        /// the status code.
        /// </summary>
        private OpcStatusCode OnUnshelve(OpcNodeContext<OpcShelvedStateMachineNode> context)
        {
            return
                (OpcStatusCode)this.GetState<AlarmConditionState>().OnUnshelve(
                    OpcContainerExtensions.ContentOrDefault<ISystemContext>(context),
                    OpcContainerExtensions.ContentOrDefault<MethodState>(this.shelving.UnshelveNode),
                    null,
                    null).StatusCode.Code;
        }

        #endregion
    }
}
