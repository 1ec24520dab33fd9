using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a method.
    /// </summary>
    public partial class OpcMethodNode : OpcInstanceNode, IStateHolder<MethodState>, IOpcContainer<MethodState>, INodeInvocationProvider
    {
        #region M:OpcMethodNode

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMethodNode"/> class.
        /// </summary>
        /// <param name="name">The name of the currently created node.</param>
        /// <param name="callback">The callback to execute the currently created node as method.</param>
        public OpcMethodNode(OpcName name, Delegate callback)
            : this(name, null, callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMethodNode"/> class.
        /// </summary>
        /// <param name="name">The name of the currently created node.</param>
        /// <param name="command">The command to execute the currently created node as method.</param>
        public OpcMethodNode(OpcName name, IOpcMethodCommand command)
            : this(name, null, command)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMethodNode"/> class.
        /// </summary>
        /// <param name="name">The name of the currently created node.</param>
        /// <param name="command">The command to execute the currently created node as method.</param>
        /// <param name="inputArguments">A list of input arguments which are passed to the method.</param>
        public OpcMethodNode(OpcName name, IOpcMethodCommand command, params OpcArgument[] inputArguments)
            : this(name, null, command, inputArguments)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMethodNode"/> class.
        /// </summary>
        /// <param name="name">The name of the currently created node.</param>
        /// <param name="command">The command to execute the currently created node as method.</param>
        /// <param name="inputArguments">A list of input arguments which are passed to the method.</param>
        /// <param name="outputArguments">A list of output arguments which are retrieved from the method.</param>
        public OpcMethodNode(OpcName name, IOpcMethodCommand command, OpcArgument[] inputArguments, params OpcArgument[] outputArguments)
            : this(name, null, command, inputArguments, outputArguments)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMethodNode"/> class.
        /// </summary>
        /// <param name="name">The name of the currently created node.</param>
        /// <param name="id">The unique identifier of the currently created node.</param>
        /// <param name="callback">The callback to execute the currently created node as method.</param>
        public OpcMethodNode(OpcName name, OpcNodeId id, Delegate callback)
            : this((IOpcNode)null, name, id, callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMethodNode"/> class.
        /// </summary>
        /// <param name="name">The name of the currently created node.</param>
        /// <param name="id">The unique identifier of the currently created node.</param>
        /// <param name="command">The command to execute the currently created node as method.</param>
        public OpcMethodNode(OpcName name, OpcNodeId id, IOpcMethodCommand command)
            : this(null, name, id, command)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMethodNode"/> class.
        /// </summary>
        /// <param name="name">The name of the currently created node.</param>
        /// <param name="id">The unique identifier of the currently created node.</param>
        /// <param name="command">The command to execute the currently created node as method.</param>
        /// <param name="inputArguments">A list of input arguments which are passed to the method.</param>
        public OpcMethodNode(OpcName name, OpcNodeId id, IOpcMethodCommand command, params OpcArgument[] inputArguments)
            : this(null, name, id, command, inputArguments)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMethodNode"/> class.
        /// </summary>
        /// <param name="name">The name of the currently created node.</param>
        /// <param name="id">The unique identifier of the currently created node.</param>
        /// <param name="command">The command to execute the currently created node as method.</param>
        /// <param name="inputArguments">A list of input arguments which are passed to the method.</param>
        /// <param name="outputArguments">A list of output arguments which are retrieved from the method.</param>
        public OpcMethodNode(OpcName name, OpcNodeId id, IOpcMethodCommand command, OpcArgument[] inputArguments, params OpcArgument[] outputArguments)
            : this((IOpcNode)null, name, id, command, inputArguments, outputArguments)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMethodNode"/> class.
        /// </summary>
        /// <param name="parent">The node which should be parent node of the currently created node.</param>
        /// <param name="name">The name of the currently created node.</param>
        /// <param name="callback">The callback to execute the currently created node as method.</param>
        public OpcMethodNode(IOpcNode parent, OpcName name, Delegate callback)
            : this(parent, name, null, callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMethodNode"/> class.
        /// </summary>
        /// <param name="parent">The node which should be parent node of the currently created node.</param>
        /// <param name="name">The name of the currently created node.</param>
        /// <param name="command">The command to execute the currently created node as method.</param>
        public OpcMethodNode(IOpcNode parent, OpcName name, IOpcMethodCommand command)
            : this(parent, name, null, command)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMethodNode"/> class.
        /// </summary>
        /// <param name="parent">The node which should be parent node of the currently created node.</param>
        /// <param name="name">The name of the currently created node.</param>
        /// <param name="command">The command to execute the currently created node as method.</param>
        /// <param name="inputArguments">A list of input arguments which are passed to the method.</param>
        public OpcMethodNode(IOpcNode parent, OpcName name, IOpcMethodCommand command, params OpcArgument[] inputArguments)
            : this(parent, name, null, command, inputArguments)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMethodNode"/> class.
        /// </summary>
        /// <param name="parent">The node which should be parent node of the currently created node.</param>
        /// <param name="name">The name of the currently created node.</param>
        /// <param name="command">The command to execute the currently created node as method.</param>
        /// <param name="inputArguments">A list of input arguments which are passed to the method.</param>
        /// <param name="outputArguments">A list of output arguments which are retrieved from the method.</param>
        public OpcMethodNode(IOpcNode parent, OpcName name, IOpcMethodCommand command, OpcArgument[] inputArguments, params OpcArgument[] outputArguments)
            : this(parent, name, null, command, inputArguments, outputArguments)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMethodNode"/> class.
        /// </summary>
        /// <param name="parent">The node which should be parent node of the currently created node.</param>
        /// <param name="name">The name of the currently created node.</param>
        /// <param name="id">The unique identifier of the currently created node.</param>
        /// <param name="callback">The callback to execute the currently created node as method.</param>
        public OpcMethodNode(IOpcNode parent, OpcName name, OpcNodeId id, Delegate callback)
            : this(new MethodStateNode(parent), parent, name, id, callback)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMethodNode"/> class.
        /// </summary>
        /// <param name="parent">The node which should be parent node of the currently created node.</param>
        /// <param name="name">The name of the currently created node.</param>
        /// <param name="id">The unique identifier of the currently created node.</param>
        /// <param name="command">The command to execute the currently created node as method.</param>
        public OpcMethodNode(IOpcNode parent, OpcName name, OpcNodeId id, IOpcMethodCommand command)
            : this(new MethodStateNode(parent), parent, name, id, command, Array.Empty<OpcArgument>(), Array.Empty<OpcArgument>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMethodNode"/> class.
        /// </summary>
        /// <param name="parent">The node which should be parent node of the currently created node.</param>
        /// <param name="name">The name of the currently created node.</param>
        /// <param name="id">The unique identifier of the currently created node.</param>
        /// <param name="command">The command to execute the currently created node as method.</param>
        /// <param name="inputArguments">A list of input arguments which are passed to the method.</param>
        public OpcMethodNode(IOpcNode parent, OpcName name, OpcNodeId id, IOpcMethodCommand command, params OpcArgument[] inputArguments)
            : this(new MethodStateNode(parent), parent, name, id, command, inputArguments, Array.Empty<OpcArgument>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMethodNode"/> class.
        /// </summary>
        /// <param name="parent">The node which should be parent node of the currently created node.</param>
        /// <param name="name">The name of the currently created node.</param>
        /// <param name="id">The unique identifier of the currently created node.</param>
        /// <param name="command">The command to execute the currently created node as method.</param>
        /// <param name="inputArguments">A list of input arguments which are passed to the method.</param>
        /// <param name="outputArguments">A list of output arguments which are retrieved from the method.</param>
        public OpcMethodNode(IOpcNode parent, OpcName name, OpcNodeId id, IOpcMethodCommand command, OpcArgument[] inputArguments, params OpcArgument[] outputArguments)
            : this(new MethodStateNode(parent), parent, name, id, command, inputArguments, outputArguments)
        {
        }

        /// <summary>
        /// Takes the name from the state's browse name. A null state gives a null name.
        /// </summary>
        internal OpcMethodNode(MethodState content, Delegate callback)
            : this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null, callback)
        {
        }

        internal OpcMethodNode(MethodState content, IOpcMethodCommand command, OpcArgument[] inputArguments, OpcArgument[] outputArguments)
            : this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null, command, inputArguments, outputArguments)
        {
        }

        internal OpcMethodNode(MethodState content, OpcName name, Delegate callback)
            : this(content, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null, callback)
        {
        }

        internal OpcMethodNode(MethodState content, OpcName name, IOpcMethodCommand command, OpcArgument[] inputArguments, OpcArgument[] outputArguments)
            : this(content, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null, command, inputArguments, outputArguments)
        {
        }

        /// <summary>
        /// Takes the parent from the state. Content may be null only if GetParentNode accepts null.
        /// </summary>
        internal OpcMethodNode(MethodState content, OpcName name, OpcNodeId id, Delegate callback)
            : this(content, NodeStateExtensions.GetParentNode(content), name, id, callback)
        {
        }

        internal OpcMethodNode(MethodState content, OpcName name, OpcNodeId id, IOpcMethodCommand command, OpcArgument[] inputArguments, OpcArgument[] outputArguments)
            : this(content, NodeStateExtensions.GetParentNode(content), name, id, command, inputArguments, outputArguments)
        {
        }

        internal OpcMethodNode(MethodState content, IOpcNode parent, OpcName name, Delegate callback)
            : this(content, parent, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null, callback)
        {
        }

        internal OpcMethodNode(MethodState content, IOpcNode parent, OpcName name, IOpcMethodCommand command, OpcArgument[] inputArguments, OpcArgument[] outputArguments)
            : this(content, parent, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null, command, inputArguments, outputArguments)
        {
        }

        #endregion

        #region F

        /// <summary>
        /// This is process-wide state shared by all method nodes, guarded by the lock below.
        /// </summary>
        private static readonly HybridDictionary s_registeredMethods = new HybridDictionary();
        private static readonly object s_registeredMethodsLock = new object();

        #endregion

        #region F:OpcMethodNode

        static OpcMethodNode()
        {
            // Registers the factories that create nodes for method states, so stack MethodState
            // instances and this class's MethodStateNode are both wrapped as method nodes.
            OpcNode.RegisterFactory<MethodState>(c => new MethodStateNode(null));
            OpcNode.RegisterFactory<MethodStateNode>(c => new MethodStateNode(null));
        }

        #endregion

        #region F:Callback

        private Delegate _callback;

        #endregion

        #region F:Command

        private IOpcMethodCommand _command;

        #endregion

        #region F:InputArguments

        private OpcReadOnlyArgumentCollection _inputArguments;

        #endregion

        #region F:OutputArguments

        private OpcReadOnlyArgumentCollection _outputArguments;

        #endregion

        #region F:_invoker

        private DelegateInvoker _invoker;

        #endregion

        #region P:Callback

        /// <summary>
        /// Gets a delegate which can be invoked to execute the method.
        /// </summary>
        public Delegate Callback
        {
            get { return _callback; }
            private set { _callback = value; }
        }

        #endregion

        #region P:CanExecute

        /// <summary>
        /// Gets or sets a value indicating whether the method can be executed by clients.
        /// </summary>
        public bool CanExecute
        {
            get
            {
                var command = Command;
                // With no command, the value comes from the stored Executable attribute. With a
                // command, the command decides, and it is asked with an empty context.
                if (command == null) return GetState<MethodState>().Executable;
                return command.CanExecute(OpcContext.Empty);
            }
            set
            {
                if (Command == null)
                {
                    GetState<MethodState>().Executable = value;
                    return;
                }

                // With a command, executability is derived from the command and cannot be set
                // directly.
                throw new InvalidOperationException(nameof(CanExecute));
            }
        }

        #endregion

        #region P:CanUserExecute

        /// <summary>
        /// Gets or sets a value indicating whether the method can be executed by clients.
        /// </summary>
        public bool CanUserExecute
        {
            get
            {
                var command = Command;
                if (command == null) return GetState<MethodState>().UserExecutable;
                return command.CanUserExecute(OpcContext.Empty);
            }
            set
            {
                if (Command == null)
                {
                    GetState<MethodState>().UserExecutable = value;
                    return;
                }

                // With a command, user executability is derived from the command and cannot be set
                // directly.
                throw new InvalidOperationException(nameof(CanUserExecute));
            }
        }

        #endregion

        #region P:Command

        /// <summary>
        /// Gets or sets a command which can be executed to execute the method.
        /// </summary>
        public IOpcMethodCommand Command
        {
            get { return _command; }
            set
            {
                _command = value;
            }
        }

        #endregion

        #region IOpcContainer

        MethodState IOpcContainer<MethodState>.Content => GetState<MethodState>();

        #endregion

        #region P:InputArguments

        /// <summary>
        /// Gets an immutable list of input arguments which are passed to the method.
        /// </summary>
        public OpcReadOnlyArgumentCollection InputArguments
        {
            get { return _inputArguments; }
            private set { _inputArguments = value; }
        }

        #endregion

        #region P:OutputArguments

        /// <summary>
        /// Gets an immutable list of output arguments which are retrieved from the method.
        /// </summary>
        public OpcReadOnlyArgumentCollection OutputArguments
        {
            get { return _outputArguments; }
            private set { _outputArguments = value; }
        }

        #endregion

        #region P:DefaultReferenceTypeId

        /// <inheritdoc />
        protected override OpcNodeId DefaultReferenceTypeId => OpcReferenceTypes.HasComponent;

        #endregion

        #region M:InitializeAsMethod(MethodState)

        /// <summary>
        /// Initializes the given method as a method.
        /// </summary>
        /// <param name="source">A method to initialize as a method.</param>
        private static void InitializeAsMethod(MethodState source)
        {
            // Nodes created by this class are skipped, because their argument properties are
            // created in OnCreating.
            if (source is MethodStateNode) return;

            // This only runs when neither argument property is set yet. Argument[] children whose
            // browse names match the reserved argument names are moved into the dedicated
            // properties, so they are not exposed twice.
            if (source.InputArguments == null && source.OutputArguments == null)
            {
                var query =
                    from child in source.GetChildren().OfType<PropertyState<Argument[]>>()
                    let childName = child.BrowseName?.Name
                    select new {Child = child, ChildName = childName};

                var inputArgument =
                   (from q in query
                    where q.ChildName == Constants.ReservedProperties.InputArguments
                    select q.Child).FirstOrDefault();

                if (inputArgument != null)
                {
                    // Assign the child property to the automatically created input arguments property.
                    source.InputArguments = inputArgument;
                    source.RemoveChild(inputArgument);
                }

                var outputArgument =
                    (from q in query
                     where q.ChildName == Constants.ReservedProperties.OutputArguments
                     select q.Child).FirstOrDefault();

                if (outputArgument != null)
                {
                    // Assign the child property to the automatically created output arguments property.
                    source.OutputArguments = outputArgument;
                    source.RemoveChild(outputArgument);
                }
            }
        }

        #endregion

        #region M:ConvertToArgumentCollection(OpcArgument[], PropertyState<Argument[]>)

        private static OpcReadOnlyArgumentCollection ConvertToArgumentCollection(OpcArgument[] argument, PropertyState<Argument[]> state)
        {
            var value = state?.Value;

            // Values already stored on the state take precedence over the supplied arguments. A
            // null state or null value keeps the supplied arguments.
            if (value != null)
            {
                argument = value.Select(q => new OpcArgument(q)).ToArray();
            }

            return new OpcReadOnlyArgumentCollection(argument);
        }

        #endregion

        #region M:INodeInvocationProvider

        bool INodeInvocationProvider.CanInvoke(ISystemContext context, MethodState method, NodeId objectId)
        {
            // A delegate-backed method can always be invoked here. Its Executable and
            // UserExecutable attributes are not checked at this point.
            if (Callback != null) return true;

            var command = Command;
            if (command != null)
            {
                // The object id is used as the object identifier unless it is the parent node. In
                // that case the parent node instance itself is passed instead.
                object parentObjectIdentifier = (OpcNodeId)objectId;

                // Use the parent node itself as object if the object id refers to it.
                if (Parent != null && Parent.Id == (OpcNodeId)objectId)
                {
                    parentObjectIdentifier = Parent;
                }

                var methodContext = new OpcMethodContext(OpcContext.ForContext(context).Owner, context, (OpcMethodNode)method.Handle, parentObjectIdentifier);
                // Both checks must pass, with the context built for this specific call.
                if (command.CanExecute(methodContext) && command.CanUserExecute(methodContext))
                    return true;
            }

            return false;
        }

        ServiceResult INodeInvocationProvider.Invoke(ISystemContext context, MethodState method, NodeId objectId, IList<object> inputArguments, IList<object> outputArguments)
        {
            object parentObjectIdentifier = (OpcNodeId)objectId;

            // Use the parent node itself as object if the object id refers to it.
            if (Parent != null && Parent.Id == (OpcNodeId)objectId)
            {
                parentObjectIdentifier = Parent;
            }

            var methodContext = new OpcMethodContext(OpcContext.ForContext(context).Owner, context, (OpcMethodNode)method.Handle, parentObjectIdentifier);

            var command = Command;
            if (command == null)
            {
                // Without a command, the delegate invoker performs its own argument mapping and
                // conversion.
                return _invoker.Invoke(methodContext, inputArguments, outputArguments);
            }

            // Wrap the input arguments if required.
            var inputDeclarations = InputArguments;

            // Each incoming value is converted to the declared system type of its input argument,
            // using the same index. This assumes the incoming count does not exceed the number of
            // declarations.
            for (int i = 0; i < inputArguments.Count; i++)
            {
                var inputIncomingType = inputDeclarations[i].GetSystemType();
                inputArguments[i] = ValueConversions.AsTypeWithOptions<object>(inputArguments[i], inputIncomingType, ServiceKind.Tolerant);
            }

            var outputDeclarations = OutputArguments;

            // Output values are converted to the declared types before Execute, so the command
            // receives typed values in the output list.
            for (int i = 0; i < outputArguments.Count; i++)
            {
                var outputIncomingType = outputDeclarations[i].GetSystemType();
                outputArguments[i] = ValueConversions.AsTypeWithOptions<object>(outputArguments[i], outputIncomingType, ServiceKind.Tolerant);
            }

            // Invoke the command's method with the wrapped arguments.
            command.Execute(methodContext, inputArguments, outputArguments);

            // Unwrap the output arguments which should be in native form later.
            for (int i = 0; i < outputArguments.Count; i++)
            {
                outputArguments[i] = ValueConversions.AsValue<object>(outputArguments[i]);
            }

            return OpcContainerExtensions.ContentOrDefault<ServiceResult>(methodContext.Result);
        }

        #endregion

        /// <inheritdoc />
        protected override void InitializeDefaults()
        {
            base.InitializeDefaults();

            if (!WasInitialized())
            {
                var content = GetState<MethodState>();
                // Defaults apply only on first initialization. A command-backed node stores false,
                // because the command answers attribute reads live instead.
                bool executable = Command == null;
                content.Executable = executable;
                content.UserExecutable = executable;
            }
        }

        /// <inheritdoc />
        protected override OpcAttributeValue<T> ReadAttributeValueCore<T>(OpcReadAttributeValueContext context, OpcAttributeValue<T> value)
        {
            var command = Command;
            // While a command is set, the two executable attributes are computed from the command
            // on each read, using the read context. Stored values are ignored.
            if (command != null && value is OpcAttributeValue<bool>)
            {
                var attribute = value.Attribute;
                if (attribute == OpcAttribute.Executable)
                {
                    return new OpcAttributeValue<T>(attribute, (T)(object)command.CanExecute(context));
                }

                if (attribute == OpcAttribute.UserExecutable)
                {
                    return new OpcAttributeValue<T>(attribute, (T)(object)command.CanUserExecute(context));
                }
            }

            return base.ReadAttributeValueCore(context, value);
        }

        /// <inheritdoc />
        protected override OpcAttributeValue<T> WriteAttributeValueCore<T>(OpcWriteAttributeValueContext context, OpcAttributeValue<T> value)
        {
            if (Command == null)
            {
                return base.WriteAttributeValueCore<T>(context, value);
            }

            // No attribute of a command-backed method can be written.
            throw new OpcException(context, OpcStatusCode.BadWriteNotSupported);
        }

        private protected override void PreserveAndCreate(OpcContext owner)
        {
            base.PreserveAndCreate(owner);

            // Namespaces are resolved before the argument values are copied into the state below.
            foreach (var argument in InputArguments)
                argument.ResolveNamespaces(owner);

            foreach (var argument in OutputArguments)
                argument.ResolveNamespaces(owner);

            var methodState = GetState<MethodState>();

            var inputArgsState = methodState.InputArguments;
            // The value is filled only when it is empty, so values loaded from an existing model
            // are not overwritten. Reads are then routed through OnReadArgumentsValue, which
            // builds stack arguments for each requesting context.
            if (inputArgsState != null && inputArgsState.Value == null)
            {
                inputArgsState.Value = InputArguments.Select(q => OpcContainerExtensions.ContentOrDefault<Argument>(q)).ToArray();
                inputArgsState.OnSimpleReadValue = OnReadArgumentsValue;
            }


            var outputArgsState = methodState.OutputArguments;
            if (outputArgsState != null && outputArgsState.Value == null)
            {
                outputArgsState.Value = OutputArguments.Select(q => OpcContainerExtensions.ContentOrDefault<Argument>(q)).ToArray();
                outputArgsState.OnSimpleReadValue = OnReadArgumentsValue;
            }
        }

        private protected override void OnCreating(OpcContext context)
        {
            base.OnCreating(context);

            var methodState = GetState<MethodState>();

            var inputArgsState = methodState.InputArguments;
            // The property is created only when at least one argument exists, so a method without
            // inputs has no InputArguments property.
            if (inputArgsState == null && InputArguments.Count > 0)
            {
                inputArgsState = new PropertyState<Argument[]>(methodState);
                // The single array dimension equals the argument count, for example 3 arguments
                // give dimension [3].
                inputArgsState.ArrayDimensions = new ReadOnlyList<uint>(new List<uint>(1) { (uint)InputArguments.Count });
                inputArgsState.BrowseName = Constants.ReservedProperties.InputArguments;
                inputArgsState.DisplayName = inputArgsState.BrowseName.Name;
                inputArgsState.TypeDefinitionId = VariableTypeIds.PropertyType;
                inputArgsState.ReferenceTypeId = ReferenceTypeIds.HasProperty;
                inputArgsState.DataType = DataTypeIds.Argument;
                inputArgsState.ValueRank = ValueRanks.OneDimension;

                methodState.InputArguments = inputArgsState;
            }

            var outputArgsState = methodState.OutputArguments;
            // The property is created only when at least one output argument exists.
            if (outputArgsState == null && OutputArguments.Count > 0)
            {
                outputArgsState = new PropertyState<Argument[]>(methodState);
                outputArgsState.ArrayDimensions = new ReadOnlyList<uint>(new List<uint>(1) { (uint)OutputArguments.Count });
                outputArgsState.BrowseName = Constants.ReservedProperties.OutputArguments;
                outputArgsState.DisplayName = outputArgsState.BrowseName.Name;
                outputArgsState.TypeDefinitionId = VariableTypeIds.PropertyType;
                outputArgsState.ReferenceTypeId = ReferenceTypeIds.HasProperty;
                outputArgsState.DataType = DataTypeIds.Argument;
                outputArgsState.ValueRank = ValueRanks.OneDimension;

                methodState.OutputArguments = outputArgsState;
            }
        }

        private ServiceResult OnReadArgumentsValue(ISystemContext context, NodeState node, ref object value)
        {
            IEnumerable<OpcArgument> arguments = null;
            // The property is matched by its reserved browse name. Any other node keeps the value
            // supplied by the stack.
            if (node.BrowseName == Constants.ReservedProperties.InputArguments)
            {
                arguments = InputArguments;
            }
            else if (node.BrowseName == Constants.ReservedProperties.OutputArguments)
            {
                arguments = OutputArguments;
            }

            if (arguments != null)
            {
                value = arguments.Select(q => q.ToStackArgument(context)).ToArray();
            }

            return (ServiceResult)StatusCodes.Good;
        }

        private sealed class DelegateInvoker
        {
            private readonly Delegate _method;
            private OpcArgumentCollection _arguments;
            private OpcReadOnlyArgumentCollection _inputArguments;
            private OpcReadOnlyArgumentCollection _outputArguments;
            private OpcArgument _returnArgument;
            private bool _hasContextParameter;

            public DelegateInvoker(Delegate callback)
            {
                _method = callback;
                CreateArguments();
            }

            public OpcReadOnlyArgumentCollection GetInputArguments() => _inputArguments;

            public OpcReadOnlyArgumentCollection GetOutputArguments() => _outputArguments;

            public MethodInfo GetMethodInfo() => _method.Method;

            public ServiceResult Invoke(OpcMethodContext context, IList<object> inputArgs, IList<object> outputArgs)
            {
                object invocationResult = null;

                var invocationArgs = GetInvocationArguments(context, inputArgs, outputArgs);

                // Execute the delegate.
                try
                {
                    invocationResult = _method.DynamicInvoke(invocationArgs);
                }
                catch (TargetInvocationException exception)
                {
                    // OPC and stack exceptions thrown by the callback keep their own status. Any
                    // other exception is wrapped in a generic ServiceResult built from the inner
                    // exception. Exceptions that are not TargetInvocationException are not caught
                    // here.
                    var innerException = exception.InnerException;
                    if (innerException is OpcException opcException)
                    {
                        return OpcContainerExtensions.ContentOrDefault<ServiceResult>(opcException.Result);
                    }

                    if (innerException is ServiceResultException serviceResultException)
                    {
                        return serviceResultException.Result;
                    }

                    return new ServiceResult(exception.InnerException);
                }

                // Copy return values from the delegate invocation to the output argument collection.
                for (int i = 0; i < outputArgs.Count; i++)
                {
                    // Only slots placed by GetInvocationArguments are copied back from the
                    // invocation array, because DynamicInvoke writes out and ref results into that
                    // array. Entries that are not slots, such as the return value position, are
                    // left for the step below.
                    var outputArgsIndex = outputArgs[i] as OutputArgumentSlot;
                    if (outputArgsIndex != null)
                    {
                        outputArgs[i] = ValueConversions.AsValue<object>(invocationArgs[outputArgsIndex.GetIndex()]);
                    }
                }

                // The return argument was added to the output list last in CreateArguments, so it
                // always takes the final output position.
                if (_returnArgument != null)
                {
                    // The return value of the delegate invocation is is mapped to the last output argument.
                    outputArgs[outputArgs.Count - 1] = ValueConversions.AsValue<object>(invocationResult);
                }

                return OpcContainerExtensions.ContentOrDefault<ServiceResult>(context.Result);
            }

            /// <summary>
            /// Creates input and output arguments collections from the delegate.
            /// </summary>
            private void CreateArguments()
            {
                _arguments = new OpcArgumentCollection();

                var inputArgs = new List<OpcArgument>();
                var outputArgs = new List<OpcArgument>();

                var methodInfo = _method.Method;
                var methodInfoInvoke = _method.GetType().GetMethod(nameof(Action.Invoke));

                // A list of parameters from the Delegate.Method.
                var methodInfoParameters = methodInfo.GetParameters();

                // A list of parameters from the Delegate.Invoke method.
                var methodInfoInvokeParameters = methodInfoInvoke.GetParameters();

                // Determine the actual offset of the parameters. 
                // The offset may be required if the target method is not a static method
                // and the "this" instance is represented as the first parameter.
                int parameterOffset = methodInfoParameters.Length - methodInfoInvokeParameters.Length;

                // Iterate over the parameters from the Delegate.Method and create arguments.
                for (int i = 0; i < methodInfoInvokeParameters.Length; i++)
                {
                    var parameterInfo = methodInfoParameters[i + parameterOffset];
                    var parameterInvokeInfo = methodInfoInvokeParameters[i];

                    var parameterType = parameterInfo.ParameterType;

                    // Check if the first parameter is a context parameter.
                    if (i == 0)
                    {
                        // Only the first parameter can be a context. When it is, it is skipped, so
                        // it never becomes an input or output argument and clients never see it.
                        _hasContextParameter = parameterType == typeof(OpcContext);

                        if (!_hasContextParameter)
                        {
                            _hasContextParameter = parameterType == typeof(OpcMethodContext);
                        }

                        if (!_hasContextParameter)
                        {
                            _hasContextParameter = parameterType.IsSubclassOf(typeof(OpcMethodContext));
                        }

                        if (_hasContextParameter) continue;
                    }

                    var argument = ConvertToArgument(parameterInfo, parameterInvokeInfo);

                    _arguments.Add(argument);

                    // An out parameter is output only. A ref parameter reaches the IsByRef check
                    // below and is recorded as both input and output.
                    if (parameterInfo.IsOut)
                    {
                        outputArgs.Add(argument);
                        continue;
                    }

                    inputArgs.Add(argument);

                    if (parameterType.IsByRef)
                    {
                        outputArgs.Add(argument);
                        continue;
                    }
                }

                var returnParameterInfo = methodInfo.ReturnParameter;
                var returnParameterInvokeInfo = methodInfoInvoke.ReturnParameter;

                // Check if the method has any return type and create an output argument
                // if this is the case.
                if (returnParameterInfo != null || returnParameterInvokeInfo != null)
                {
                    // Both return types must be non-void before a return argument is created. A
                    // void method therefore adds no extra output position.
                    if (returnParameterInfo?.ParameterType != typeof(void))
                    {
                        if (returnParameterInvokeInfo?.ParameterType != typeof(void))
                        {
                            _returnArgument = ConvertToArgument(returnParameterInfo, returnParameterInvokeInfo);
                            outputArgs.Add(_returnArgument);
                        }
                    }
                }

                // Create read only argument collections for entries in the input and output arguments list.
                _inputArguments = new OpcReadOnlyArgumentCollection(inputArgs);
                _outputArguments = new OpcReadOnlyArgumentCollection(outputArgs);
            }

            /// <summary>
            /// Gets arguments for invoking the method specified through the callback of the current node.
            /// </summary>
            private object[] GetInvocationArguments(OpcMethodContext context, IList<object> inputArguments, IList<object> outputArguments)
            {
                // Add the context as first argument if one is present.
                var invokeArguments = new List<object>();
                if (_hasContextParameter)
                {
                    invokeArguments.Add(context);
                }

                // Parameter types of the target method, minus the context parameter, so index i
                // lines up with _arguments[i]. For a method bound to a static method with a bound
                // first parameter, Method.GetParameters() also lists that first parameter, so the
                // types can be shifted by the offset that CreateArguments allowed for.
                var invokeValues = _method.Method.GetParameters().Select(q => q.ParameterType).Skip(_hasContextParameter ? 1 : 0).ToArray();

                int inputArgsIndex = 0;
                int outputArgsIndex = 0;

                for (int i = 0; i < _arguments.Count; i++)
                {
                    object value = null;

                    var invokeValue = invokeValues[i];

                    var argument = _arguments[i];

                    // Input values are taken from the incoming list in declaration order. This
                    // relies on the client sending them in the same order as _inputArguments.
                    if (_inputArguments.Contains(argument))
                    {
                        value = inputArguments[inputArgsIndex++];
                    }
                    else
                    {
                        // Out parameters get no client value. Value types receive their default
                        // instance so DynamicInvoke does not get null for a non-nullable
                        // parameter. Reference types stay null.
                        if (invokeValue.IsByRef)
                            invokeValue = invokeValue.GetElementType();

                        if (invokeValue.IsValueType)
                            value = Activator.CreateInstance(invokeValue);
                    }

                    if (_outputArguments.Contains(argument))
                    {
                        // Set the index of the current out argument to handle the resulting values of the command after execution.
                        if (_hasContextParameter)
                        {
                            // The slot index points into the invocation array, which holds the
                            // context at position 0, so argument i sits at i + 1. For example,
                            // with a context and arguments (a, out b), b is _arguments[1] and
                            // invocationArgs[2].
                            outputArguments[outputArgsIndex++] = new OutputArgumentSlot(i + 1, argument);
                        }
                        else
                        {
                            outputArguments[outputArgsIndex++] = new OutputArgumentSlot(i, argument);
                        }
                    }

                    // Primitive values are passed unchanged. Other values are converted to the
                    // parameter type, which may be the element type when the parameter is by-ref.
                    if (ValueConversions.IsPrimitiveType(invokeValue))
                    {
                        invokeArguments.Add(value);
                        continue;
                    }

                    invokeArguments.Add(ValueConversions.AsTypeWithOptions<object>(value, invokeValue, ServiceKind.Tolerant));
                }

                return invokeArguments.ToArray();
            }

            /// <summary>
            /// Converts a given .NET parameter information to an UA argument.
            /// </summary>
            private static OpcArgument ConvertToArgument(ParameterInfo parameterInfo, ParameterInfo parameterInvokeInfo)
            {
                string name = parameterInfo?.Name ?? parameterInvokeInfo?.Name;
                Type type = parameterInfo?.ParameterType ?? parameterInvokeInfo?.ParameterType;

                object defaultValue = null;

                string description = string.Empty;

                // Check if the parameter has a default value and fetch the value.
                if (parameterInfo?.HasDefaultValue ?? parameterInvokeInfo?.HasDefaultValue == true)
                {
                    defaultValue = parameterInfo?.DefaultValue ?? parameterInvokeInfo?.DefaultValue;
                }

                // Value types always get a non-null default, for example 0 for an int parameter
                // with no declared default.
                if (defaultValue == null && type?.IsValueType == true)
                {
                    defaultValue = Activator.CreateInstance(type);
                }

                var argumentAttribute = (parameterInfo != null ? AttributeExtensions.GetAttribute<OpcArgumentAttribute>(parameterInfo) : null)
                    ?? (parameterInvokeInfo != null ? AttributeExtensions.GetAttribute<OpcArgumentAttribute>(parameterInvokeInfo) : null);
                if (argumentAttribute != null)
                {
                    // Blank attribute names fall back to the parameter name. Blank descriptions
                    // become null rather than empty.
                    name = StringExtensions.TrimToNull(argumentAttribute.Name) ?? name;
                    defaultValue = argumentAttribute.DefaultValue ?? defaultValue;
                    description = StringExtensions.TrimToNull(argumentAttribute.Description);
                }

                return new OpcArgument(name, type, defaultValue, description);
            }

            /// <summary>
            /// Marks an output position with the index of its invocation array element, so the
            /// value can be read back after DynamicInvoke.
            /// </summary>
            private sealed class OutputArgumentSlot
            {
                private readonly OpcArgument _argument;
                private readonly int _index;

                public OutputArgumentSlot(int index, OpcArgument argument)
                {
                    _index = index;
                    _argument = argument;
                }

                public OpcArgument GetArgument() => _argument;

                public int GetIndex() => _index;
            }
        }

        /// <summary>
        /// Distinguishes method states created by this class from those loaded from a model, as
        /// used by InitializeAsMethod.
        /// </summary>
        internal sealed class MethodStateNode : MethodState
        {
            public MethodStateNode(IOpcNode parent) : base(NodeStateExtensions.ToNodeState(parent))
            {
            }
        }
    }
}
