using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a value of type <see cref="NodeId"/>.
    /// </summary>
    /// <seealso cref="OpcNodeContainer{Opc.Ua.NodeId}"/>
    /// <seealso cref="IOpcNodeContainer{Opc.Ua.NodeId}"/>
    /// <seealso cref="IOpcContainer{Opc.Ua.NodeId}"/>
    public class OpcNodeIdVariableNode : OpcDataVariableNode, IOpcNodeContainer<Opc.Ua.BaseDataVariableState<Opc.Ua.NodeId>>
    {
        /// <summary>
        /// Cache of the wrapper for the current value; the Value getter rebuilds it whenever the
        /// state holds a different object.
        /// </summary>
        private OpcNodeId value;

        /// <summary>
        /// Initializes static members of the <see cref="OpcNodeIdVariableNode"/> class.
        /// </summary>
        static OpcNodeIdVariableNode()
        {
            // Both registrations create the nested proxy type with a null parent, so nodes built
            // from a plain BaseDataVariableState<NodeId> or from the proxy type end up as the same
            // class.
            OpcNode.RegisterFactory<Opc.Ua.BaseDataVariableState<Opc.Ua.NodeId>>(context =>
            {
                return new OpcUaNodeIdVariableNode(null);
            });

            OpcNode.RegisterFactory<OpcUaNodeIdVariableNode>(context =>
            {
                return new OpcUaNodeIdVariableNode(null);
            });
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdVariableNode"/> class.
        /// </summary>
        /// <param name="name">The name of the variable node.</param>
        public OpcNodeIdVariableNode(OpcName name)
            : this(name, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdVariableNode"/> class.
        /// </summary>
        /// <param name="name">The name of the variable node.</param>
        /// <param name="id">The id of the variable node.</param>
        public OpcNodeIdVariableNode(OpcName name, OpcNodeId id)
            : this(name, id, OpcNodeId.Null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdVariableNode"/> class.
        /// </summary>
        /// <param name="name">The name of the variable node.</param>
        /// <param name="id">The id of the variable node.</param>
        /// <param name="value">The value of the variable node.</param>
        public OpcNodeIdVariableNode(OpcName name, OpcNodeId id, OpcNodeId value)
            : this(null, name, id, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdVariableNode"/> class.
        /// </summary>
        /// <param name="parent">The parent of the variable node.</param>
        /// <param name="name">The name of the variable node.</param>
        public OpcNodeIdVariableNode(IOpcNode parent, OpcName name)
            : this(parent, name, null, OpcNodeId.Null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdVariableNode"/> class.
        /// </summary>
        /// <param name="parent">The parent of the variable node.</param>
        /// <param name="name">The name of the variable node.</param>
        /// <param name="id">The id of the variable node.</param>
        public OpcNodeIdVariableNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, OpcNodeId.Null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdVariableNode"/> class.
        /// </summary>
        /// <param name="parent">The parent of the variable node.</param>
        /// <param name="name">The name of the variable node.</param>
        /// <param name="id">The id of the variable node.</param>
        /// <param name="value">The value of the variable node.</param>
        public OpcNodeIdVariableNode(IOpcNode parent, OpcName name, OpcNodeId id, OpcNodeId value)
            : this(new OpcUaNodeIdVariableNode(parent), null, parent, name, id)
        {
            // A ValueRank of -1 marks the value as a scalar under the OPC UA ValueRank attribute.
            this.ValueRank = -1;
            // Null is replaced by OpcNodeId.Null because the getter casts this field to
            // IOpcContainer and reads its content without a null check.
            this.value     = (value == null) ? OpcNodeId.Null : value;
            this.DataTypeId = OpcDataTypes.NodeId;
            // Assigning through the property writes the wrapped UA node id into the state, so
            // state and cache start out matching.
            this.Value      = this.value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdVariableNode"/> class.
        /// </summary>
        /// <param name="content">The base data variable state of this node.</param>
        protected internal OpcNodeIdVariableNode(Opc.Ua.BaseDataVariableState<Opc.Ua.NodeId> content)
            : this(content, null, content?.BrowseName.AsFixed())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdVariableNode"/> class.
        /// </summary>
        /// <param name="content">The base data variable state of this node.</param>
        /// <param name="model">The model of this node.</param>
        protected internal OpcNodeIdVariableNode(Opc.Ua.BaseDataVariableState<Opc.Ua.NodeId> content, OpcNodeModel model)
            : this(content, model, content?.BrowseName.AsFixed())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdVariableNode"/> class.
        /// </summary>
        /// <param name="content">The base data variable state of this node.</param>
        /// <param name="model">The model of this node.</param>
        /// <param name="name">The name of this variable.</param>
        internal OpcNodeIdVariableNode(Opc.Ua.BaseDataVariableState<Opc.Ua.NodeId> content, OpcNodeModel model, OpcName name)
            : this(content, model, name, content?.NodeId.AsFixed())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdVariableNode"/> class.
        /// </summary>
        /// <param name="content">The base data variable state of this node.</param>
        /// <param name="model">The model of this node.</param>
        /// <param name="name">The name of this variable.</param>
        /// <param name="id">The id of this variable.</param>
        internal OpcNodeIdVariableNode(Opc.Ua.BaseDataVariableState<Opc.Ua.NodeId> content, OpcNodeModel model, OpcName name, OpcNodeId id)
            : this(content, model, content?.GetParentNode(), name, id)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdVariableNode"/> class.
        /// </summary>
        /// <param name="content">The base data variable state of this node.</param>
        /// <param name="model">The model of this node.</param>
        /// <param name="parent">The parent node of this node.</param>
        /// <param name="name">The name of this variable.</param>
        internal OpcNodeIdVariableNode(Opc.Ua.BaseDataVariableState<Opc.Ua.NodeId> content, OpcNodeModel model, IOpcNode parent, OpcName name)
            : this(content, model, parent, name, content?.NodeId.AsFixed())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdVariableNode"/> class.
        /// </summary>
        /// <param name="content">The base data variable state of this node.</param>
        /// <param name="model">The model of this node.</param>
        /// <param name="parent">The parent node of this node.</param>
        /// <param name="name">The name of this variable.</param>
        /// <param name="id">The id of this variable.</param>
        internal OpcNodeIdVariableNode(Opc.Ua.BaseDataVariableState<Opc.Ua.NodeId> content, OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, model, parent, name, id)
        {
        }

        /// <summary>
        /// The explicit implementation gives container users the typed state without adding a
        /// public member.
        /// </summary>
        Opc.Ua.BaseDataVariableState<Opc.Ua.NodeId> IOpcContainer<Opc.Ua.BaseDataVariableState<Opc.Ua.NodeId>>.Content
        {
            get { return this.GetContent<Opc.Ua.BaseDataVariableState<Opc.Ua.NodeId>>(); }
        }

        /// <summary>
        /// Gets or sets the value of this node's attribute.
        /// </summary>
        /// <value>
        /// The value of this variable node.
        /// </value>
        public OpcNodeId Value
        {
            get
            {
                // The state is the source of truth; the field only caches a wrapper around the
                // state's current value.
                var content = this.GetContent<Opc.Ua.BaseDataVariableState<Opc.Ua.NodeId>>();

                var container = (IOpcContainer)this.value;
                // This is a reference comparison. The wrapper is rebuilt only when the state holds
                // a different object, so repeated reads return the same OpcNodeId. Values written
                // straight into the state show up on the next read.
                if (container.GetContent() != content.Value)
                {
                    this.value = (OpcNodeId)content.Value;
                }

                return this.value;
            }
            set
            {
                var content = this.GetContent<Opc.Ua.BaseDataVariableState<Opc.Ua.NodeId>>();
                // The state receives exactly the NodeId wrapped by value, so the next get finds
                // the same reference and returns this instance without rewrapping.
                this.value = value;

                content.Value = value.GetUaNodeId();
            }
        }

        /// <summary>
        /// Returns the node id this variable node is currently holding.
        /// </summary>
        /// <param name="context">The context this variable is read for.</param>
        /// <returns>
        /// A <see cref="OpcNodeId"/> value that defines the current node id.
        /// </returns>
        public OpcNodeId ReadTextValue(OpcReadVariableValueContext context)
        {
            // The result is cast directly, so a value of any other type throws
            // InvalidCastException.
            return (OpcNodeId)this.ReadValue(context);
        }

        /// <summary>
        /// Updates the node id of this variable node is currently holding with the
        /// specified value.
        /// </summary>
        /// <param name="context">The context this variable is written for.</param>
        /// <param name="value">The value that should be written.</param>
        public void WriteTextValue(OpcWriteVariableValueContext context, OpcNodeId value)
        {
            this.WriteValue(context, value);
        }

        /// <summary>
        /// Provides a OPC UA specific implementation of this class
        /// for proxying…
        /// </summary>
        /// <seealso cref="BaseDataVariableState{NodeId}"/>
        internal class OpcUaNodeIdVariableNode : Opc.Ua.BaseDataVariableState<Opc.Ua.NodeId>
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="OpcUaNodeIdVariableNode"/> class.
            /// </summary>
            /// <param name="parent">The parent this node will be attached to.</param>
            public OpcUaNodeIdVariableNode(IOpcNode parent)
                : base(parent.GetNodeState())
            {
                this.EnsureAwaitingProxy();
            }

            /// <summary>
            /// Support for multiple Value objects.
            /// </summary>
            protected override Opc.Ua.ServiceResult ReadValueAttribute(
                Opc.Ua.ISystemContext context,
                Opc.Ua.NumericRange indexRange,
                Opc.Ua.QualifiedName dataEncoding,
                ref object value,
                ref DateTime sourceTimestamp)
            {
                // The base read runs first and fixes status and timestamp; the code below only
                // replaces the value it produced.
                Opc.Ua.ServiceResult result = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref sourceTimestamp);

                // A null value is returned as read.
                if (value != null)
                {
                    Type type        = value.GetType();
                    Type elementType = type;

                    // For arrays the element type decides whether unwrapping applies, and each
                    // element is converted on its own.
                    if (type.IsArray)
                    {
                        elementType = type.GetElementType();
                    }

                    // Only types that implement the interface named by this key are unwrapped; all
                    // other values pass through unchanged.
                    Type interfaceType = elementType.GetInterface(OpcKey.LocalizedText_IOpcContainer);
                    if (interfaceType != null)
                    {
                        // The interface's generic argument is the wrapped type. For elements
                        // implementing IOpcContainer<X>, the result is an X[] of the same length.
                        elementType = (interfaceType.GetGenericArguments())[0];

                        if (type.IsArray)
                        {
                            Array values    = (Array)value;
                            // Slots whose source element is not a container keep the array's
                            // default value, which is null for reference types.
                            Array elements  = (Array)Activator.CreateInstance(elementType.MakeArrayType(), values.Length);

                            for (int i = 0; i < values.Length; i++)
                            {
                                IOpcContainer container = values.GetValue(i) as IOpcContainer;
                                if (container != null)
                                {
                                    elements.SetValue(container.Content, i);
                                }
                            }

                            value = elements;
                        }
                        else
                        {
                            IOpcContainer container = value as IOpcContainer;
                            if (container == null)
                            {
                                value = null;
                            }
                            else
                            {
                                // The stack gets the wrapped content, not the wrapper.
                                value = container.Content;
                            }
                        }
                    }
                }

                return result;
            }

            protected override Opc.Ua.ServiceResult WriteValueAttribute(
                Opc.Ua.ISystemContext context,
                Opc.Ua.NumericRange indexRange,
                object value,
                Opc.Ua.StatusCode statusCode,
                DateTime sourceTimestamp)
            {
                // Values are converted only when the variable's DataType is DataValue; every other
                // write reaches the base unchanged.
                if (this.DataType == Opc.Ua.DataTypeIds.DataValue)
                {
                    // Three shapes are handled: a DataValue array, a single DataValue, and any
                    // other object. Each ends as null, an OpcValue or an OpcValue[].
                    var values = value as Opc.Ua.DataValue[];
                    if (values == null)
                    {
                        var dataValue = value as Opc.Ua.DataValue;
                        if (dataValue == null)
                        {
                            // A value that is not a DataValue is wrapped as the payload of a new
                            // OpcValue, unless it is null or already wrapped.
                            if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                                value = new OpcValue(value);
                        }
                        else
                        {
                            value = new OpcValue(dataValue);
                        }
                    }
                    else
                    {
                        // Null entries stay null. For example, DataValue[3] with a null middle
                        // entry becomes OpcValue[3] with a null middle slot.
                        var copy = new OpcValue[values.Length];
                        for (int i = 0; i < values.Length; i++)
                        {
                            Opc.Ua.DataValue item = values[i];
                            if (item != null)
                            {
                                copy[i] = new OpcValue(item);
                            }
                        }

                        value = copy;
                    }
                }

                // The base write always runs, with the converted value when DataType is DataValue.
                return base.WriteValueAttribute(context, indexRange, value, statusCode, sourceTimestamp);
            }
        }
    }
}
