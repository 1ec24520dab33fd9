/*
 * Wraps an OPC UA BaseInstanceState so that an instance's modelling rule, reference type and type
 * definition are read from and written to that state, with private fields caching the last value
 * seen. Every constructor overload funnels into one that passes AttachToParent to the base
 * constructor together with the content, parent, name and id. Children are linked through AddChild
 * or AttachChild, and DetachChild or RemoveChild unlink them. When this node's
 * UsesDefaultReferenceType returns true, a child with a missing or default reference type gets
 * this node's default instead. InitializeDefaults fills missing identifiers from overridable
 * defaults, and PreserveAndCreate keeps the three identifiers across the base create step.
 */
using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an instance of a UA-defined node type.
    /// </summary>
    public abstract class OpcInstanceNode :
        OpcNode,
        IStateBacked<BaseInstanceState>,
        IOpcContainer<BaseInstanceState>
    {
        /// <summary>
        /// Cached modelling rule. The ModellingRuleId getter replaces it whenever the state's
        /// ModellingRuleId no longer matches the cached content, so changes made directly on the
        /// state are picked up.
        /// </summary>
        private OpcNodeId modellingRuleId;
        private OpcNodeId referenceTypeId;
        private OpcNodeId typeDefinitionId;

        /// <summary>
        /// Takes the name from the content's BrowseName and leaves it null when content is null.
        /// Every overload chains toward the four-argument overload with parent and id.
        /// </summary>
        private protected OpcInstanceNode(BaseInstanceState content)
            : this(
                  content,
                  content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null)
        {
        }

        private protected OpcInstanceNode(BaseInstanceState content, params OpcInstanceNode[] children)
            : this(
                  content,
                  content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null,
                  children)
        {
        }

        /// <summary>
        /// The id defaults to the content's NodeId converted to an OpcNodeId, or null for null
        /// content.
        /// </summary>
        private protected OpcInstanceNode(BaseInstanceState content, OpcName name)
            : this(
                  content,
                  name,
                  content != null ? content.NodeId.ToOpcNodeId() : null)
        {
        }

        private protected OpcInstanceNode(BaseInstanceState content, OpcName name, params OpcInstanceNode[] children)
            : this(
                  content,
                  name,
                  content != null ? content.NodeId.ToOpcNodeId() : null,
                  children)
        {
        }

        /// <summary>
        /// The parent is taken from the content itself through GetParentNode rather than passed in.
        /// </summary>
        private protected OpcInstanceNode(BaseInstanceState content, OpcName name, OpcNodeId id)
            : this(
                  content,
                  content.GetParentNode(),
                  name,
                  id)
        {
        }

        private protected OpcInstanceNode(BaseInstanceState content, OpcName name, OpcNodeId id, params OpcInstanceNode[] children)
            : this(
                  content,
                  content.GetParentNode(),
                  name,
                  id,
                  children)
        {
        }

        private protected OpcInstanceNode(BaseInstanceState content, IOpcNode parent, OpcName name)
            : this(
                  content,
                  parent,
                  name,
                  content != null ? content.NodeId.ToOpcNodeId() : null)
        {
        }

        private protected OpcInstanceNode(BaseInstanceState content, IOpcNode parent, OpcName name, params OpcInstanceNode[] children)
            : this(
                  content,
                  parent,
                  name,
                  content != null ? content.NodeId.ToOpcNodeId() : null,
                  children)
        {
        }

        /// <summary>
        /// Overload reached by every other constructor, directly or through the chain. It hands
        /// AttachToParent to the base constructor as the node's attach callback.
        /// </summary>
        private protected OpcInstanceNode(BaseInstanceState content, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(
                  content,
                  parent,
                  name,
                  id,
                  AttachToParent)
        {
        }

        /// <summary>
        /// Adds the node's state under its parent's state only when three things hold: the state is
        /// not yet Initialized, a parent state exists, and IsChildAttachable returns true.
        /// Subclasses can override IsChildAttachable to keep a node out of its parent's state.
        /// </summary>
        private static void AttachToParent(OpcNode node)
        {
            OpcInstanceNode instanceNode = (OpcInstanceNode)node;

            BaseInstanceState state = instanceNode.NodeContent<BaseInstanceState>();

            NodeState parentState = instanceNode.GetParentState();

            if (state.Initialized == false &&
                parentState != null &&
                instanceNode.IsChildAttachable())
            {
                parentState.AddChild(state);
            }
        }

        /// <summary>
        /// Runs the full constructor chain first. It then attaches each non-null child in array
        /// order and skips null entries.
        /// </summary>
        private protected OpcInstanceNode(BaseInstanceState content, IOpcNode parent, OpcName name, OpcNodeId id, params OpcInstanceNode[] children)
            : this(content, parent, name, id)
        {
            foreach (OpcInstanceNode child in children)
            {
                if (child != null)
                {
                    this.AttachChild(child);
                }
            }
        }

        /// <summary>
        /// Runs the same chain and child attachment as the overload above, attaching each non-null
        /// child through AttachChild.
        /// </summary>
        private protected OpcInstanceNode(BaseInstanceState content, IOpcNode parent, OpcName name, OpcNodeId id, Action<OpcNode> childInit, params OpcInstanceNode[] children)
            : this(content, parent, name, id)
        {
            foreach (OpcInstanceNode child in children)
            {
                if (child != null)
                {
                    this.AttachChild(child);
                }
            }
        }

        /// <summary>
        /// Exposes the backing state through the container interface.
        /// </summary>
        BaseInstanceState IOpcContainer<BaseInstanceState>.Content => this.GetState<BaseInstanceState>();

        /// <summary>
        /// Gets or sets the modelling rule of the UA instance.
        /// </summary>
        public OpcNodeId ModellingRuleId
        {
            // Resyncs the cache from the state when they differ. Example: if the state's
            // ModellingRuleId was changed elsewhere to a new NodeId, the cached field is replaced
            // by that NodeId cast to OpcNodeId before it is returned.
            get
            {
                BaseInstanceState content = this.GetState<BaseInstanceState>();

                if (this.modellingRuleId.ContentOrDefault() != content.ModellingRuleId)
                {
                    this.modellingRuleId = (OpcNodeId)content.ModellingRuleId;
                }

                return this.modellingRuleId;
            }
            // Writes both the cache and the state. A null value leaves the state's ModellingRuleId
            // null because the ?. yields null.
            set
            {
                BaseInstanceState content = this.GetState<BaseInstanceState>();

                this.modellingRuleId = value;
                content.ModellingRuleId = value.To<IOpcContainer<NodeId>>()?.Content;
            }
        }

        /// <summary>
        /// Gets the parent node of the node.
        /// </summary>
        public sealed override IOpcNode Parent
        {
            // Prefers the node wrapping the state's own Parent. It falls back to the base Parent
            // only when that conversion gives null.
            get
            {
                BaseInstanceState content = this.GetState<BaseInstanceState>();

                return content.Parent.ToOpcNode() ?? base.Parent;
            }
        }

        /// <summary>
        /// Gets the reference type of the UA instance.
        /// </summary>
        public OpcReferenceType ReferenceType => OpcReferenceTypes.GetReferenceType(this.ReferenceTypeId).GetValueOrDefault();

        /// <summary>
        /// Gets or sets the reference type identifier of the UA instance.
        /// </summary>
        public OpcNodeId ReferenceTypeId
        {
            // Same cache-and-resync pattern as ModellingRuleId, applied to the reference type.
            get
            {
                BaseInstanceState content = this.GetState<BaseInstanceState>();

                if (this.referenceTypeId.ContentOrDefault() != content.ReferenceTypeId)
                {
                    this.referenceTypeId = (OpcNodeId)content.ReferenceTypeId;
                }

                return this.referenceTypeId;
            }
            set
            {
                BaseInstanceState content = this.GetState<BaseInstanceState>();

                this.referenceTypeId = value;
                content.ReferenceTypeId = value.To<IOpcContainer<NodeId>>()?.Content;
            }
        }

        /// <summary>
        /// Gets or sets the type definition of the UA instance.
        /// </summary>
        public OpcNodeId TypeDefinitionId
        {
            // Same cache-and-resync pattern, applied to the type definition.
            get
            {
                BaseInstanceState content = this.GetState<BaseInstanceState>();

                if (this.typeDefinitionId.ContentOrDefault() != content.TypeDefinitionId)
                {
                    this.typeDefinitionId = (OpcNodeId)content.TypeDefinitionId;
                }

                return this.typeDefinitionId;
            }
            set
            {
                BaseInstanceState content = this.GetState<BaseInstanceState>();

                this.typeDefinitionId = value;
                content.TypeDefinitionId = value.To<IOpcContainer<NodeId>>()?.Content;
            }
        }

        /// <summary>
        /// Consulted by AttachToParent. Returning false stops the state from being added to the
        /// parent state at construction.
        /// </summary>
        internal virtual bool IsChildAttachable() => true;

        /// <summary>
        /// When true, AddChild and AttachChild on this node, and InitializeDefaults on its
        /// children, substitute this node's DefaultReferenceTypeId.
        /// </summary>
        internal virtual bool UsesDefaultReferenceType() => false;

        /// <summary>
        /// Null by default, so no default reference type is applied unless a subclass supplies one.
        /// </summary>
        protected virtual OpcNodeId DefaultReferenceTypeId => null;

        /// <summary>
        /// Used by InitializeDefaults when the state has no TypeDefinitionId.
        /// </summary>
        protected virtual OpcNodeId DefaultTypeDefinitionId => null;

        /// <summary>
        /// Adds the given node to the list of child nodes.
        /// </summary>
        public void AddChild(OpcContext context, OpcInstanceNode node)
        {
            ArgumentValidator.NotNull(context, nameof(context), false);
            ArgumentValidator.NotNull(node, nameof(node), false);

            // An applied node first attaches the new child to the context under this node's
            // namespace. Only then does it link the child's state.
            if (this.IsApplied())
            {
                node.Attach(context, this.Namespace);
            }

            BaseInstanceState newState = node.NodeContent<BaseInstanceState>();
            BaseInstanceState state = this.GetState<BaseInstanceState>();

            // A child whose state is already present is ignored, so adding the same node twice
            // links it once.
            if (state.HasChild(newState) == false)
            {
                if (this.UsesDefaultReferenceType())
                {
                    // The child's reference type is replaced when it is null or still equals the
                    // child's own default. An explicitly chosen non-default reference type is
                    // kept.
                    if (newState.ReferenceTypeId == null ||
                        node.ReferenceTypeId == node.DefaultReferenceTypeId)
                    {
                        newState.ReferenceTypeId = this.DefaultReferenceTypeId.ToNodeId();
                    }
                }

                state.AddChild(newState);
            }
        }

        /// <summary>
        /// After the base removal, an object state whose GetNotifiers reports no remaining
        /// notifiers loses the SubscribeToEvents bit. The other bits are kept. Example:
        /// EventNotifier 0x05 with SubscribeToEvents = 0x01 becomes 0x04. The value is widened to
        /// int for the complement and cast back to byte.
        /// </summary>
        public override void RemoveNotifier(OpcContext context, IOpcNode node)
        {
            base.RemoveNotifier(context, node);

            BaseInstanceState state = this.GetState<BaseInstanceState>();
            if (state is BaseObjectState objectState)
            {
                List<NodeState.Notifier> notifiers = new List<NodeState.Notifier>();
                state.GetNotifiers(context.ContentOrDefault<ISystemContext>(), notifiers);

                if (notifiers.Count == 0)
                {
                    int eventNotifier = objectState.EventNotifier;
                    eventNotifier &= ~EventNotifiers.SubscribeToEvents;
                    objectState.EventNotifier = (byte)eventNotifier;
                }
            }
        }

        /// <summary>
        /// Removes the given node from the list of child nodes.
        /// </summary>
        public void RemoveChild(OpcContext context, OpcInstanceNode node)
        {
            ArgumentValidator.NotNull(context, nameof(context), false);
            ArgumentValidator.NotNull(node, nameof(node), false);

            // Only unlinks the child's state from this node's state. Unlike AddChild, it does
            // nothing with the context.
            BaseInstanceState state = node.NodeContent<BaseInstanceState>();

            this.GetState<BaseInstanceState>().RemoveChild(state);
        }

        /// <summary>
        /// Runs the base defaults first, then fills a missing TypeDefinitionId from
        /// DefaultTypeDefinitionId.
        /// </summary>
        protected override void InitializeDefaults()
        {
            base.InitializeDefaults();

            BaseInstanceState content = this.GetState<BaseInstanceState>();

            if (content.TypeDefinitionId == null)
            {
                content.TypeDefinitionId = this.DefaultTypeDefinitionId.ToNodeId();
            }

            // A node that has not been initialized yet gets the default reference type unless the
            // state already holds one.
            if (content.ReferenceTypeId == null || this.WasInitialized() == false)
            {
                // An existing reference type is kept; only a null one takes this node's default.
                content.ReferenceTypeId = content.ReferenceTypeId ?? this.DefaultReferenceTypeId.ToNodeId();

                // A parent that uses default reference types overrides the child's own default.
                // Example: a child whose reference type equals its DefaultReferenceTypeId ends up
                // with the parent's DefaultReferenceTypeId.
                if (this.Parent is OpcInstanceNode parent && parent.UsesDefaultReferenceType())
                {
                    if (content.ReferenceTypeId == null || this.ReferenceTypeId == this.DefaultReferenceTypeId)
                    {
                        content.ReferenceTypeId = parent.DefaultReferenceTypeId.ToNodeId();
                    }
                }
            }
        }

        /// <summary>
        /// Does the same duplicate check and default-reference-type substitution as AddChild, but
        /// without a context, so nothing is attached to a namespace. The constructors use this
        /// method.
        /// </summary>
        internal void AttachChild(OpcInstanceNode node)
        {
            ArgumentValidator.NotNull(node, nameof(node), false);

            BaseInstanceState newState = node.NodeContent<BaseInstanceState>();
            BaseInstanceState state = this.GetState<BaseInstanceState>();

            if (state.HasChild(newState) == false)
            {
                if (this.UsesDefaultReferenceType())
                {
                    if (newState.ReferenceTypeId == null ||
                        node.ReferenceTypeId == node.DefaultReferenceTypeId)
                    {
                        newState.ReferenceTypeId = this.DefaultReferenceTypeId.ToNodeId();
                    }
                }

                state.AddChild(newState);
            }
        }

        /// <summary>
        /// Context-free counterpart of RemoveChild that unlinks only the child's state.
        /// </summary>
        internal void DetachChild(OpcInstanceNode node)
        {
            ArgumentValidator.NotNull(node, nameof(node), false);

            BaseInstanceState state = node.NodeContent<BaseInstanceState>();

            this.GetState<BaseInstanceState>().RemoveChild(state);
        }

        /// <summary>
        /// Saves the three identifiers before the base create step and writes them back afterward.
        /// Whatever base.PreserveAndCreate does to them, the values held before the call remain in
        /// effect.
        /// </summary>
        private protected override void PreserveAndCreate(OpcContext context)
        {
            BaseInstanceState state = this.GetState<BaseInstanceState>();

            NodeId referenceTypeId = state.ReferenceTypeId;
            NodeId typeDefinitionId = state.TypeDefinitionId;
            NodeId modellingRuleId = state.ModellingRuleId;

            base.PreserveAndCreate(context);

            state.ReferenceTypeId = referenceTypeId;
            state.TypeDefinitionId = typeDefinitionId;
            state.ModellingRuleId = modellingRuleId;
        }
    }
}
