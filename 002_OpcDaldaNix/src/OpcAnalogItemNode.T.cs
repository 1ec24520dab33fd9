using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC UA variable node the value of which is a float, <see cref="Double"/>,
    /// <see cref="Int16"/>, <see cref="Int32"/>, <see cref="Int64"/>, or a one-dimensional array
    /// of these value types.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the node's value.
    /// </typeparam>
    public class OpcAnalogItemNode<T> : OpcAnalogItemNode
    {
        /// <summary>
        /// Mirrors the non-generic factories for the typed state, so generic
        /// AnalogItemState&lt;T&gt; requests create the generic BoundState.
        /// </summary>
        static OpcAnalogItemNode()
        {
            RegisterFactory<AnalogItemState<T>>(c => new BoundState<T>(null));
            RegisterFactory<BoundState<T>>(c => new BoundState<T>(null));
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAnalogItemNode{T}"/> class
        /// with the specified property name.
        /// </summary>
        /// <param name="name">
        /// The node name. This determines the node's browse path in the address space.
        /// If the <paramref name="name"/> begins with assignment character ("ns=x;"),
        /// it will be asssigned to the <see cref="OpcDataItemNode.Id"/> property.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/>contains an unexpected format and is, therefore, invalid.
        /// </exception>
        public OpcAnalogItemNode(OpcName name)
            : this(name, null)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAnalogItemNode{T}"/> class
        /// with the specified property name and value.
        /// </summary>
        /// <param name="name">
        /// The node name. This determines the node's browse path in the address space.
        /// If the <paramref name="name"/> begins with assignment character ("ns=x;"),
        /// it will be asssigned to the <see cref="OpcDataItemNode.Id"/> property.
        /// </param>
        /// <param name="value">
        /// The initial cached value of this node.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/>contains an unexpected format and is, therefore, invalid.
        /// </exception>
        public OpcAnalogItemNode(OpcName name, T value)
            : this(name, null, value)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAnalogItemNode{T}"/> class
        /// with the specified property name and node ID.
        /// </summary>
        /// <param name="name">
        /// The node name. This determines the node's browse path in the address space.
        /// If the <paramref name="name"/> begins with assignment character ("ns=x;"),
        /// it will be asssigned to the <see cref="OpcDataItemNode.Id"/> property.
        /// </param>
        /// <param name="id">
        /// The node ID used to map the created variable node to an existing variable node
        /// in the address space.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/>contains an unexpected format and is, therefore, invalid.
        /// </exception>
        public OpcAnalogItemNode(OpcName name, OpcNodeId id)
            : this(name, id, default(T))
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAnalogItemNode{T}"/> class
        /// with the specified property name, node ID and value.
        /// </summary>
        /// <param name="name">
        /// The node name. This determines the node's browse path in the address space.
        /// If the <paramref name="name"/> begins with assignment character ("ns=x;"),
        /// it will be asssigned to the <see cref="OpcDataItemNode.Id"/> property.
        /// </param>
        /// <param name="id">
        /// The node ID used to map the created variable node to an existing variable node
        /// in the address space.
        /// </param>
        /// <param name="value">
        /// The initial cached value of this node.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/>contains an unexpected format and is, therefore, invalid.
        /// </exception>
        public OpcAnalogItemNode(OpcName name, OpcNodeId id, T value)
            : this(null, name, id, value)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAnalogItemNode{T}"/> class
        /// with the specified property name.
        /// </summary>
        /// <param name="parent">
        /// The parent node.
        /// </param>
        /// <param name="name">
        /// The node name. This determines the node's browse path in the address space.
        /// If the <paramref name="name"/> begins with assignment character ("ns=x;"),
        /// it will be asssigned to the <see cref="OpcDataItemNode.Id"/> property.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/>contains an unexpected format and is, therefore, invalid.
        /// </exception>
        public OpcAnalogItemNode(IOpcNode parent, OpcName name)
            : this(parent, name, default(T))
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAnalogItemNode{T}"/> class
        /// with the specified property name and value.
        /// </summary>
        /// <param name="parent">
        /// The parent node.
        /// </param>
        /// <param name="name">
        /// The node name. This determines the node's browse path in the address space.
        /// If the <paramref name="name"/> begins with assignment character ("ns=x;"),
        /// it will be asssigned to the <see cref="OpcDataItemNode.Id"/> property.
        /// </param>
        /// <param name="value">
        /// The initial cached value of this node.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/>contains an unexpected format and is, therefore, invalid.
        /// </exception>
        public OpcAnalogItemNode(IOpcNode parent, OpcName name, T value)
            : this(parent, name, null, value)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAnalogItemNode{T}"/> class
        /// with the specified property name and node ID.
        /// </summary>
        /// <param name="parent">
        /// The parent node.
        /// </param>
        /// <param name="name">
        /// The node name. This determines the node's browse path in the address space.
        /// If the <paramref name="name"/> begins with assignment character ("ns=x;"),
        /// it will be asssigned to the <see cref="OpcDataItemNode.Id"/> property.
        /// </param>
        /// <param name="id">
        /// The node ID used to map the created variable node to an existing variable node
        /// in the address space.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/>contains an unexpected format and is, therefore, invalid.
        /// </exception>
        public OpcAnalogItemNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, default(T))
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAnalogItemNode{T}"/> class
        /// with the specified property name, node ID and value.
        /// </summary>
        /// <param name="parent">
        /// The parent node.
        /// </param>
        /// <param name="name">
        /// The node name. This determines the node's browse path in the address space.
        /// If the <paramref name="name"/> begins with assignment character ("ns=x;"),
        /// it will be asssigned to the <see cref="OpcDataItemNode.Id"/> property.
        /// </param>
        /// <param name="id">
        /// The node ID used to map the created variable node to an existing variable node
        /// in the address space.
        /// </param>
        /// <param name="value">
        /// The initial cached value of this node.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/>contains an unexpected format and is, therefore, invalid.
        /// </exception>
        public OpcAnalogItemNode(IOpcNode parent, OpcName name, OpcNodeId id, T value)
            : this(UaTypeConverter.CreateWithArguments<AnalogItemState, T>(
                    typeof(OpcAnalogItemNode<>.BoundState<>),
                    new (Type, object)[] { (typeof(IOpcNode), parent) }),
                  parent, name, id)
        {
            // Unlike the non-generic node, a value equal to default(T) is not assigned; Value is
            // then left to InitializeDefaults.
            ArrayDimensions = OpcDataTypes.GetArrayDimensions<T>(value);
            ValueRank = OpcDataTypes.GetValueRank<T>(value);

            var valueDefault = OpcDataTypes.GetDefaultValue<T>(value);
            if (!Equals(value, valueDefault))
            {
                Value = value;
            }

            // Ranges always come from typeof(T), even when the value is null, because the type is
            // known statically.
            InitializeValueRanges(typeof(T));
        }


        internal OpcAnalogItemNode(AnalogItemState<T> content)
            : this(content, content != null ? BrowseNameConverter.a(content.BrowseName) : null)
        {
        }


        internal OpcAnalogItemNode(AnalogItemState<T> content, OpcName effectiveName)
            : this(content, effectiveName, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null)
        {
        }


        internal OpcAnalogItemNode(AnalogItemState<T> content, OpcName effectiveName, OpcNodeId effectiveId)
            : this(content, NodeStateExtensions.GetParentNode(content), effectiveName, effectiveId)
        {
        }


        internal OpcAnalogItemNode(AnalogItemState<T> content, IOpcNode parent, OpcName effectiveName)
            : this(content, parent, effectiveName, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null)
        {
        }


        /// <summary>
        /// The typed state is passed up as the non-generic AnalogItemState; the private overload
        /// below serves the public constructors, which build their state through the converter.
        /// </summary>
        internal OpcAnalogItemNode(AnalogItemState<T> content, IOpcNode parent, OpcName effectiveName, OpcNodeId effectiveId)
            : base(content, parent, effectiveName, effectiveId)
        {
        }


        private OpcAnalogItemNode(AnalogItemState content, IOpcNode parent, OpcName effectiveName, OpcNodeId effectiveId)
            : base(content, parent, effectiveName, effectiveId)
        {
        }


        /// <inheritdoc/>
        public override OpcDataType DataType
        {
            get
            {
                var type = base.DataType;
                // When no DataType has been set, it is derived from T's built-in type, so an
                // uninitialised node still reports a type matching T.
                if (type == default(OpcDataType))
                {
                    type = (OpcDataType)TypeInfo.Construct(UaTypeConverter.ToUaType(typeof(T))).BuiltInType;
                }
                return type;
            }
            set
            {
                base.DataType = value;
            }
        }


        /// <summary>
        /// Gets or set the node's value.
        /// </summary>
        public new T Value
        {
            get
            {
                // A direct cast: it throws if the stored value is not a T, and for a value-type T
                // a null stored value throws as well.
                return (T)base.Value;
            }
            set
            {
                base.Value = value;
            }
        }


        /// <summary>
        /// Reads the value of the node using the specified context.
        /// </summary>
        /// <param name="context">
        /// The context related to the reading of the node's value.
        /// </param>
        /// <returns>
        /// The value of the node read or <see langword="null"/> to declare that the node has no
        /// value.
        /// </returns>
        public T ReadGenericValue(OpcReadVariableValueContext context)
        {
            // Same cast rule as Value: the result must be a T, and a null result fails for a
            // value-type T.
            return (T)ReadValue(context);
        }


        /// <summary>
        /// Writes the value of the node using the specified context.
        /// </summary>
        /// <param name="context">
        /// The context related to the writing of the node's value.
        /// </param>
        /// <param name="value">
        /// A new value of the node.
        /// </param>
        public void WriteGenericValue(OpcWriteVariableValueContext context, T value)
        {
            WriteValue(context, value);
        }


        /// <summary>
        /// Set this node's intrinsic values with default values.
        /// </summary>
        protected override void InitializeDefaults()
        {
            base.InitializeDefaults();

            // DataTypeId is resolved from T before the defaults are applied, so the dimensions and
            // the default value agree with T.
            ResolveDataTypeIdFromType<T>(OpcContext.Empty);

            // The T defaults are applied on first initialisation, or when a null value would
            // otherwise be left, so an existing non-null value is kept.
            if (!WasInitialized() || base.Value == null)
            {
                ArrayDimensions = OpcDataTypes.GetArrayDimensions<T>();
                ValueRank = OpcDataTypes.GetValueRank<T>();
                Value = OpcDataTypes.GetDefaultValue<T>();
            }
        }


        private protected override void PreserveAndCreate(OpcContext context)
        {
            base.PreserveAndCreate(context);

            // Runs after the base creation so that DataTypeId reflects T once the state exists.
            ResolveDataTypeIdFromType<T>(context);
        }


        /// <summary>
        /// Typed counterpart of the non-generic BoundState, with the same value wrapping on reads
        /// and writes.
        /// </summary>
        internal sealed class BoundState<T1> : AnalogItemState<T1>
        {
            public BoundState(IOpcNode parent)
                : base(NodeStateExtensions.ToNodeState(parent))
            {
            }


            protected override ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange, QualifiedName dataEncoding, ref object value, ref DateTime sourceTimestamp)
            {
                var result = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref sourceTimestamp);

                if (value != null)
                {
                    var type = value.GetType();
                    var typeQuery = type;

                    if (type.IsArray)
                    {
                        typeQuery = type.GetElementType();
                    }

                    var typeInterface = typeQuery.GetInterface(ResourceStringCache.Lookup(414791958));
                    if (typeInterface != null)
                    {
                        typeQuery = typeInterface.GetGenericArguments()[0];

                        if (type.IsArray)
                        {
                            var valuesIn = (Array)value;
                            var valuesOut = (Array)Activator.CreateInstance(typeQuery.MakeArrayType(), valuesIn.Length);

                            for (var i = 0; i < valuesIn.Length; i++)
                            {
                                var content = valuesIn.GetValue(i) as IOpcContainer;
                                // As in the non-generic state, elements that are not IOpcContainer
                                // stay at the array's default value.
                                if (content != null)
                                {
                                    valuesOut.SetValue(content.Content, i);
                                }
                            }

                            value = valuesOut;
                        }
                        else
                        {
                            value = (value as IOpcContainer)?.Content;
                        }
                    }
                }

                return result;
            }


            protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, object value, StatusCode statusCode, DateTime timestamp)
            {
                // A DataValue-typed node stores null, OpcValue objects or arrays of them; null
                // array entries are kept as nulls.
                if (DataType == DataTypeIds.DataValue)
                {
                    // wrap incoming OPC UA DataValue objects inside an OpcValue object because this
                    // structure encapsulates more OPC UA relevant information like the source
                    // timestamp. otherwise we would lose information ...

                    if (!(value is DataValue[] valuesIn))
                    {
                        var valueInSingle = value as DataValue;
                        if (valueInSingle == null)
                        {
                            if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                                value = new OpcValue(value);
                        }
                        else
                        {
                            value = new OpcValue(valueInSingle);
                        }
                    }
                    else
                    {
                        var valuesOut = new OpcValue[valuesIn.Length];
                        for (var i = 0; i < valuesIn.Length; i++)
                        {
                            var valueIn = valuesIn[i];
                            if (valueIn != null)
                            {
                                valuesOut[i] = new OpcValue(valueIn);
                            }
                        }
                        value = valuesOut;
                    }
                }

                var result = base.WriteValueAttribute(context, indexRange, value, statusCode, timestamp);

                return result;
            }
        }
    }
}
