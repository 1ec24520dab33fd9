using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a node id array variable in the address space of an OPC UA server.
    /// </summary>
    /// <seealso cref="OpcDataVariableNode" />
    /// <seealso cref="BaseDataVariableState"/>
    /// <seealso cref="IOpcNodeContainer{T}"/>
    /// <seealso cref="IOpcContainer{T}"/>
    /// <seealso cref="IOpcContainer"/>
    public class OpcNodeIdArrayVariableNode : OpcDataVariableNode, IOpcNodeContainer<BaseDataVariableState<NodeId[]>>
    {
        private OpcReadNodeIdArrayVariableValueCallback readNodeIdArrayVariableValueCallback;
        /// <summary>
        /// Cached wrapper array. The Value property keeps it in step with the content's NodeId
        /// array.
        /// </summary>
        private OpcNodeId[] value;
        private OpcWriteNodeIdArrayVariableValueCallback writeNodeIdArrayVariableValueCallback;

        /// <summary>
        /// Runs once. It registers factories for the stack state type and the inner proxy type so
        /// both can be created.
        /// </summary>
        static OpcNodeIdArrayVariableNode()
        {
            OpcNode.RegisterFactory<BaseDataVariableState<NodeId[]>>(context =>
            {
                var node = new OpcUaNodeIdArrayVariableNode(null);
                return node;
            });

            OpcNode.RegisterFactory<OpcUaNodeIdArrayVariableNode>(context =>
            {
                var node = new OpcUaNodeIdArrayVariableNode(null);
                return node;
            });
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdArrayVariableNode"/>.
        /// </summary>
        /// <param name="name">
        /// The browse name of the variable.
        /// </param>
        public OpcNodeIdArrayVariableNode(OpcName name)
            : this(name, null as OpcNodeId)
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdArrayVariableNode"/>.
        /// </summary>
        /// <param name="name">
        /// The browse name of the variable.
        /// </param>
        /// <param name="value">
        /// The array of default .NET values of the variable.
        /// </param>
        public OpcNodeIdArrayVariableNode(OpcName name, params OpcNodeId[] value)
            : this(name, null, value)
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdArrayVariableNode"/>.
        /// </summary>
        /// <param name="name">
        /// The browse name of the variable.
        /// </param>
        /// <param name="id">
        /// The node id of the variable.
        /// </param>
        public OpcNodeIdArrayVariableNode(OpcName name, OpcNodeId id)
            : this(name, id, (OpcNodeId[])null)
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdArrayVariableNode"/>.
        /// </summary>
        /// <param name="name">
        /// The browse name of the variable.
        /// </param>
        /// <param name="id">
        /// The node id of the variable.
        /// </param>
        /// <param name="value">
        /// The array of default .NET values of the variable.
        /// </param>
        public OpcNodeIdArrayVariableNode(OpcName name, OpcNodeId id, params OpcNodeId[] value)
            : this(null, name, id, value)
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdArrayVariableNode"/>.
        /// </summary>
        /// <param name="parent">
        /// The node containing the node.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        public OpcNodeIdArrayVariableNode(IOpcNode parent, OpcName name)
            : this(parent, name, null as OpcNodeId[])
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdArrayVariableNode"/>.
        /// </summary>
        /// <param name="parent">
        /// The node containing the node.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        /// <param name="value">
        /// The array of default .NET values of the variable.
        /// </param>
        public OpcNodeIdArrayVariableNode(IOpcNode parent, OpcName name, params OpcNodeId[] value)
            : this(parent, name, null, value)
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdArrayVariableNode"/>.
        /// </summary>
        /// <param name="parent">
        /// The node containing the node.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        /// <param name="id">
        /// The node id of the variable.
        /// </param>
        public OpcNodeIdArrayVariableNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, null as OpcNodeId[])
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdArrayVariableNode"/>.
        /// </summary>
        /// <param name="parent">
        /// The node containing the node.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        /// <param name="id">
        /// The node id of the variable.
        /// </param>
        /// <param name="value">
        /// The array of default .NET values of the variable.
        /// </param>
        public OpcNodeIdArrayVariableNode(IOpcNode parent, OpcName name, OpcNodeId id, params OpcNodeId[] value)
            : this(new OpcUaNodeIdArrayVariableNode(parent), null, parent, name, id)
        {
            // The variable always holds a one-dimensional array.
            this.ValueRank = ValueRanks.OneDimension;

            // A null value becomes a zero-length array, so the node starts with an empty array
            // rather than null.
            if (value == null)
            {
                this.value = new OpcNodeId[0];
            }
            else
            {
                this.value = value;
            }

            this.DataTypeId = OpcDataTypes.NodeId;
            // Assigning through the property pushes the array into the content state as NodeIds.
            this.Value = this.value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdArrayVariableNode"/>.
        /// </summary>
        /// <param name="content">
        /// The source of the node.
        /// </param>
        protected internal OpcNodeIdArrayVariableNode(BaseDataVariableState<NodeId[]> content)
            : this(content, null, content?.BrowseName.AsFixed())
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdArrayVariableNode"/>.
        /// </summary>
        /// <param name="content">
        /// The source of the node.
        /// </param>
        /// <param name="model">
        /// The model for the node created.
        /// </param>
        protected internal OpcNodeIdArrayVariableNode(BaseDataVariableState<NodeId[]> content, OpcNodeModel model)
            : this(content, model, content?.BrowseName.AsFixed())
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdArrayVariableNode"/>.
        /// </summary>
        /// <param name="content">
        /// The source of the node.
        /// </param>
        /// <param name="model">
        /// The model for the node created.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        internal OpcNodeIdArrayVariableNode(BaseDataVariableState<NodeId[]> content, OpcNodeModel model, OpcName name)
            : this(content, model, name, content?.NodeId.AsFixed())
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdArrayVariableNode"/>.
        /// </summary>
        /// <param name="content">
        /// The source of the node.
        /// </param>
        /// <param name="model">
        /// The model for the node created.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        /// <param name="id">
        /// The node id of the node.
        /// </param>
        internal OpcNodeIdArrayVariableNode(BaseDataVariableState<NodeId[]> content, OpcNodeModel model, OpcName name, OpcNodeId id)
            : this(content, model, content.GetParentNode(), name, id)
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdArrayVariableNode"/>.
        /// </summary>
        /// <param name="content">
        /// The source of the node.
        /// </param>
        /// <param name="model">
        /// The model for the node created.
        /// </param>
        /// <param name="parent">
        /// The node containing the node.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        internal OpcNodeIdArrayVariableNode(BaseDataVariableState<NodeId[]> content, OpcNodeModel model, IOpcNode parent, OpcName name)
            : this(content, model, parent, name, content?.NodeId.AsFixed())
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdArrayVariableNode"/>.
        /// </summary>
        /// <param name="content">
        /// The source of the node.
        /// </param>
        /// <param name="model">
        /// The model for the node created.
        /// </param>
        /// <param name="parent">
        /// The node containing the node.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        /// <param name="id">
        /// The node id of the node.
        /// </param>
        internal OpcNodeIdArrayVariableNode(BaseDataVariableState<NodeId[]> content, OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, model, parent, name, id)
        {
            /* NOOP */
        }

        /// <summary>
        /// Explicit implementation that returns the content as the typed stack state.
        /// </summary>
        BaseDataVariableState<NodeId[]> IOpcContainer<BaseDataVariableState<NodeId[]>>.Content => GetContent<BaseDataVariableState<NodeId[]>>();

        /// <summary>
        /// Gets or sets the read callback for the variable.
        /// </summary>
        /// <value>
        /// The read callback for the variable.
        /// </value>
        public OpcReadNodeIdArrayVariableValueCallback ReadNodeIdVariableValueCallback
        {
            get => readNodeIdArrayVariableValueCallback;
            set => readNodeIdArrayVariableValueCallback = value;
        }

        /// <summary>
        /// The getter resynchronises the cache from the content on every read. The setter copies
        /// the given wrappers into the content.
        /// </summary>
        public OpcNodeId[] Value
        {
            get
            {
                var content = GetContent<BaseDataVariableState<NodeId[]>>();
                var contentNodeIds = content.Value;

                // Null content value drops the cache, so the getter returns null.
                if (contentNodeIds == null)
                {
                    value = null;
                }
                else if (value == null)
                {
                    // The first read after the cache was empty builds one wrapper per NodeId.
                    value = new OpcNodeId[contentNodeIds.Length];

                    for (int i = 0; i < contentNodeIds.Length; i++)
                    {
                        value[i] = new OpcNodeId(contentNodeIds[i]);
                    }
                }
                else
                {
                    // Array.Resize allocates a new array, so arrays returned by earlier reads keep
                    // their old length.
                    if (value.Length != contentNodeIds.Length)
                    {
                        Array.Resize(ref value, contentNodeIds.Length);
                    }

                    for (int i = 0; i < contentNodeIds.Length; i++)
                    {
                        // Entries whose underlying NodeId is unchanged keep their existing wrapper
                        // objects.
                        if (value[i] == null || value[i].GetContent() != contentNodeIds[i])
                        {
                            value[i] = new OpcNodeId(contentNodeIds[i]);
                        }
                    }
                }

                // The cached array itself is returned, not a copy.
                return value;
            }
            set
            {
                // The caller's array becomes the cache without being copied.
                this.value = value;

                var content = GetContent<BaseDataVariableState<NodeId[]>>();
                var contentNodeIds = content.Value;

                // A null value clears the content value as well.
                if (this.value == null)
                {
                    contentNodeIds = null;
                }
                else if (contentNodeIds == null)
                {
                    // With no existing content array, a new one is built from the wrappers.
                    contentNodeIds = new NodeId[this.value.Length];

                    for (int i = 0; i < this.value.Length; i++)
                    {
                        contentNodeIds[i] = this.value[i].GetUaNodeId();
                    }
                }
                else
                {
                    // Without a length change, the existing content array is updated in place, so
                    // anyone holding it sees the new elements.
                    if (contentNodeIds.Length != this.value.Length)
                    {
                        Array.Resize(ref contentNodeIds, this.value.Length);
                    }

                    for (int i = 0; i < this.value.Length; i++)
                    {
                        var nodeId = this.value[i].GetUaNodeId();

                        // Only differing entries are replaced; equal ones keep their existing
                        // NodeId objects.
                        if (contentNodeIds[i] != nodeId)
                        {
                            contentNodeIds[i] = nodeId;
                        }
                    }
                }

                // Always written back, so a new or resized array reaches the content state.
                content.Value = contentNodeIds;
            }
        }

        /// <summary>
        /// Gets or sets the write callback for the variable.
        /// </summary>
        /// <value>
        /// The write callback for the variable.
        /// </value>
        public OpcWriteNodeIdArrayVariableValueCallback WriteNodeIdArrayVariableValueCallback
        {
            get => writeNodeIdArrayVariableValueCallback;
            set => writeNodeIdArrayVariableValueCallback = value;
        }

        /// <summary>
        /// The node is added to its parent automatically only when its content is the inner state
        /// created by this class, not a wrapped existing state.
        /// </summary>
        internal override bool IsChildAttachable() => this.GetContent() is OpcUaNodeIdArrayVariableNode;

        /// <summary>
        /// Returns the value from the data source in its original .NET representation.
        /// </summary>
        /// <param name="context">
        /// The context of the reading operation.
        /// </param> <returns>
        /// A .NET <see cref="Object"/> containing the value.
        /// </returns>
        public OpcNodeId[] ReadNodeIdArrayValue(OpcReadVariableValueContext context) =>
            (OpcNodeId[])this.ReadValue(context);

        /// <summary>
        /// Writes the new value supplied to the data source.
        /// </summary>
        /// <param name="context">
        /// The context of the writing operation.
        /// </param>
        /// <param name="value">
        /// A .NET <see cref="Object"/> containing the value that should be written to the data source.
        /// </param>
        public void WriteTextValue(OpcWriteVariableValueContext context, params OpcNodeId[] value) =>
            this.WriteValue(context, value);

        /// <summary>
        /// Provides the core methods for reading of the value of the variable.
        /// </summary>
        /// <param name="context">
        /// The context of the reading operation.
        /// </param>
        /// <param name="value">
        /// The value that was created by the base invocation of the method.
        /// </param>
        /// <returns>
        /// The value to return for the variable node.
        /// </returns>
        /// <remarks>
        /// This method invokes the <see cref="ReadNodeIdVariableValueCallback"/> if it is set.
        /// </remarks>
        protected virtual OpcVariableValue<OpcNodeId[]> ReadNodeIdArrayVariableValueCore(OpcReadVariableValueContext<OpcNodeIdArrayVariableNode> context, OpcVariableValue<OpcNodeId[]> value)
        {
            // A local copy is taken so that a callback swapped between the check and the call
            // cannot be invoked as null.
            var callback = this.readNodeIdArrayVariableValueCallback;

            if (callback != null)
            {
                // Whatever the callback returns replaces the value, including a different status
                // or timestamp.
                value = callback(context, value);
            }

            return value;
        }

        /// <summary>
        /// Provides the core methods for reading of the value of the variable.
        /// </summary>
        /// <param name="context">
        /// The context of the reading operation.
        /// </param>
        /// <param name="value">
        /// The value that was created by the base invocation of the method.
        /// </param>
        /// <returns>
        /// The value to return for the variable node.
        /// </returns>
        protected sealed override OpcVariableValue<object> ReadVariableValueCore(OpcReadVariableValueContext context, OpcVariableValue<object> value)
        {
            // The base read runs first, and the callback sees its result.
            value = base.ReadVariableValueCore(context, value);

            var nodeContext = new OpcReadVariableValueContext<OpcNodeIdArrayVariableNode>(
                context.Owner,
                context.GetContent<ISystemContext>(),
                this,
                context.Range);

            // The cast yields null when the base value is not an OpcNodeId array, so the callback
            // then sees a null value.
            var nodeIds = value.Value as OpcNodeId[];
            // A missing timestamp is passed on as DateTime.MinValue.
            var currentValue = new OpcVariableValue<OpcNodeId[]>(nodeIds, value.Timestamp ?? DateTime.MinValue, value.Status);
            var resultValue = this.ReadNodeIdArrayVariableValueCore(nodeContext, currentValue);

            // When the callback result differs from the wrapper passed in, the result replaces the
            // value. Otherwise the base value, with its original timestamp, is returned.
            if (currentValue != resultValue)
            {
                var resultNodeIds = resultValue.Value;
                var resultTimestamp = resultValue.Timestamp;
                value = new OpcVariableValue<object>(resultNodeIds, resultTimestamp ?? DateTime.MinValue, resultValue.Status);
            }

            return value;
        }

        /// <summary>
        /// Provides the core methods for writing of the value of the variable.
        /// </summary>
        /// <param name="context">
        /// The context of the writing operation.
        /// </param>
        /// <param name="value">
        /// The value to be written.
        /// </param>
        /// <returns>
        /// The value to return for the variable node.
        /// </returns>
        /// <remarks>
        /// This method invokes the <see cref="WriteNodeIdArrayVariableValueCallback"/> if it is set.
        /// </remarks>
        protected virtual OpcVariableValue<OpcNodeId[]> WriteNodeIdArrayVariableValueCore(OpcWriteVariableValueContext<OpcNodeIdArrayVariableNode> context, OpcVariableValue<OpcNodeId[]> value)
        {
            // A local copy is taken so a callback changed concurrently cannot be invoked as null.
            var callback = this.writeNodeIdArrayVariableValueCallback;

            if (callback != null)
            {
                // The callback's returned value replaces the value to be written.
                value = callback(context, value);
            }

            return value;
        }

        /// <summary>
        /// Provides the core methods for writing of the value of the variable.
        /// </summary>
        /// <param name="context">
        /// The context of the writing operation.
        /// </param>
        /// <param name="value">
        /// The value to be written.
        /// </param>
        /// <returns>
        /// The value to return for the variable node.
        /// </returns>
        protected sealed override OpcVariableValue<object> WriteVariableValueCore(OpcWriteVariableValueContext context, OpcVariableValue<object> value)
        {
            // The base write runs first, and the callback sees its result.
            value = base.WriteVariableValueCore(context, value);

            var nodeContext = new OpcWriteVariableValueContext<OpcNodeIdArrayVariableNode>(
                context.Owner,
                context.GetContent<ISystemContext>(),
                this,
                context.Range);

            // A value that is not an OpcNodeId array reaches the callback as null.
            var nodeIds = value.Value as OpcNodeId[];
            var currentValue = new OpcVariableValue<OpcNodeId[]>(nodeIds, value.Timestamp ?? DateTime.MinValue, value.Status);
            var resultValue = this.WriteNodeIdArrayVariableValueCore(nodeContext, currentValue);

            // The value is rebuilt only when the callback returned something different. A missing
            // timestamp then becomes DateTime.MinValue.
            if (currentValue != resultValue)
            {
                var resultNodeIds = resultValue.Value;
                var resultTimestamp = resultValue.Timestamp;
                value = new OpcVariableValue<object>(resultNodeIds, resultTimestamp ?? DateTime.MinValue, resultValue.Status);
            }

            return value;
        }

        #region OpcUaNodeIdArrayVariableNode Class

        /// <summary>
        /// Stack-side state behind the wrapper. It applies the same unwrap-on-read and
        /// wrap-on-write conversions as the multi-state variable.
        /// </summary>
        internal class OpcUaNodeIdArrayVariableNode : BaseDataVariableState<NodeId[]>
        {
            #region Constructors

            public OpcUaNodeIdArrayVariableNode(IOpcNode parent)
                : base(parent.GetNodeState())
            {
                // Marks the new state as awaiting a proxy, with the Proxy flag cleared.
                this.EnsureAwaitingProxy();
            }

            #endregion

            #region Methods

            /// <summary>
            /// Provides reading logic of hidden node.
            /// </summary>
            protected override ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange, QualifiedName dataEncoding, ref object value, ref DateTime sourceTimestamp)
            {
                // The base read runs first, so index range and encoding are applied before
                // unwrapping.
                var serviceResult = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref sourceTimestamp);

                if (value != null)
                {
                    var valueType = value.GetType();
                    var dataType = valueType;

                    if (valueType.IsArray)
                    {
                        dataType = valueType.GetElementType();
                    }

                    var dataTypeInterface = dataType.GetInterface(MC.Q(""));

                    if (dataTypeInterface != null)
                    {
                        dataType = dataTypeInterface.GetGenericArguments()[0];

                        if (valueType.IsArray)
                        {
                            var valueArray = (Array)value;
                            // The new array has the content type and the input's length.
                            // Non-container elements stay at default.
                            var valueArrayResized = (Array)Activator.CreateInstance(dataType.MakeArrayType(), valueArray.Length);

                            for (int i = 0; i < valueArray.Length; i++)
                            {
                                var valueItem = valueArray.GetValue(i);
                                var valueItemContainer = valueItem as IOpcContainer;

                                if (valueItemContainer != null)
                                {
                                    valueArrayResized.SetValue(valueItemContainer.Content, i);
                                }
                            }

                            value = valueArrayResized;
                        }
                        else
                        {
                            var valueContainer = value as IOpcContainer;

                            if (valueContainer != null)
                            {
                                value = valueContainer.Content;
                            }
                            else
                            {
                                // A scalar that is not a container is replaced by null, and the
                                // base status is returned unchanged.
                                value = null;
                            }
                        }
                    }
                }

                return serviceResult;
            }

            /// <summary>
            /// Provides writing logic of hidden node.
            /// </summary>
            protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, object value, StatusCode statusCode, DateTime sourceTimestamp)
            {
                // Wrapping happens only for DataValue-typed variables; other values pass through
                // untouched.
                if (this.DataType == Opc.Ua.DataTypeIds.DataValue)
                {
                    if (value is DataValue[] dataValueArray)
                    {
                        var valueArray = new OpcValue[dataValueArray.Length];

                        for (int i = 0; i < dataValueArray.Length; i++)
                        {
                            var dataValueItem = dataValueArray[i];

                            if (dataValueItem != null)
                            {
                                valueArray[i] = new OpcValue(dataValueItem);
                            }
                        }

                        value = valueArray;
                    }
                    else
                    {
                        var dataValueItem = value as DataValue;

                        if (dataValueItem != null)
                        {
                            value = new OpcValue(dataValueItem);
                        }
                        else if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                        {
                            // Any non-DataValue input, except null and values already wrapped, is
                            // wrapped as is.
                            value = new OpcValue(value);
                        }
                    }
                }

                return base.WriteValueAttribute(context, indexRange, value, statusCode, sourceTimestamp);
            }

            #endregion
        }

        #endregion
    }
}
