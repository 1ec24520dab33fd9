/*
 * Describes an OPC UA VariableType node that is to be added, holding its attributes in a single
 * VariableTypeAttributes object. Every constructor chains to the one taking a supertype id, a
 * value and children. That constructor creates the attribute object and derives data type, array
 * dimensions, value rank and value from the initial value. It also collects the non-null children
 * into a Variable node collection. Each public property reads or writes through GetAttributeValue
 * or SetAttributeValue with its NodeAttributesMask, so the specified-attributes mask stays in step
 * with the stored value.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("Add.VariableTypeNode: {Name} = {Value} (Id = {NodeId})")]
    public class OpcAddVariableTypeNode
        : OpcAddTypeNode
    {
        /// <summary>
        /// The attribute object that all the property getters and setters use; CreateAttributes
        /// fills it, and SetAttributes replaces it when given VariableTypeAttributes.
        /// </summary>
        private VariableTypeAttributes m_attributes;
        /// <summary>
        /// Variable children passed to the public constructors; the AddNodesItem constructor never
        /// sets it, so Children is null for nodes built that way.
        /// </summary>
        private readonly OpcAddNodeCollection m_children;
        /// <summary>
        /// Enum form of the supertype; it is only meaningful when the object was built through an
        /// OpcVariableType overload, otherwise it holds (OpcVariableType)(-1) or, for the
        /// AddNodesItem constructor, the enum default.
        /// </summary>
        private readonly OpcVariableType m_superType;

        public OpcAddVariableTypeNode(OpcName name)
            : this(name, OpcNodeId.Null)
        { }

        public OpcAddVariableTypeNode(OpcName name, params OpcAddVariableNode[] children)
            : this(name, OpcNodeId.Null, children)
        { }

        public OpcAddVariableTypeNode(OpcName name, Object value)
            : this(name, OpcNodeId.Null, value)
        { }

        public OpcAddVariableTypeNode(OpcName name, Object value, params OpcAddVariableNode[] children)
            : this(name, OpcNodeId.Null, value, children)
        { }

        /// <summary>
        /// Overloads without a supertype use OpcVariableType.BaseVariable.
        /// </summary>
        public OpcAddVariableTypeNode(OpcName name, OpcNodeId nodeId)
            : this(OpcVariableType.BaseVariable, name, nodeId)
        { }

        public OpcAddVariableTypeNode(OpcName name, OpcNodeId nodeId, params OpcAddVariableNode[] children)
            : this(OpcVariableType.BaseVariable, name, nodeId, children)
        { }

        public OpcAddVariableTypeNode(OpcName name, OpcNodeId nodeId, Object value)
            : this(OpcVariableType.BaseVariable, name, nodeId, value)
        { }

        public OpcAddVariableTypeNode(OpcName name, OpcNodeId nodeId, Object value, params OpcAddVariableNode[] children)
            : this(OpcVariableType.BaseVariable, name, nodeId, value, children)
        { }

        /// <summary>
        /// The casts to Object pick the value-taking overload, so the supertype overload with no
        /// children does not bind null to the params array.
        /// </summary>
        public OpcAddVariableTypeNode(OpcVariableType superType, OpcName name, OpcNodeId nodeId)
            : this(superType, name, nodeId, (Object) null)
        { }

        public OpcAddVariableTypeNode(OpcVariableType superType, OpcName name, OpcNodeId nodeId, params OpcAddVariableNode[] children)
            : this(superType, name, nodeId, null, children)
        { }

        public OpcAddVariableTypeNode(OpcNodeId superTypeId, OpcName name, OpcNodeId nodeId)
            : this(superTypeId, name, nodeId, (Object) null)
        { }

        public OpcAddVariableTypeNode(OpcNodeId superTypeId, OpcName name, OpcNodeId nodeId, params OpcAddVariableNode[] children)
            : this(superTypeId, name, nodeId, null, children)
        { }

        public OpcAddVariableTypeNode(OpcVariableType superType, OpcName name, OpcNodeId nodeId, Object value)
            : this(superType, name, nodeId, value, new OpcAddVariableNode[0])
        { }

        /// <summary>
        /// The chained constructor body runs first and stores -1; this body then overwrites
        /// m_superType with the real enum value, so the assignment must stay here.
        /// </summary>
        public OpcAddVariableTypeNode(OpcVariableType superType, OpcName name, OpcNodeId nodeId, Object value, params OpcAddVariableNode[] children)
            : this(OpcVariableTypes.GetNodeId(superType), name, nodeId, value, children)
        {
            m_superType = superType;
        }

        public OpcAddVariableTypeNode(OpcNodeId superTypeId, OpcName name, OpcNodeId nodeId, Object value)
            : this(superTypeId, name, nodeId, value, new OpcAddVariableNode[0])
        { }

        /// <summary>
        /// The other public constructors end here. After the base records category and supertype,
        /// the attributes are created before ApplyValue, because every setter that ApplyValue calls
        /// writes into m_attributes.
        /// </summary>
        public OpcAddVariableTypeNode(OpcNodeId superTypeId, OpcName name, OpcNodeId nodeId, Object value, params OpcAddVariableNode[] children)
            : base(OpcNodeCategory.VariableType, superTypeId, name, nodeId)
        {
            m_superType = (OpcVariableType) (-1);
            m_attributes = (VariableTypeAttributes) this.CreateAttributes();

            // With a value of 42, for example, this sets DataTypeId from
            // OpcDataTypes.GetNodeId(42), fills ArrayDimensions and ValueRank from the same
            // helpers, and stores 42 as a Variant.
            this.ApplyValue(value);

            // convert children to add node collection.
            OpcAddNodeCollection addChildren = new OpcAddNodeCollection(OpcNodeCategory.Variable);

            // Null entries in children are dropped, so passing (null, child) yields a collection
            // of one.
            for (int index = 0; index < children.Length; index++) {
                var addChild = children[index];
                if (addChild != null) {
                    addChildren.Add(addChild);
                }
            }

            m_children = addChildren;
        }

        internal OpcAddVariableTypeNode(AddNodesItem item)
            : base(item)
        { }

        /// <summary>
        /// Reads map the stored UInt32Collection into an OpcArrayDimensions. Assigning null clears
        /// the stored dimensions, and any other value is copied into a new UInt32Collection.
        /// </summary>
        public OpcArrayDimensions ArrayDimensions {
            get {
                return this.GetAttributeValue(this.GetArrayDimensions, NodeAttributesMask.ArrayDimensions, null);
            }
            set {
                this.SetAttributeValue(() => {
                    if (value == null) {
                        m_attributes.ArrayDimensions = null;
                    }
                    else {
                        m_attributes.ArrayDimensions = new UInt32Collection(value);
                    }
                }, NodeAttributesMask.ArrayDimensions, value, null);
            }
        }

        public OpcAddNodeCollection Children {
            get { return m_children; }
        }

        /// <summary>
        /// Resolves DataTypeId to the enum. If the lookup gives OpcDataType.Null, the type is
        /// inferred from the current Value's built-in type instead. The result is null only when no
        /// DataTypeId is set.
        /// </summary>
        public OpcDataType? DataType {
            get {
                OpcDataType? dataType = null;

                OpcNodeId dataTypeId = this.DataTypeId;
                if (dataTypeId != null) {
                    dataType = OpcDataTypes.GetDataType(dataTypeId);

                    if (dataType.Value == OpcDataType.Null) {
                        Object value = this.Value;

                        Opc.Ua.TypeInfo typeInfo = Opc.Ua.TypeInfo.Construct(value);
                        dataType = (OpcDataType) typeInfo.BuiltInType;
                    }
                }

                return dataType;
            }
            set {
                // The setter writes only on a change. Null clears DataTypeId; otherwise the enum's
                // node id is unwrapped to its NodeId content and stored.
                if (this.DataType != value) {
                    if (value == null) {
                        this.DataTypeId = null;
                    }
                    else {
                        this.DataTypeId = (OpcNodeId) ContainerLookup.AsContainer<IOpcContainer<NodeId>>(
                                (IOpcContainer<NodeId>) OpcDataTypes.GetNodeId(value.Value))?.Content;
                    }
                }
            }
        }

        public OpcNodeId DataTypeId {
            get {
                return this.GetAttributeValue(this.GetDataTypeId, NodeAttributesMask.DataType, null);
            }
            set {
                // The OpcNodeId is unwrapped to the stack NodeId it contains before it is stored;
                // a null value stores null.
                this.SetAttributeValue(() => m_attributes.DataType = ContainerLookup.AsContainer<IOpcContainer<NodeId>>(value)?.Content, NodeAttributesMask.DataType, value, null);
            }
        }

        public override bool IsAbstract {
            get {
                return this.GetAttributeValue(this.GetIsAbstract, NodeAttributesMask.IsAbstract, false);
            }
            set {
                this.SetAttributeValue(() => m_attributes.IsAbstract = value, NodeAttributesMask.IsAbstract, value, false);
            }
        }

        public OpcVariableType SuperType {
            get { return m_superType; }
        }

        /// <summary>
        /// Reads unwrap the stored Variant back to a plain object.
        /// </summary>
        public Object Value {
            get {
                return this.GetAttributeValue(this.GetValue, NodeAttributesMask.Value, null);
            }
            set {
                this.SetAttributeValue(() => {
                    // VariantConverter.AsValue may return an existing Variant. That Variant is
                    // stored as is rather than wrapped again, and anything else is wrapped in a
                    // new Variant.
                    Object valueOrContainer = VariantConverter.AsValue<Object>(value);

                    if (valueOrContainer is Variant) {
                        Variant variant = (Variant) valueOrContainer;
                        m_attributes.Value = variant;
                    }
                    else {
                        m_attributes.Value = new Variant(valueOrContainer);
                    }
                }, NodeAttributesMask.Value, value, null);
            }
        }

        public Int32? ValueRank {
            get {
                return this.GetAttributeValue(this.GetValueRank, NodeAttributesMask.ValueRank, null);
            }
            set {
                this.SetAttributeValue(() => m_attributes.ValueRank = value.Value, NodeAttributesMask.ValueRank, value, null);
            }
        }

        /// <summary>
        /// Lazily creates the attribute object and returns the same instance on later calls, so a
        /// second call never discards attributes already set.
        /// </summary>
        private protected sealed override NodeAttributes CreateAttributes()
        {
            if (m_attributes == null) {
                m_attributes = new VariableTypeAttributes();
            }

            return m_attributes;
        }

        /// <summary>
        /// Derives the type-describing attributes from the value before storing the value itself.
        /// DataTypeId is set first, so the DataType getter can later fall back to inferring from
        /// Value.
        /// </summary>
        private protected void ApplyValue(Object value)
        {
            OpcNodeId dataTypeId = OpcDataTypes.GetNodeId(value);

            // A null or empty id is stored as null rather than an empty id, so the DataTypeId
            // getter reports no data type.
            if (OpcNodeId.IsNullOrEmpty(dataTypeId)) {
                dataTypeId = null;
            }

            this.DataTypeId = dataTypeId;
            this.ArrayDimensions = OpcDataTypes.GetArrayDimensions(value);
            this.ValueRank = OpcDataTypes.GetValueRank(value);

            // For a null value the stored Value comes from OpcDataTypes.GetDefaultValue instead of
            // null.
            if (Object.Equals(value, null)) {
                this.Value = OpcDataTypes.GetDefaultValue(value);
            }
            else {
                this.Value = value;
            }
        }

        private protected override void SetAttributes(NodeAttributes attributes)
        {
            // The base attributes are applied first; m_attributes is swapped only when the
            // incoming object is of the VariableType kind, otherwise the current one is kept.
            base.SetAttributes(attributes);

            VariableTypeAttributes variableTypeAttributes = attributes as VariableTypeAttributes;
            if (variableTypeAttributes != null) {
                m_attributes = variableTypeAttributes;
            }
        }

        private OpcArrayDimensions GetArrayDimensions()
        {
            UInt32Collection ar = m_attributes.ArrayDimensions;

            if (ar == null) {
                return null;
            }

            // Returns a new OpcArrayDimensions built from an array copy of the collection, so
            // changes to the result do not reach the stored attributes.
            return new OpcArrayDimensions(ar.ToArray());
        }

        private OpcNodeId GetDataTypeId()
        {
            return (OpcNodeId) m_attributes.DataType;
        }

        private bool GetIsAbstract()
        {
            return m_attributes.IsAbstract;
        }

        private Object GetValue()
        {
            return VariantConverter.AsObject<Object>(m_attributes.Value.Value);
        }

        private int? GetValueRank()
        {
            return m_attributes.ValueRank;
        }
    }
}
