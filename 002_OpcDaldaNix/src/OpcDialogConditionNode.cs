using System;
using Opc.Ua;
using Opc.DaldaNix.Client;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC dialog condition node that can be referenced through the OPC system
    /// context or accessed and managed at design-time.
    /// </summary>
    [OpcEventType(typeof(OpcDialogCondition))]
    public class OpcDialogConditionNode : OpcConditionNode, IStateHolder<DialogConditionState>, IOpcContainer<DialogConditionState>, IOpcContainer
    {
        /// <summary>
        /// Each backing field holds the last known value so the getters work before the node is
        /// applied and keep returning it when the state has no such child.
        /// </summary>
        private int cancelResponse;
        private OpcPropertyNode<int> CancelResponseState;
        private int defaultResponse;
        private OpcPropertyNode<int> DefaultResponseState;
        private bool isActive;
        private OpcTwoStateVariableNode IsActiveVariable;
        private int lastResponse;
        private OpcPropertyNode<int> LastResponseState;
        private int okResponse;
        private OpcPropertyNode<int> OkResponseState;
        private OpcText prompt;
        private OpcTextPropertyNode TextState;
        private OpcDialogRespondCallback respondCallback;
        private OpcDialogResponseMethodNode IsRespondMethod;
        private OpcText[] respondOptions;
        private OpcTextArrayPropertyNode TextArrayState;

        static OpcDialogConditionNode()
        {
            // The factory builds a parentless state; the node wrapping it supplies parent, name
            // and id afterwards.
            RegisterFactory<DialogConditionState>(_ => new DialogConditionState(null));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDialogConditionNode"/> class with the specified
        /// name of the node.
        /// </summary>
        /// <param name="name">
        ///   The node name qualified by the namespace from the OPC system context.
        /// </param>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name"/> is <see langword="null"/>, empty or contains invalid OPC characters.
        /// </exception>
        public OpcDialogConditionNode(OpcName name)
            : this(name, null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDialogConditionNode"/> class with the specified
        /// name of the node.
        /// </summary>
        /// <param name="name">
        ///   The node name qualified by the namespace from the OPC system context.
        /// </param>
        /// <param name="id">
        ///   The unique identifier for the node; pass <see langword="null"/> to use an automatically generated
        ///   identifier that is unique for the fully qualified node name.
        /// </param>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name"/> is <see langword="null"/>, empty or contains invalid OPC characters.
        /// </exception>
        public OpcDialogConditionNode(OpcName name, OpcNodeId id)
            : this((IOpcNode)null, name, id) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDialogConditionNode"/> class with the specified
        /// parent and name of the node.
        /// </summary>
        /// <param name="parent">
        ///   The parent node or <see langword="null"/> to use a standalone node that is initially not
        ///   referenced by the system context when added.
        /// </param>
        /// <param name="name">
        ///   The node name qualified by the namespace from the OPC system context.
        /// </param>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name"/> is <see langword="null"/>, empty or contains invalid OPC characters.
        /// </exception>
        public OpcDialogConditionNode(IOpcNode parent, OpcName name)
            : this(parent, name, null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDialogConditionNode"/> class with the specified
        /// parent and name of the node.
        /// </summary>
        /// <param name="parent">
        ///   The parent node or <see langword="null"/> to use a standalone node that is initially not
        ///   referenced by the system context when added.
        /// </param>
        /// <param name="name">
        ///   The node name qualified by the namespace from the OPC system context.
        /// </param>
        /// <param name="id">
        ///   The unique identifier for the node; pass <see langword="null"/> to use an automatically generated
        ///   identifier that is unique for the fully qualified node name.
        /// </param>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name"/> is <see langword="null"/>, empty or contains invalid OPC characters.
        /// </exception>
        public OpcDialogConditionNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(new DialogConditionState(NodeStateExtensions.ToNodeState(parent)), parent, name, id) { }

        internal OpcDialogConditionNode()
            : this(new DialogConditionState(null)) { }

        internal OpcDialogConditionNode(DialogConditionState content)
            : this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : default(OpcName)) { }

        internal OpcDialogConditionNode(DialogConditionState content, OpcName name)
            : this(content, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : default(OpcNodeId)) { }

        internal OpcDialogConditionNode(DialogConditionState content, OpcName name, OpcNodeId id)
            : this(content, NodeStateExtensions.GetParentNode(content), name, id) { }

        internal OpcDialogConditionNode(DialogConditionState content, IOpcNode parent, OpcName name)
            : this(content, parent, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : default(OpcNodeId)) { }

        /// <summary>
        /// Every internal constructor funnels here; a null content yields a default name and id
        /// rather than throwing at this level.
        /// </summary>
        internal OpcDialogConditionNode(DialogConditionState content, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, parent, name, id) { }

        /// <summary>
        /// Gets or sets the index of the response option returned as a response for a <b>Cancel</b>
        /// dialog call.
        /// </summary>
        /// <value>
        /// An <see cref="Int32"/> representing the index of the response option returned as a response
        /// for a <b>Cancel</b> dialog call in the
        /// <see cref="OpcDialogConditionNode.ResponseOptions"/> collection.
        /// </value>
        public int CancelResponse
        {
            get
            {
                // Only an applied node has live state; before that, getters and setters touch only
                // the backing field, which PreserveAndCreate later copies into the state.
                if (this.IsApplied())
                {
                    var value = this.GetState<DialogConditionState>()?.CancelResponse?.Value;
                    // A null state value leaves the cached field untouched, so a missing property
                    // reads as the last value set rather than zero.
                    if (cancelResponse != value && value != null)
                    {
                        cancelResponse = (int)value;
                    }
                }

                return cancelResponse;
            }
            set
            {
                // The field is written even when the state has no CancelResponse child, so the
                // value survives until the state is created.
                if (this.IsApplied())
                {
                    var content = this.GetState<DialogConditionState>()?.CancelResponse;
                    if (content != null)
                    {
                        content.Value = value;
                    }
                }

                cancelResponse = value;
            }
        }

        /// <summary>
        /// Gets the <b>CancelResponse</b> property node that represents the index to the response option
        /// returned as a response for a <b>Cancel</b> dialog call.
        /// </summary>
        /// <value>
        /// An <see cref="OpcPropertyNode{T}"/> representing the index to the response option returned as
        /// a response for a <b>Cancel</b> dialog call.
        /// </value>
        public OpcPropertyNode<int> CancelResponseNode
        {
            get
            {
                var content = this.GetState<DialogConditionState>()?.CancelResponse;
                // The wrapper is rebuilt only when the underlying state object changes, so
                // repeated reads return the same wrapper instance.
                if (OpcContainerExtensions.ContentOrDefault(CancelResponseState) != content)
                {
                    if (content == null)
                    {
                        CancelResponseState = null;
                    }
                    else
                    {
                        CancelResponseState = new OpcPropertyNode<int>(content);
                    }
                }

                return CancelResponseState;
            }
        }

        DialogConditionState IOpcContainer<DialogConditionState>.Content => this.GetState<DialogConditionState>();

        /// <summary>
        /// Gets or sets the index of the response option returned as the initial response for a
        /// dialog call.
        /// </summary>
        /// <value>
        /// An <see cref="Int32"/> representing the index of the response option returned as the initial
        /// response for a dialog call in the
        /// <see cref="OpcDialogConditionNode.ResponseOptions"/> collection.
        /// </value>
        public int DefaultResponse
        {
            get
            {
                if (this.IsApplied())
                {
                    var value = this.GetState<DialogConditionState>()?.DefaultResponse?.Value;
                    if (defaultResponse != value && value != null)
                    {
                        defaultResponse = (int)value;
                    }
                }

                return defaultResponse;
            }
            set
            {
                if (this.IsApplied())
                {
                    var content = this.GetState<DialogConditionState>()?.DefaultResponse;
                    if (content != null)
                    {
                        content.Value = value;
                    }
                }

                defaultResponse = value;
            }
        }

        /// <summary>
        /// Gets the <b>DefaultResponse</b> property node that represents the index of the response
        /// option returned as the initial response for a dialog call.
        /// </summary>
        /// <value>
        /// An <see cref="OpcPropertyNode{T}"/> representing the index of the response option returned as
        /// the initial response for a dialog call.
        /// </value>
        public OpcPropertyNode<int> DefaultResponseNode
        {
            get
            {
                var content = this.GetState<DialogConditionState>()?.DefaultResponse;
                if (OpcContainerExtensions.ContentOrDefault(DefaultResponseState) != content)
                {
                    if (content == null)
                    {
                        DefaultResponseState = null;
                    }
                    else
                    {
                        DefaultResponseState = new OpcPropertyNode<int>(content);
                    }
                }

                return DefaultResponseState;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the dialog is active.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the dialog is active or <see langword="false"/> if the dialog is
        /// closed.
        /// </value>
        public bool IsActive
        {
            get
            {
                if (this.IsApplied())
                {
                    // DialogState.Id carries the two-state boolean; there is no setter because
                    // activation is driven through the state, not this property.
                    var value = this.GetState<DialogConditionState>()?.DialogState?.Id?.Value;
                    if (isActive != value && value != null)
                    {
                        isActive = (bool)value;
                    }
                }

                return isActive;
            }
        }

        /// <summary>
        /// Gets the <b>IsActive</b> variable node that indicates whether the dialog is active.
        /// </summary>
        /// <value>
        /// An <see cref="OpcTwoStateVariableNode"/> representing whether the dialog is active.
        /// </value>
        public OpcTwoStateVariableNode IsActiveNode
        {
            get
            {
                var content = this.GetState<DialogConditionState>()?.DialogState;
                if (OpcContainerExtensions.ContentOrDefault(IsActiveVariable) != content)
                {
                    if (content == null)
                    {
                        IsActiveVariable = null;
                    }
                    else
                    {
                        IsActiveVariable = new OpcTwoStateVariableNode(content);
                    }
                }

                return IsActiveVariable;
            }
        }

        /// <summary>
        /// Gets or sets the index of the response option returned in the last response for a dialog call.
        /// </summary>
        /// <value>
        /// An <see cref="Int32"/> representing the index of the response option returned in the last
        /// response for a dialog call in the <see cref="OpcDialogConditionNode.ResponseOptions"/> collection.
        /// </value>
        public int LastResponse
        {
            get
            {
                if (this.IsApplied())
                {
                    var value = this.GetState<DialogConditionState>()?.LastResponse?.Value;
                    if (lastResponse != value && value != null)
                    {
                        lastResponse = (int)value;
                    }
                }

                return lastResponse;
            }
            set
            {
                if (this.IsApplied())
                {
                    var content = this.GetState<DialogConditionState>()?.LastResponse;
                    if (content != null)
                    {
                        content.Value = value;
                    }
                }

                lastResponse = value;
            }
        }

        /// <summary>
        /// Gets the <b>LastResponse</b> property node that represents the index of the response option
        /// returned in the last response for a dialog call.
        /// </summary>
        /// <value>
        /// An <see cref="OpcPropertyNode{T}"/> representing the index of the response option returned in
        /// the last response for a dialog call.
        /// </value>
        public OpcPropertyNode<int> LastResponseNode
        {
            get
            {
                var content = this.GetState<DialogConditionState>()?.LastResponse;
                if (OpcContainerExtensions.ContentOrDefault(LastResponseState) != content)
                {
                    if (content == null)
                    {
                        LastResponseState = null;
                    }
                    else
                    {
                        LastResponseState = new OpcPropertyNode<int>(content);
                    }
                }

                return LastResponseState;
            }
        }

        /// <summary>
        /// Gets or sets the index of the response option returned as a response for a <b>Ok</b> dialog
        /// call.
        /// </summary>
        /// <value>
        /// An <see cref="Int32"/> representing the index of the response option returned as a response
        /// for a <b>Ok</b> dialog call in the <see cref="OpcDialogConditionNode.ResponseOptions"/> collection.
        /// </value>
        public int OkResponse
        {
            get
            {
                if (this.IsApplied())
                {
                    var value = this.GetState<DialogConditionState>()?.OkResponse?.Value;
                    if (okResponse != value && value != null)
                    {
                        okResponse = (int)value;
                    }
                }

                return okResponse;
            }
            set
            {
                if (this.IsApplied())
                {
                    var content = this.GetState<DialogConditionState>()?.OkResponse;
                    if (content != null)
                    {
                        content.Value = value;
                    }
                }

                okResponse = value;
            }
        }

        /// <summary>
        /// Gets the <b>OkResponse</b> property node that represents the index of the response option
        /// returned as a response for a <b>Ok</b> dialog call.
        /// </summary>
        /// <value>
        /// An <see cref="OpcPropertyNode{T}"/> representing index of the response option returned as a
        /// response for a <b>Ok</b> dialog call.
        /// </value>
        public OpcPropertyNode<int> OkResponseNode
        {
            get
            {
                var content = this.GetState<DialogConditionState>()?.OkResponse;
                if (OpcContainerExtensions.ContentOrDefault(OkResponseState) != content)
                {
                    if (content == null)
                    {
                        OkResponseState = null;
                    }
                    else
                    {
                        OkResponseState = new OpcPropertyNode<int>(content);
                    }
                }

                return OkResponseState;
            }
        }

        /// <summary>
        /// Gets or sets the localized text prompt present when the dialog is activated.
        /// </summary>
        /// <value>
        /// An <see cref="OpcText"/> representing the localized text prompt during a dialog call.
        /// </value>
        public OpcText Prompt
        {
            get
            {
                if (this.IsApplied())
                {
                    var value = this.GetState<DialogConditionState>()?.Prompt?.Value;
                    // Compares the wrapped LocalizedText with the state value so a new OpcText is
                    // created only when the state text actually changed.
                    if (OpcContainerExtensions.ContentOrDefault<LocalizedText>(prompt) != value)
                    {
                        prompt = (OpcText)value;
                    }
                }

                return prompt;
            }
            set
            {
                if (this.IsApplied())
                {
                    var content = this.GetState<DialogConditionState>()?.Prompt;
                    if (content != null)
                    {
                        content.Value = (LocalizedText)value;
                    }
                }

                prompt = value;
            }
        }

        /// <summary>
        /// Gets the <b>Prompt</b> property node that represents the localized text prompt present when
        /// the dialog is activated.
        /// </summary>
        /// <value>
        /// An <see cref="OpcTextPropertyNode"/> representing the localized text prompt during a dialog call.
        /// </value>
        public OpcTextPropertyNode PromptNode
        {
            get
            {
                var content = this.GetState<DialogConditionState>()?.Prompt;
                if (OpcContainerExtensions.ContentOrDefault(TextState) != content)
                {
                    if (content == null)
                    {
                        TextState = null;
                    }
                    else
                    {
                        TextState = new OpcTextPropertyNode(content);
                    }
                }

                return TextState;
            }
        }

        /// <summary>
        /// Gets or sets the delegate for <see cref="OpcDialogCondition.Respond"/>.
        /// </summary>
        /// <value>
        /// The cusom callback of type <see cref="OpcDialogRespondCallback"/> that will be called when a
        /// dialog response is made to the server for a dialog call.
        /// </value>
        public OpcDialogRespondCallback RespondCallback
        {
            get => respondCallback;
            set => respondCallback = value;
        }

        /// <summary>
        /// Gets the <b>Respond</b> method node that is called to respond to the dialog.
        /// </summary>
        /// <value>
        /// An <see cref="OpcDialogResponseMethodNode"/> representing the method used to respond to a
        /// dialog call.
        /// </value>
        public OpcDialogResponseMethodNode RespondNode
        {
            get
            {
                var content = this.GetState<DialogConditionState>()?.Respond;
                if (OpcContainerExtensions.ContentOrDefault(IsRespondMethod) != content)
                {
                    if (content == null)
                    {
                        IsRespondMethod = null;
                    }
                    else
                    {
                        // The method node is bound to the private Respond overload, so a call on
                        // it goes through OnRespondCalled and on to RespondEx.
                        IsRespondMethod = new OpcDialogResponseMethodNode(content, Respond);
                    }
                }

                return IsRespondMethod;
            }
        }

        /// <summary>
        /// Gets or sets a localized text array containing the respond option presented to the OPC client
        /// when the dialog is activated.
        /// </summary>
        /// <value>
        /// An array of <see cref="OpcText"/> representing the list of response options that may be
        /// returned to the server for a dialog call.
        /// </value>
        public OpcText[] ResponseOptions
        {
            get
            {
                if (this.IsApplied())
                {
                    // A null option set clears the cache; otherwise the cache is reused and only
                    // entries whose text differs are replaced, keeping existing OpcText instances
                    // stable.
                    var items = this.GetState<DialogConditionState>()?.ResponseOptionSet?.Value;
                    if (items == null)
                    {
                        respondOptions = null;
                    }
                    else if (respondOptions == null)
                    {
                        respondOptions = new OpcText[items.Length];
                        for (var i = 0; i < items.Length; i++)
                        {
                            respondOptions[i] = new OpcText(items[i]);
                        }
                    }
                    else
                    {
                        if (respondOptions.Length != items.Length)
                        {
                            // Array.Resize keeps the leading elements, so with 3 cached and 5
                            // state items, indices 0 to 2 are compared and 3 to 4 start null and
                            // are filled.
                            Array.Resize(ref respondOptions, items.Length);
                        }

                        for (var i = 0; i < items.Length; i++)
                        {
                            if (OpcContainerExtensions.ContentOrDefault<LocalizedText>(respondOptions[i]) != items[i])
                            {
                                respondOptions[i] = new OpcText(items[i]);
                            }
                        }
                    }
                }

                return respondOptions;
            }
            set
            {
                if (this.IsApplied())
                {
                    var content = this.GetState<DialogConditionState>()?.ResponseOptionSet;
                    if (content != null)
                    {
                        // The current state array is edited and then reassigned as a whole, so
                        // content.Value always sees a new assignment even when entries were
                        // changed in place.
                        var items = content.Value;
                        if (value == null)
                        {
                            items = null;
                        }
                        else if (items == null)
                        {
                            items = new LocalizedText[value.Length];
                            for (var i = 0; i < value.Length; i++)
                            {
                                items[i] = OpcContainerExtensions.ContentOrDefault<LocalizedText>(value[i]);
                            }
                        }
                        else
                        {
                            if (items.Length != value.Length)
                            {
                                Array.Resize(ref items, value.Length);
                            }

                            for (var i = 0; i < value.Length; i++)
                            {
                                var item = OpcContainerExtensions.ContentOrDefault<LocalizedText>(value[i]);
                                if (items[i] != item)
                                {
                                    items[i] = item;
                                }
                            }
                        }

                        content.Value = items;
                    }
                }

                respondOptions = value;
            }
        }

        /// <summary>
        /// Gets the <b>ResponseOptions</b> property node that represents the a localized text array
        /// for the respond option presented to the OPC client when the dialog is activated.
        /// </summary>
        /// <value>
        /// An <see cref="OpcTextArrayPropertyNode"/> representing the list of response options that may
        /// be returned to the server for a dialog call.
        /// </value>
        public OpcTextArrayPropertyNode ResponseOptionsNode
        {
            get
            {
                var content = this.GetState<DialogConditionState>()?.ResponseOptionSet;
                if (OpcContainerExtensions.ContentOrDefault(TextArrayState) != content)
                {
                    if (content == null)
                    {
                        TextArrayState = null;
                    }
                    else
                    {
                        TextArrayState = new OpcTextArrayPropertyNode(content);
                    }
                }

                return TextArrayState;
            }
        }

        /// <inheritdoc/>
        protected override OpcNodeId DefaultTypeDefinitionId
            => OpcEventTypes.DialogCondition;

        /// <summary>
        /// Responds to the dialog with the response option at the specified index.
        /// </summary>
        /// <param name="context">
        /// The context under which the response is made; when owned by a client the response is sent
        /// to the server.
        /// </param>
        /// <param name="selectedResponse">
        /// The index of the response option item selected.
        /// </param>
        public void Respond(OpcContext context, int selectedResponse)
        {
            // On a client-owned context the response is sent as a remote Respond method call; on
            // any other context it runs against the local state.
            ArgumentGuard.NotNull(context, nameof(context), false);

            if (context.Owner is OpcClient client)
            {
                client.CallMethod(
                    this.Id,
                    (OpcNodeId)MethodIds.DialogConditionType_Respond,
                    selectedResponse
                );
            }
            else
            {
                try
                {
                    // Runs the same path as a client call, so RespondCore and the callback see
                    // local responses too.
                    var result = this.GetState<DialogConditionState>().OnRespondCalled(
                        OpcContainerExtensions.ContentOrDefault<ISystemContext>(context),
                        OpcContainerExtensions.ContentOrDefault<MethodState>(IsRespondMethod),
                        ContainerUnwrapper.AsContainer<IOpcContainer<NodeId>>(this.Id)?.Content,
                        selectedResponse
                    );

                    // A bad status from the state is raised as an exception, so callers never
                    // receive a silent failure.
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
                    // OpcException is rethrown as is so it is not wrapped again by the general
                    // catch below.
                    throw;
                }
                catch (Exception exception)
                {
                    throw new OpcException(context, OpcStatusCode.Bad, exception);
                }
            }
        }

        /// <inheritdoc/>
        protected override OpcConditionNode CreateBranchCore()
            => new OpcDialogConditionNode(Name, this.Id);

        /// <summary>
        /// When overridden in a derived class, calls the user-defined callback method when the client
        /// calls <see cref="OpcDialogCondition.Respond"/>.
        /// </summary>
        /// <param name="context">
        /// The context under which the call is executed containing metadata of the server to retrive
        /// information about the current client request.
        /// </param>
        /// <param name="selectedResponse">
        /// The index of the respone option item selected.
        /// </param>
        /// <returns>
        /// A <see cref="OpcStatusCode"/> indicating the result status of the call.
        /// </returns>
        protected virtual OpcStatusCode RespondCore(OpcNodeContext<OpcDialogConditionNode> context, int selectedResponse)
        {
            // Copied to a local so a concurrent change to RespondCallback cannot null it between
            // the check and the call.
            var respondCallback = this.respondCallback;
            if (respondCallback == null)
            {
                // Without a callback the response is refused and LastResponse stays unchanged.
                return OpcStatusCode.BadNotSupported;
            }

            var result = respondCallback(context, selectedResponse);
            // LastResponse is recorded through SetResponse only after the callback accepts the
            // response.
            if (result.IsGood())
            {
                this.GetState<DialogConditionState>().SetResponse(
                    OpcContainerExtensions.ContentOrDefault<ISystemContext>(context),
                    selectedResponse);
            }

            return result;
        }

        /// <inheritdoc/>
        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            if (name == CommonNames.CancelResponse)
            {
                return this.CancelResponseNode;
            }

            if (name == CommonNames.DefaultResponse)
            {
                return this.DefaultResponseNode;
            }

            if (name == CommonNames.IsActive)
            {
                return this.IsActiveNode;
            }

            if (name == CommonNames.LastResponse)
            {
                return this.LastResponseNode;
            }

            if (name == CommonNames.OkResponse)
            {
                return this.OkResponseNode;
            }

            if (name == CommonNames.Prompt)
            {
                return this.PromptNode;
            }

            if (name == CommonNames.Respond)
            {
                return this.RespondNode;
            }

            if (name == CommonNames.ResponseOptions)
            {
                return this.ResponseOptionsNode;
            }

            return base.FindChildNode(context, name);
        }

        /// <inheritdoc/>
        private protected override void PreserveAndCreate(OpcContext context)
        {
            // The base creates the state first; the child wrappers below need its children to
            // exist.
            base.PreserveAndCreate(context);

            var state = this.GetState<DialogConditionState>();

            // Routes Respond calls coming from the stack into RespondCore through RespondEx.
            state.OnRespond = RespondEx;

            var cancelResponseState = state.CancelResponse;
            if (cancelResponseState != null)
            {
                this.CancelResponseState = new OpcPropertyNode<int>(
                    cancelResponseState,
                    (OpcName)cancelResponseState.BrowseName,
                    OpcNodeId.Null
                );

                // Pushes the value set before apply into the freshly created state; the other
                // children below do the same.
                this.CancelResponseState.Value = this.cancelResponse;
            }

            var defaultResponseState = state.DefaultResponse;
            if (defaultResponseState != null)
            {
                this.DefaultResponseState = new OpcPropertyNode<int>(
                    defaultResponseState,
                    (OpcName)defaultResponseState.BrowseName,
                    OpcNodeId.Null
                );

                this.DefaultResponseState.Value = this.defaultResponse;
            }

            var dialogState = state.DialogState;
            if (dialogState != null)
            {
                this.IsActiveVariable = new OpcTwoStateVariableNode(
                    dialogState,
                    (OpcName)dialogState.BrowseName,
                    OpcNodeId.Null
                );

                this.IsActiveVariable.VariableId = this.isActive;
            }

            var lastResponseState = state.LastResponse;
            if (lastResponseState != null)
            {
                this.LastResponseState = new OpcPropertyNode<int>(
                    lastResponseState,
                    (OpcName)lastResponseState.BrowseName,
                    OpcNodeId.Null
                );

                this.LastResponseState.Value = this.lastResponse;
            }

            var okResponseState = state.OkResponse;
            if (okResponseState != null)
            {
                this.OkResponseState = new OpcPropertyNode<int>(
                    okResponseState,
                    (OpcName)okResponseState.BrowseName,
                    OpcNodeId.Null
                );

                this.OkResponseState.Value = this.okResponse;
            }

            var promptState = state.Prompt;
            if (promptState != null)
            {
                this.TextState = new OpcTextPropertyNode(
                    promptState,
                    (OpcName)promptState.BrowseName,
                    OpcNodeId.Null
                );

                this.TextState.Value = this.prompt;
            }

            var responseOptionSetState = state.ResponseOptionSet;
            if (responseOptionSetState != null)
            {
                this.TextArrayState = new OpcTextArrayPropertyNode(
                    responseOptionSetState,
                    (OpcName)responseOptionSetState.BrowseName,
                    OpcNodeId.Null
                );

                this.TextArrayState.Value = this.respondOptions;
            }

            var respondState = state.Respond;
            if (respondState != null)
            {
                this.IsRespondMethod = new OpcDialogResponseMethodNode(
                    respondState,
                    (OpcName)respondState.BrowseName,
                    OpcNodeId.Null,
                    this.Respond
                );
            }
        }

        /// <summary>
        /// Adapts the stack's respond hook: every exception becomes a ServiceResult, so nothing
        /// propagates back into the stack.
        /// </summary>
        private ServiceResult RespondEx(
                ISystemContext systemContext,
                DialogConditionState instance,
                int selectedResponse)
        {
            var result = ServiceResult.Good;

            try
            {
                // The context carries the owner resolved from the system context together with
                // this node, for use by RespondCore and the callback.
                var context = new OpcNodeContext<OpcDialogConditionNode>(OpcContext.ForContext(systemContext).Owner, systemContext, this);
                result = new ServiceResult((uint)this.RespondCore(context, selectedResponse));
            }
            catch (ServiceResultException exception)
            {
                result = exception.Result;
            }
            catch (OpcException exception)
            {
                result = OpcContainerExtensions.ContentOrDefault<ServiceResult>(exception.Result);
            }
            catch (Exception exception)
            {
                result = new ServiceResult(exception);
            }

            return result;
        }

        /// <summary>
        /// Target of the Respond method node: the status from the state is stored on the method
        /// context rather than thrown.
        /// </summary>
        private void Respond(OpcMethodContext context, int selectedResponse)
        {
            var state = this.GetState<DialogConditionState>();

            context.Result = (OpcResult)state.OnRespondCalled(
                    OpcContainerExtensions.ContentOrDefault<ISystemContext>(context),
                    OpcContainerExtensions.ContentOrDefault<MethodState>(IsRespondMethod),
                    ContainerUnwrapper.AsContainer<IOpcContainer<NodeId>>(this.Id)?.Content,
                    selectedResponse
                );
        }
    }
}
