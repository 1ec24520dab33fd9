using System;
using Opc.Ua;
using Opc.DaldaNix.Client;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an object with state that can be acknowledged.
    /// </summary>
    [OpcEventType(typeof(OpcAcknowledgeableCondition))]
    public class OpcAcknowledgeableConditionNode : OpcConditionNode, IStateHolder<AcknowledgeableConditionState>, IOpcContainer<AcknowledgeableConditionState>
    {
        /// <summary>
        /// Callback run by AcknowledgeCore when an acknowledge reaches this node; while null, every
        /// acknowledge succeeds with Good.
        /// </summary>
        private OpcAddCommentCallback m_acknowledgedCallback;
        private OpcAddCommentMethodNode m_acknowledgeNode;
        /// <summary>
        /// Callback run by ConfirmCore when a confirm reaches this node; while null, every confirm
        /// succeeds with Good.
        /// </summary>
        private OpcAddCommentCallback m_confirmedCallback;
        private OpcAddCommentMethodNode m_confirmNode;
        /// <summary>
        /// Cached acknowledged flag. Before the node is applied it is the only source, and
        /// PreserveAndCreate pushes it into the state.
        /// </summary>
        private Boolean m_isAcked;
        private OpcTwoStateVariableNode m_isAckedNode;
        /// <summary>
        /// Cached confirmed flag, kept in the same way as m_isAcked.
        /// </summary>
        private Boolean m_isConfirmed;
        private OpcTwoStateVariableNode m_isConfirmedNode;

        #region Constructors, Destructor, Initialization

        /// <summary>
        /// Registers how the node state is built and completed, so a state created through the
        /// factory always has a ConfirmedState and a Confirm method, even when the type loaded
        /// without them.
        /// </summary>
        static OpcAcknowledgeableConditionNode()
        {
            OpcNode.RegisterFactoryWithInitializer<AcknowledgeableConditionState>(
                context => new AcknowledgeableConditionState(null),
                (context, node) =>
                {
                    // The initializer receives the node as a base type; the factory above only
                    // ever creates AcknowledgeableConditionState, so this cast holds.
                    var state = (AcknowledgeableConditionState)node;

                    // Only missing children are added, so ones that already exist keep their
                    // identity and values.
                    if (state.ConfirmedState == null)
                    {
                        state.ConfirmedState = new TwoStateVariableState(state);
                    }

                    if (state.Confirm == null)
                    {
                        state.Confirm = new AddCommentMethodState(state);
                    }
                });
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAcknowledgeableConditionNode" /> class using the specified name.
        /// </summary>
        /// <param name="name">The name of the object.</param>
        public OpcAcknowledgeableConditionNode(OpcName name)
            : this(name, null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAcknowledgeableConditionNode" /> class using the specified name and identifier.
        /// </summary>
        /// <param name="name">The name of the object.</param>
        /// <param name="id">The browse identifier of the object.</param>
        public OpcAcknowledgeableConditionNode(OpcName name, OpcNodeId id)
            : this((IOpcNode)null, name, id)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAcknowledgeableConditionNode" /> class using the specified parent and name.
        /// </summary>
        /// <param name="parent">The parent object.</param>
        /// <param name="name">The name of the object.</param>
        public OpcAcknowledgeableConditionNode(IOpcNode parent, OpcName name)
            : this(parent, name, null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAcknowledgeableConditionNode" /> class using the specified parent, name, and identifier.
        /// </summary>
        /// <param name="parent">The parent object.</param>
        /// <param name="name">The name of the object.</param>
        /// <param name="id">The browse identifier of the object.</param>
        public OpcAcknowledgeableConditionNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(new AcknowledgeableConditionState(NodeStateExtensions.ToNodeState(parent)), parent, name, id)
        { }

        /// <summary>
        /// Internal constructors wrap an existing state. Name, identifier and parent are read from
        /// that state unless they are passed in, and a null state leaves them null.
        /// </summary>
        internal OpcAcknowledgeableConditionNode()
            : this(new AcknowledgeableConditionState(null))
        { }

        internal OpcAcknowledgeableConditionNode(AcknowledgeableConditionState state)
            : this(state, state != null ? BrowseNameConverter.ToOpcName(state.BrowseName) : null)
        { }

        internal OpcAcknowledgeableConditionNode(AcknowledgeableConditionState state, OpcName name)
            : this(state, name, state != null ? NodeIdExtensions.ToOpcNodeId(state.NodeId) : null)
        { }

        internal OpcAcknowledgeableConditionNode(AcknowledgeableConditionState state, OpcName name, OpcNodeId id)
            : this(state, NodeStateExtensions.GetParentNode(state), name, id)
        { }

        internal OpcAcknowledgeableConditionNode(AcknowledgeableConditionState state, IOpcNode parent, OpcName name)
            : this(state, parent, name, state != null ? NodeIdExtensions.ToOpcNodeId(state.NodeId) : null)
        { }

        internal OpcAcknowledgeableConditionNode(AcknowledgeableConditionState state, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(state, parent, name, id)
        { }

        #endregion

        /// <summary>
        /// Gets or sets the callback method that is called when the client wishes to acknowledge a condition instance.
        /// </summary>
        public OpcAddCommentCallback AcknowledgeCallback
        {
            get { return m_acknowledgedCallback; }
            set { m_acknowledgedCallback = value; }
        }

        /// <summary>
        /// Gets the method node that can be called by the client to acknowledge a condition instance.
        /// </summary>
        public OpcAddCommentMethodNode AcknowledgeNode
        {
            get
            {
                // The wrapper is rebuilt whenever the state's Acknowledge child is a different
                // object from the one it wraps. This keeps it in step after the state is swapped,
                // and makes it null when the child is gone.
                var state = ((IOpcContainer<AcknowledgeableConditionState>)this).Content?.Acknowledge;

                if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(m_acknowledgeNode), state))
                {
                    m_acknowledgeNode = state != null ? new OpcAddCommentMethodNode(state, OnAcknowledgeCallback) : null;
                }

                return m_acknowledgeNode;
            }
        }

        /// <summary>
        /// Gets or sets the callback method that is called when the client wishes to confirm a condition instance.
        /// </summary>
        public OpcAddCommentCallback ConfirmCallback
        {
            get { return m_confirmedCallback; }
            set { m_confirmedCallback = value; }
        }

        /// <summary>
        /// Gets the method node that can be called by the client to confirm a condition instance.
        /// </summary>
        public OpcAddCommentMethodNode ConfirmNode
        {
            get
            {
                // Rebuilt in the same way as AcknowledgeNode, but tracking the Confirm child.
                var state = ((IOpcContainer<AcknowledgeableConditionState>)this).Content?.Confirm;

                if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(m_confirmNode), state))
                {
                    m_confirmNode = state != null ? new OpcAddCommentMethodNode(state, OnConfirmCallback) : null;
                }

                return m_confirmNode;
            }
        }

        AcknowledgeableConditionState IOpcContainer<AcknowledgeableConditionState>.Content => GetState<AcknowledgeableConditionState>();

        /// <summary>
        /// Gets whether a condition has been acknowledged.
        /// </summary>
        public Boolean IsAcked
        {
            get
            {
                // The live state is only read once the node is applied. Before that, the cached
                // field is returned so that a value set earlier is not lost.
                if (IsApplied())
                {
                    var value = ((IOpcContainer<AcknowledgeableConditionState>)this).Content?.AckedState?.Id?.Value;

                    // A null Id on the state leaves the cached value as it is rather than clearing
                    // it.
                    if (m_isAcked != value && value.HasValue)
                    {
                        m_isAcked = value.Value;
                    }
                }

                return m_isAcked;
            }
        }

        /// <summary>
        /// Gets the variable node of a condition that is a two-state that represent whether or not the condition has been acknowledged.
        /// </summary>
        public OpcTwoStateVariableNode IsAckedNode
        {
            get
            {
                var state = ((IOpcContainer<AcknowledgeableConditionState>)this).Content?.AckedState;

                // Reference comparison here too, so a new wrapper is only made when the AckedState
                // object itself changes.
                if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(m_isAckedNode), state))
                {
                    m_isAckedNode = state != null ? new OpcTwoStateVariableNode(state) : null;
                }

                return m_isAckedNode;
            }
        }

        /// <summary>
        /// Gets whether a condition has been confirmed.
        /// </summary>
        public Boolean IsConfirmed
        {
            get
            {
                // Same rule as IsAcked: read the state only after the node is applied, and ignore
                // a null Id.
                if (IsApplied())
                {
                    var value = ((IOpcContainer<AcknowledgeableConditionState>)this).Content?.ConfirmedState?.Id?.Value;

                    if (m_isConfirmed != value && value.HasValue)
                    {
                        m_isConfirmed = value.Value;
                    }
                }

                return m_isConfirmed;
            }
        }

        /// <summary>
        /// Gets the variable node of a condition that is a two-state that represent whether or not the condition has been confirmed.
        /// </summary>
        public OpcTwoStateVariableNode IsConfirmedNode
        {
            get
            {
                var state = ((IOpcContainer<AcknowledgeableConditionState>)this).Content?.ConfirmedState;

                if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(m_isConfirmedNode), state))
                {
                    m_isConfirmedNode = state != null ? new OpcTwoStateVariableNode(state) : null;
                }

                return m_isConfirmedNode;
            }
        }

        /// <summary>
        /// Gets the browse identifier of the referenced data type definition.
        /// </summary>
        protected override OpcNodeId DefaultTypeDefinitionId => OpcEventTypes.AcknowledgeableCondition;

        #region Acknowledge Methods

        /// <summary>
        /// Acknowledges the condition instance.
        /// </summary>
        /// <param name="context">Context with which the operation will be executed.</param>
        public void Acknowledge(
            OpcContext context)
        {
            Acknowledge(context, EventId, null);
        }

        /// <summary>
        /// Acknowledges the condition instance.
        /// </summary>
        /// <param name="context">Context with which the operation will be executed.</param>
        /// <param name="comment">Comment that explains the change.</param>
        public void Acknowledge(
            OpcContext context,
            OpcText comment)
        {
            Acknowledge(context, EventId, comment);
        }

        /// <summary>
        /// Acknowledges the condition instance.
        /// </summary>
        /// <param name="context">Context with which the operation will be executed.</param>
        /// <param name="eventId">Identifier that was read from the browse path.</param>
        /// <param name="comment">Comment that explains the change.</param>
        public void Acknowledge(
            OpcContext context,
            Byte[] eventId,
            OpcText comment)
        {
            // The context is required because its Owner decides between the local path and the
            // remote path.
            ArgumentGuard.CheckArgument(context, ResourceStringCache.Lookup(414793879), false);
            ArgumentGuard.CheckArgument(eventId, ResourceStringCache.Lookup(414791314), false);

            // A context owned by a client sends the call to the server. Any other owner runs the
            // acknowledge directly on the local state.
            var client = context.Owner as OpcClient;

            if (client == null)
            {
                try
                {
                    // This goes through the state's own OnAcknowledgeCalled, so the standard state
                    // changes for an acknowledge happen, not only the user callback.
                    // m_acknowledgeNode may still be null if PreserveAndCreate has not run.
                    var result = ((IOpcContainer<AcknowledgeableConditionState>)this).Content.OnAcknowledgeCalled(
                        OpcContainerExtensions.ContentOrDefault(context),
                        OpcContainerExtensions.ContentOrDefault((IOpcContainer<MethodState>)m_acknowledgeNode),
                        global::ContainerUnwrapper.Unwrap((IOpcContainer<NodeId>)Id)?.Content,
                        eventId,
                        (LocalizedText)comment);

                    // A status that is not Good, including an Uncertain one, becomes an exception,
                    // so callers never get a silent partial failure.
                    if (OpcStatusCodeExtensions.IsNotGoodStatus(result.StatusCode))
                    {
                        throw new OpcException(context, (OpcResult)result);
                    }
                }
                // Preserve and pass the OPC UA exceptions.
                catch (ServiceResultException ex)
                {
                    throw new OpcException(context, ex);
                }
                // Do not alter any OPC exceptions.
                catch (OpcException)
                {
                    throw;
                }
                // Alter any other exception in the OPC exception.
                catch (Exception ex)
                {
                    throw new OpcException(context, OpcStatusCode.Bad, ex);
                }
            }
            else
            {
                // The remote call uses the standard Acknowledge method id on this condition, with
                // the arguments eventId and comment in that order.
                client.CallMethod(
                    Id,
                    (OpcNodeId)MethodIds.AcknowledgeableConditionType_Acknowledge,
                    new Object[] { eventId, OpcContainerExtensions.ContentOrDefault(comment) });
            }
        }

        #endregion

        #region Confirm Methods

        /// <summary>
        /// Confirms the condition instance.
        /// </summary>
        /// <param name="context">Context with which the operation will be executed.</param>
        public void Confirm(
            OpcContext context)
        {
            Confirm(context, EventId, null);
        }

        /// <summary>
        /// Confirms the condition instance.
        /// </summary>
        /// <param name="context">Context with which the operation will be executed.</param>
        /// <param name="comment">Comment that explains the change.</param>
        public void Confirm(
            OpcContext context,
            OpcText comment)
        {
            Confirm(context, EventId, comment);
        }

        /// <summary>
        /// Confirms the condition instance.
        /// </summary>
        /// <param name="context">Context with which the operation will be executed.</param>
        /// <param name="eventId">Identifier that was read from the browse path.</param>
        /// <param name="comment">Comment that explains the change.</param>
        public void Confirm(
            OpcContext context,
            Byte[] eventId,
            OpcText comment)
        {
            ArgumentGuard.CheckArgument(context, ResourceStringCache.Lookup(414793879), false);
            ArgumentGuard.CheckArgument(eventId, ResourceStringCache.Lookup(414791314), false);

            // The owner picks local or remote handling, the same way Acknowledge does.
            var client = context.Owner as OpcClient;

            if (client == null)
            {
                try
                {
                    var result = ((IOpcContainer<AcknowledgeableConditionState>)this).Content.OnConfirmCalled(
                        OpcContainerExtensions.ContentOrDefault(context),
                        OpcContainerExtensions.ContentOrDefault((IOpcContainer<MethodState>)m_confirmNode),
                        global::ContainerUnwrapper.Unwrap((IOpcContainer<NodeId>)Id)?.Content,
                        eventId,
                        (LocalizedText)comment);

                    // Uncertain results throw as well, because only Good passes this check.
                    if (OpcStatusCodeExtensions.IsNotGoodStatus(result.StatusCode))
                    {
                        throw new OpcException(context, (OpcResult)result);
                    }
                }
                // Preserve and pass the OPC UA exceptions.
                catch (ServiceResultException ex)
                {
                    throw new OpcException(context, ex);
                }
                // Do not alter any OPC exceptions.
                catch (OpcException)
                {
                    throw;
                }
                // Alter any other exception in the OPC exception.
                catch (Exception ex)
                {
                    throw new OpcException(context, OpcStatusCode.Bad, ex);
                }
            }
            else
            {
                // The remote call uses the standard Confirm method id, again with the arguments
                // eventId and comment.
                client.CallMethod(
                    Id,
                    (OpcNodeId)MethodIds.AcknowledgeableConditionType_Confirm,
                    new Object[] { eventId, OpcContainerExtensions.ContentOrDefault(comment) });
            }
        }

        #endregion

        /// <summary>
        /// Acknowledges this node with the specified callback and comment.
        /// </summary>
        /// <param name="context">The node acknowledge context within which the callback will execute.</param>
        /// <param name="eventId">The browse identifier that was read from the browse path.</param>
        /// <param name="comment">The comment used when acknowledging the change.</param>
        /// <returns>The status code representing the status of the operation.</returns>
        protected virtual OpcStatusCode AcknowledgeCore(OpcNodeContext<OpcConditionNode> context, Byte[] eventId, OpcText comment)
        {
            // With no callback set, the result is Good, so the acknowledge goes ahead. Overrides
            // can veto it by returning a bad status.
            return m_acknowledgedCallback?.Invoke(context, eventId, comment) ?? OpcStatusCode.Good;
        }

        /// <summary>
        /// Confirms this node with the specified callback and comment.
        /// </summary>
        /// <param name="context">The node confirm context within which the callback will execute.</param>
        /// <param name="eventId">The browse identifier that was read from the browse path.</param>
        /// <param name="comment">The comment used when confirming the change.</param>
        /// <returns>The status code representing the status of the operation.</returns>
        protected virtual OpcStatusCode ConfirmCore(OpcNodeContext<OpcConditionNode> context, Byte[] eventId, OpcText comment)
        {
            // With no callback set, the confirm is accepted with Good.
            return m_confirmedCallback?.Invoke(context, eventId, comment) ?? OpcStatusCode.Good;
        }

        /// <summary>
        /// Creates a new instance from the current one that is a branch.
        /// </summary>
        protected override OpcConditionNode CreateBranchCore()
        {
            // The branch takes this node's name and identifier, but gets no parent, no state and
            // no callbacks from this instance.
            return new OpcAcknowledgeableConditionNode(Name, Id);
        }

        /// <summary>
        /// Gets the child object with the specified name.
        /// </summary>
        /// <param name="context">The context with which to execute the operation.</param>
        /// <param name="name">The name of the child object to retrieve.</param>
        /// <returns>The child object.</returns>
        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            // Only these four child names resolve to the typed wrappers; every other name falls
            // through to the base lookup.
            if (name == (OpcName)ResourceStringCache.Lookup(415038537)) return this.AcknowledgeNode;
            if (name == (OpcName)ResourceStringCache.Lookup(415038591)) return this.ConfirmNode;
            if (name == (OpcName)ResourceStringCache.Lookup(415038647)) return this.IsAckedNode;
            if (name == (OpcName)ResourceStringCache.Lookup(415038628)) return this.IsConfirmedNode;
            return base.FindChildNode(context, name);
        }

        /// <summary>
        /// Called when the context is created and the node needs to be initialized.
        /// </summary>
        /// <param name="context">The context where the node is created.</param>
        private protected override void PreserveAndCreate(OpcContext context)
        {
            // The base has to run first so that the state exists and is set up before the handlers
            // and wrappers are attached to it.
            base.PreserveAndCreate(context);

            var state = GetState<AcknowledgeableConditionState>();
            // State-level handlers route acknowledge and confirm requests that reach the state
            // into AcknowledgeCore and ConfirmCore.
            state.OnAcknowledge = OnAcknowledgeCalled;
            state.OnConfirm = OnConfirmCalled;

            var acknowledge = state.Acknowledge;
            if (state.Acknowledge != null)
            {
                // Wrappers are built with a null node id so that their identity comes from the
                // state they wrap.
                m_acknowledgeNode = new OpcAddCommentMethodNode(acknowledge, (OpcName)acknowledge.BrowseName, OpcNodeId.Null, OnAcknowledgeCallback);
            }

            var confirm = state.Confirm;
            if (confirm != null)
            {
                m_confirmNode = new OpcAddCommentMethodNode(confirm, (OpcName)confirm.BrowseName, OpcNodeId.Null, OnConfirmCallback);
            }

            var isAcked = state.AckedState;
            if (isAcked != null)
            {
                m_isAckedNode = new OpcTwoStateVariableNode(isAcked, (OpcName)isAcked.BrowseName, OpcNodeId.Null);
                // The wrapper starts with the cached flag, so a value set before creation carries
                // over.
                m_isAckedNode.VariableId = m_isAcked;
            }

            var isConfirmed = state.ConfirmedState;
            if (isConfirmed != null)
            {
                m_isConfirmedNode = new OpcTwoStateVariableNode(isConfirmed, (OpcName)isConfirmed.BrowseName, OpcNodeId.Null);
                m_isConfirmedNode.VariableId = m_isConfirmed;
            }

            // The state's flags are set last, after the wrappers exist, so the cached values
            // become the state's starting values.
            state.SetAcknowledgedState(OpcContainerExtensions.ContentOrDefault(context), m_isAcked);
            state.SetConfirmedState(OpcContainerExtensions.ContentOrDefault(context), m_isConfirmed);
        }

        /// <summary>
        /// Called when the condition instance is being acknowledged.
        /// </summary>
        /// <param name="context">The service context within which the operation will execute. The context contains information about the caller.</param>
        /// <param name="node">The object that was called to perform the operation.</param>
        /// <param name="eventId">The identifier that was read from the browse path.</param>
        /// <param name="comment">The comment that explains the change in the instance's state.</param>
        /// <returns>The result of the acknowledge operation.</returns>
        private ServiceResult OnAcknowledgeCalled(ISystemContext context, ConditionState node, Byte[] eventId, LocalizedText comment)
        {
            var result = ServiceResult.Good;

            try
            {
                // Whatever AcknowledgeCore does, the outcome is turned into a ServiceResult, so an
                // exception from a user callback never leaves this method.
                var nodeContext = new OpcNodeContext<OpcConditionNode>(OpcContext.ForContext(context).Owner, context, this);
                // The status code is widened to its raw UInt32 value to build the result.
                result = new ServiceResult((UInt32)AcknowledgeCore(nodeContext, eventId, (OpcText)comment));
            }
            // Preserve and pass the OPC UA exceptions.
            catch (ServiceResultException ex)
            {
                result = ex.Result;
            }
            // Preserve and pass the service results from the OPC exceptions.
            catch (OpcException ex)
            {
                // An OpcException that carries no ServiceResult gives the default value from
                // ContentOrDefault.
                result = OpcContainerExtensions.ContentOrDefault(ex.Result);
            }
            // Alter any other exception from the OPC UA service result.
            catch (Exception ex)
            {
                result = new ServiceResult(ex);
            }

            return result;
        }

        /// <summary>
        /// Handler for method calls that arrive through the Acknowledge method node. The result
        /// goes back on the method context rather than being thrown.
        /// </summary>
        private void OnAcknowledgeCallback(OpcMethodContext context, Byte[] eventId, OpcText comment)
        {
            var state = ((IOpcContainer<AcknowledgeableConditionState>)this).Content;
            context.Result = (OpcResult)state.OnAcknowledgeCalled(
                OpcContainerExtensions.ContentOrDefault(context),
                OpcContainerExtensions.ContentOrDefault((IOpcContainer<MethodState>)m_acknowledgeNode),
                global::ContainerUnwrapper.Unwrap((IOpcContainer<NodeId>)Id)?.Content,
                eventId,
                (LocalizedText)comment);
        }

        /// <summary>
        /// Called when the client wishes to confirm a condition instance.
        /// </summary>
        /// <param name="context">The service context within which the operation will execute. The context contains information about the caller.</param>
        /// <param name="node">The object that was called to perform the operation.</param>
        /// <param name="eventId">The identifier that was read from the browse path.</param>
        /// <param name="comment">The comment that explains the change in the instance's state.</param>
        /// <returns>The result of the confirm operation.</returns>
        private ServiceResult OnConfirmCalled(ISystemContext context, ConditionState node, Byte[] eventId, LocalizedText comment)
        {
            var result = ServiceResult.Good;

            try
            {
                // Confirm failures are mapped the same way as in OnAcknowledgeCalled: every
                // exception ends up as the returned result.
                var nodeContext = new OpcNodeContext<OpcConditionNode>(OpcContext.ForContext(context).Owner, context, this);
                result = new ServiceResult((UInt32)ConfirmCore(nodeContext, eventId, (OpcText)comment));
            }
            // Preserve and pass the OPC UA exceptions.
            catch (ServiceResultException ex)
            {
                result = ex.Result;
            }
            // Preserve and pass the service results from the OPC exceptions.
            catch (OpcException ex)
            {
                result = OpcContainerExtensions.ContentOrDefault(ex.Result);
            }
            // Alter any other exception from the OPC UA service result.
            catch (Exception ex)
            {
                result = new ServiceResult(ex);
            }

            return result;
        }

        /// <summary>
        /// Handler for calls that arrive through the Confirm method node; the outcome is reported
        /// in context.Result.
        /// </summary>
        private void OnConfirmCallback(OpcMethodContext context, Byte[] eventId, OpcText comment)
        {
            var state = ((IOpcContainer<AcknowledgeableConditionState>)this).Content;
            context.Result = (OpcResult)state.OnConfirmCalled(
                OpcContainerExtensions.ContentOrDefault(context),
                OpcContainerExtensions.ContentOrDefault((IOpcContainer<MethodState>)m_confirmNode),
                global::ContainerUnwrapper.Unwrap((IOpcContainer<NodeId>)Id)?.Content,
                eventId,
                (LocalizedText)comment);
        }
    }
}
