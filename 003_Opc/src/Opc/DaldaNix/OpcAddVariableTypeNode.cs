using System;

using OPC = Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a variable type node that can be added to the server's address space.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Add.VariableTypeNode: {Name} = {Value} (Id = {NodeId})")]
    public class OpcAddVariableTypeNode :
        OpcAddTypeNode
    {
#pragma warning disable IDE1006 // Verbesserung der Benennungsregeln für Members durch Voranstellen eines Unterstrichs; für Code zulässig, der extern sichtbar ist.
        /// <summary>
        /// Backing store for every attribute this node sends; GetAttributes creates it on demand
        /// and SetAttributes may replace it, so accessors must always read it fresh rather than
        /// cache it.
        /// </summary>
        OPC.VariableTypeAttributes _attributes;
#pragma warning restore IDE1006 // Verbesserung der Benennungsregeln für Members durch Voranstellen eines Unterstrichs; für Code zulässig, der extern sichtbar ist.
        /// <summary>
        /// Holds only variable declarations; null entries passed to the constructor are dropped
        /// before they reach it.
        /// </summary>
        private readonly OpcAddNodeCollection _children;
        /// <summary>
        /// Stays at the sentinel (-1) when the node was built from a raw super type identifier,
        /// because no OpcVariableType value is known then.
        /// </summary>
        private readonly OpcVariableType _superType;

        #region Constructors 

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableTypeNode"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the variable node.
        /// </param>
        public OpcAddVariableTypeNode(OpcName name) 
            : this(name, OpcNodeId.Null) 
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableTypeNode"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the variable node.
        /// </param>
        /// <param name="children">
        /// A collection of zero or more child nodes of this node.
        /// </param>
        public OpcAddVariableTypeNode(OpcName name, params OpcAddVariableNode[] children) 
            : this(name, OpcNodeId.Null, children) 
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableTypeNode"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the variable node.
        /// </param>
        /// <param name="value">
        /// The value of the variable node.
        /// </param>
        public OpcAddVariableTypeNode(OpcName name, object value) 
            : this(name, OpcNodeId.Null, value) 
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableTypeNode"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the variable node.
        /// </param>
        /// <param name="value">
        /// The value of the variable node.
        /// </param>
        /// <param name="children">
        /// A collection of zero or more child nodes of this node.
        /// </param>
        public OpcAddVariableTypeNode(OpcName name, object value, params OpcAddVariableNode[] children) 
            : this(name, OpcNodeId.Null, value, children) 
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableTypeNode"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the variable node.
        /// </param>
        /// <param name="nodeId">
        /// The node identifier of the variable node.
        /// </param>
        public OpcAddVariableTypeNode(OpcName name, OpcNodeId nodeId) 
            : this(OpcVariableType.BaseVariable, name, nodeId) 
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableTypeNode"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the variable node.
        /// </param>
        /// <param name="nodeId">
        /// The node identifier of the variable node.
        /// </param>
        /// <param name="children">
        /// A collection of zero or more child nodes of this node.
        /// </param>
        public OpcAddVariableTypeNode(OpcName name, OpcNodeId nodeId, params OpcAddVariableNode[] children) 
            : this(OpcVariableType.BaseVariable, name, nodeId, children) 
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableTypeNode"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the variable node.
        /// </param>
        /// <param name="nodeId">
        /// The node identifier of the variable node.
        /// </param>
        /// <param name="value">
        /// The value of the variable node.
        /// </param>
        public OpcAddVariableTypeNode(OpcName name, OpcNodeId nodeId, object value) 
            : this(OpcVariableType.BaseVariable, name, nodeId, value) 
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableTypeNode"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the variable node.
        /// </param>
        /// <param name="nodeId">
        /// The node identifier of the variable node.
        /// </param>
        /// <param name="value">
        /// The value of the variable node.
        /// </param>
        /// <param name="children">
        /// A collection of zero or more child nodes of this node.
        /// </param>
        public OpcAddVariableTypeNode(OpcName name, OpcNodeId nodeId, object value, params OpcAddVariableNode[] children) 
            : this(OpcVariableType.BaseVariable, name, nodeId, value, children) 
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableTypeNode"/> class.
        /// </summary>
        /// <param name="superType">
        /// The super type of the new variable type.
        /// </param>
        /// <param name="name">
        /// The name of the variable node.
        /// </param>
        /// <param name="nodeId">
        /// The node identifier of the variable node.
        /// </param>
        public OpcAddVariableTypeNode(OpcVariableType superType, OpcName name, OpcNodeId nodeId) 
            : this(superType, name, nodeId, (object)null) 
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableTypeNode"/> class.
        /// </summary>
        /// <param name="superType">
        /// The super type of the new variable type.
        /// </param>
        /// <param name="name">
        /// The name of the variable node.
        /// </param>
        /// <param name="nodeId">
        /// The node identifier of the variable node.
        /// </param>
        /// <param name="children">
        /// A collection of zero or more child nodes of this node.
        /// </param>
        public OpcAddVariableTypeNode(OpcVariableType superType, OpcName name, OpcNodeId nodeId, params OpcAddVariableNode[] children) 
            : this(superType, name, nodeId, null, children) 
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableTypeNode"/> class.
        /// </summary>
        /// <param name="superTypeId">
        /// A type node identifier (<see cref="OpcVariableTypes"/>) of the super type of the new variable type.
        /// </param>
        /// <param name="name">
        /// The name of the variable node.
        /// </param>
        /// <param name="nodeId">
        /// The node identifier of the variable node.
        /// </param>
        public OpcAddVariableTypeNode(OpcNodeId superTypeId, OpcName name, OpcNodeId nodeId) 
            : this(superTypeId, name, nodeId, (object)null) 
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableTypeNode"/> class.
        /// </summary>
        /// <param name="superTypeId">
        /// A type node identifier (<see cref="OpcVariableTypes"/>) of the super type of the new variable type.
        /// </param>
        /// <param name="name">
        /// The name of the variable node.
        /// </param>
        /// <param name="nodeId">
        /// The node identifier of the variable node.
        /// </param>
        /// <param name="children">
        /// A collection of zero or more child nodes of this node.
        /// </param>
        public OpcAddVariableTypeNode(OpcNodeId superTypeId, OpcName name, OpcNodeId nodeId, params OpcAddVariableNode[] children) 
            : this(superTypeId, name, nodeId, null, children) 
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableTypeNode"/> class.
        /// </summary>
        /// <param name="superType">
        /// The super type of the new variable type.
        /// </param>
        /// <param name="name">
        /// The name of the variable node.
        /// </param>
        /// <param name="nodeId">
        /// The node identifier of the variable node.
        /// </param>
        /// <param name="value">
        /// The value of the variable node.
        /// </param>
        public OpcAddVariableTypeNode(OpcVariableType superType, OpcName name, OpcNodeId nodeId, object value) 
            : this(superType, name, nodeId, value, new OpcAddVariableNode[0]) 
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableTypeNode"/> class.
        /// </summary>
        /// <param name="superType">
        /// The super type of the new variable type.
        /// </param>
        /// <param name="name">
        /// The name of the variable node.
        /// </param>
        /// <param name="nodeId">
        /// The node identifier of the variable node.
        /// </param>
        /// <param name="value">
        /// The value of the variable node.
        /// </param>
        /// <param name="children">
        /// A collection of zero or more child nodes of this node.
        /// </param>
        public OpcAddVariableTypeNode(OpcVariableType superType, OpcName name, OpcNodeId nodeId, object value, params OpcAddVariableNode[] children) 
            : this(OpcVariableTypes.GetNodeId(superType), name, nodeId, value, children) 
        {
            // Runs after the chained constructor has set the sentinel, so the known enum value
            // overwrites it here.
            _superType = superType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableTypeNode"/> class.
        /// </summary>
        /// <param name="superTypeId">
        /// A type node identifier (<see cref="OpcVariableTypes"/>) of the super type of the new variable type.
        /// </param>
        /// <param name="name">
        /// The name of the variable node.
        /// </param>
        /// <param name="nodeId">
        /// The node identifier of the variable node.
        /// </param>
        /// <param name="value">
        /// The value of the variable node.
        /// </param>
        public OpcAddVariableTypeNode(OpcNodeId superTypeId, OpcName name, OpcNodeId nodeId, object value) 
            : this(superTypeId, name, nodeId, value, new OpcAddVariableNode[0]) 
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableTypeNode"/> class.
        /// </summary>
        /// <param name="superTypeId">
        /// A type node identifier (<see cref="OpcVariableTypes"/>) of the super type of the new variable type.
        /// </param>
        /// <param name="name">
        /// The name of the variable node.
        /// </param>
        /// <param name="nodeId">
        /// The node identifier of the variable node.
        /// </param>
        /// <param name="value">
        /// The value of the variable node.
        /// </param>
        /// <param name="children">
        /// A collection of zero or more child nodes of this node.
        /// </param>
        public OpcAddVariableTypeNode(
            OpcNodeId superTypeId, OpcName name, OpcNodeId nodeId, object value, params OpcAddVariableNode[] children)
            : base(OpcNodeCategory.VariableType, superTypeId, name, nodeId)
        {
            // Sentinel meaning "super type given only by identifier"; the OpcVariableType overload
            // replaces it afterwards.
            _superType = (OpcVariableType)(-1);
            // Must precede InitializeFromValue, whose property setters write into this attributes
            // object.
            _attributes = (OPC.VariableTypeAttributes)GetAttributes();

            // initialize the value related properties
            InitializeFromValue(value);

            // add the specified child type declaration node collection
            var tmpChildren = new OpcAddNodeCollection(OpcNodeCategory.Variable);

            // A null params array, passed explicitly by a caller, throws here rather than being
            // treated as empty.
            for (int i = 0; i < children.Length; i++)
            {
                OpcAddVariableNode child = children[i];

                // Null children are skipped silently, so Children can hold fewer items than were
                // passed in.
                if (child != null)
                    tmpChildren.Add(child);
            }

            // Assigned once here; the internal AddNodesItem constructor sets an empty collection.
            _children = tmpChildren;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableTypeNode"/> class.
        /// </summary>
        /// <param name="attributes">
        /// A declaration with all attributes of this node.
        /// </param>
        internal OpcAddVariableTypeNode(OPC.AddNodesItem attributes) 
            : base(attributes) 
        { 
            _children = new OpcAddNodeCollection(OpcNodeCategory.Variable);
        }
        #endregion 

        #region Public Properties 

        /// <summary>
        /// Gets or sets the array dimensions of the node's value.
        /// </summary>
        /// <value>
        /// An <see cref="OpcArrayDimensions"/> object containing the array
        /// dimensions of the child node's value; otherwise, <c>null</c> if
        /// the the array dimensions is unspecified.
        /// </value>
        public OpcArrayDimensions ArrayDimensions
        {
            // Read through the base helper with the ArrayDimensions mask; when that attribute is
            // unset, the default (null) is returned.
            get => GetAttributeValue(GetArrayDimensions, OPC::NodeAttributesMask.ArrayDimensions, default(OpcArrayDimensions));
            // Null clears the dimensions; otherwise they are copied into a fresh UInt32Collection,
            // so later changes to the caller's object do not reach the stored attribute.
            set => SetAttributeValue(() => {
                if (value == null)
                    _attributes.ArrayDimensions = null;
                else
                    _attributes.ArrayDimensions = new OPC.UInt32Collection(value);
            }, OPC::NodeAttributesMask.ArrayDimensions, value, default);
        }

        /// <summary>
        /// Gets a collection of child nodes of this node.
        /// </summary>
        /// <value>
        /// An <see cref="OpcAddNodeCollection"/> object containing zero or more nodes created by this node.
        /// </value>
        public OpcAddNodeCollection Children =>
            _children;

        /// <summary>
        /// Gets or sets the built-in type of the node's value.
        /// </summary>
        public OpcDataType? DataType
        {
            // Derived from DataTypeId, not stored separately.
            get
            {
                OpcDataType? value = null;

                OpcNodeId nodeId = DataTypeId;

                // A null identifier yields null, meaning the data type is unknown.
                if (nodeId != null)
                {
                    value = OpcDataTypes.GetDataType(nodeId);

                    // When the identifier maps to no known built-in type, the type is inferred
                    // from the current Value instead.
                    if (value == OpcDataType.Null)
                    {
                        OPC::TypeInfo typeInfo =
                            OPC::TypeInfo.Construct(Value);

                        value = (OpcDataType)typeInfo.BuiltInType;
                    }
                }

                return value;
            }
            set
            {
                // Comparing first keeps DataTypeId from being rewritten when the effective type is
                // already the requested one.
                if (DataType != value)
                {
                    if (value == null)
                        DataTypeId = null;
                    else
                        DataTypeId = OpcDataTypes.GetNodeId(value.Value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the node identifier of the node's value data type.
        /// </summary>
        /// <value>
        /// An <see cref="OpcNodeId"/> object identifying a type
        /// node (<see cref="OpcDataTypes"/>) of the node's value; otherwise, <c>null</c>
        /// if the node's value data type is unknown.
        /// </value>
        public OpcNodeId DataTypeId
        {
            // Converts the stack NodeId back to OpcNodeId; the default is null when the DataType
            // attribute is unset.
            get => GetAttributeValue(GetDataType, OPC::NodeAttributesMask.DataType, default(OpcNodeId));
            // Null clears the stored data type, because the container cast is null-propagated.
            set => SetAttributeValue(() => _attributes.DataType = ((IOpcContainer<OPC.NodeId>)value)?.Content, OPC::NodeAttributesMask.DataType, value, default);
        }
        #endregion 

        #region Protected Properties 

        /// <summary>
        /// Gets a value indicating whether the type is abstract.
        /// </summary>
        /// <value>
        /// <c>true</c> if you can only reference this type to specialize new types; otherwise,
        /// <c>false</c> if you can use this type to instantiate objects.
        /// </value>
        public override bool IsAbstract
        {
            get => GetAttributeValue(GetIsAbstract, OPC::NodeAttributesMask.IsAbstract, default(bool));
            // Setting false matches the default passed to SetAttributeValue.
            set => SetAttributeValue(() => _attributes.IsAbstract = value, OPC::NodeAttributesMask.IsAbstract, value, false);
        }

        /// <summary>
        /// Gets the variable type the new node specializes.
        /// </summary>
        /// <value>
        /// The <see cref="OpcVariableType"/> given when the node was created by its super type.
        /// </value>
        public OpcVariableType SuperType =>
            _superType;

        /// <summary>
        /// Gets or sets the value of the node.
        /// </summary>
        /// <value>
        /// An <see cref="Object"/> containing the value of the node.
        /// </value>
        public object Value
        {
            get => GetAttributeValue(GetValue, OPC::NodeAttributesMask.Value, default(object));
            // The value is converted to a stack Variant first; a result that is already a Variant
            // is stored as is rather than wrapped a second time.
            set => SetAttributeValue(() =>
            {
                object info = ValueConverter.ToVariantValue<object>(value);

                if (info is OPC.Variant)
                    _attributes.Value = (OPC::Variant)info;
                else
                    _attributes.Value = new OPC::Variant(info);
            }, OPC::NodeAttributesMask.Value, value, null);
        }

        /// <summary>
        /// Gets or sets the number of dimensions of the node's value.
        /// </summary>
        /// <value>
        /// An <see cref="Int32"/>
        ///  or <see cref="OpcValueRank"/> value containing the value
        /// rank of the node's value; otherwise, <c>null</c> if the
        /// value of the node as requested is not an array.
        /// </value>
        public int? ValueRank
        {
            get => GetAttributeValue(GetValueRank, OPC::NodeAttributesMask.ValueRank, default(int?));
            // Assigning null throws InvalidOperationException, because value.Value is read inside
            // the setter action.
            set => SetAttributeValue(() => _attributes.ValueRank = value.Value, OPC::NodeAttributesMask.ValueRank, value, default);
        }
        #endregion 

        #region Private Methods 

        /// <summary>
        /// Creates the attributes lazily, because the base constructor may call this before field
        /// initialisation in this class has run.
        /// </summary>
        private protected sealed override OPC::NodeAttributes GetAttributes()
        {
            if (_attributes == null)
                _attributes = new OPC.VariableTypeAttributes();

            return _attributes;
        }

        /// <summary>
        /// Order matters: type, dimensions and rank are set from the value first, then the value
        /// itself.
        /// </summary>
        private protected void InitializeFromValue(object value)
        {
            // For a null value this yields the data type identifier that OpcDataTypes assigns to
            // null; an empty or null result clears DataTypeId.
            OpcNodeId nodeId = OpcDataTypes.GetNodeId(value);

            // reset the data type node identifier
            DataTypeId = (OpcNodeId.IsNullOrEmpty(nodeId) ? null : nodeId);

            // try to  reset the array dimensions of the node's value
            ArrayDimensions = OpcDataTypes.GetArrayDimensions(value);

            // reset the value rank
            ValueRank = OpcDataTypes.GetValueRank(value);

            // reset the value to the default value if none is given
            if (value == null)
                Value = OpcDataTypes.GetDefaultValue(value);
            else
                Value = value;
        }

        /// <summary>
        /// Adopts the incoming attributes only when they are variable-type attributes; any other
        /// kind keeps the current object.
        /// </summary>
        private protected override void SetAttributes(OPC::NodeAttributes attributes)
        {
            base.SetAttributes(attributes);

            if (attributes is OPC.VariableTypeAttributes vts)
                _attributes = vts;
        }
        #endregion 

        #region Private Get/Set Functions 

        private OpcArrayDimensions GetArrayDimensions()
        {
            OPC.UInt32Collection dimensions = _attributes.ArrayDimensions;

            if (dimensions == null)
                return null;

            // Returns a new wrapper each call, so changing the result does not touch the stored
            // dimensions.
            return new OpcArrayDimensions(dimensions.ToArray());
        }

        private OpcNodeId GetDataType() =>
            (OpcNodeId)_attributes.DataType;

        private bool GetIsAbstract() =>
            _attributes.IsAbstract;

        /// <summary>
        /// Throws NullReferenceException if the Value attribute was never set.
        /// </summary>
        private object GetValue() =>
            ValueConverter.FromVariantValue<object>(_attributes.Value.Value);

        private int? GetValueRank() =>
            _attributes.ValueRank;
        #endregion 
    }
}
