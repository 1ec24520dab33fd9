using System;
using System.Diagnostics.CodeAnalysis;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a data item node that contains a data value for a certain data type.
    /// </summary>
    public class OpcDataItemNode<T> : OpcDataItemNode
    {
        static OpcDataItemNode()
        {
            // Both the generic stack state and the generic wrapper map to the wrapper, so the
            // value conversion also covers nodes the stack creates.
            RegisterFactory<DataItemState<T>>(
                context => new OpcDataItemNode<T>.DataItemStateWrapper<T>(null));

            RegisterFactory<DataItemStateWrapper<T>>(
                context => new OpcDataItemNode<T>.DataItemStateWrapper<T>(null));
        }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcDataItemNode"/> class.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        public OpcDataItemNode(OpcName name)
            : this(name, null) { }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcDataItemNode"/> class.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="value">The default data value associated with the node.</param>
        public OpcDataItemNode(OpcName name, T value)
            : this(name, null, value) { }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcDataItemNode"/> class.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The identifier of the node.</param>
        public OpcDataItemNode(OpcName name, OpcNodeId id)
            : this(name, id, default(T)) { }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcDataItemNode"/> class.
        /// </summary>
        /// <param name="name">The logical name of the node by which it is indexed in the parent node.</param>
        /// <param name="id">The identifier of the node.</param>
        /// <param name="value">The default data value of the node.</param>
        public OpcDataItemNode(OpcName name, OpcNodeId id, T value)
            : this(null, name, id, value) { }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcDataItemNode"/> class.
        /// </summary>
        /// <param name="parent">The node that contains this node.</param>
        /// <param name="name">The name of the node.</param>
        public OpcDataItemNode(IOpcNode parent, OpcName name)
            : this(parent, name, default(T)) { }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcDataItemNode"/> class.
        /// </summary>
        /// <param name="parent">The node that contains this node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="value">The default data value of the node.</param>
        public OpcDataItemNode(IOpcNode parent, OpcName name, T value)
            : this(parent, name, null, value) { }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcDataItemNode"/> class.
        /// </summary>
        /// <param name="parent">The node that contains this node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The identifier of the node.</param>
        public OpcDataItemNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, default(T)) { }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcDataItemNode"/> class.
        /// </summary>
        /// <param name="parent">The node that contains this node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The identifier of the node.</param>
        /// <param name="value">The default data value of the node.</param>
        public OpcDataItemNode(IOpcNode parent, OpcName name, OpcNodeId id, T value)
            : this(UaTypeConverter.CreateWithArguments<DataItemState, T>(typeof(OpcDataItemNode<>.DataItemStateWrapper<>), new (Type, object)[] { (typeof(IOpcNode), parent) }), parent, name, id)
        {
            this.ArrayDimensions = OpcDataTypes.GetArrayDimensions(value);
            this.ValueRank = OpcDataTypes.GetValueRank(value);

            T defaultValue = OpcDataTypes.GetDefaultValue(value);
            // Only values that differ from the type default are assigned. Defaults are left to
            // InitializeDefaults.
            if (!Equals(value, defaultValue))
            {
                this.Value = value;
            }
        }

        internal OpcDataItemNode(DataItemState<T> content)
            : this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null)
        { }

        internal OpcDataItemNode(DataItemState<T> content, OpcName name)
            : this(content, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null)
        { }

        internal OpcDataItemNode(DataItemState<T> content, OpcName name, OpcNodeId id)
            : this(content, NodeStateExtensions.GetParentNode(content), name, id)
        { }

        internal OpcDataItemNode(DataItemState<T> content, IOpcNode parent, OpcName name)
            : this(content, parent, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null)
        { }

        internal OpcDataItemNode(DataItemState<T> content, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, parent, name, id)
        { }

        /// <summary>
        /// Used by the public constructor, whose state is created as the non-generic DataItemState
        /// base type.
        /// </summary>
        private OpcDataItemNode(DataItemState content, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, parent, name, id)
        { }

        /// <summary>
        /// Gets or sets type assigned to the data value of the node.
        /// </summary>
        public override OpcDataType DataType
        {
            get
            {
                OpcDataType result = base.DataType;
                // When no data type is set, it falls back to the built-in type of T. For example,
                // T = int gives Int32.
                if (result == OpcDataType.Null)
                {
                    result = (OpcDataType)TypeInfo.Construct(typeof(T)).BuiltInType;
                }

                return result;
            }
            set
            {
                base.DataType = value;
            }
        }

        /// <summary>
        /// Gets or sets reported value associated with underlying information
        /// source represented by the node.
        /// </summary>
        public T Value
        {
            // The cast throws if the stored value is not a T, and it also throws for null when T
            // is a value type.
            get => (T)base.Value;
            set => base.Value = value;
        }

        /// <summary>
        /// Reads the generic variable value. 
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns> The generic variable value.</returns>
        public T ReadGenericValue(OpcReadVariableValueContext context)
        {
            return (T)this.ReadValue(context);
        }

        /// <summary>
        /// Write the generic variable value.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="value">The value.</param>
        public void WriteGenericValue(OpcWriteVariableValueContext context, T value)
        {
            this.WriteValue(context, value);
        }

        /// <summary>
        /// Sets all optional properties to their default value.
        /// </summary>
        protected override void InitializeDefaults()
        {
            base.InitializeDefaults();

            // The data type id is resolved from T before the defaults are applied.
            this.ResolveDataTypeIdFromType<T>(OpcContext.Empty);

            // A value already present in an initialized node is kept. Otherwise the shape and
            // default value come from T.
            if (!this.WasInitialized() || base.Value == null)
            {
                this.ArrayDimensions = OpcDataTypes.GetArrayDimensions<T>();
                this.ValueRank = OpcDataTypes.GetValueRank<T>();

                this.Value = OpcDataTypes.GetDefaultValue<T>();
            }
        }

        private protected override void PreserveAndCreate(OpcContext context)
        {
            base.PreserveAndCreate(context);

            // The data type id is resolved again with the real context after the state has been
            // created.
            this.ResolveDataTypeIdFromType<T>(context);
        }

        internal sealed class DataItemStateWrapper<T1> : Opc.Ua.DataItemState<T1>
        {
            public DataItemStateWrapper(IOpcNode parent)
                : base(NodeStateExtensions.ToNodeState(parent))
            { }

            protected override ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange, QualifiedName encoding, ref object value, ref DateTime timestamp)
            {
                var result = base.ReadValueAttribute(context, indexRange, encoding, ref value, ref timestamp);

                if (value != null)
                {
                    var valueType = value.GetType();
                    var itemType = valueType;

                    if (valueType.IsArray)
                    {
                        itemType = valueType.GetElementType();
                    }

                    var containerType = itemType.GetInterface(typeof(IOpcContainer<>).FullName);
                    if (containerType != null)
                    {
                        // Element type of the new array: the stack type that the container wraps.
                        itemType = containerType.GetGenericArguments()[0];

                        if (valueType.IsArray)
                        {
                            var valueArray = (Array)value;
                            var itemArray = (Array)Activator.CreateInstance(
                                itemType.MakeArrayType(),
                                new object[] { valueArray.Length });

                            for (int i = 0; i < valueArray.Length; i++)
                            {
                                var container = valueArray.GetValue(i) as IOpcContainer;
                                if (container != null)
                                {
                                    itemArray.SetValue(container.Content, i);
                                }
                            }

                            value = itemArray;
                        }
                        else
                        {
                            var container = value as IOpcContainer;
                            if (container is null)
                            {
                                value = null;
                            }
                            else
                            {
                                value = container.Content;
                            }
                        }
                    }
                }

                return result;
            }

            protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, object value, StatusCode statusCode, DateTime timestamp)
            {
                // Incoming DataValues are wrapped in library values. Null array entries remain
                // null.
                if (this.DataType == DataTypeIds.DataValue)
                {
                    if (!(value is DataValue[] dataValueArray))
                    {
                        if (!(value is DataValue dataValue))
                        {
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
                        var itemArray = new OpcValue[dataValueArray.Length];

                        for (int i = 0; i < dataValueArray.Length; i++)
                        {
                            var dataValue = dataValueArray[i];
                            if (dataValue != null)
                            {
                                itemArray[i] = new OpcValue(dataValue);
                            }
                        }

                        value = itemArray;
                    }
                }

                return base.WriteValueAttribute(context, indexRange, value, statusCode, timestamp);
            }
        }
    }
}
