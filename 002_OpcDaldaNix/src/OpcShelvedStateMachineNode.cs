using System;
using Opc.Ua;
using Opc.DaldaNix.Client;

namespace Opc.DaldaNix;

/// <summary>
/// Represents an alarm node that conveys information about a currently shelved alarm.
/// </summary>
public class OpcShelvedStateMachineNode : OpcFiniteStateMachineNode, IStateHolder<ShelvedStateMachineState>, IOpcContainer<ShelvedStateMachineState>
{
    /// <summary>
    /// The callback fields are read by the Core methods on every call, so a callback set after a
    /// method node was created still takes effect.
    /// </summary>
    private OpcNodeFunc<OpcShelvedStateMachineNode> oneShotShelveCallback;
    private OpcActionMethodNode oneShotShelveNode;
    private OpcNodeFunc<OpcShelvedStateMachineNode, TimeSpan> timedShelveCallback;
    private OpcTimedShelveMethodNode timedShelveNode;
    private OpcNodeFunc<OpcShelvedStateMachineNode> unshelveCallback;
    private OpcActionMethodNode unshelveNode;
    private OpcPropertyNode<double> unshelveTimeNode;

    /// <summary>
    /// Registers the factories that supply default content when a node of this type is built from a
    /// state type, so both the base state type and the nested default type map to this node's
    /// content.
    /// </summary>
    static OpcShelvedStateMachineNode()
    {
        RegisterFactory<ShelvedStateMachineState>(context => new DefaultShelvedState(null));
        RegisterFactory<DefaultShelvedState>(context => new DefaultShelvedState(null));
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcShelvedStateMachineNode"/> class.
    /// </summary>
    /// <param name="name">
    /// The qualified name of this node.
    /// </param>
    public OpcShelvedStateMachineNode(OpcName name) : this(name, null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcShelvedStateMachineNode"/> class.
    /// </summary>
    /// <param name="name">
    /// The qualified name of this node.
    /// </param>
    /// <param name="id">
    /// The qualified node identifier of this node.
    /// </param>
    public OpcShelvedStateMachineNode(OpcName name, OpcNodeId id) : this((IOpcNode)null, name, id)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcShelvedStateMachineNode"/> class.
    /// </summary>
    /// <param name="parent">
    /// The parent node of this one.
    /// </param>
    /// <param name="name">
    /// The qualified name of this node.
    /// </param>
    public OpcShelvedStateMachineNode(IOpcNode parent, OpcName name) : this(parent, name, null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcShelvedStateMachineNode"/> class.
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
    public OpcShelvedStateMachineNode(IOpcNode parent, OpcName name, OpcNodeId id) :
        this(new DefaultShelvedState(parent), parent, name, id)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcShelvedStateMachineNode"/> class.
    /// </summary>
    internal OpcShelvedStateMachineNode() : this(new DefaultShelvedState(null))
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcShelvedStateMachineNode"/> class.
    /// </summary>
    /// <param name="content">
    /// The state machine that provides the content for this node.
    /// </param>
    internal OpcShelvedStateMachineNode(ShelvedStateMachineState content) :
        this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcShelvedStateMachineNode"/> class.
    /// </summary>
    /// <param name="content">
    /// The state machine that provides the content for this node.
    /// </param>
    /// <param name="name">
    /// The qualified name of this node.
    /// </param>
    internal OpcShelvedStateMachineNode(ShelvedStateMachineState content, OpcName name) :
        this(content, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcShelvedStateMachineNode"/> class.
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
    internal OpcShelvedStateMachineNode(ShelvedStateMachineState content, OpcName name, OpcNodeId id) :
        this(content, NodeStateExtensions.GetParentNode(content), name, id)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcShelvedStateMachineNode"/> class.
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
    internal OpcShelvedStateMachineNode(ShelvedStateMachineState content, IOpcNode parent, OpcName name) :
        this(content, parent, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcShelvedStateMachineNode"/> class.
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
    internal OpcShelvedStateMachineNode(ShelvedStateMachineState content, IOpcNode parent,
        OpcName name, OpcNodeId id) : base(content, parent, name, id)
    {
    }

    /// <summary>
    /// Always reads the live state, so the content reflects a state that was replaced after
    /// construction.
    /// </summary>
    ShelvedStateMachineState IOpcContainer<ShelvedStateMachineState>.Content => GetState<ShelvedStateMachineState>();

    /// <summary>
    /// Gets or sets the callback invoked to shelve the alarm once.
    /// </summary>
    public OpcNodeFunc<OpcShelvedStateMachineNode> OneShotShelveCallback
    {
        get => oneShotShelveCallback;
        set => oneShotShelveCallback = value;
    }

    /// <inheritdoc cref="ShelvedStateMachineState.OneShotShelve"/>
    public OpcActionMethodNode OneShotShelveNode
    {
        get
        {
            // The wrapper node is cached and rebuilt only when the underlying method state changes
            // identity; if the state has no such child the property returns null.
            var content = GetState<ShelvedStateMachineState>()?.OneShotShelve;
            // A reference comparison is used so that two equal but distinct states still cause a
            // rebuild.
            if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(oneShotShelveNode), content))
            {
                oneShotShelveNode = content != null
                    ? new OpcActionMethodNode(content, OneShotShelveCore)
                    : null;
            }

            return oneShotShelveNode;
        }
    }

    /// <summary>
    /// Gets or sets the callback invoked to shelve the alarm for a given duration.
    /// </summary>
    public OpcNodeFunc<OpcShelvedStateMachineNode, TimeSpan> TimedShelveCallback
    {
        get => timedShelveCallback;
        set => timedShelveCallback = value;
    }

    /// <inheritdoc cref="ShelvedStateMachineState.TimedShelve"/>
    public OpcTimedShelveMethodNode TimedShelveNode
    {
        get
        {
            // Cached the same way as the one-shot shelve node: rebuilt only when the method state
            // instance changes, null when absent.
            var content = GetState<ShelvedStateMachineState>()?.TimedShelve;
            if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(timedShelveNode), content))
            {
                timedShelveNode = content != null
                    ? new OpcTimedShelveMethodNode(content, TimedShelveCore)
                    : null;
            }

            return timedShelveNode;
        }
    }

    /// <summary>
    /// Gets or sets the callback invoked to unshelve the alarm.
    /// </summary>
    public OpcNodeFunc<OpcShelvedStateMachineNode> UnshelveCallback
    {
        get => unshelveCallback;
        set => unshelveCallback = value;
    }

    /// <inheritdoc cref="ShelvedStateMachineState.Unshelve"/>
    public OpcActionMethodNode UnshelveNode
    {
        get
        {
            // Cached the same way as the one-shot shelve node: rebuilt only when the method state
            // instance changes, null when absent.
            var content = GetState<ShelvedStateMachineState>()?.Unshelve;
            if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(unshelveNode), content))
            {
                unshelveNode = content != null
                    ? new OpcActionMethodNode(content, UnshelveCore)
                    : null;
            }

            return unshelveNode;
        }
    }

    /// <summary>
    /// Gets the value of the <see cref="UnshelveTimeNode"/> or zero if there is none.
    /// </summary>
    public double UnshelveTime => UnshelveTimeNode?.Value ?? default;

    /// <inheritdoc cref="ShelvedStateMachineState.UnshelveTime"/>
    public OpcPropertyNode<double> UnshelveTimeNode
    {
        get
        {
            // Cached the same way as the method nodes: rebuilt only when the variable state
            // instance changes, null when absent.
            var content = GetState<ShelvedStateMachineState>()?.UnshelveTime;
            if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(unshelveTimeNode), content))
            {
                unshelveTimeNode = content != null
                    ? new OpcPropertyNode<double>(content)
                    : null;
            }

            return unshelveTimeNode;
        }
    }

    /// <inheritdoc/>
    protected override OpcNodeId DefaultTypeDefinitionId => (OpcNodeId)ObjectTypeIds.ShelvedStateMachineType;

    /// <summary>
    /// Shelves the alarm once.
    /// </summary>
    /// <param name="context">
    /// The context in which the operation is performed.
    /// </param>
    /// <exception cref="OpcException"/>
    public void OneShotShelve(OpcContext context)
    {
        // The check must come first because the owner of the context decides whether the call runs
        // locally or goes to the server.
        ArgumentGuard.AssertNotNull(context, nameof(context), false);

        // Any owner that is not a client runs the local callback; a client sends the standard
        // shelving method call to the server instead.
        if (context.Owner is not OpcClient client)
        {
            var strongContext = new OpcNodeContext<OpcShelvedStateMachineNode>(context.Owner, OpcContainerExtensions.ContentOrDefault<ISystemContext>(context), this);
            try
            {
                var result = OneShotShelveCore(strongContext);
                // A non-good status from the callback is turned into an exception, so this method
                // either succeeds or throws.
                if (result.IsNotGood())
                {
                    throw new OpcException(context, result);
                }
            }
            catch (ServiceResultException e)
            {
                throw new OpcException(context, e);
            }
            catch (OpcException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new OpcException(context, OpcStatusCode.Bad, e);
            }
        }
        else
        {
            client.CallMethod(Id, (OpcNodeId)MethodIds.AlarmConditionType_ShelvingState_OneShotShelve);
        }
    }

    /// <summary>
    /// Shelves the alarm for the given duration.
    /// </summary>
    /// <param name="context">
    /// The context in which the operation is performed.
    /// </param>
    /// <param name="duration">
    /// The duration for which the alarm is shelved.
    /// </param>
    /// <exception cref="OpcException"/>
    public void TimedShelve(OpcContext context, TimeSpan duration)
    {
        // Takes the same local-or-remote path as OneShotShelve; the duration is used on both
        // paths.
        ArgumentGuard.AssertNotNull(context, nameof(context), false);

        if (context.Owner is not OpcClient client)
        {
            var strongContext = new OpcNodeContext<OpcShelvedStateMachineNode>(context.Owner, OpcContainerExtensions.ContentOrDefault<ISystemContext>(context), this);
            try
            {
                var result = TimedShelveCore(strongContext, duration);
                if (result.IsNotGood())
                {
                    throw new OpcException(context, result);
                }
            }
            catch (ServiceResultException e)
            {
                throw new OpcException(context, e);
            }
            catch (OpcException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new OpcException(context, OpcStatusCode.Bad, e);
            }
        }
        else
        {
            // The duration is sent as the shelving time argument, in milliseconds.
            client.CallMethod(Id, (OpcNodeId)MethodIds.AlarmConditionType_ShelvingState_TimedShelve, duration.TotalMilliseconds);
        }
    }

    /// <summary>
    /// Unshelves the alarm.
    /// </summary>
    /// <param name="context">
    /// The context in which the operation is performed.
    /// </param>
    /// <exception cref="OpcException"/>
    public void Unshelve(OpcContext context)
    {
        // Takes the same local-or-remote path and the same exception mapping as OneShotShelve.
        ArgumentGuard.AssertNotNull(context, nameof(context), false);

        if (context.Owner is not OpcClient client)
        {
            var strongContext = new OpcNodeContext<OpcShelvedStateMachineNode>(context.Owner, OpcContainerExtensions.ContentOrDefault<ISystemContext>(context), this);
            try
            {
                var result = UnshelveCore(strongContext);
                if (result.IsNotGood())
                {
                    throw new OpcException(context, result);
                }
            }
            catch (ServiceResultException e)
            {
                throw new OpcException(context, e);
            }
            catch (OpcException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new OpcException(context, OpcStatusCode.Bad, e);
            }
        }
        else
        {
            client.CallMethod(Id, (OpcNodeId)MethodIds.AlarmConditionType_ShelvingState_Unshelve);
        }
    }

    /// <inheritdoc cref="OneShotShelveCallback"/>
    protected virtual OpcStatusCode OneShotShelveCore(OpcNodeContext<OpcShelvedStateMachineNode> context)
    {
        // Copies the field to a local first so that a callback cleared between the null check and
        // the call cannot cause a null invocation. If no callback is set, the result is
        // BadNotSupported rather than success.
        var func = oneShotShelveCallback;
        return func == null ? OpcStatusCode.BadNotSupported : func(context);
    }

    /// <inheritdoc cref="TimedShelveCallback"/>
    protected virtual OpcStatusCode TimedShelveCore(OpcNodeContext<OpcShelvedStateMachineNode> context, TimeSpan duration)
    {
        var func = timedShelveCallback;
        return func == null ? OpcStatusCode.BadNotSupported : func(context, duration);
    }

    /// <inheritdoc cref="UnshelveCallback"/>
    protected virtual OpcStatusCode UnshelveCore(OpcNodeContext<OpcShelvedStateMachineNode> context)
    {
        var func = unshelveCallback;
        return func == null ? OpcStatusCode.BadNotSupported : func(context);
    }

    /// <inheritdoc/>
    private protected override IOpcNode FindChildNode(OpcContext context, OpcName browsePathName)
    {
        // Resolves the well-known child names to the cached wrapper nodes. Any other name falls
        // through to the base lookup.
        if (browsePathName == "OneShotShelve")
        {
            return OneShotShelveNode;
        }

        if (browsePathName == "TimedShelve")
        {
            return TimedShelveNode;
        }

        if (browsePathName == "Unshelve")
        {
            return UnshelveNode;
        }

        if (browsePathName == "UnshelveTime")
        {
            return UnshelveTimeNode;
        }

        return base.FindChildNode(context, browsePathName);
    }

    /// <inheritdoc/>
    private protected override void PreserveAndCreate(OpcContext context)
    {
        // The base must run first because it sets up the state that GetState reads below.
        base.PreserveAndCreate(context);

        var content = GetState<ShelvedStateMachineState>();

        // Method: OneShotShelve
        var oneShotShelve = content.OneShotShelve;
        if (oneShotShelve != null)
        {
            // Each child that exists gets a wrapper with a null id. A missing child leaves its
            // field unchanged, and the property getters rebuild it on demand.
            oneShotShelveNode = new OpcActionMethodNode(oneShotShelve, (OpcName)oneShotShelve.BrowseName,
                OpcNodeId.Null, OneShotShelveCore);
        }

        // Method: TimedShelve
        var timedShelve = content.TimedShelve;
        if (timedShelve != null)
        {
            timedShelveNode = new OpcTimedShelveMethodNode(timedShelve, (OpcName)timedShelve.BrowseName,
                OpcNodeId.Null, TimedShelveCore);
        }

        // Method: Unshelve
        if (content.Unshelve is { } unshelve)
        {
            unshelveNode = new OpcActionMethodNode(unshelve, (OpcName)unshelve.BrowseName, OpcNodeId.Null, UnshelveCore);
        }

        // Variable: UnshelveTime
        if (content.UnshelveTime != null)
        {
            unshelveTimeNode = new OpcPropertyNode<double>(content.UnshelveTime,
                (OpcName)content.UnshelveTime.BrowseName, OpcNodeId.Null);
        }
    }

    /// <summary>
    /// Invokes the <see cref="OneShotShelveCallback"/> callback.
    /// </summary>
    /// <param name="context">
    /// The context of the method request.
    /// </param>
    private void OneShotShelveCore(OpcMethodContext context)
    {
        var strongContext = new OpcNodeContext<OpcShelvedStateMachineNode>(
            context.Owner, OpcContainerExtensions.ContentOrDefault<ISystemContext>(context), this);
        // Writes the status into the method context instead of throwing, because the server
        // reports it as the method call result.
        context.Result = (OpcResult)OneShotShelveCore(strongContext);
    }

    /// <summary>
    /// Invokes the <see cref="TimedShelveCallback"/> callback.
    /// </summary>
    /// <param name="context">
    /// The context of the method request.
    /// </param>
    /// <param name="shelvingTime">
    /// The input argument, in milliseconds.
    /// </param>
    private void TimedShelveCore(OpcMethodContext context, double shelvingTime)
    {
        // The incoming argument is in milliseconds; for example, 1500 becomes a TimeSpan of 1.5
        // seconds.
        var strongContext = new OpcNodeContext<OpcShelvedStateMachineNode>(
            context.Owner, OpcContainerExtensions.ContentOrDefault<ISystemContext>(context), this);
        context.Result = (OpcResult)TimedShelveCore(strongContext, TimeSpan.FromMilliseconds(shelvingTime));
    }

    /// <summary>
    /// Invokes the <see cref="UnshelveCallback"/> callback.
    /// </summary>
    /// <param name="context">
    /// The context of the method request.
    /// </param>
    private void UnshelveCore(OpcMethodContext context)
    {
        var strongContext = new OpcNodeContext<OpcShelvedStateMachineNode>(
            context.Owner, OpcContainerExtensions.ContentOrDefault<ISystemContext>(context), this);
        context.Result = (OpcResult)UnshelveCore(strongContext);
    }

    /// <summary>
    /// Provides an OPC UA node manager specific version of a <see cref="ShelvedStateMachineState"/>.
    /// </summary>
    internal sealed class DefaultShelvedState : ShelvedStateMachineState
    {
        /// <summary>
        /// A null parent gives a state with no parent node, which the static factories rely on.
        /// </summary>
        public DefaultShelvedState(IOpcNode parent) : base(NodeStateExtensions.ToNodeState(parent))
        {
        }
    }
}
