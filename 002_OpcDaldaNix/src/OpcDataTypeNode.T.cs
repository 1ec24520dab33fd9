/*
 * Builds an OPC UA DataType node for the CLR type T and fills in its supertype and its child
 * nodes. The constructors work out the node id and browse name, from registered type information
 * or the type converter when none are given, and pick a first supertype from the shape of T.
 * PreserveAndCreate later resolves the id and name against the context and fetches or creates the
 * OpcDataTypeInfo. That info then sets the final supertype and adds an encoding object for
 * structures, or an EnumValues or EnumStrings property for enumerations. TypeInfo only returns
 * that info once PreserveAndCreate has run.
 */
using Opc.Ua;
using System;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   An <i>OPC UA</i> node that represents a data type in the address space.
    /// </summary>
    public partial class OpcDataTypeNode<T> : OpcDataTypeNode
    {
        /// <summary>
        /// Stays null until PreserveAndCreate assigns it; until then TypeInfo falls back to the
        /// base implementation.
        /// </summary>
        private OpcDataTypeInfo dataTypeInfo;

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcDataTypeNode{T}"/> class.
        /// </summary>
        public OpcDataTypeNode()
            : this((OpcNodeId)null) { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcDataTypeNode{T}"/> class
        ///   using the specified node identifier.
        /// </summary>
        /// <param name="id">
        ///   The node identifier that identifies the node in the address space.
        /// </param>
        public OpcDataTypeNode(OpcNodeId id)
            : this(id, null) { }

        public OpcDataTypeNode(OpcNodeId id, OpcName name)
            : this(new DataTypeState(), id ?? GetTypeNodeId(), name ?? GetTypeName((id ?? GetTypeNodeId())?.Namespace)) { }

        private protected OpcDataTypeNode(DataTypeState state)
            : this(state, state != null ? NodeIdExtensions.ToOpcNodeId(state.NodeId) : null) { }

        private protected OpcDataTypeNode(DataTypeState state, OpcNodeId id)
            : this(state, id, state != null ? BrowseNameConverter.ToOpcName(state.BrowseName) : null) { }

        private protected OpcDataTypeNode(DataTypeState state, OpcNodeId id, OpcName name)
            : base(state, id, name)
        {
            Type type = typeof(T);

            // Array types are rejected before any supertype is chosen, so OpcDataTypeNode<int[]>
            // throws even though int alone is accepted.
            if (type.IsArray) throw new ArgumentException($"Data type '{typeof(T)}' is not a valid OPC UA data type.");

            var typeInfo = Type.GetTypeCode(type);

            // Enums are checked first because they are value types whose TypeCode is their
            // underlying integer type; without this early return they would take the built-in
            // branch below.
            if (type.IsEnum)
            {
                this.SuperTypeId = OpcDataTypes.Enumeration;
                return;
            }

            // Example: for int, TypeCode is Int32, not Object, so the supertype comes from
            // OpcDataTypes.GetNodeId(typeof(int)).
            if (type.IsValueType ||
                type.IsPrimitive)
            {
                // Built-in value types use the data type of the type itself.
                if (typeInfo != TypeCode.Object)
                {
                    this.SuperTypeId = OpcDataTypes.GetNodeId(type);
                    return;
                }
            }

            // Structs land here only when their TypeCode is Object. Classes land here too, and
            // their supertype comes from the CLR base type. Interfaces are neither class nor value
            // type and reach the throw below.
            if (type.IsClass ||
                type.IsValueType)
            {
                // Structured types use the data type of their base type.
                if (typeInfo == TypeCode.Object)
                {
                    this.SuperTypeId = OpcDataTypes.GetNodeId(type.BaseType);
                    return;
                }
            }

            throw new ArgumentException($"Data type '{typeof(T)}' is not a valid OPC UA data type.");
        }

        public override OpcDataTypeInfo TypeInfo
            => this.dataTypeInfo ?? base.TypeInfo;

        private static OpcName GetTypeName(OpcNamespace ns)
        {
            // Use the name of the registered type information, if any.
            OpcName name = OpcData.GetTypeInfo<T>()?.Name;

            // Move a name of the default namespace into the given namespace.
            if (ns != null && name != null && name.Namespace.IsDefault)
                name = ns.GetName(name.Value);

            name = name?.SetFlagTwo();
            // Falls back first to the converter's display name in the given namespace, then to a
            // name with no namespace when ns is also null.
            name = name ?? ns?.GetName(UaTypeConverter.GetTypeDisplayName(typeof(T)))?.SetFlagTwo();
            name = name ?? new OpcName(UaTypeConverter.GetTypeDisplayName(typeof(T))).SetFlagTwo();

            return name;
        }

        private static OpcNodeId GetTypeNodeId()
        {
            OpcNodeId id = OpcData.GetTypeInfo<T>()?.TypeId?.SetFlagTwo();
            // Registered type info wins; the converter's data type id is used only when no info or
            // TypeId is registered. The result can still be null.
            id = id ?? UaTypeConverter.GetDataTypeId(typeof(T))?.SetFlagTwo();

            return id;
        }

        private protected override void PreserveAndCreate(OpcContext context)
        {
            var state = this.GetState<DataTypeState>();

            // If the NodeId or BrowseName is specified for the node, then set it.

            OpcNodeId id = this.Id;
            OpcName name = this.Name;

            // The id is rebuilt and written into the state only when flag one is not set on it.
            if (!id.IsFlagOneSet())
            {
                var nodeNamespace = this.Namespace;
                var idNamespace = id.Namespace;

                var targetNamespace = nodeNamespace;

                // Example: a node in the default namespace with an id in namespace X gets its id
                // rebuilt in X; any other combination uses the node's own namespace.
                if (nodeNamespace.IsDefault && !idNamespace.IsDefault) targetNamespace = idNamespace;

                id = targetNamespace.GetId(id.Value).Resolve(context);
                // The resolved id is unwrapped to the stack's NodeId; if it is not a NodeId
                // container, state.NodeId becomes null.
                state.NodeId = ContainerUnwrapper.Unwrap<IOpcContainer<NodeId>>(id)?.Content;
            }

            if (!name.IsFlagOneSet())
            {
                // The browse name is moved into the namespace of the possibly rebuilt id, so id
                // and name end up sharing one namespace.
                name = id.Namespace.GetName(name.Value);
                state.BrowseName = OpcContainerExtensions.ContentOrDefault<QualifiedName>(name);
            }

            // Populate the type information for the current type.

            base.PreserveAndCreate(context);

            // Runs after base.PreserveAndCreate and uses the resolved id and name, not the values
            // given at construction.
            this.dataTypeInfo = OpcData.GetOrCreateTypeInfo<T>(id, name);

            if (this.dataTypeInfo != null)
            {
                this.dataTypeInfo.Retained(true);

                // Resolve the first known supertype.

                OpcDataTypeInfo superTypeInfo = this.TypeInfo.BaseType;

                // Walks up past base types marked unknown, stopping at the first known one or at
                // the top of the chain.
                while (superTypeInfo != null && superTypeInfo.IsUnknown && superTypeInfo.BaseType != null)
                    superTypeInfo = superTypeInfo.BaseType;

                // With no usable supertype, the kind of T picks a standard OPC UA base. If T is
                // none of enum, struct or opaque, the SuperTypeId set in the constructor is kept.
                if (superTypeInfo == null || superTypeInfo.IsUnknown || superTypeInfo.TypeId.IsNull)
                {
                    if (this.dataTypeInfo.IsEnum)
                    {
                        this.SuperTypeId = DataTypeIds.Enumeration;
                    }
                    else if (this.dataTypeInfo.IsStruct)
                    {
                        this.SuperTypeId = DataTypeIds.Structure;
                    }
                    else if (this.dataTypeInfo.IsOpaque)
                    {
                        this.SuperTypeId = DataTypeIds.BaseDataType;
                    }
                }
                else
                {
                    this.SuperTypeId = superTypeInfo.TypeId.Resolve(context);
                }

                if (this.dataTypeInfo.IsStruct)
                {
                    // Only structures get an encoding object; opaque types get neither an encoding
                    // nor enum properties.
                    this.AddEncodingNode(context);
                }
                else if (this.dataTypeInfo.IsEnum)
                {
                    // Flags-based enumeration types describe their values using EnumValues.
                    if (AttributeExtensions.IsAttributeDefined<FlagsAttribute>(typeof(T)))
                    {
                        this.AddEnumValuesProperty(context);
                    }
                    else
                    {
                        this.AddStructureDefinition(context);
                    }
                }
            }
        }

        /// <summary>
        ///   Adds the encoding object of the structured data type onto the address space.
        /// </summary>
        private void AddEncodingNode(OpcContext context)
        {
            var state = this.GetState<DataTypeState>();

            OpcEncoding encoding = this.dataTypeInfo.Encoding;
            // The encoding id is resolved against the context before it is unwrapped into the
            // child's NodeId.
            OpcNodeId encodingId = encoding.Id.Resolve(context);
            var encodingName = "Default Binary";

            // Use the XML encoding name if the type is encoded as XML.

            if (encoding.Type == OpcEncodingType.Xml)
                encodingName = "Default XML";

            // Create the encoding object referenced by the data type.

            var encodingNode = new BaseObjectState(null)
            {
                BrowseName = encodingName,
                SymbolicName = encodingName,
                NodeId = ContainerUnwrapper.Unwrap<IOpcContainer<NodeId>>(encodingId)?.Content,
                ReferenceTypeId = ReferenceTypeIds.HasEncoding
            };

            // The child is attached before Create is called, so it is created already parented
            // under the data type state.
            state.AddChild(encodingNode);
            encodingNode.Create(
                OpcContainerExtensions.ContentOrDefault<ISystemContext>(context),
                encodingNode.NodeId,
                encodingNode.BrowseName,
                encodingNode.DisplayName,
                false);

            // Both write masks are cleared after Create, so neither attribute writes nor user
            // writes are allowed on the encoding object.
            encodingNode.WriteMask = AttributeWriteMask.None;
            encodingNode.UserWriteMask = AttributeWriteMask.None;
            encodingNode.TypeDefinitionId = ObjectTypeIds.DataTypeEncodingType;

            // Reference the description of the encoding.

            var descriptionId = OpcNodeId.Of("Description", encodingId);

            encodingNode.AddReference(
                ReferenceTypeIds.HasDescription,
                false,
                ContainerUnwrapper.Unwrap<IOpcContainer<NodeId>>(descriptionId).Content);
        }

        /// <summary>
        ///   Adds the EnumStrings property of the enumerated data type onto the address space.
        /// </summary>
        private void AddStructureDefinition(OpcContext context)
        {
            var state = this.GetState<DataTypeState>();

            var dataTypeDefinitionNode = new PropertyState<LocalizedText[]>(state)
            {
                BrowseName = "EnumStrings",
                ModellingRuleId = ObjectIds.ModellingRule_Mandatory
            };

            state.AddChild(dataTypeDefinitionNode);
            // Created as a Mandatory property under the data type, the same way as the EnumValues
            // property below.
            dataTypeDefinitionNode.Create(
                OpcContainerExtensions.ContentOrDefault<ISystemContext>(context),
                dataTypeDefinitionNode.NodeId,
                dataTypeDefinitionNode.BrowseName,
                dataTypeDefinitionNode.DisplayName,
                false);

            // Unlike AddEnumValuesProperty, this sets EnumStrings as an array of LocalizedText,
            // one entry per enum name.
            dataTypeDefinitionNode.Value = OpcDataTypes.GetEnumStrings<T>();
        }

        /// <summary>
        ///   Adds the EnumValues property of the enumerated data type onto the address space.
        /// </summary>
        private void AddEnumValuesProperty(OpcContext context)
        {
            var state = this.GetState<DataTypeState>();

            var dataTypeDefinitionNode = new PropertyState<EnumValueType[]>(state)
            {
                BrowseName = "EnumValues",
                ModellingRuleId = ObjectIds.ModellingRule_Mandatory
            };

            state.AddChild(dataTypeDefinitionNode);
            dataTypeDefinitionNode.Create(
                OpcContainerExtensions.ContentOrDefault<ISystemContext>(context),
                dataTypeDefinitionNode.NodeId,
                dataTypeDefinitionNode.BrowseName,
                dataTypeDefinitionNode.DisplayName,
                false);

            dataTypeDefinitionNode.Value = OpcDataTypes.GetEnumValues<T>();
        }

        /// <summary>
        /// Adds encoding children to HasEncoding browse results, on top of the references the base
        /// browser already supplies.
        /// </summary>
        internal sealed class DataTypeEncodingState : DataTypeState
        {
            public DataTypeEncodingState()
            {
            }

            protected override void PopulateBrowser(ISystemContext context, NodeBrowser browser)
            {
                base.PopulateBrowser(context, browser);

                // Children are searched only when the browse asks for HasEncoding; all other
                // browses return just the base results.
                if (browser.ReferenceType == ReferenceTypeIds.HasEncoding)
                {
                    var children = new System.Collections.Generic.List<BaseInstanceState>();
                    GetChildren(context, children);

                    for (int i = 0; i < children.Count; i++)
                    {
                        var item = children[i];

                        // A child is added only if the browser accepts both the child and its
                        // forward reference type, so filters on the browse still apply.
                        if (browser.IsRequired(item) && browser.IsRequired(item.ReferenceTypeId, false))
                            browser.Add(item.ReferenceTypeId, false, item);
                    }
                }
            }
        }
    }
}
