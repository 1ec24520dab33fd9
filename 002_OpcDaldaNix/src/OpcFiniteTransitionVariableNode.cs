using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// A finite transition variable that exposes its value and transition time. It is backed by a
    /// FiniteTransitionVariableState.
    /// </summary>
    [DebuggerDisplay("FiniteTransition = {Value}, Time = {TransitionTime}")]
    public class OpcFiniteTransitionVariableNode : OpcTransitionVariableNode, IStateBacked<Opc.Ua.FiniteTransitionVariableState>, IOpcContainer<Opc.Ua.FiniteTransitionVariableState>, IOpcContainer
    {
        /// <summary>
        /// Registers factories for both the stack type and the adapter type. Both factories create
        /// a parentless adapter.
        /// </summary>
        static OpcFiniteTransitionVariableNode()
        {
            ///<summary>
            /// Initializes the <see cref="OpcFiniteTransitionVariableNode"/> class.
            /// </summary>
            OpcNode.RegisterFactory<Opc.Ua.FiniteTransitionVariableState>(context => new OpcFiniteTransitionVariableNode.TransitionVariableAdapter(null));
            OpcNode.RegisterFactory<TransitionVariableAdapter>(context => new OpcFiniteTransitionVariableNode.TransitionVariableAdapter(null));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteTransitionVariableNode"/> class.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        public OpcFiniteTransitionVariableNode(OpcName name)
            : this(name, (OpcNodeId) null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteTransitionVariableNode"/> class.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="value">The value of the node.</param>
        public OpcFiniteTransitionVariableNode(OpcName name, OpcText value)
            : this(name, null, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteTransitionVariableNode"/> class.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The id of the node.</param>
        public OpcFiniteTransitionVariableNode(OpcName name, OpcNodeId id)
            : this(name, id, OpcText.Null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteTransitionVariableNode"/> class.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The id of the node.</param>
        /// <param name="value">The value of the node.</param>
        public OpcFiniteTransitionVariableNode(OpcName name, OpcNodeId id, OpcText value)
            : this(null, name, id, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteTransitionVariableNode"/> class.
        /// </summary>
        /// <param name="parent">The parent node.</param>
        /// <param name="name">The name of the node.</param>
        public OpcFiniteTransitionVariableNode(IOpcNode parent, OpcName name)
            : this(parent, name, OpcText.Null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteTransitionVariableNode"/> class.
        /// </summary>
        /// <param name="parent">The parent node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="value">The value of the node.</param>
        public OpcFiniteTransitionVariableNode(IOpcNode parent, OpcName name, OpcText value)
            : this(parent, name, null, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteTransitionVariableNode"/> class.
        /// </summary>
        /// <param name="parent">The parent node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The id of the node.</param>
        public OpcFiniteTransitionVariableNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, OpcText.Null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteTransitionVariableNode"/> class.
        /// </summary>
        /// <param name="parent">The parent node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The id of the node.</param>
        /// <param name="value">The value of the node.</param>
        public OpcFiniteTransitionVariableNode(IOpcNode parent, OpcName name, OpcNodeId id, OpcText value)
            : this(
                 new OpcFiniteTransitionVariableNode.TransitionVariableAdapter(parent), parent, name, id)
        {
            this.Value = value;
        }

        /// <summary>
        /// When content is null, the name and id passed on are null and no exception is thrown
        /// here.
        /// </summary>
        internal OpcFiniteTransitionVariableNode(Opc.Ua.FiniteTransitionVariableState content)
            : this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null)
        {
        }

        internal OpcFiniteTransitionVariableNode(Opc.Ua.FiniteTransitionVariableState content, OpcName name)
            : this(content, name, content != null ? NodeIdConverter.ToOpcNodeId(content.NodeId) : null)
        {
        }

        internal OpcFiniteTransitionVariableNode(Opc.Ua.FiniteTransitionVariableState content, OpcName name, OpcNodeId id)
            : this(content, NodeStateBinder.GetParentNode(content), name, id)
        {
        }

        internal OpcFiniteTransitionVariableNode(Opc.Ua.FiniteTransitionVariableState content, IOpcNode parent, OpcName name)
            : this(content, parent, name, content != null ? NodeIdConverter.ToOpcNodeId(content.NodeId) : null)
        {
        }

        [SuppressMessage("Critical Code Smell", "S3776:Cognitive Complexity of methods should not be too high", Justification = "Needed for initialization")]
        internal OpcFiniteTransitionVariableNode(Opc.Ua.FiniteTransitionVariableState content, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, parent, name, id)
        {
        }

        Opc.Ua.FiniteTransitionVariableState IOpcContainer<Opc.Ua.FiniteTransitionVariableState>.Content
        {
            get { return this.GetState<Opc.Ua.FiniteTransitionVariableState>(); }
        }

        /// <summary>
        /// Gets or sets the id of the variable.
        /// </summary>
        /// <value>
        /// The variable id of the node.
        /// </value>
        public OpcNodeId VariableId
        {
            // Yields null whenever the base variable id is not an OpcNodeId.
            get => base.VariableId as OpcNodeId;
            set => base.VariableId = value;
        }

        /// <inheritdoc/>
        protected override OpcNodeId DefaultTypeDefinitionId => OpcVariableTypes.FiniteTransitionVariableId;

        private protected override void PreserveAndCreate(OpcContext context)
        {
            // The base call must run first, because it creates the stored state whose Id child is
            // wrapped here.
            base.PreserveAndCreate(context);
            var field = this.GetState<Opc.Ua.FiniteTransitionVariableState>().Id;
            if (field != null)
            {
                this.VariableIdNode =
                    new OpcNodeIdPropertyNode(field, (OpcName) field.BrowseName, OpcNodeId.Null);
            }
        }

        internal sealed class TransitionVariableAdapter : FiniteTransitionVariableState
        {
            public TransitionVariableAdapter(IOpcNode node)
                : base(NodeStateBinder.ToNodeState(node))
            {
            }

            /// <summary>
            /// This works the same way as the finite state variable. After the base read, wrapped
            /// values are unwrapped to their stack content, and null returns early.
            /// </summary>
            protected override Opc.Ua.ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange, QualifiedName dataEncoding, ref object value, ref System.DateTime targetTimestamp)
            {
                int index;
                var sr = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref targetTimestamp);
                if (value == null)
                {
                    return sr;
                }

                Type valueType;
                var elementType = valueType = value.GetType();
                if (elementType.IsArray)
                {
                    elementType = elementType.GetElementType();
                }

                // The interface is looked up on the element type, so arrays of wrappers are
                // handled too.
                var @interface = elementType.GetInterface(StringTable.Lookup(414791958));
                if (@interface != null)
                {
                    elementType = @interface.GetGenericArguments()[0];
                    if (valueType.IsArray)
                    {
                        var sourceArray = (Array) value;
                        // The result array is sized to the input. Entries that are not containers
                        // stay at their default value.
                        var contentArray = (Array) Activator.CreateInstance(elementType.MakeArrayType(), sourceArray.Length);
                        for (index = 0; index < sourceArray.Length; index++)
                        {
                            if (sourceArray.GetValue(index) is IOpcContainer opcContainer)
                            {
                                contentArray.SetValue(opcContainer.Content, index);
                            }
                        }

                        value = contentArray;
                    }
                    else
                    {
                        // A scalar value that is not a container reads as null.
                        value = (value as IOpcContainer)?.Content;
                    }
                }

                return sr;
            }

            protected override Opc.Ua.ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, object value, StatusCode statusCode, DateTime timestamp)
            {
                // Only DataValue-typed variables are converted. All other writes go to the base
                // unchanged.
                if (base.DataType == DataTypeIds.DataValue)
                {
                    if (value is DataValue[] dataValues)
                    {
                        // The array keeps its length, and null entries stay null.
                        var opcValues = new OpcValue[dataValues.Length];
                        for (int i = 0; i < dataValues.Length; i++)
                        {
                            var dataValue = dataValues[i];
                            if (dataValue != null)
                            {
                                opcValues[i] = new OpcValue(dataValue);
                            }
                        }

                        value = opcValues;
                    }
                    else if (value is DataValue first)
                    {
                        value = new OpcValue(first);
                    }
                    else if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                    {
                        // Values that are not DataValue are also wrapped in OpcValue before the
                        // base write, unless they are null or already wrapped.
                        value = new OpcValue(value);
                    }
                }

                return base.WriteValueAttribute(context, indexRange, value, statusCode, timestamp);
            }
        }
    }
}
