#pragma warning disable IDE0060 // Remove unused parameter

using System;
using UA = Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents a type definition to build variable nodes of the
    ///   <see cref="OpcVariableTypes.AnalogUnitRangeId"/>
    ///   type definition.
    /// </summary>
    /// <typeparam name="T">The managed type of the values of this node.</typeparam>
    public class OpcAnalogUnitRangeNode<T> : OpcAnalogUnitRangeNode
    {
        #region Constructors (Static)

        /// <summary>
        /// Runs once for each closed T, so every T gets its own pair of factory entries.
        /// </summary>
        static OpcAnalogUnitRangeNode()
        {
            // Both the typed stack state and the inner subclass closed over T map to that
            // subclass, so typed nodes also get the read and write conversions. These factories
            // pass no parent.
            RegisterFactory<UA.AnalogUnitRangeState<T>>(context => new OpcUaAnalogUnitRangeNode<T>(parent: null));
            RegisterFactory<OpcUaAnalogUnitRangeNode<T>>(context => new OpcUaAnalogUnitRangeNode<T>(parent: null));
        }

        #endregion

        #region Constructors (Instances)

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode{T}"/>
        ///   class using the specified <paramref name="name"/>.
        /// </summary>
        /// <param name="name">The name of this node.</param>
        public OpcAnalogUnitRangeNode(OpcName name) : this(name, null)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode{T}"/>
        ///   class using the specified <paramref name="name"/> and <paramref name="value"/>.
        /// </summary>
        /// <param name="name">The name of this node.</param>
        /// <param name="value">The initial value of this node.</param>
        public OpcAnalogUnitRangeNode(OpcName name, T value) : this(name, null, value)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode{T}"/>
        ///   class using the specified <paramref name="name"/> and <paramref name="id"/>.
        /// </summary>
        /// <param name="name">The name of this node.</param>
        /// <param name="id">The identifier of this node.</param>
        public OpcAnalogUnitRangeNode(OpcName name, OpcNodeId id) : this(name, id, default)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode{T}"/>
        ///   class using the specified <paramref name="name"/>, <paramref name="id"/> and <paramref name="value"/>.
        /// </summary>
        /// <param name="name">The name of this node.</param>
        /// <param name="id">The identifier of this node.</param>
        /// <param name="value">The initial value of this node.</param>
        public OpcAnalogUnitRangeNode(OpcName name, OpcNodeId id, T value) : this((IOpcNode)null, name, id, value)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode{T}"/>
        ///   class using the specified <paramref name="parent"/> and <paramref name="name"/>.
        /// </summary>
        /// <param name="parent">The parent node of this node.</param>
        /// <param name="name">The name of this node.</param>
        public OpcAnalogUnitRangeNode(IOpcNode parent, OpcName name) : this(parent, name, default(T))
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode{T}"/>
        ///   class using the specified <paramref name="parent"/>, <paramref name="name"/> and <paramref name="value"/>.
        /// </summary>
        /// <param name="parent">The parent node of this node.</param>
        /// <param name="name">The name of this node.</param>
        /// <param name="value">The initial value of this node.</param>
        public OpcAnalogUnitRangeNode(IOpcNode parent, OpcName name, T value) : this(parent, name, null, value)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode{T}"/>
        ///   class using the specified <paramref name="parent"/>, <paramref name="name"/> and <paramref name="id"/>.
        /// </summary>
        /// <param name="parent">The parent node of this node.</param>
        /// <param name="name">The name of this node.</param>
        /// <param name="id">The identifier of this node.</param>
        public OpcAnalogUnitRangeNode(IOpcNode parent, OpcName name, OpcNodeId id) : this(parent, name, id, default)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode{T}"/>
        ///   class using the specified <paramref name="parent"/>, <paramref name="name"/>, <paramref name="id"/> and <paramref name="value"/>.
        /// </summary>
        /// <param name="parent">The parent node of this node.</param>
        /// <param name="name">The name of this node.</param>
        /// <param name="id">The identifier of this node.</param>
        /// <param name="value">The initial value of this node.</param>
        public OpcAnalogUnitRangeNode(IOpcNode parent, OpcName name, OpcNodeId id, T value)
            : this(TypeExtensions.CreateUaGeneric<UA.AnalogUnitRangeState, T>(typeof(OpcAnalogUnitRangeNode<>.OpcUaAnalogUnitRangeNode<>), new (Type, object)[] { (typeof(IOpcNode), parent) }), null, parent, name, id)
        {
            // Defaults come from the value, which may be default(T), for example 0 for int or null
            // for a reference type.
            this.InitializeVariableDefaultsByValue(value);
            // Ranges come from T, not from the runtime value, so they are set even when the value
            // is null.
            InitializeValueRanges(typeof(T));
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode{T}"/>
        ///   class using the specified server <paramref name="content"/>.
        /// </summary>
        /// <param name="content">The OPC UA object which contains the content of this node.</param>
        protected internal OpcAnalogUnitRangeNode(UA.AnalogUnitRangeState<T> content) : this(content, null, content?.BrowseName.AsFixed())
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode{T}"/>
        ///   class using the specified server <paramref name="content"/> and <paramref name="model"/>.
        /// </summary>
        /// <param name="content">The OPC UA object which contains the content of this node.</param>
        /// <param name="model">The node model of this node.</param>
        protected internal OpcAnalogUnitRangeNode(UA.AnalogUnitRangeState<T> content, OpcNodeModel model) : this(content, model, content?.BrowseName.AsFixed())
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode{T}"/>
        ///   class using the specified server <paramref name="content"/>, <paramref name="model"/> and <paramref name="name"/>.
        /// </summary>
        /// <param name="content">The OPC UA object which contains the content of this node.</param>
        /// <param name="model">The node model of this node.</param>
        /// <param name="name">The specific name of the node which should be resolved.</param>
        internal OpcAnalogUnitRangeNode(UA.AnalogUnitRangeState<T> content, OpcNodeModel model, OpcName name) : this(content, model, name, content?.NodeId.AsFixed())
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode{T}"/>
        ///   class using the specified server <paramref name="content"/>, <paramref name="model"/>, <paramref name="name"/> and <paramref name="id"/>.
        /// </summary>
        /// <param name="content">The OPC UA object which contains the content of this node.</param>
        /// <param name="model">The node model of this node.</param>
        /// <param name="name">The specific name of the node which should be resolved.</param>
        /// <param name="id">The specific identifier of the node which should be resolved.</param>
        internal OpcAnalogUnitRangeNode(UA.AnalogUnitRangeState<T> content, OpcNodeModel model, OpcName name, OpcNodeId id) : this(content, model, content.GetParentNode(), name, id)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode{T}"/>
        ///   class using the specified server <paramref name="content"/>, <paramref name="model"/>, <paramref name="parent"/> and <paramref name="name"/>.
        /// </summary>
        /// <param name="content">The OPC UA object which contains the content of this node.</param>
        /// <param name="model">The node model of this node.</param>
        /// <param name="parent">The specific parent node of this node which should be resolved.</param>
        /// <param name="name">The specific name of the node which should be resolved.</param>
        internal OpcAnalogUnitRangeNode(UA.AnalogUnitRangeState<T> content, OpcNodeModel model, IOpcNode parent, OpcName name) : this(content, model, parent, name, content?.NodeId.AsFixed())
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode{T}"/>
        ///   class using the specified server <paramref name="content"/>, <paramref name="model"/>, <paramref name="parent"/>, <paramref name="name"/> and <paramref name="id"/>.
        /// </summary>
        /// <param name="content">The OPC UA object which contains the content of this node.</param>
        /// <param name="model">The node model of this node.</param>
        /// <param name="parent">The specific parent node of this node which should be resolved.</param>
        /// <param name="name">The specific name of the node which should be resolved.</param>
        /// <param name="id">The specific identifier of the node which should be resolved.</param>
        internal OpcAnalogUnitRangeNode(UA.AnalogUnitRangeState<T> content, OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id) : base(content, model, parent, name, id)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode{T}"/>
        ///   class using the specified <paramref name="model"/> and <paramref name="name"/>.
        /// </summary>
        /// <param name="model">The custom model of the new node.</param>
        /// <param name="name">The name of the new node.</param>
        protected OpcAnalogUnitRangeNode(OpcNodeModel model, OpcName name) : this(model, name, null)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode{T}"/>
        ///   class using the specified <paramref name="model"/>, <paramref name="name"/> and <paramref name="value"/>.
        /// </summary>
        /// <param name="model">The custom model of the new node.</param>
        /// <param name="name">The name of the new node.</param>
        /// <param name="value">The initial value of the new node.</param>
        protected OpcAnalogUnitRangeNode(OpcNodeModel model, OpcName name, T value) : this(model, name, null, value)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode{T}"/>
        ///   class using the specified <paramref name="model"/>, <paramref name="name"/> and <paramref name="id"/>.
        /// </summary>
        /// <param name="model">The custom model of the new node.</param>
        /// <param name="name">The name of the new node.</param>
        /// <param name="id">The identifier of the new node.</param>
        protected OpcAnalogUnitRangeNode(OpcNodeModel model, OpcName name, OpcNodeId id) : this(model, name, id, default)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode{T}"/>
        ///   class using the specified <paramref name="model"/>, <paramref name="name"/>, <paramref name="id"/> and <paramref name="value"/>.
        /// </summary>
        /// <param name="model">The custom model of the new node.</param>
        /// <param name="name">The name of the new node.</param>
        /// <param name="id">The identifier of this node.</param>
        /// <param name="value">The initial value of the new node.</param>
        protected OpcAnalogUnitRangeNode(OpcNodeModel model, OpcName name, OpcNodeId id, T value)
            : this(model, null, name, id, value)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode{T}"/>
        ///   class using the specified <paramref name="model"/>, <paramref name="parent"/> and <paramref name="name"/>.
        /// </summary>
        /// <param name="model">The custom model of the new node.</param>
        /// <param name="parent">The parent node of the new node.</param>
        /// <param name="name">The name of the new node.</param>
        protected OpcAnalogUnitRangeNode(OpcNodeModel model, IOpcNode parent, OpcName name) : this(model, parent, name, default(T))
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode{T}"/>
        ///   class using the specified <paramref name="model"/>, <paramref name="parent"/>, <paramref name="name"/> and <paramref name="value"/>.
        /// </summary>
        /// <param name="model">The custom model of the new node.</param>
        /// <param name="parent">The parent node of the new node.</param>
        /// <param name="name">The name of the new node.</param>
        /// <param name="value">The initial value of the new node.</param>
        protected OpcAnalogUnitRangeNode(OpcNodeModel model, IOpcNode parent, OpcName name, T value) : this(model, parent, name, null, value)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode{T}"/>
        ///   class using the specified <paramref name="model"/>, <paramref name="parent"/>, <paramref name="name"/> and <paramref name="id"/>.
        /// </summary>
        /// <param name="model">The custom model of the new node.</param>
        /// <param name="parent">The parent node of the new node.</param>
        /// <param name="name">The name of the new node.</param>
        /// <param name="id">The identifier of the new node.</param>
        protected OpcAnalogUnitRangeNode(OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id) : this(model, parent, name, id, default)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitRangeNode{T}"/>
        ///   class using the specified <paramref name="model"/>, <paramref name="parent"/>, <paramref name="name"/>, <paramref name="id"/> and <paramref name="value"/>.
        /// </summary>
        /// <param name="model">The custom model of the new node.</param>
        /// <param name="parent">The parent node of the new node.</param>
        /// <param name="name">The name of the new node.</param>
        /// <param name="id">The identifier of the new node.</param>
        /// <param name="value">The initial value of the new node.</param>
        protected OpcAnalogUnitRangeNode(OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id, T value)
            : this(TypeExtensions.CreateUaGeneric<UA.AnalogUnitRangeState, T>(typeof(OpcAnalogUnitRangeNode<>.OpcUaAnalogUnitRangeNode<>), new (Type, object)[] { (typeof(IOpcNode), parent) }), model, parent, name, id)
        {
            // This is the same setup as in the public constructor, applied to a node built on the
            // custom model.
            this.InitializeVariableDefaultsByValue(value);
            InitializeValueRanges(typeof(T));
        }

        #endregion

        /// <summary>
        /// Target of the chaining constructors. It takes the state built by CreateUaGeneric, typed
        /// as the untyped stack state, and hands it to the base class.
        /// </summary>
        private OpcAnalogUnitRangeNode(UA.AnalogUnitRangeState content, OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, model, parent, name, id)
        {
        }

        /// <summary>
        /// When the base has no data type or holds Unknown, this falls back to the built-in type
        /// built from T's stack type info. A node with no explicit data type therefore still
        /// reports one derived from T.
        /// </summary>
        public override OpcDataType DataType
        {
            get => base.DataType is OpcDataType dataType && dataType != OpcDataType.Unknown ? dataType : (OpcDataType)UA.TypeInfo.Construct(typeof(T).AsUaType()).BuiltInType;
            // Setting Unknown makes the getter fall back to the T-derived type again.
            set => base.DataType = value;
        }

        /// <summary>
        /// Hides the untyped Value with a typed one that uses the same storage.
        /// </summary>
        public new T Value
        {
            // This is an unboxing cast. It throws if the stored value is not a T, or if it is null
            // while T is a value type.
            get => (T)base.Value;
            // The value is stored boxed through the base setter.
            set => base.Value = value;
        }

        /// <summary>
        /// The result of the untyped read follows the same cast rules as Value.
        /// </summary>
        public T ReadGenericValue(OpcReadVariableValueContext context)
        {
            return (T)ReadValue(context);
        }

        /// <summary>
        /// Goes through the untyped write with the value boxed.
        /// </summary>
        public void WriteGenericValue(OpcWriteVariableValueContext context, T value)
        {
            WriteValue(context, value);
        }

        /// <summary>
        /// The T-based defaults are applied after the base defaults, so they are the last ones set.
        /// </summary>
        protected override void InitializeDefaults()
        {
            base.InitializeDefaults();
            this.InitializeVariableDefaults<T>();
        }

        /// <summary>
        /// The data type is resolved from T rather than from a value at runtime.
        /// </summary>
        private protected override Type GetValueSystemType()
        {
            return typeof(T);
        }

        #region Inline Classes

        /// <summary>
        /// Registered and created with TData equal to T. It repeats the read and write conversions
        /// of the untyped inner class over the typed stack state.
        /// </summary>
        internal class OpcUaAnalogUnitRangeNode<TData> : UA.AnalogUnitRangeState<TData>
        {
            /// <summary>
            /// The parent's stack state becomes the stack parent. The factories reach this
            /// constructor with a null parent.
            /// </summary>
            public OpcUaAnalogUnitRangeNode(IOpcNode parent) : base(parent.GetNodeState())
            {
                this.EnsureAwaitingProxy<OpcUaAnalogUnitRangeNode<TData>>();
            }

            /// <summary>
            /// Same read conversion as the untyped node: container wrappers, single or in arrays,
            /// become their content objects.
            /// </summary>
            protected override Opc.Ua.ServiceResult ReadValueAttribute(Opc.Ua.ISystemContext context, Opc.Ua.NumericRange indexRange, Opc.Ua.QualifiedName dataEncoding, ref object value, ref DateTime sourceTimestamp)
            {
                // The stack read runs first, and its status and timestamp are kept.
                var result = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref sourceTimestamp);

                // A null read result passes through unchanged.
                if (value != null)
                {
                    var valueType = value.GetType();
                    var itemType = valueType;

                    // For arrays, the element type decides whether conversion happens.
                    if (valueType.IsArray)
                        itemType = valueType.GetElementType();

                    // The lookup matches any closed IOpcContainer<X> by the name of the open
                    // generic.
                    var itemContainerType = itemType.GetInterface(typeof(IOpcContainer<>).FullName);

                    if (itemContainerType != null)
                    {
                        // X becomes the element type of the outgoing array.
                        itemType = itemContainerType.GetGenericArguments()[0];

                        if (valueType.IsArray)
                        {
                            var valueArray = (Array)value;
                            var valueIndex = 0;

                            // Same length as the read array. For example, 2 wrappers give a
                            // 2-element X[].
                            var nodeArray = (Array)Activator.CreateInstance(itemType.MakeArrayType(), valueArray.Length);

                            while (valueIndex < valueArray.Length)
                            {
                                // Null elements, and elements that are not containers, stay null
                                // at their index.
                                if (valueArray.GetValue(valueIndex) is IOpcContainer nodeContainer)
                                    nodeArray.SetValue(nodeContainer.Content, valueIndex);

                                valueIndex++;
                            }

                            value = nodeArray;
                        }
                        else
                        {
                            // A single wrapper becomes its content, or null if it does not cast to
                            // IOpcContainer.
                            value = (value as IOpcContainer)?.Content;
                        }
                    }
                }

                // The status from the base read is returned unchanged.
                return result;
            }

            /// <summary>
            /// Wraps stack DataValue payloads as OpcValue, but only when this variable's data type
            /// is DataValue. Other values reach the base write unchanged.
            /// </summary>
            protected override Opc.Ua.ServiceResult WriteValueAttribute(Opc.Ua.ISystemContext context, Opc.Ua.NumericRange indexRange, object value, Opc.Ua.StatusCode statusCode, DateTime sourceTimestamp)
            {
                if (Opc.Ua.DataTypeIds.DataValue.Equals(this.DataType))
                {
                    // The array keeps its length, and null DataValues stay null at their index.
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
                        // Any other payload, except null and values already wrapped, is wrapped as is.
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
