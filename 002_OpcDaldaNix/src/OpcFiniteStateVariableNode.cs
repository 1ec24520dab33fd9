using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an instance of <see cref="OpcFiniteStateVariableNode"/>.
    /// </summary>
    /// <seealso cref="OpcFiniteStateMachineNode"/>
    [DebuggerDisplay("FiniteState = {Value}, DisplayName = {EffectiveDisplayName}")]
    public class OpcFiniteStateVariableNode : OpcStateVariableNode, IStateBacked<Opc.Ua.FiniteStateVariableState>, IOpcContainer<Opc.Ua.FiniteStateVariableState>, IOpcContainer
    {
        /// <summary>
        /// Registers factories for both the stack type and the adapter type. Either way, a
        /// parentless adapter is produced.
        /// </summary>
        static OpcFiniteStateVariableNode()
        {
            /// <summary>
            /// Initializes the <see cref="OpcFiniteStateVariableNode"/> class.
            /// </summary>
            OpcNode.RegisterFactory<Opc.Ua.FiniteStateVariableState>(context => new OpcFiniteStateVariableNode.StateVariableAdapter(null));
            OpcNode.RegisterFactory<StateVariableAdapter>(context => new OpcFiniteStateVariableNode.StateVariableAdapter(null));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteStateVariableNode"/> class.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        public OpcFiniteStateVariableNode(OpcName name)
            : this(name, (OpcNodeId) null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteStateVariableNode"/> class.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="value">The value of the node.</param>
        public OpcFiniteStateVariableNode(OpcName name, OpcText value)
            : this(name, null, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteStateVariableNode"/> class.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The id of the node.</param>
        public OpcFiniteStateVariableNode(OpcName name, OpcNodeId id)
            : this(name, id, OpcText.Null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteStateVariableNode"/> class.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The id of the node.</param>
        /// <param name="value">The value of the node.</param>
        public OpcFiniteStateVariableNode(OpcName name, OpcNodeId id, OpcText value)
            : this(null, name, id, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteStateVariableNode"/> class.
        /// </summary>
        /// <param name="parent">The parent node.</param>
        /// <param name="name">The name of the node.</param>
        public OpcFiniteStateVariableNode(IOpcNode parent, OpcName name)
            : this(parent, name, OpcText.Null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteStateVariableNode"/> class.
        /// </summary>
        /// <param name="parent">The parent node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="value">The value of the node.</param>
        public OpcFiniteStateVariableNode(IOpcNode parent, OpcName name, OpcText value)
            : this(parent, name, null, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteStateVariableNode"/> class.
        /// </summary>
        /// <param name="parent">The parent node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The id of the node.</param>
        public OpcFiniteStateVariableNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, OpcText.Null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteStateVariableNode"/> class.
        /// </summary>
        /// <param name="parent">The parent node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The id of the node.</param>
        /// <param name="value">The value of the node.</param>
        public OpcFiniteStateVariableNode(IOpcNode parent, OpcName name, OpcNodeId id, OpcText value)
            : this(
                 new OpcFiniteStateVariableNode.StateVariableAdapter(parent), parent, name, id)
        {
            this.Value = value;
        }

        /// <summary>
        /// When content is null, the name and id passed on are null and no exception is thrown
        /// here.
        /// </summary>
        internal OpcFiniteStateVariableNode(Opc.Ua.FiniteStateVariableState content)
            : this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null)
        {
        }

        internal OpcFiniteStateVariableNode(Opc.Ua.FiniteStateVariableState content, OpcName name)
            : this(content, name, content != null ? NodeIdConverter.ToOpcNodeId(content.NodeId) : null)
        {
        }

        internal OpcFiniteStateVariableNode(Opc.Ua.FiniteStateVariableState content, OpcName name, OpcNodeId id)
            : this(content, NodeStateBinder.GetParentNode(content), name, id)
        {
        }

        internal OpcFiniteStateVariableNode(Opc.Ua.FiniteStateVariableState content, IOpcNode parent, OpcName name)
            : this(content, parent, name, content != null ? NodeIdConverter.ToOpcNodeId(content.NodeId) : null)
        {
        }

        [SuppressMessage("Critical Code Smell", "S3776:Cognitive Complexity of methods should not be too high", Justification = "Needed for initialization")]
        internal OpcFiniteStateVariableNode(Opc.Ua.FiniteStateVariableState content, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, parent, name, id)
        {
        }

        Opc.Ua.FiniteStateVariableState IOpcContainer<Opc.Ua.FiniteStateVariableState>.Content
        {
            get { return this.GetState<Opc.Ua.FiniteStateVariableState>(); }
        }

        /// <summary>
        /// Gets or sets the id of the variable.
        /// </summary>
        /// <value>
        /// The variable id of the node.
        /// </value>
        public OpcNodeId VariableId
        {
            // The base value is returned only when it is an OpcNodeId. Any other type reads as
            // null.
            get => base.VariableId as OpcNodeId;
            set => base.VariableId = value;
        }

        /// <inheritdoc/>
        protected override OpcNodeId DefaultTypeDefinitionId => OpcVariableTypes.FiniteStateVariableId;

        private protected override void PreserveAndCreate(OpcContext context)
        {
            // The base call runs first so the stored state exists. The Id property child is
            // wrapped only if the state has one.
            base.PreserveAndCreate(context);
            var field = this.GetState<Opc.Ua.FiniteStateVariableState>().Id;
            if (field != null)
            {
                this.VariableIdNode =
                    new OpcNodeIdPropertyNode(field, (OpcName) field.BrowseName, OpcNodeId.Null);
            }
        }

        internal sealed class StateVariableAdapter : FiniteStateVariableState
        {
            public StateVariableAdapter(IOpcNode node)
                : base(NodeStateBinder.ToNodeState(node))
            {
            }

            /// <summary>
            /// After the base read, values that wrap stack content are replaced by that content
            /// before being returned. Null values pass through untouched.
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
                // For arrays, the element type is inspected rather than the array type.
                if (elementType.IsArray)
                {
                    elementType = elementType.GetElementType();
                }

                var @interface = elementType.GetInterface(StringTable.Lookup(414791958));
                if (@interface != null)
                {
                    // The first generic argument of the matched interface is taken as the content
                    // type used for the result array.
                    elementType = @interface.GetGenericArguments()[0];
                    if (valueType.IsArray)
                    {
                        var sourceArray = (Array) value;
                        var contentArray = (Array) Activator.CreateInstance(elementType.MakeArrayType(), sourceArray.Length);
                        for (index = 0; index < sourceArray.Length; index++)
                        {
                            // Elements that are not containers stay at their default value in the
                            // new array. Null elements are left as null.
                            if (sourceArray.GetValue(index) is IOpcContainer opcContainer)
                            {
                                contentArray.SetValue(opcContainer.Content, index);
                            }
                        }

                        value = contentArray;
                    }
                    else
                    {
                        // A scalar that is not a container becomes null.
                        value = (value as IOpcContainer)?.Content;
                    }
                }

                return sr;
            }

            protected override Opc.Ua.ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, object value, StatusCode statusCode, DateTime timestamp)
            {
                // Conversion happens only when the variable's data type is DataValue. Every other
                // type is written unchanged.
                if (base.DataType == DataTypeIds.DataValue)
                {
                    if (value is DataValue[] dataValues)
                    {
                        // Null entries are left null in the result. The array keeps the same
                        // length as the input.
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
                        // A plain value that is not a DataValue is wrapped as an OpcValue as well.
                        value = new OpcValue(value);
                    }
                }

                return base.WriteValueAttribute(context, indexRange, value, statusCode, timestamp);
            }
        }
    }
}
