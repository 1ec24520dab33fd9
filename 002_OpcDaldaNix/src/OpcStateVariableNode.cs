/*
 * Wraps a stack StateVariableState as a text variable node and exposes its four optional children
 * (EffectiveDisplayName, Number, Id, Name) in two ways each: as a plain value and as a property
 * node wrapper. Each plain value is cached in a private field. When IsApplied() is true, the
 * getter refreshes the cache from the stack state and the setter writes through to it; otherwise
 * only the cache changes. PreserveAndCreate builds the property node wrappers from whichever
 * children the state has and copies the cached values into them. The nested ValueConvertingState
 * adjusts values: it unwraps container objects on read and wraps incoming values into OpcValue on
 * write when the data type is DataValue.
 */
using System; 
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("{DisplayName}-State = {Value}")]
    public class OpcStateVariableNode : OpcTextVariableNode, IStateBacked<StateVariableState>, IOpcContainer<StateVariableState>
    {
        /// <summary>
        /// Registers with OpcNode one factory for StateVariableState and one for
        /// ValueConvertingState; both create a parentless ValueConvertingState, so either requested
        /// type yields the converting subclass.
        /// </summary>
        static OpcStateVariableNode()
        {
            OpcNode.RegisterFactory<StateVariableState>(context => new ValueConvertingState(null));
            OpcNode.RegisterFactory<ValueConvertingState>(context => new ValueConvertingState(null));
        }

        /// <summary>
        /// The (OpcNodeId)null cast selects the (name, id) overload; an untyped null would be
        /// ambiguous between this overload and the (name, value) overload.
        /// </summary>
        public OpcStateVariableNode(OpcName name)
            : this(name, (OpcNodeId)null)
        {
        }

        public OpcStateVariableNode(OpcName name, OpcText value)
            : this(name, null, value)
        {
        }

        public OpcStateVariableNode(OpcName name, OpcNodeId id)
            : this(name, id, OpcText.Null)
        { }

        public OpcStateVariableNode(OpcName name, OpcNodeId id, OpcText value)
            : this(null, name, id, value)
        {
        }

        public OpcStateVariableNode(IOpcNode parent, OpcName name)
            : this(parent, name, OpcText.Null)
        {
        }

        public OpcStateVariableNode(IOpcNode parent, OpcName name, OpcText value)
            : this(parent, name, null, value)
        {
        }

        public OpcStateVariableNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, OpcText.Null)
        {
        }

        /// <summary>
        /// Every public constructor ends here, with a missing parent, id or value passed as null,
        /// null or OpcText.Null. A new ValueConvertingState is bound to the parent's node state,
        /// and Value is assigned only after the base constructor has attached that state.
        /// </summary>
        public OpcStateVariableNode(IOpcNode parent, OpcName name, OpcNodeId id, OpcText value)
            : this(new ValueConvertingState(parent), parent, name, id)
        {
            this.Value = value;
        }

        /// <summary>
        /// The internal constructors wrap an existing stack state: the name and id are taken from
        /// its BrowseName and NodeId, or are null when content is null.
        /// </summary>
        internal OpcStateVariableNode(StateVariableState content)
            : this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null)
        {
        }

        internal OpcStateVariableNode(StateVariableState content, OpcName name)
            : this(content, name, content != null ? NodeIdConverter.ToOpcNodeId(content.NodeId) : null)
        {
        }

        /// <summary>
        /// The parent is looked up from the state itself through NodeStateBinder rather than
        /// supplied by the caller.
        /// </summary>
        internal OpcStateVariableNode(StateVariableState content, OpcName name, OpcNodeId id)
            : this(content, NodeStateBinder.GetParentNode(content), name, id)
        {
        }

        internal OpcStateVariableNode(StateVariableState content, IOpcNode parent, OpcName name)
            : this(content, parent, name, content != null ? NodeIdConverter.ToOpcNodeId(content.NodeId) : null)
        {
        }

        internal OpcStateVariableNode(StateVariableState content, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, parent, name, id)
        { }
        
        /// <summary>
        /// Returns whatever state GetState currently yields rather than a stored reference.
        /// </summary>
        StateVariableState IOpcContainer<StateVariableState>.Content => GetState<StateVariableState>();

        #region State

        public OpcText EffectiveDisplayName
        {
            get
            {
                // The value is read from the state only when IsApplied() is true; before that, the
                // getter returns the cached field set by the setter or left at its default.
                if (IsApplied())
                {
                    var value = GetState<StateVariableState>()
                        ?.EffectiveDisplayName
                        ?.Value;

                    // A missing state or a missing EffectiveDisplayName child gives null here, and
                    // that also replaces a non-null cache, so the cache follows the state even
                    // when the child is absent.
                    if (ContainerUnwrapper.ToContent(_effectiveDisplayName) != value)
                    {
                        _effectiveDisplayName = (OpcText)value;
                    }
                }

                return _effectiveDisplayName;
            }
            set
            {
                // The write reaches the stack only when the node is applied and the child exists.
                // The cache is updated in every case, so a value set early is still there for
                // PreserveAndCreate to copy.
                if (IsApplied())
                {
                    var property = GetState<StateVariableState>()
                        ?.EffectiveDisplayName;

                    if (property != null)
                    {
                        property.Value = (LocalizedText)value;
                    }
                }

                _effectiveDisplayName = value;
            }
        }

        public OpcTextPropertyNode EffectiveDisplayNameNode
        {
            // This getter is not gated by IsApplied(). It rebuilds the wrapper only when the
            // state's child object no longer matches the one already wrapped, and it returns null
            // while the state has no such child.
            get
            {
                var content = GetState<StateVariableState>()
                    ?.EffectiveDisplayName;

                if (ContainerUnwrapper.ToContent(_effectiveDisplayNameNode) != content)
                {
                    if (content == null)
                    {
                        _effectiveDisplayNameNode = null;
                    }
                    else
                    {
                        _effectiveDisplayNameNode = new OpcTextPropertyNode(content);
                    }
                }

                return _effectiveDisplayNameNode;
            }
        }
        
        private OpcText _effectiveDisplayName;
        private OpcTextPropertyNode _effectiveDisplayNameNode;

        #endregion
        #region Number

        [CLSCompliant(false)]
        public uint Number
        {
            get
            {
                if (IsApplied())
                {
                    var value = GetState<StateVariableState>()
                        ?.Number
                        ?.Value;

                    // Unlike the other three values, a missing Number child (value without
                    // HasValue) leaves the last cached number in place instead of clearing it.
                    if (_number != value && value.HasValue)
                    {
                        _number = value.Value;
                    }
                }

                return _number;
            }
            set
            {
                if (IsApplied())
                {
                    var property = GetState<StateVariableState>()
                        ?.Number;

                    if (property != null)
                    {
                        property.Value = value;
                    }
                }

                _number = value;
            }
        }

        public OpcPropertyNode<uint> NumberNode
        {
            get
            {
                var content = GetState<StateVariableState>()
                    ?.Number;

                if (ContainerUnwrapper.ToContent(_numberNode) != content)
                {
                    if (content == null)
                    {
                        _numberNode = null;
                    }
                    else
                    {
                        _numberNode = new OpcPropertyNode<uint>(content);
                    }
                }

                return _numberNode;
            }
        }

        /// <summary>
        /// Defaults to 0 until it is set or read from an applied state.
        /// </summary>
        private uint _number;
        private OpcPropertyNode<uint> _numberNode;

        #endregion
        #region VariableId

        public object VariableId
        {
            get
            {
                if (IsApplied())
                {
                    var value = GetState<StateVariableState>()
                        ?.Id
                        ?.Value;

                    // For object operands != compares references, so an equal but separately boxed
                    // value still replaces the cache; the result is the same value.
                    if (_variableId != value)
                    {
                        _variableId = value;
                    }
                }

                return _variableId;
            }
            set
            {
                if (IsApplied())
                {
                    var property = GetState<StateVariableState>()
                        ?.Id;

                    if (property != null)
                    {
                        property.Value = value;
                    }
                }

                _variableId = value;
            }
        }

        public OpcPropertyNode VariableIdNode
        {
            get
            {
                var content = GetState<StateVariableState>()
                    ?.Id;

                if (ContainerUnwrapper.ToContent(_variableIdNode) != content)
                {
                    if (content == null)
                    {
                        _variableIdNode = null;
                    }
                    else
                    {
                        _variableIdNode = new OpcPropertyNode(content);
                    }
                }

                return _variableIdNode;
            }
            // Writing a wrapper pushes its PropertyState back into the state's Id child when that
            // child is a different object, then caches the wrapper. This keeps the getter from
            // rebuilding it on the next read.
            protected set
            {
                var content = GetState<StateVariableState>();

                // Push back the modified node into the state object.
                var idPropertyState = ContainerUnwrapper.ToContent((IOpcContainer<PropertyState>)value);
                if (content != null && content.Id != idPropertyState)
                {
                    content.Id = idPropertyState;
                }

                _variableIdNode = value;
            }
        }

        private object _variableId;
        private OpcPropertyNode _variableIdNode;

        #endregion
        #region VariableName

        public OpcName VariableName
        {
            get
            {
                if (IsApplied())
                {
                    var value = GetState<StateVariableState>()
                        ?.Name
                        ?.Value;

                    if (ContainerUnwrapper.ToContent(_variableName) != value)
                    {
                        _variableName = (OpcName)value;
                    }
                }

                return _variableName;
            }
            set
            {
                if (IsApplied())
                {
                    var property = GetState<StateVariableState>()
                        ?.Name;

                    if (property != null)
                    {
                        // The state child receives the unwrapped content of the OpcName, not the
                        // OpcName wrapper itself.
                        property.Value = ContainerUnwrapper.ToContent(value);
                    }
                }

                _variableName = value;
            }
        }

        public OpcNamePropertyNode VariableNameNode
        {
            get
            {
                var content = GetState<StateVariableState>()
                    ?.Name;

                if (ContainerUnwrapper.ToContent(_variableNameNode) != content)
                {
                    if (content == null)
                    {
                        _variableNameNode = null;
                    }
                    else
                    {
                        _variableNameNode = new OpcNamePropertyNode(content);
                    }
                }

                return _variableNameNode;
            }
        }

        private OpcName _variableName;
        private OpcNamePropertyNode _variableNameNode;

        #endregion
        #region Base Overrides

        /// <summary>
        /// Used as the type definition when no other one is given.
        /// </summary>
        protected override OpcNodeId DefaultTypeDefinitionId => OpcVariableTypes.StateVariableId;

        /// <summary>
        /// Maps the four optional browse names onto the lazily built wrapper properties, so a
        /// lookup can return null when the state lacks that child. Any other name falls through to
        /// the base lookup.
        /// </summary>
        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            // Optional Attributes
            if (name == BrowseNames.EffectiveDisplayName)
            {
                return EffectiveDisplayNameNode;
            }
            else if (name == BrowseNames.Number)
            {
                return NumberNode;
            }
            else if (name == BrowseNames.Id)
            {
                return VariableIdNode;
            }
            else if (name == BrowseNames.Name)
            {
                return VariableNameNode;
            }

            return base.FindChildNode(context, name);
        }

        private protected override void PreserveAndCreate(OpcContext context)
        {
            // The base step runs first because the children read below come from the state it
            // prepares.
            base.PreserveAndCreate(context);

            var content = GetState<StateVariableState>();

            // Each present child gets a wrapper with the child's own browse name and a null node
            // id. The cached value is then copied in, so values assigned before this step end up
            // in the new node. For example, with Number set to 7 earlier, _numberNode.Value
            // becomes 7.
            if (content.EffectiveDisplayName != null)
            {
                _effectiveDisplayNameNode = new OpcTextPropertyNode(
                    content.EffectiveDisplayName,
                    (OpcName)content.EffectiveDisplayName.BrowseName,
                    OpcNodeId.Null);

                _effectiveDisplayNameNode.Value = _effectiveDisplayName; 
            }
            
            if (content.Number != null)
            {
                _numberNode = new OpcPropertyNode<uint>(
                    content.Number,
                    (OpcName)content.Number.BrowseName,
                    OpcNodeId.Null);
                    
                _numberNode.Value = _number; 
            }
            
            if (content.Id != null)
            {
                _variableIdNode = new OpcPropertyNode(
                    content.Id,
                    (OpcName)content.Id.BrowseName,
                    OpcNodeId.Null);
                    
                _variableIdNode.Value = _variableId; 
            }
            
            if (content.Name != null)
            {
                _variableNameNode = new OpcNamePropertyNode(
                    content.Name,
                    (OpcName)content.Name.BrowseName,
                    OpcNodeId.Null);
                    
                _variableNameNode.Value = _variableName;
            }
        }

        #endregion

        /// <summary>
        /// Replaces the plain StateVariableState so that values stored as wrapper objects cross the
        /// stack boundary as stack content.
        /// </summary>
        internal sealed class ValueConvertingState : StateVariableState
        {
            public ValueConvertingState(IOpcNode parent)
                : base(NodeStateBinder.ToNodeState(parent))
            {
            }

            /// <summary>
            /// After the base read fills value, a value whose type, or whose array element type,
            /// implements IOpcContainer&lt;T&gt; is replaced by its content. For example, an
            /// OpcStatus[3] becomes a StatusCode[3], because OpcStatus implements
            /// IOpcContainer&lt;StatusCode&gt;. Values of other types are returned unchanged, and
            /// the status result of the base read is kept.
            /// </summary>
            protected override ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange, QualifiedName dataEncoding, ref object value, ref DateTime serverTimestamp)
            {
                // Read Value and Server Timestamp from attribute.

                var result = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref serverTimestamp);

                // Convert any custom type to its content equivalent for any subsequent operation.

                if (value != null)
                {
                    // Resolve Value Type
                    var valueType = value.GetType();
                    var contentType = valueType;

                    // Resolve Array Element Type
                    if (valueType.IsArray)
                    {
                        // For arrays the interface lookup runs on the element type; for single
                        // values it runs on the value's own type.
                        contentType = valueType.GetElementType();
                    }

                    // Resolve Node Container Type
                    var nodeContentType = contentType.GetInterface(typeof(IOpcContainer<>).FullName);

                    if (nodeContentType != null)
                    {
                        // Extract Resolved State Type
                        contentType = nodeContentType.GetGenericArguments()[0];

                        if (valueType.IsArray)
                        {
                            var nodeArray = (Array)value;

                            // Create Container Content Array
                            var nodeContentArray = (Array)Activator.CreateInstance(contentType.MakeArrayType(), nodeArray.Length);

                            for (var nodeIndex = 0; nodeIndex < nodeArray.Length; nodeIndex++)
                            {
                                var node = nodeArray.GetValue(nodeIndex) as IOpcContainer;

                                if (node != null)
                                {
                                    nodeContentArray.SetValue(node.Content, nodeIndex);
                                }
                            }

                            // Push back resolved state
                            value = nodeContentArray;
                        }
                        else
                        {
                            // A single value that matched IOpcContainer<T> but not the non-generic
                            // IOpcContainer becomes null.
                            var node = value as IOpcContainer;

                            // Push back resolved state
                            value = node != null ? node.Content : null;
                        }
                    }
                }

                return result;
            }

            /// <summary>
            /// Applies only when DataType is DataValue. A DataValue[] becomes an OpcValue[] of the
            /// same length with null slots kept null, for example {dv, null} becomes {OpcValue(dv),
            /// null}. A single DataValue becomes an OpcValue. Any other value not yet wrapped is
            /// wrapped, while null passes through unchanged, before the base write stores it.
            /// </summary>
            protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, object value, StatusCode statusCode, DateTime timestamp)
            {
                if (DataType == DataTypeIds.DataValue)
                {
                    // Ensure state value is properly typed as OpcValue instead of DataValue
                    // for correct internal state acceptance and serialization behavior.

                    // Extract `DataValue[]` from `value`.
                    var valueArray = value as DataValue[];

                    if (valueArray != null)
                    {
                        var data = new OpcValue[valueArray.Length];

                        for (int i = 0; i < valueArray.Length; i++)
                        {
                            // Copy over from value to data
                            var dataValue = valueArray[i];
                            if (dataValue != null) data[i] = new OpcValue(dataValue);
                        }

                        value = data;
                    }
                    else
                    {
                        // Extract `DataValue` from `value`.
                        var dataValue = value as DataValue;

                        // A value that is not a DataValue is still wrapped, unless it is null or
                        // already wrapped, which is stored as it is.
                        if (dataValue == null)
                        {
                            if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                                value = new OpcValue(value);
                        }
                        else
                        {
                            value = new OpcValue(dataValue);
                        }
                    }
                }

                return base.WriteValueAttribute(context, indexRange, value, statusCode, timestamp);
            }
        }
    }
}
