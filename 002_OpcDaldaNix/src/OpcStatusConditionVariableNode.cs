using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents a variable node containing a <see cref="OpcStatus"/> value.
    /// </summary>
    public class OpcStatusConditionVariableNode : OpcConditionVariableNode, IStateHolder<ConditionVariableState<StatusCode>>, IOpcContainer<ConditionVariableState<StatusCode>>
    {
        /// <summary>
        /// Wrapper last handed out or assigned. Value replaces it only when the state's raw
        /// StatusCode no longer matches it. It stays null if a constructor receives a null value.
        /// </summary>
        private OpcStatus m_cachedValue;

        static OpcStatusConditionVariableNode()
        {
            // Both the generic state type and the nested type map to a StatusVariableState without
            // a parent, so states created through either registration get the read and write
            // conversions below.
            OpcNode.RegisterFactory<ConditionVariableState<StatusCode>>(c => new OpcStatusConditionVariableNode.StatusVariableState(null));
            OpcNode.RegisterFactory<StatusVariableState>(c => new OpcStatusConditionVariableNode.StatusVariableState(null));
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcStatusConditionVariableNode"/> class.
        /// </summary>
        /// <param name="name">
        ///   The name by which the node is identified.
        /// </param>
        public OpcStatusConditionVariableNode(OpcName name)
            : this(name, (OpcNodeId)null)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcStatusConditionVariableNode"/> class.
        /// </summary>
        /// <param name="name">
        ///   The name by which the node is identified.
        /// </param>
        /// <param name="value">
        ///   The initial value of the variable node.
        /// </param>
        public OpcStatusConditionVariableNode(OpcName name, OpcStatus value)
            : this(name, null, value)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcStatusConditionVariableNode"/> class.
        /// </summary>
        /// <param name="name">
        ///   The name by which the node is identified.
        /// </param>
        /// <param name="id">
        ///   The id which uniquely identifies the node.
        /// </param>
        public OpcStatusConditionVariableNode(OpcName name, OpcNodeId id)
            : this(name, id, (OpcStatus)OpcStatusCode.Good)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcStatusConditionVariableNode"/> class.
        /// </summary>
        /// <param name="name">
        ///   The name by which the node is identified.
        /// </param>
        /// <param name="id">
        ///   The id which uniquely identifies the node.
        /// </param>
        /// <param name="value">
        ///   The initial value of the variable node.
        /// </param>
        public OpcStatusConditionVariableNode(OpcName name, OpcNodeId id, OpcStatus value)
            : this(null, name, id, value)
        { }
        
        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcStatusConditionVariableNode"/> class.
        /// </summary>
        /// <param name="parent">
        ///   The parent node which contains the node.
        /// </param>
        /// <param name="name">
        ///   The name by which the node is identified.
        /// </param>
        public OpcStatusConditionVariableNode(IOpcNode parent, OpcName name)
            : this(parent, name, (OpcStatus)OpcStatusCode.Good)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcStatusConditionVariableNode"/> class.
        /// </summary>
        /// <param name="parent">
        ///   The parent node which contains the node.
        /// </param>
        /// <param name="name">
        ///   The name by which the node is identified.
        /// </param>
        /// <param name="value">
        ///   The initial value of the variable node.
        /// </param>
        public OpcStatusConditionVariableNode(IOpcNode parent, OpcName name, OpcStatus value)
            : this(parent, name, null, value)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcStatusConditionVariableNode"/> class.
        /// </summary>
        /// <param name="parent">
        ///   The parent node which contains the node.
        /// </param>
        /// <param name="name">
        ///   The name by which the node is identified.
        /// </param>
        /// <param name="id">
        ///   The id which uniquely identifies the node.
        /// </param>
        public OpcStatusConditionVariableNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, (OpcStatus)OpcStatusCode.Good)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcStatusConditionVariableNode"/> class.
        /// </summary>
        /// <param name="parent">
        ///   The parent node which contains the node.
        /// </param>
        /// <param name="name">
        ///   The name by which the node is identified.
        /// </param>
        /// <param name="id">
        ///   The id which uniquely identifies the node.
        /// </param>
        /// <param name="value">
        ///   The initial value of the variable node.
        /// </param>
        public OpcStatusConditionVariableNode(IOpcNode parent, OpcName name, OpcNodeId id, OpcStatus value)
            : this(new StatusVariableState(parent), parent, name, id)
        {
            // setup the object initially
            {
                this.ValueRank = ValueRanks.Scalar;
                
                // A null value leaves the cache unset, so the Value assignment below stores
                // ContentOrDefault of null in the state.
                if (value != null)
                    m_cachedValue = value;

                this.DataTypeId = OpcDataTypes.Status;
                // Goes through the Value setter, which keeps the cache and the state's raw
                // StatusCode in step.
                this.Value = m_cachedValue;
            }
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcStatusConditionVariableNode"/> class from the specified state.
        /// </summary>
        /// <param name="contents">
        ///   The <see cref="ConditionVariableState<StatusCode>" /> object on which the new instance is based.
        /// </param>
        internal OpcStatusConditionVariableNode(ConditionVariableState<StatusCode> contents)
            : this(contents, contents != null ? BrowseNameConverter.ToOpcName(contents.BrowseName) : null)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcStatusConditionVariableNode"/> class from the specified state.
        /// </summary>
        /// <param name="contents">
        ///   The <see cref="ConditionVariableState<StatusCode>" /> object on which the new instance is based.
        /// </param>
        /// <param name="name">
        ///   The name by which the node is identified.
        /// </param>
        internal OpcStatusConditionVariableNode(ConditionVariableState<StatusCode> contents, OpcName name)
            : this(contents, name, contents != null ? NodeIdExtensions.ToOpcNodeId(contents.NodeId) : null)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcStatusConditionVariableNode"/> class from the specified state.
        /// </summary>
        /// <param name="contents">
        ///   The <see cref="ConditionVariableState<StatusCode>" /> object on which the new instance is based.
        /// </param>
        /// <param name="name">
        ///   The name by which the node is identified.
        /// </param>
        /// <param name="id">
        ///   The id which uniquely identifies the node.
        /// </param>
        internal OpcStatusConditionVariableNode(ConditionVariableState<StatusCode> contents, OpcName name, OpcNodeId id)
            : this(contents, NodeStateExtensions.GetParentNode(contents), name, id)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcStatusConditionVariableNode"/> class from the specified state.
        /// </summary>
        /// <param name="contents">
        ///   The <see cref="ConditionVariableState<StatusCode>" /> object on which the new instance is based.
        /// </param>
        /// <param name="parent">
        ///   The parent node which contains the node.
        /// </param>
        /// <param name="name">
        ///   The name by which the node is identified.
        /// </param>
        internal OpcStatusConditionVariableNode(ConditionVariableState<StatusCode> contents, IOpcNode parent, OpcName name)
            : this(contents, parent, name, contents != null ? NodeIdExtensions.ToOpcNodeId(contents.NodeId) : null)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcStatusConditionVariableNode"/> class from the specified state.
        /// </summary>
        /// <param name="contents">
        ///   The <see cref="ConditionVariableState<StatusCode>" /> object on which the new instance is based.
        /// </param>
        /// <param name="parent">
        ///   The parent node which contains the node.
        /// </param>
        /// <param name="name">
        ///   The name by which the node is identified.
        /// </param>
        /// <param name="id">
        ///   The id which uniquely identifies the node.
        /// </param>
        internal OpcStatusConditionVariableNode(ConditionVariableState<StatusCode> contents, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(contents, parent, name, id)
        { }

        #region Internal APIs

        /// <summary>
        /// Exposes the underlying stack state, whose Value holds the raw StatusCode rather than the
        /// OpcStatus wrapper.
        /// </summary>
        ConditionVariableState<StatusCode> IOpcContainer<ConditionVariableState<StatusCode>>.Content => this.GetState<ConditionVariableState<StatusCode>>();

        #endregion

        /// <summary>
        ///   Gets or sets the <see cref="OpcStatus"/> value stored in the variable node.
        /// </summary>
        public OpcStatus Value
        {
            get
            {
                var content = this.GetState<ConditionVariableState<StatusCode>>();
                // The state can change without passing through this property, so the cached
                // wrapper's raw code is compared with the state. An unchanged code returns the
                // same OpcStatus instance.
                if (OpcContainerExtensions.ContentOrDefault<StatusCode>(m_cachedValue) != content.Value)
                    m_cachedValue = (OpcStatus)content.Value;
                return m_cachedValue;
            }
            set
            {
                var content = this.GetState<ConditionVariableState<StatusCode>>();
                // The cache is set first and the raw StatusCode then goes into the state, so an
                // immediate get finds them equal and keeps this instance.
                m_cachedValue = value;
                content.Value = OpcContainerExtensions.ContentOrDefault<StatusCode>(value);
            }
        }

        /// <summary>
        ///   Reads the value of the variable node using the specified context.
        /// </summary>
        /// <param name="context">
        ///   The context in which the value is read.
        /// </param>
        /// <returns>
        ///   The variable node's <see cref="OpcStatus"/> value.
        /// </returns>
        public OpcStatus ReadStatusValue(OpcReadVariableValueContext context)
        {
            // The explicit cast from object throws if the read yields a value that is not an
            // OpcStatus.
            return (OpcStatus)ReadValue(context);
        }
        
        /// <summary>
        ///   Writes the value of the variable node using the specified context.
        /// </summary>
        /// <param name="context">
        ///   The context in which the value is written.
        /// </param>
        /// <param name="value">
        ///   The <see cref="OpcStatus"/> value to write.
        /// </param>
        public void WriteStatusValue(OpcWriteVariableValueContext context, OpcStatus value)
        {
            WriteValue(context, value);
        }

        /// <summary>
        /// Converts between IOpcContainer wrappers and raw stack values at the attribute level.
        /// Reads unwrap; writes to DataValue-typed nodes wrap.
        /// </summary>
        internal sealed class StatusVariableState : ConditionVariableState<StatusCode>
        {
            public StatusVariableState(IOpcNode parent)
                : base(NodeStateExtensions.ToNodeState(parent))
            { }

            #region Protected APIs

            protected override ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange, QualifiedName dataEncoding, ref object value, ref DateTime timestamp)
            {
                // The base read status is returned unchanged; only the value is rewritten.
                var result = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref timestamp);
                if (value != null)
                {
                    var type = value.GetType();

                    var elementType = type;
                    if (type.IsArray)
                        elementType = type.GetElementType();
                    
                    // The interface is looked up by the generic type's name. A type implementing
                    // IOpcContainer<> for more than one type argument makes GetInterface throw
                    // AmbiguousMatchException.
                    var providerInterface = elementType.GetInterface(typeof(IOpcContainer<>).Name);
                    if (providerInterface != null)
                    {
                        // The container's type argument becomes the element type, so an array of
                        // wrappers becomes an array of their raw contents. For example, three
                        // wrappers yield a new array of length three of that type.
                        elementType = providerInterface.GetGenericArguments()[0];
                        if (type.IsArray)
                        {
                            var array = (Array)value;
                            var newArray = (Array)Activator.CreateInstance(elementType.MakeArrayType(), array.Length);
                            for (int i = 0; i < array.Length; i++)
                            {
                                var provider = array.GetValue(i) as IOpcContainer;
                                // Elements that are not containers, including null, keep the new
                                // array's default at that position.
                                if (provider != null)
                                    newArray.SetValue(provider.Content, i);
                            }
                            value = newArray;
                        }
                        else
                        {
                            var provider = value as IOpcContainer;
                            // A value whose runtime type does not also implement the non-generic
                            // IOpcContainer becomes null.
                            value = provider != null ? provider.Content : null;
                        }
                    }
                }
                return result;
            }

            protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, object value, StatusCode statusCode, DateTime timestamp)
            {
                // Only nodes typed as DataValue are wrapped; every other data type reaches the
                // base write unchanged.
                if (DataType == DataTypeIds.DataValue)
                {
                    // dissolve internal array
                    if (value is DataValue[] values)
                    {
                        // Same length as the input; null entries stay null in the OpcValue array.
                        var valueArray = new OpcValue[values.Length];
                        for (int i = 0; i < values.Length; i++)
                        {
                            var current = values[i];
                            if (current != null)
                                valueArray[i] = new OpcValue(current);
                        }
                        value = valueArray;
                    }
                    // dissolve internal value
                    else if (value is DataValue sample)
                    {
                        value = new OpcValue(sample);
                    }
                    // wrap other values
                    else if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                    {
                        // Anything else, except null and values already wrapped, is wrapped in a
                        // new OpcValue.
                        value = new OpcValue(value);
                    }
                }
                // Status code and timestamp are passed through untouched.
                return base.WriteValueAttribute(context, indexRange, value, statusCode, timestamp);
            }

            #endregion
        }
    }
}
