#pragma warning disable IDE0060 // Remove unused parameter

using System;
using System.Reflection;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   A type that defines the OPC UA <b>AnalogUnitRangeType</b> variable type.
    /// </summary>
    [OpcNodeType(17570u)]
    public class OpcAnalogUnitRangeNode :
        OpcAnalogItemNode,
        IOpcNodeContainer<Opc.Ua.AnalogUnitRangeState>
    {
        /// <summary>
        /// Runs once, before the class is first used, and registers how the stack-side state for
        /// this node type is created.
        /// </summary>
        static OpcAnalogUnitRangeNode()
        {
            // Both the stack state type and the inner subclass map to the inner subclass, so state
            // created through either key gets the read and write conversions below. These
            // factories pass no parent.
            RegisterFactory<Opc.Ua.AnalogUnitRangeState>(context => new OpcUaAnalogUnitRangeNode(parent: null));
            RegisterFactory<OpcUaAnalogUnitRangeNode>(context => new OpcUaAnalogUnitRangeNode(parent: null));
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode"/>
        ///   class using the specified <paramref name="name"/>.
        /// </summary>
        /// <param name="name">The name of this node.</param>
        public OpcAnalogUnitRangeNode(OpcName name) : this(name, null)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode"/>
        ///   class using the specified <paramref name="name"/> and <paramref name="value"/>.
        /// </summary>
        /// <param name="name">The name of this node.</param>
        /// <param name="value">The initial value of this node.</param>
        public OpcAnalogUnitRangeNode(OpcName name, object value) : this(name, null, value)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode"/>
        ///   class using the specified <paramref name="name"/> and <paramref name="id"/>.
        /// </summary>
        /// <param name="name">The name of this node.</param>
        /// <param name="id">The identifier of this node.</param>
        public OpcAnalogUnitRangeNode(OpcName name, OpcNodeId id) : this(name, id, null)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode"/>
        ///   class using the specified <paramref name="name"/>, <paramref name="id"/> and <paramref name="value"/>.
        /// </summary>
        /// <param name="name">The name of this node.</param>
        /// <param name="id">The identifier of this node.</param>
        /// <param name="value">The initial value of this node.</param>
        public OpcAnalogUnitRangeNode(OpcName name, OpcNodeId id, object value) : this((IOpcNode)null, name, id, value)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode"/>
        ///   class using the specified <paramref name="parent"/> and <paramref name="name"/>.
        /// </summary>
        /// <param name="parent">The parent node of this node.</param>
        /// <param name="name">The name of this node.</param>
        public OpcAnalogUnitRangeNode(IOpcNode parent, OpcName name) : this(parent, name, (object)null)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode"/>
        ///   class using the specified <paramref name="name"/>, <paramref name="parent"/> and <paramref name="value"/>.
        /// </summary>
        /// <param name="parent">The parent node of this node.</param>
        /// <param name="name">The name of this node.</param>
        /// <param name="value">The initial value of this node.</param>
        public OpcAnalogUnitRangeNode(IOpcNode parent, OpcName name, object value) : this(parent, name, null, value)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode"/>
        ///   class using the specified <paramref name="parent"/>, <paramref name="name"/> and <paramref name="id"/>.
        /// </summary>
        /// <param name="parent">The parent node of this node.</param>
        /// <param name="name">The name of this node.</param>
        /// <param name="id">The identifier of this node.</param>
        public OpcAnalogUnitRangeNode(IOpcNode parent, OpcName name, OpcNodeId id) : this(parent, name, id, null)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode"/>
        ///   class using the specified <paramref name="parent"/>, <paramref name="name"/>, <paramref name="id"/> and <paramref name="value"/>.
        /// </summary>
        /// <param name="parent">The parent node of this node.</param>
        /// <param name="name">The name of this node.</param>
        /// <param name="id">The identifier of this node.</param>
        /// <param name="value">The initial value of this node.</param>
        public OpcAnalogUnitRangeNode(IOpcNode parent, OpcName name, OpcNodeId id, object value)
            : this(new OpcUaAnalogUnitRangeNode(parent), null, parent, name, id)
        {
            // Defaults come from the initial value and are set before the value ranges. A null
            // value still reaches this call.
            this.InitializeVariableDefaultsByValue(value);

            // The ranges follow the runtime type of the value, not its declared type. For example,
            // an int passed as object gives int ranges.
            var valueType = value?.GetType();

            // A null initial value has no type, so range setup is skipped.
            if (valueType != null)
                InitializeValueRanges(valueType);
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode"/>
        ///   class using the specified server <paramref name="content"/>.
        /// </summary>
        /// <param name="content">The OPC UA object which contains the content of this node.</param>
        protected internal OpcAnalogUnitRangeNode(Opc.Ua.AnalogUnitRangeState content) : this(content, null, content?.BrowseName.AsFixed())
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode"/>
        ///   class using the specified server <paramref name="content"/> and <paramref name="model"/>.
        /// </summary>
        /// <param name="content">The OPC UA object which contains the content of this node.</param>
        /// <param name="model">The node model of this node.</param>
        protected internal OpcAnalogUnitRangeNode(Opc.Ua.AnalogUnitRangeState content, OpcNodeModel model) : this(content, model, content?.BrowseName.AsFixed())
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode"/>
        ///   class using the specified server <paramref name="content"/>, <paramref name="model"/> and <paramref name="name"/>.
        /// </summary>
        /// <param name="content">The OPC UA object which contains the content of this node.</param>
        /// <param name="model">The node model of this node.</param>
        /// <param name="name">The specific name of the node which should be resolved.</param>
        internal OpcAnalogUnitRangeNode(Opc.Ua.AnalogUnitRangeState content, OpcNodeModel model, OpcName name) : this(content, model, name, content?.NodeId.AsFixed())
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode"/>
        ///   class using the specified server <paramref name="content"/>, <paramref name="model"/>, <paramref name="name"/> and <paramref name="id"/>.
        /// </summary>
        /// <param name="content">The OPC UA object which contains the content of this node.</param>
        /// <param name="model">The node model of this node.</param>
        /// <param name="name">The specific name of the node which should be resolved.</param>
        /// <param name="id">The specific identifier of the node which should be resolved.</param>
        internal OpcAnalogUnitRangeNode(Opc.Ua.AnalogUnitRangeState content, OpcNodeModel model, OpcName name, OpcNodeId id) : this(content, model, content.GetParentNode(), name, id)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode"/>
        ///   class using the specified server <paramref name="content"/>, <paramref name="model"/>, <paramref name="parent"/> and <paramref name="name"/>.
        /// </summary>
        /// <param name="content">The OPC UA object which contains the content of this node.</param>
        /// <param name="model">The node model of this node.</param>
        /// <param name="parent">The specific parent node of this node which should be resolved.</param>
        /// <param name="name">The specific name of the node which should be resolved.</param>
        internal OpcAnalogUnitRangeNode(Opc.Ua.AnalogUnitRangeState content, OpcNodeModel model, IOpcNode parent, OpcName name) : this(content, model, parent, name, content?.NodeId.AsFixed())
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode"/>
        ///   class using the specified server <paramref name="content"/>, <paramref name="model"/>, <paramref name="parent"/>, <paramref name="name"/> and <paramref name="id"/>.
        /// </summary>
        /// <param name="content">The OPC UA object which contains the content of this node.</param>
        /// <param name="model">The node model of this node.</param>
        /// <param name="parent">The specific parent node of this node which should be resolved.</param>
        /// <param name="name">The specific name of the node which should be resolved.</param>
        /// <param name="id">The specific identifier of the node which should be resolved.</param>
        internal OpcAnalogUnitRangeNode(Opc.Ua.AnalogUnitRangeState content, OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id) : base(content, model, parent, name, id)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode"/>
        ///   class using the specified <paramref name="model"/> and <paramref name="name"/>.
        /// </summary>
        /// <param name="model">The custom model of the new node.</param>
        /// <param name="name">The name of the new node.</param>
        protected OpcAnalogUnitRangeNode(OpcNodeModel model, OpcName name) : this(model, name, null)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode"/>
        ///   class using the specified <paramref name="model"/>, <paramref name="name"/> and <paramref name="value"/>.
        /// </summary>
        /// <param name="model">The custom model of the new node.</param>
        /// <param name="name">The name of the new node.</param>
        /// <param name="value">The initial value of the new node.</param>
        protected OpcAnalogUnitRangeNode(OpcNodeModel model, OpcName name, object value) : this(model, name, null, value)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode"/>
        ///   class using the specified <paramref name="model"/>, <paramref name="name"/> and <paramref name="id"/>.
        /// </summary>
        /// <param name="model">The custom model of the new node.</param>
        /// <param name="name">The name of the new node.</param>
        /// <param name="id">The identifier of the new node.</param>
        protected OpcAnalogUnitRangeNode(OpcNodeModel model, OpcName name, OpcNodeId id) : this(model, name, id, null)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode"/>
        ///   class using the specified <paramref name="model"/>, <paramref name="name"/>, <paramref name="id"/> and <paramref name="value"/>.
        /// </summary>
        /// <param name="model">The custom model of the new node.</param>
        /// <param name="name">The name of the new node.</param>
        /// <param name="id">The identifier of this node.</param>
        /// <param name="value">The initial value of the new node.</param>
        protected OpcAnalogUnitRangeNode(OpcNodeModel model, OpcName name, OpcNodeId id, object value)
            : this(model, null, name, id, value)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode"/>
        ///   class using the specified <paramref name="model"/>, <paramref name="parent"/> and <paramref name="name"/>.
        /// </summary>
        /// <param name="model">The custom model of the new node.</param>
        /// <param name="parent">The parent node of the new node.</param>
        /// <param name="name">The name of the new node.</param>
        protected OpcAnalogUnitRangeNode(OpcNodeModel model, IOpcNode parent, OpcName name) : this(model, parent, name, (object)null)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode"/>
        ///   class using the specified <paramref name="model"/>, <paramref name="parent"/>, <paramref name="name"/> and <paramref name="value"/>.
        /// </summary>
        /// <param name="model">The custom model of the new node.</param>
        /// <param name="parent">The parent node of the new node.</param>
        /// <param name="name">The name of the new node.</param>
        /// <param name="value">The initial value of the new node.</param>
        protected OpcAnalogUnitRangeNode(OpcNodeModel model, IOpcNode parent, OpcName name, object value) : this(model, parent, name, null, value)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode"/>
        ///   class using the specified <paramref name="model"/>, <paramref name="parent"/>, <paramref name="name"/> and <paramref name="id"/>.
        /// </summary>
        /// <param name="model">The custom model of the new node.</param>
        /// <param name="parent">The parent node of the new node.</param>
        /// <param name="name">The name of the new node.</param>
        /// <param name="id">The identifier of the new node.</param>
        protected OpcAnalogUnitRangeNode(OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id) : this(model, parent, name, id, null)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode"/>
        ///   class using the specified <paramref name="model"/>, <paramref name="parent"/>, <paramref name="name"/>, <paramref name="id"/> and <paramref name="value"/>.
        /// </summary>
        /// <param name="model">The custom model of the new node.</param>
        /// <param name="parent">The parent node of the new node.</param>
        /// <param name="name">The name of the new node.</param>
        /// <param name="id">The identifier of the new node.</param>
        /// <param name="value">The initial value of the new node.</param>
        protected OpcAnalogUnitRangeNode(OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id, object value) : this(new OpcUaAnalogUnitRangeNode(parent), model, parent, name, id)
        {
            // This is the same value-based setup as in the public constructor, applied to a node
            // built on the custom model.
            this.InitializeVariableDefaultsByValue(value);

            var valueType = value?.GetType();

            // As above, a null value leaves the ranges unset.
            if (valueType != null)
                InitializeValueRanges(valueType);
        }

        /// <summary>
        /// Typed view of the stack content. It is fetched through GetContent on each access rather
        /// than held in a field.
        /// </summary>
        Opc.Ua.AnalogUnitRangeState IOpcContainer<Opc.Ua.AnalogUnitRangeState>.Content => GetContent<Opc.Ua.AnalogUnitRangeState>();

        /// <summary>
        /// Type definition that this node reports by default.
        /// </summary>
        protected override OpcNodeId DefaultTypeDefinitionId => OpcVariableTypes.AnalogUnitRangeId;

        #region Inline Classes

        /// <summary>
        /// Stack state subclass. On reads it turns wrapper objects into stack objects, and on
        /// writes it turns stack DataValues into OpcValue.
        /// </summary>
        internal class OpcUaAnalogUnitRangeNode : Opc.Ua.AnalogUnitRangeState
        {
            /// <summary>
            /// The parent's stack state becomes the stack parent. The factories reach this
            /// constructor with a null parent.
            /// </summary>
            public OpcUaAnalogUnitRangeNode(IOpcNode parent) : base(parent.GetNodeState())
            {
                this.EnsureAwaitingProxy<OpcUaAnalogUnitRangeNode>();
            }

            /// <summary>
            /// The stack read runs first, and then only the returned value is rewritten. Status and
            /// timestamp come from the base read.
            /// </summary>
            protected override Opc.Ua.ServiceResult ReadValueAttribute(Opc.Ua.ISystemContext context, Opc.Ua.NumericRange indexRange, Opc.Ua.QualifiedName dataEncoding, ref object value, ref DateTime sourceTimestamp)
            {
                var result = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref sourceTimestamp);

                // A null read result passes through unchanged.
                if (value != null)
                {
                    var valueType = value.GetType();
                    var itemType = valueType;

                    // For arrays, the element type decides whether any conversion happens. An
                    // array whose element type is not a container is returned as read.
                    if (valueType.IsArray)
                        itemType = valueType.GetElementType();

                    // The lookup uses the name of the open generic, so it matches any closed
                    // IOpcContainer<X> that the type implements.
                    var itemContainerType = itemType.GetInterface(typeof(IOpcContainer<>).FullName);

                    if (itemContainerType != null)
                    {
                        // X, the content type of the wrapper, becomes the element type of the
                        // outgoing array.
                        itemType = itemContainerType.GetGenericArguments()[0];

                        if (valueType.IsArray)
                        {
                            var valueArray = (Array)value;
                            var valueIndex = 0;

                            // The new array has the same length as the read array, so indexes line
                            // up. For example, 3 wrappers give a 3-element X[].
                            var nodeArray = (Array)Activator.CreateInstance(itemType.MakeArrayType(), valueArray.Length);

                            while (valueIndex < valueArray.Length)
                            {
                                // Null elements, and elements that are not containers, leave the
                                // default null at their index.
                                if (valueArray.GetValue(valueIndex) is IOpcContainer nodeContainer)
                                    nodeArray.SetValue(nodeContainer.Content, valueIndex);

                                valueIndex++;
                            }

                            // The stack receives an X[] in place of the wrapper array.
                            value = nodeArray;
                        }
                        else
                        {
                            // A single wrapper is replaced by its content. If it does not cast to
                            // IOpcContainer, the value becomes null.
                            value = (value as IOpcContainer)?.Content;
                        }
                    }
                }

                // The status from the base read is returned even when the value was rewritten.
                return result;
            }

            /// <summary>
            /// Before the base write, stack DataValue payloads are wrapped as OpcValue, but only
            /// for variables whose data type is DataValue.
            /// </summary>
            protected override Opc.Ua.ServiceResult WriteValueAttribute(Opc.Ua.ISystemContext context, Opc.Ua.NumericRange indexRange, object value, StatusCode statusCode, DateTime sourceTimestamp)
            {
                // For any other data type, the value reaches the base write unchanged.
                if ((object)this.DataType == Opc.Ua.DataTypeIds.DataValue)
                {
                    // The array keeps its length, and a null DataValue stays null at its index.
                    // For example, [a, null, b] becomes [OpcValue(a), null, OpcValue(b)].
                    if (value is Opc.Ua.DataValue[] uaValues)
                    {
                        var opcValues = new OpcValue[uaValues.Length];

                        for (int i = 0; i < uaValues.Length; i++)
                        {
                            var uaValue = uaValues[i];

                            if (uaValue != null)
                                opcValues[i] = new OpcValue(uaValue);
                        }

                        value = opcValues;
                    }
                    else if (value is Opc.Ua.DataValue uaValue)
                    {
                        // A single DataValue is wrapped on its own.
                        value = new OpcValue(uaValue);
                    }
                    else if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                    {
                        // Any other payload, except null and values already wrapped, is wrapped as
                        // is. The base write therefore receives null, an OpcValue or an OpcValue[]
                        // for this data type.
                        value = new OpcValue(value);
                    }
                }

                // Index range, status code and source timestamp are passed on unchanged.
                return base.WriteValueAttribute(context, indexRange, value, statusCode, sourceTimestamp);
            }
        }

        #endregion
    }
}
