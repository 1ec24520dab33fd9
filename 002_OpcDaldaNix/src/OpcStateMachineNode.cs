using Opc.Ua;

namespace Opc.DaldaNix;

/// <summary>
/// Represents an instance of a state machine.
/// </summary>
public class OpcStateMachineNode : OpcObjectNode, IStateHolder<StateMachineState>, IOpcContainer<StateMachineState>
{
    private OpcText currentState;
    private OpcStateVariableNode currentStateNode;
    private OpcText lastTransition;
    private OpcTransitionVariableNode lastTransitionNode;

    static OpcStateMachineNode()
    {
        RegisterFactory<StateMachineState>(context => new DefaultStateMachineState(null));
        RegisterFactory<DefaultStateMachineState>(context => new DefaultStateMachineState(null));
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcStateMachineNode"/> class.
    /// </summary>
    /// <param name="name">
    /// The qualified name of this node.
    /// </param>
    public OpcStateMachineNode(OpcName name) : this(name, null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcStateMachineNode"/> class.
    /// </summary>
    /// <param name="name">
    /// The qualified name of this node.
    /// </param>
    /// <param name="id">
    /// The qualified node identifier of this node.
    /// </param>
    public OpcStateMachineNode(OpcName name, OpcNodeId id) : this((IOpcNode)null, name, id)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcStateMachineNode"/> class.
    /// </summary>
    /// <param name="parent">
    /// The parent node of this one.
    /// </param>
    /// <param name="name">
    /// The qualified name of this node.
    /// </param>
    public OpcStateMachineNode(IOpcNode parent, OpcName name) : this(parent, name, null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcStateMachineNode"/> class.
    /// </summary>
    /// <param name="parent">
    /// The parent node of this one.
    /// </param>
    /// <param name="name">
    /// The qualified name of this node.
    /// </param>
    /// <param name="id">
    /// The qualified node identifier of this node.
    /// </param>
    public OpcStateMachineNode(IOpcNode parent, OpcName name, OpcNodeId id) :
        this(new DefaultStateMachineState(parent), parent, name, id)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcStateMachineNode"/> class.
    /// </summary>
    internal OpcStateMachineNode() : this(new DefaultStateMachineState(null))
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcStateMachineNode"/> class.
    /// </summary>
    /// <param name="content">
    /// The state machine that provides the content for this node.
    /// </param>
    internal OpcStateMachineNode(StateMachineState content) :
        this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcStateMachineNode"/> class.
    /// </summary>
    /// <param name="content">
    /// The state machine that provides the content for this node.
    /// </param>
    /// <param name="name">
    /// The qualified name of this node.
    /// </param>
    internal OpcStateMachineNode(StateMachineState content, OpcName name) :
        this(content, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcStateMachineNode"/> class.
    /// </summary>
    /// <param name="content">
    /// The state machine that provides the content for this node.
    /// </param>
    /// <param name="name">
    /// The qualified name of this node.
    /// </param>
    /// <param name="id">
    /// The qualified node identifier of this node.
    /// </param>
    internal OpcStateMachineNode(StateMachineState content, OpcName name, OpcNodeId id) :
        this(content, NodeStateExtensions.GetParentNode(content), name, id)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcStateMachineNode"/> class.
    /// </summary>
    /// <param name="content">
    /// The state machine that provides the content for this node.
    /// </param>
    /// <param name="parent">
    /// The parent node of this one.
    /// </param>
    /// <param name="name">
    /// The qualified name of this node.
    /// </param>
    internal OpcStateMachineNode(StateMachineState content, IOpcNode parent, OpcName name) :
        this(content, parent, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcStateMachineNode"/> class.
    /// </summary>
    /// <param name="content">
    /// The state machine that provides the content for this node.
    /// </param>
    /// <param name="parent">
    /// The parent node of this one.
    /// </param>
    /// <param name="name">
    /// The qualified name of this node.
    /// </param>
    /// <param name="id">
    /// The qualified node identifier of this node.
    /// </param>
    internal OpcStateMachineNode(StateMachineState content, IOpcNode parent,
        OpcName name, OpcNodeId id) : base(content, parent, name, id)
    {
    }

    StateMachineState IOpcContainer<StateMachineState>.Content => GetState<StateMachineState>();

    /// <summary>
    /// Gets or sets the current state.
    /// </summary>
    public virtual OpcText CurrentState
    {
        get
        {
            // Only an applied node reads the live variable; otherwise the cached text is both the
            // source and the result.
            if (IsApplied())
            {
                var value = GetState<StateMachineState>()?.CurrentState?.Value;
                // The cached value is refreshed only when it differs from the live value, so an
                // unchanged read keeps the same instance.
                if (OpcContainerExtensions.ContentOrDefault<LocalizedText>(currentState) != value)
                {
                    currentState = (OpcText)value;
                }
            }
            return currentState;
        }
        set
        {
            // Before the node is applied, the value is kept only in the field; PreserveAndCreate
            // later copies it into the variable node.
            if (IsApplied())
            {
                var variable = GetState<StateMachineState>()?.CurrentState;
                if (variable != null)
                {
                    variable.Value = (LocalizedText)value;
                }
            }
            currentState = value;
        }
    }

    /// <inheritdoc cref="StateMachineState.CurrentState"/>
    public OpcStateVariableNode CurrentStateNode
    {
        get
        {
            // Cached and rebuilt only when the variable state instance changes; null when the
            // state has no CurrentState.
            var content = GetState<StateMachineState>()?.CurrentState;
            if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(currentStateNode), content))
            {
                currentStateNode = content != null
                    ? new OpcStateVariableNode(content)
                    : null;
            }
            return currentStateNode;
        }
        private protected set => currentStateNode = value;
    }

    /// <summary>
    /// Gets or sets the last transition.
    /// </summary>
    public virtual OpcText LastTransition
    {
        get
        {
            if (IsApplied())
            {
                // Same live-read rule as CurrentState.
                var value = GetState<StateMachineState>()?.LastTransition?.Value;
                if (OpcContainerExtensions.ContentOrDefault<LocalizedText>(lastTransition) != value)
                {
                    lastTransition = (OpcText)value;
                }
            }
            return lastTransition;
        }
        set
        {
            // Same deferred-write rule as CurrentState.
            if (IsApplied())
            {
                var variable = GetState<StateMachineState>()?.LastTransition;
                if (variable != null)
                {
                    variable.Value = (LocalizedText)value;
                }
            }
            lastTransition = value;
        }
    }

    /// <inheritdoc cref="StateMachineState.LastTransition"/>
    public OpcTransitionVariableNode LastTransitionNode
    {
        get
        {
            // Cached and rebuilt only when the variable state instance changes; null when the
            // state has no LastTransition.
            var content = GetState<StateMachineState>()?.LastTransition;
            if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(lastTransitionNode), content))
            {
                lastTransitionNode = content != null
                    ? new OpcTransitionVariableNode(content)
                    : null;
            }
            return lastTransitionNode;
        }
        private protected set => lastTransitionNode = value;
    }

    /// <inheritdoc/>
    protected override OpcNodeId DefaultTypeDefinitionId => (OpcNodeId)ObjectTypeIds.StateMachineType;

    /// <inheritdoc/>
    private protected override IOpcNode FindChildNode(OpcContext context, OpcName browsePathName)
    {
        if (browsePathName == "CurrentState")
        {
            return CurrentStateNode;
        }

        if (browsePathName == "LastTransition")
        {
            return LastTransitionNode;
        }

        return base.FindChildNode(context, browsePathName);
    }

    /// <inheritdoc/>
    private protected override void PreserveAndCreate(OpcContext context)
    {
        // The base must run first so that GetState below returns the created content.
        base.PreserveAndCreate(context);

        var content = GetState<StateMachineState>();

        // Variable: CurrentState
        var currentState = content.CurrentState;
        if (currentState != null)
        {
            currentStateNode = new OpcStateVariableNode(currentState,
                (OpcName)currentState.BrowseName, OpcNodeId.Null);
            // Copies the value that was set before creation into the new variable.
            currentStateNode.Value = this.currentState;
        }

        // Variable: LastTransition
        var lastTransition = content.LastTransition;
        if (lastTransition != null)
        {
            lastTransitionNode = new OpcTransitionVariableNode(lastTransition,
                (OpcName)lastTransition.BrowseName, OpcNodeId.Null);
            // Copies the transition that was set before creation into the new variable.
            lastTransitionNode.Value = this.lastTransition;
        }
    }

    /// <summary>
    /// Provides an OPC UA node manager specific version of a <see cref="StateMachineState"/>.
    /// </summary>
    internal sealed class DefaultStateMachineState : StateMachineState
    {
        public DefaultStateMachineState(IOpcNode parent) : base(NodeStateExtensions.ToNodeState(parent))
        {
        }
    }
}
