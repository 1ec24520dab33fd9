/*
 * Wraps an OPC UA FiniteStateMachineState in a node object and keeps cached OpcText values and
 * wrapper nodes for the current state and the last transition. Constructors either create a
 * StateMachineStateAdapter from a parent or take an existing stack state, reading its browse name
 * and node id. Getters reread the stack variables and replace the cache when it differs. When the
 * node is applied, setters write through to the stack variable before updating the cache and the
 * base class. PreserveAndCreate runs after the base step and builds wrappers for the child
 * variables, which FindChildNode returns for two names.
 */
using System.Diagnostics.CodeAnalysis;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC UA finite-state machine node.
    /// </summary>
    /// <remarks>
    /// A finite state machine is a restricted form of a state machine.
    /// </remarks>
    /// <seealso cref="OpcFiniteStateVariableNode"/>
    public partial class OpcFiniteStateMachineNode : OpcStateMachineNode, IStateBacked<Opc.Ua.FiniteStateMachineState>, IOpcContainer<Opc.Ua.FiniteStateMachineState>, IOpcContainer
    {
        /// <summary>
        /// Cached current-state text. While the node is not applied, this is the only place the
        /// value lives; once applied, reads refresh it from the stack.
        /// </summary>
        private OpcText currentState;

        /// <summary>
        /// Wrapper around the stack's CurrentState variable. It is replaced whenever that variable
        /// object changes.
        /// </summary>
        private OpcFiniteStateVariableNode currentStateNode;

        /// <summary>
        /// Cached last-transition text, refreshed from the stack in the same way as currentState.
        /// </summary>
        private OpcText lastTransition;

        /// <summary>
        /// Wrapper around the stack's LastTransition variable. It is rebuilt when that variable
        /// object changes.
        /// </summary>
        private OpcFiniteTransitionVariableNode lastTransisionNode;

        /// <summary>
        /// Registers factories for the stack type and for the adapter type. Both ignore the context
        /// and build an adapter with no parent.
        /// </summary>
        static OpcFiniteStateMachineNode()
        {
            ///<summary>
            /// Initializes the <see cref="OpcFiniteStateMachineNode"/> class.
            /// </summary>
            OpcNode.RegisterFactory<Opc.Ua.FiniteStateMachineState>(context => new OpcFiniteStateMachineNode.StateMachineStateAdapter(null));
            OpcNode.RegisterFactory<StateMachineStateAdapter>(context => new OpcFiniteStateMachineNode.StateMachineStateAdapter(null));
        }

        public OpcFiniteStateMachineNode(OpcName name)
            : this(name, null)
        {
        }

        public OpcFiniteStateMachineNode(OpcName name, OpcNodeId id)
            : this((IOpcNode) null, name, id)
        {
        }

        public OpcFiniteStateMachineNode(IOpcNode parent, OpcName name)
            : this(parent, name, null)
        {
        }

        /// <summary>
        /// Every public constructor ends here and creates a fresh adapter from the parent to serve
        /// as the backing state.
        /// </summary>
        public OpcFiniteStateMachineNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(
                new OpcFiniteStateMachineNode.StateMachineStateAdapter(parent), parent, name, id)
        {
        }

        /// <summary>
        /// Builds on an adapter with no parent and passes no name or id.
        /// </summary>
        internal OpcFiniteStateMachineNode()
            : this(new OpcFiniteStateMachineNode.StateMachineStateAdapter(null))
        {
        }

        /// <summary>
        /// When content is null, the name (and, further down the chain, the id) become null instead
        /// of being read from the state.
        /// </summary>
        internal OpcFiniteStateMachineNode(Opc.Ua.FiniteStateMachineState content)
            : this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null)
        {
        }

        internal OpcFiniteStateMachineNode(Opc.Ua.FiniteStateMachineState content, OpcName name)
            : this(content, name, content != null ? NodeIdConverter.ToOpcNodeId(content.NodeId) : null)
        {
        }

        /// <summary>
        /// The parent node is recovered from the stack state by NodeStateBinder.
        /// </summary>
        internal OpcFiniteStateMachineNode(Opc.Ua.FiniteStateMachineState content, OpcName name, OpcNodeId id)
            : this(content, NodeStateBinder.GetParentNode(content), name, id)
        {
        }

        internal OpcFiniteStateMachineNode(Opc.Ua.FiniteStateMachineState content, IOpcNode parent, OpcName name)
            : this(content, parent, name, content != null ? NodeIdConverter.ToOpcNodeId(content.NodeId) : null)
        {
        }

        [SuppressMessage("Critical Code Smell", "S3776:Cognitive Complexity of methods should not be too high", Justification = "Needed for initialization")]
        internal OpcFiniteStateMachineNode(Opc.Ua.FiniteStateMachineState content, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, parent, name, id)
        {
        }

        Opc.Ua.FiniteStateMachineState IOpcContainer<Opc.Ua.FiniteStateMachineState>.Content
        {
            get { return this.GetState<Opc.Ua.FiniteStateMachineState>(); }
        }

        public override OpcText CurrentState
        {
            get
            {
                // Outside the applied state, the stack is not consulted, and the cached text is
                // returned as-is.
                if (this.IsApplied())
                {
                    var value = this.GetState<Opc.Ua.FiniteStateMachineState>()?.CurrentState?.Value;
                    // Replaces the cache only when the stack's LocalizedText differs from the one
                    // the cache wraps. A missing state or variable yields null, which clears the
                    // cache.
                    if (ContainerUnwrapper.ContentOrDefault<LocalizedText>(this.currentState) != value)
                    {
                        this.currentState = (OpcText) value; 
                    }
                }

                return this.currentState;
            }
            set
            {
                // Writes through only when applied and the CurrentState variable exists. In every
                // case the cache is updated, so text set before creation survives for
                // PreserveAndCreate.
                if (this.IsApplied())
                {
                    var currentStateVariable = this.GetState<Opc.Ua.FiniteStateMachineState>()?.CurrentState;
                    if (currentStateVariable != null)
                    {
                        currentStateVariable.Value = (LocalizedText) value;
                    }
                }

                this.currentState = value;
                // Keeps the base class's copy in step with this override.
                base.CurrentState = value;
            }
        }

        /// <summary>
        /// Gets the node that presents the finite-state machine's current state.
        /// </summary>
        /// <value>
        /// An object that is associated with the current state of the finite-state machine instance.
        /// </value>
        public OpcFiniteStateVariableNode CurrentStateNode
        {
            get
            {
                var value = this.GetState<Opc.Ua.FiniteStateMachineState>()?.CurrentState;
                // Compares variable objects rather than values, and runs whether or not the node
                // is applied. A null variable clears the wrapper; a different one gets a new
                // wrapper.
                if (ContainerUnwrapper.ContentOrDefault(this.currentStateNode) != value)
                {
                    if (value == null)
                    {
                        this.currentStateNode = null;
                    }
                    else
                    {
                        this.currentStateNode = new OpcFiniteStateVariableNode(value);
                    }
                }

                // Each read pushes the current wrapper to the base, so both views refer to the
                // same node.
                base.CurrentStateNode = this.currentStateNode;
                return this.currentStateNode;
            }
        }

        public override OpcText LastTransition
        {
            get
            {
                if (this.IsApplied())
                {
                    var value = this.GetState<Opc.Ua.FiniteStateMachineState>()?.LastTransition?.Value;
                    // Mirrors CurrentState: the cache is replaced only when the stack text
                    // differs, and a missing variable sets it to null.
                    if (ContainerUnwrapper.ContentOrDefault<LocalizedText>(this.lastTransition) != value)
                    {
                        this.lastTransition = (OpcText) value;
                    }
                }

                return this.lastTransition;
            }
            set
            {
                if (this.IsApplied())
                {
                    // Writes through only when applied and the variable exists; the cache and the
                    // base are always updated.
                    var lastTransitionVariable = this.GetState<Opc.Ua.FiniteStateMachineState>()?.LastTransition;
                    if (lastTransitionVariable != null)
                    {
                        lastTransitionVariable.Value = (LocalizedText) value;
                    }
                }

                this.lastTransition = value;
                base.LastTransition = value;
            }
        }

        /// <summary>
        /// Gets the node that presents the finite-state machine's last triggered transition.
        /// </summary>
        /// <value>
        /// The node that contains information about the last state transition of the finite-state machine instance.
        /// </value>
        public OpcFiniteTransitionVariableNode LastTransitionNode
        {
            get
            {
                var lastTransitionVariable = this.GetState<Opc.Ua.FiniteStateMachineState>()?.LastTransition;

                // Same rule as CurrentStateNode: the wrapper is rebuilt only when the
                // LastTransition variable object has changed.
                if (ContainerUnwrapper.ContentOrDefault(this.lastTransisionNode) != lastTransitionVariable)
                {
                    if (lastTransitionVariable == null)
                    {
                        this.lastTransisionNode = null;
                    }
                    else
                    {
                        this.lastTransisionNode = new OpcFiniteTransitionVariableNode(lastTransitionVariable);
                    }
                }

                // Shares the current wrapper with the base on every read.
                base.LastTransitionNode = this.lastTransisionNode;
                return this.lastTransisionNode;
            }
        }

        /// <inheritdoc/>
        protected override OpcNodeId DefaultTypeDefinitionId => (OpcNodeId) Opc.Ua.ObjectTypeIds.FiniteStateMachineType;

        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            // Names equal to these two string-table entries resolve through the node getters, so
            // lookups return wrappers kept in step with the stack. All other names go to the base
            // lookup.
            if (name == (OpcName) StringTable.Lookup(415048223))
            {
                return this.CurrentStateNode;
            }
            else
            {
                if (name == (OpcName) StringTable.Lookup(415123919))
                {
                    return this.LastTransitionNode;
                }

                return base.FindChildNode(context, name);
            }
        }

        private protected override void PreserveAndCreate(OpcContext context)
        {
            // The base step runs first; only after it are the child variables read from the state.
            base.PreserveAndCreate(context);
            var machineState = this.GetState<Opc.Ua.FiniteStateMachineState>();
            var currentStateVariable = machineState.CurrentState;
            if (currentStateVariable != null)
            {
                // The wrapper takes the variable's browse name and OpcNodeId.Null. The cached text
                // is then handed to its Value, so text set before creation carries over.
                this.currentStateNode = new OpcFiniteStateVariableNode(currentStateVariable, (OpcName) currentStateVariable.BrowseName, OpcNodeId.Null);
                this.currentStateNode.Value = this.currentState;
            }

            var lastTransitionVariable = machineState.LastTransition;
            if (lastTransitionVariable != null)
            {
                // Same as for the current state: the last-transition wrapper gets the browse name,
                // a null id and the cached text.
                this.lastTransisionNode = new OpcFiniteTransitionVariableNode(lastTransitionVariable, (OpcName) lastTransitionVariable.BrowseName, OpcNodeId.Null);
                this.lastTransisionNode.Value = this.lastTransition;
            }
        }

        /// <summary>
        /// Stack state subclass used for new nodes and by the registered factories. It receives the
        /// parent converted by NodeStateBinder.ToNodeState.
        /// </summary>
        internal sealed class StateMachineStateAdapter : FiniteStateMachineState
        {
            public StateMachineStateAdapter(IOpcNode node)
                : base(NodeStateBinder.ToNodeState(node))
            {
            }
        }
    }
}
