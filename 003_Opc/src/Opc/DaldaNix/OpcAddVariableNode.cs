using System;
using System.Collections.Generic;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix {
    /// <summary>
    /// This class represents the parameter of an add operation related to OPC UA Variables.
    /// </summary>
    [DebuggerDisplay("Add.VariableNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public abstract partial class OpcAddVariableNode : OpcAddInstanceNode {
        /// <summary>
        /// The attributes object is shared with the base class through GetAttributes. The property
        /// setters write into it directly, so it must be the same instance the base class
        /// serializes.
        /// </summary>
        VariableAttributes attributes;
        readonly OpcVariableType type;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableNode"/> class.
        /// </summary>
        /// <param name="type">Type of node being added.</param>
        /// <param name="name">Name for in new node.</param>
        protected OpcAddVariableNode(OpcVariableType type, OpcName name)
            : this(type, name, OpcNodeId.Null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableNode"/> class.
        /// </summary>
        /// <param name="type">Type of node being added.</param>
        /// <param name="name">Name for in new node.</param>
        protected OpcAddVariableNode(OpcVariableType type, OpcName name, object value)
            : this(type, name, OpcNodeId.Null, value) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableNode" /> class.
        /// </summary>
        /// <param name="type">Type of node being added.</param>
        /// <param name="name">Name for in new node.</param>
        protected OpcAddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId)
            : this(type, name, nodeId, OpcObjectTypes.ObjectsFolder) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableNode" /> class.
        /// </summary>
        /// <param name="type">Type of node being added.</param>
        /// <param name="name">Name for in new node.</param>
        protected OpcAddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, object value)
            : this(type, name, nodeId, OpcObjectTypes.ObjectsFolder, value) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableNode"/> class.
        /// </summary>
        /// <param name="type">Type of node being added.</param>
        /// <param name="name">Name for in new node.</param>
        protected OpcAddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
            : this(type, name, nodeId, parentNodeId, OpcReferenceType.HasComponent) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableNode"/> class.
        /// </summary>
        /// <param name="type">Type of node being added.</param>
        /// <param name="name">Name for in new node.</param>
        protected OpcAddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, object value)
            : this(type, name, nodeId, parentNodeId, OpcReferenceType.HasComponent, value) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableNode" /> class.
        /// </summary>
        /// <param name="type">Type of node being added.</param>
        /// <param name="name">Name for in new node.</param>
        protected OpcAddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType)
            : this(type, name, nodeId, parentNodeId, referenceType, null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableNode" /> class.
        /// </summary>
        /// <param name="type">Type of node being added.</param>
        /// <param name="name">Name for in new node.</param>
        protected OpcAddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, object value)
            : base(OpcNodeCategory.Variable, OpcVariableTypes.GetNodeId(type), name, nodeId, parentNodeId, referenceType) {
            // The type must be stored before InitializeValue runs, because the value setup goes
            // through virtual properties such as DataType that derived classes may override.
            this.type = type;
            // GetAttributes creates the VariableAttributes on first call. Taking it before
            // InitializeValue ensures the setter lambdas never write to a null field.
            attributes = (VariableAttributes)GetAttributes();
            InitializeValue(value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableNode"/> class.
        /// </summary>
        /// <param name="type">Type of node being added.</param>
        /// <param name="name">Name for in new node.</param>
        protected OpcAddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId)
            : this(type, name, nodeId, parentNodeId, referenceTypeId, null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableNode"/> class.
        /// </summary>
        /// <param name="type">Type of node being added.</param>
        /// <param name="name">Name for in new node.</param>
        protected OpcAddVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, object value)
            : base(OpcNodeCategory.Variable, OpcVariableTypes.GetNodeId(type), name, nodeId, parentNodeId, referenceTypeId) {
            this.type = type;
            attributes = (VariableAttributes)GetAttributes();
            InitializeValue(value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableNode"/> class.
        /// </summary>
        protected OpcAddVariableNode(OpcNodeId typeDefinitionId, OpcName name)
            : this(typeDefinitionId, name, OpcNodeId.Null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableNode" /> class.
        /// </summary>
        protected OpcAddVariableNode(OpcNodeId typeDefinitionId, OpcName name, object value)
            : this(typeDefinitionId, name, OpcNodeId.Null, value) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableNode" /> class.
        /// </summary>
        protected OpcAddVariableNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId)
            : this(typeDefinitionId, name, nodeId, OpcObjectTypes.ObjectsFolder) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableNode" /> class.
        /// </summary>
        protected OpcAddVariableNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, object value)
            : this(typeDefinitionId, name, nodeId, OpcObjectTypes.ObjectsFolder, value) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableNode" /> class.
        /// </summary>
        protected OpcAddVariableNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
            : this(typeDefinitionId, name, nodeId, parentNodeId, OpcReferenceType.HasComponent) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableNode" /> class.
        /// </summary>
        protected OpcAddVariableNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, object value)
            : this(typeDefinitionId, name, nodeId, parentNodeId, OpcReferenceType.HasComponent, value) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableNode" /> class.
        /// </summary>
        protected OpcAddVariableNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType)
            : this(typeDefinitionId, name, nodeId, parentNodeId, referenceType, null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableNode" /> class.
        /// </summary>
        protected OpcAddVariableNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, object value)
            : base(OpcNodeCategory.Variable, typeDefinitionId, name, nodeId, parentNodeId, referenceType) {
            // No OpcVariableType exists for a node built from a type definition ID, so -1 marks
            // Type as not one of the named values.
            type = (OpcVariableType)(-1);
            attributes = (VariableAttributes)GetAttributes();
            InitializeValue(value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableNode" /> class.
        /// </summary>
        protected OpcAddVariableNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId)
            : this(typeDefinitionId, name, nodeId, parentNodeId, referenceTypeId, null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddVariableNode" /> class.
        /// </summary>
        protected OpcAddVariableNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, object value)
            : base(OpcNodeCategory.Variable, typeDefinitionId, name, nodeId, parentNodeId, referenceTypeId) {
            type = (OpcVariableType)(-1);
            attributes = (VariableAttributes)GetAttributes();
            InitializeValue(value);
        }

        /// <summary>
        /// Gets or sets the <see cref="OpcAccessLevel"/> that defines access level of this variable.
        /// Set <c>null</c> to use default.
        /// </summary>
        public OpcAccessLevel? AccessLevel {
            // Null on read means the attribute bit is not set in the mask. Setting null clears the
            // bit, and the lambda that reads value.Value is expected to run only for non-null
            // values.
            get { return GetAttributeValue(GetAccessLevel, NodeAttributesMask.AccessLevel, null); }
            set { SetAttributeValue(() => attributes.AccessLevel = (byte)value.Value, NodeAttributesMask.AccessLevel, value, null); }
        }

        /// <summary>
        /// Gets or sets the dimenssions of array of the variable.
        /// </summary>
        public OpcArrayDimensions ArrayDimensions {
            get { return GetAttributeValue(GetArrayDimensions, NodeAttributesMask.ArrayDimensions, null); }
            // A null array clears the dimensions. Otherwise they are copied into a new
            // UInt32Collection, so later changes to the caller's OpcArrayDimensions do not reach
            // the request.
            set {
                SetAttributeValue(() => {
                    if(value == null) {
                        attributes.ArrayDimensions = null;
                    }
                    else {
                        attributes.ArrayDimensions = new UInt32Collection(value);
                    }
                }, NodeAttributesMask.ArrayDimensions, value, null);
            }
        }

        /// <summary>
        /// Gets or sets the data type of variable.
        /// </summary>
        public virtual OpcDataType? DataType {
            // When the stored ID maps to OpcDataType.Null, the type is taken from the built-in
            // type of the current value instead. A DataTypeId of BaseDataType may therefore still
            // report Int32 when the value is an int.
            get {
                OpcDataType? result = null;
                var dataTypeId = DataTypeId;

                if(dataTypeId != null) {
                    result = OpcDataTypes.GetDataType(dataTypeId);

                    if(result == OpcDataType.Null) {
                        var typeInfo = TypeInfo.Construct(Value);
                        result = (OpcDataType)typeInfo.BuiltInType;
                    }
                }

                return result;
            }
            set {
                // The comparison uses the derived getter, so setting the type the value already
                // implies does not overwrite the stored ID.
                if(DataType != value) {
                    // Null clears the explicit data type ID rather than storing a Null type.
                    if(!value.HasValue) {
                        DataTypeId = null;
                        return;
                    }

                    DataTypeId = (OpcNodeId)ObjectExtensions.Identity<IOpcContainer<NodeId>>(OpcDataTypes.GetNodeId(value.Value))?.Content;
                }
            }
        }

        /// <summary>
        /// Gets or sets ID of the data type of variable.
        /// </summary>
        public OpcNodeId DataTypeId {
            get { return GetAttributeValue(GetDataType, NodeAttributesMask.DataType, null); }
            // Stores the stack NodeId held inside the OpcNodeId. Namespace resolution is left for
            // ToServiceItem.
            set { SetAttributeValue(() => attributes.DataType = ObjectExtensions.Identity<IOpcContainer<NodeId>>(value)?.Content, NodeAttributesMask.DataType, value, null); }
        }

        /// <summary>
        /// Gets or sets whether the variable is historizing.
        /// Set <c>null</c> to use default.
        /// </summary>
        public bool? IsHistorizing {
            get { return GetAttributeValue(GetIsHistorizing, NodeAttributesMask.Historizing, null); }
            set { SetAttributeValue(() => attributes.Historizing = value.Value, NodeAttributesMask.Historizing, value, null); }
        }

        /// <summary>
        /// Gets the type of variable to be created.
        /// </summary>
        public OpcVariableType Type => type;

        /// <summary>
        /// Gets or sets a <see cref="OpcAccessLevel"/> that defines access level of user for this variable.
        /// Set <c>null</c> to use default.
        /// </summary>
        public OpcAccessLevel? UserAccessLevel {
            get { return GetAttributeValue(GetUserAccessLevel, NodeAttributesMask.UserAccessLevel, null); }
            set { SetAttributeValue(() => attributes.UserAccessLevel = (byte)value.Value, NodeAttributesMask.UserAccessLevel, value, null); }
        }

        /// <summary>
        /// Gets and sets the value of variable.
        /// </summary>
        public object Value {
            get { return GetAttributeValue(GetValue, NodeAttributesMask.Value, null); }
            set {
                SetAttributeValue(() => {
                    // The value is converted to its stack form first. A result that is already a
                    // Variant is stored as is, and anything else is wrapped in a new Variant.
                    var uaValue = ValueConverter.ToUaValue<object>(value);

                    if(uaValue is Variant variant) {
                        attributes.Value = variant;
                    }
                    else {
                        attributes.Value = new Variant(uaValue);
                    }
                }, NodeAttributesMask.Value, value, null);
            }
        }

        /// <summary>
        /// Gets or sets the value rank of variable.
        /// </summary>
        public int? ValueRank {
            get { return GetAttributeValue(GetValueRank, NodeAttributesMask.ValueRank, null); }
            set { SetAttributeValue(() => attributes.ValueRank = value.Value, NodeAttributesMask.ValueRank, value, null); }
        }

        /// <summary>
        /// Creates the parameter to create variables based on the type definition specified.
        /// </summary>
        /// <param name="typeDefinitionId">The ID of the type definition of the variables to be created.</param>
        public static TypeDefinition OfType(OpcNodeId typeDefinitionId) {
            // Entry point for variables of a custom type definition, for example
            // OfType(id).Create(name, value).
            return new TypeDefinition(typeDefinitionId);
        }

        /// <summary>
        /// This class represents the parameter to create a variable based in a type definition.
        /// </summary>
        public class TypeDefinition {
            readonly OpcNodeId typeDefinitionId;

            internal TypeDefinition(OpcNodeId typeDefinitionId) {
                // A null or null-identifier type definition is rejected here, before any node can
                // be created from it. Without this check the error would show up only later, when
                // the request is sent to the server.
                ArgumentChecker.ThrowIfNullDeep(typeDefinitionId, nameof(typeDefinitionId), false);

                if(typeDefinitionId.IsNull) {
                    throw new ArgumentException($"The '{typeDefinitionId}' can not be a null identifier (OpcNodeId.IsNull is equals true).", nameof(typeDefinitionId));
                }

                this.typeDefinitionId = typeDefinitionId;
            }

            /// <summary>
            /// Gets the ID of the type of variable to be created.
            /// </summary>
            public OpcNodeId TypeDefinitionId => typeDefinitionId;

            /// <summary>
            /// Creates a instance of node to be added to the server.
            /// </summary>
            /// <param name="name">Name for in new node.</param>
            public OpcAddVariableNode Create(OpcName name) {
                return new CustomVariableNode(TypeDefinitionId, name);
            }

            /// <summary>
            /// Creates a instance of node to be added to the server.
            /// </summary>
            /// <param name="name">Name for in new node.</param>
            public OpcAddVariableNode Create(OpcName name, object value) {
                return new CustomVariableNode(TypeDefinitionId, name, value);
            }

            /// <summary>
            /// Creates a instance of node to be added to the server.
            /// </summary>
            /// <param name="name">Name for in new node.</param>
            public OpcAddVariableNode Create(OpcName name, OpcNodeId nodeId) {
                return new CustomVariableNode(TypeDefinitionId, name, nodeId);
            }

            /// <summary>
            /// Creates a instance of node to be added to the server.
            /// </summary>
            /// <param name="name">Name for in new node.</param>
            public OpcAddVariableNode Create(OpcName name, OpcNodeId nodeId, object value) {
                return new CustomVariableNode(TypeDefinitionId, name, nodeId, value);
            }

            /// <summary>
            /// Creates a instance of node to be added to the server.
            /// </summary>
            /// <param name="name">Name for in new node.</param>
            public OpcAddVariableNode Create(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId) {
                return new CustomVariableNode(TypeDefinitionId, name, nodeId, parentNodeId);
            }

            /// <summary>
            /// Creates a instance of node to be added to the server.
            /// </summary>
            /// <param name="name">Name for in new node.</param>
            public OpcAddVariableNode Create(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, object value) {
                return new CustomVariableNode(TypeDefinitionId, name, nodeId, parentNodeId, value);
            }

            /// <summary>
            /// Creates a instance of node to be added to the server.
            /// </summary>
            /// <param name="name">Name for in new node.</param>
            public OpcAddVariableNode Create(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType) {
                return new CustomVariableNode(TypeDefinitionId, name, nodeId, parentNodeId, referenceType);
            }

            /// <summary>
            /// Creates a instance of node to be added to the server.
            /// </summary>
            /// <param name="name">Name for in new node.</param>
            public OpcAddVariableNode Create(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, object value) {
                return new CustomVariableNode(TypeDefinitionId, name, nodeId, parentNodeId, referenceType, value);
            }

            /// <summary>
            /// Creates a instance of node to be added to the server.
            /// </summary>
            /// <param name="name">Name for in new node.</param>
            public OpcAddVariableNode Create(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId) {
                return new CustomVariableNode(TypeDefinitionId, name, nodeId, parentNodeId, referenceTypeId);
            }

            /// <summary>
            /// Creates a instance of node to be added to the server.
            /// </summary>
            /// <param name="name">Name for in new node.</param>
            public OpcAddVariableNode Create(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, object value) {
                return new CustomVariableNode(TypeDefinitionId, name, nodeId, parentNodeId, referenceTypeId, value);
            }
        }

        /// <summary>
        /// Concrete subclass used by the TypeDefinition factories and by conversion from wire
        /// items, since OpcAddVariableNode itself is abstract.
        /// </summary>
        internal sealed class CustomVariableNode : OpcAddVariableNode {
            public CustomVariableNode(OpcVariableType type, OpcName name)
                : base(type, name) { }

            public CustomVariableNode(OpcVariableType type, OpcName name, object value)
                : base(type, name, value) { }

            public CustomVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId)
                : base(type, name, nodeId) { }

            public CustomVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, object value)
                : base(type, name, nodeId, value) { }

            public CustomVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
                : base(type, name, nodeId, parentNodeId) { }

            public CustomVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, object value)
                : base(type, name, nodeId, parentNodeId, value) { }

            public CustomVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType)
                : base(type, name, nodeId, parentNodeId, referenceType) { }

            public CustomVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, object value)
                : base(type, name, nodeId, parentNodeId, referenceType, value) { }

            public CustomVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId)
                : base(type, name, nodeId, parentNodeId, referenceTypeId) { }

            public CustomVariableNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, object value)
                : base(type, name, nodeId, parentNodeId, referenceTypeId, value) { }

            public CustomVariableNode(OpcNodeId typeDefinitionId, OpcName name)
                : base(typeDefinitionId, name) { }

            public CustomVariableNode(OpcNodeId typeDefinitionId, OpcName name, object value)
                : base(typeDefinitionId, name, value) { }

            public CustomVariableNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId)
                : base(typeDefinitionId, name, nodeId) { }

            public CustomVariableNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, object value)
                : base(typeDefinitionId, name, nodeId, value) { }

            public CustomVariableNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
                : base(typeDefinitionId, name, nodeId, parentNodeId) { }

            public CustomVariableNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, object value)
                : base(typeDefinitionId, name, nodeId, parentNodeId, value) { }

            public CustomVariableNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType)
                : base(typeDefinitionId, name, nodeId, parentNodeId, referenceType) { }

            public CustomVariableNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, object value)
                : base(typeDefinitionId, name, nodeId, parentNodeId, referenceType, value) { }

            public CustomVariableNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId)
                : base(typeDefinitionId, name, nodeId, parentNodeId, referenceTypeId) { }

            public CustomVariableNode(OpcNodeId typeDefinitionId, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, object value)
                : base(typeDefinitionId, name, nodeId, parentNodeId, referenceTypeId, value) { }

            /// <summary>
            /// A node rebuilt from the wire always uses the type definition ID constructor, so its
            /// Type reads as the -1 marker.
            /// </summary>
            internal CustomVariableNode(AddNodesItem item)
                : base((OpcNodeId)item.TypeDefinition
                     , (OpcName)item.BrowseName
                     , (OpcNodeId)item.RequestedNewNodeId
                     , (OpcNodeId)item.ParentNodeId
                     , (OpcNodeId)item.ReferenceTypeId) {

                // The received attributes replace those made by the constructor only when the body
                // is NodeAttributes.
                if(item.NodeAttributes?.Body is NodeAttributes _attributes) {
                    SetAttributes(_attributes);
                }
            }
        }

        /// <summary>
        /// The data type ID is resolved against the namespace resolver just before the base
        /// conversion. This writes the resolved ID back into the shared attributes, so the object
        /// is changed by each call.
        /// </summary>
        internal override AddNodesItem ToServiceItem(IOpcNamespaceResolver namespaceResolver) {
            var dataTypeId = NodeIdConverter.ToOpcNodeId(attributes.DataType);

            if(dataTypeId != null) {
                attributes.DataType = ObjectExtensions.Identity<IOpcContainer<NodeId>>(dataTypeId.Resolve(namespaceResolver))?.Content;
            }

            return base.ToServiceItem(namespaceResolver);
        }

        /// <summary>
        /// Created lazily because the base constructor may call this virtual method before this
        /// class's own constructor body has run. Historizing starts as false.
        /// </summary>
        private protected sealed override NodeAttributes GetAttributes() {
            if(attributes == null) {
                attributes = new VariableAttributes {
                    Historizing = false
                };
            }

            return attributes;
        }

        /// <summary>
        /// Derives the data type, array dimensions and value rank from the value itself. An unknown
        /// or empty type ID is stored as null so the server picks the type.
        /// </summary>
        private protected void InitializeValue(object value) {
            var dataTypeId = OpcDataTypes.GetNodeId(value);

            if(OpcNodeId.IsNullOrEmpty(dataTypeId)) {
                dataTypeId = null;
            }

            DataTypeId = dataTypeId;
            ArrayDimensions = OpcDataTypes.GetArrayDimensions(value);
            ValueRank = OpcDataTypes.GetValueRank(value);

            // A null value is replaced by the default value for that case, so the Value attribute
            // is still set.
            if(object.Equals(value, null)) {
                Value = OpcDataTypes.GetDefaultValue(value);
            }
            else {
                Value = value;
            }
        }

        /// <summary>
        /// Same steps as InitializeValue, but the data type comes from T. This keeps the intended
        /// type even when the value is null.
        /// </summary>
        private protected void SetNodeId<T>(T value) {
            var dataTypeId = OpcDataTypes.GetNodeId<T>();

            if(OpcNodeId.IsNullOrEmpty(dataTypeId)) {
                dataTypeId = null;
            }

            DataTypeId = dataTypeId;
            ArrayDimensions = OpcDataTypes.GetArrayDimensions(value);
            ValueRank = OpcDataTypes.GetValueRank(value);

            if(object.Equals(value, null)) {
                Value = OpcDataTypes.GetDefaultValue(value);
            }
            else {
                Value = value;
            }
        }

        /// <summary>
        /// After the base class copies the attributes, this class keeps the incoming object only
        /// when it is VariableAttributes. Otherwise the earlier instance stays and the properties
        /// read from it.
        /// </summary>
        private protected override void SetAttributes(NodeAttributes attributes) {
            base.SetAttributes(attributes);

            if(attributes is VariableAttributes _attributes) {
                this.attributes = _attributes;
            }
        }

        OpcAccessLevel? GetAccessLevel() {
            return (OpcAccessLevel)attributes.AccessLevel;
        }

        OpcArrayDimensions GetArrayDimensions() {
            var dimensions = attributes.ArrayDimensions;

            if(dimensions == null) {
                return null;
            }

            return new OpcArrayDimensions(dimensions.ToArray());
        }

        OpcNodeId GetDataType() {
            return (OpcNodeId)attributes.DataType;
        }

        bool? GetIsHistorizing() {
            return attributes.Historizing;
        }

        OpcAccessLevel? GetUserAccessLevel() {
            return (OpcAccessLevel)attributes.UserAccessLevel;
        }

        /// <summary>
        /// Unwraps the Variant and converts it back from its stack form, the reverse of the Value
        /// setter.
        /// </summary>
        object GetValue() {
            return ValueConverter.FromUaValue<object>(attributes.Value.Value);
        }

        int? GetValueRank() {
            return attributes.ValueRank;
        }
    }
}
