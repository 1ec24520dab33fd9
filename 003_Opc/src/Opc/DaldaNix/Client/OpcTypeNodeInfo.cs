using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;

using OpcNodeId = Opc.DaldaNix.OpcNodeId;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a node in the address space of an OPC UA information model that describes
    /// types.
    /// </summary>
    public class OpcTypeNodeInfo : OpcNodeInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcTypeNodeInfo baseType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcNodeId baseTypeId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcEnumMember[] enumMembers;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool enumMembersLoaded;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcNodeId[] subTypeIds;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcTypeNodeInfo[] subTypes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcDataType? underlyingType;

        internal OpcTypeNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription description)
            : base(context, description)
        {
        }

        internal OpcTypeNodeInfo(OpcNodeInfo parent, OpcReferenceDescription description)
            : base(parent, description)
        {
        }

        /// <summary>
        /// Gets the base type of this object or none if no base type is defined.
        /// </summary>
        /// 
        /// <remarks>
        /// Returns none if both <see cref="OpcTypeNodeInfo.BaseTypeId"/> and
        /// <see cref="OpcNodeInfo.Id"/> describe the root of an OPC UA information model.
        /// </remarks>
        public OpcTypeNodeInfo BaseType
        {
            get
            {
                // The result is cached only when a base type was found; a null result is looked up
                // again on every read, which costs another browse call.
                if (this.baseType == null)
                {
                    OpcNodeId relatedId = this.BaseTypeId;
                    // A null or empty base ID marks the root of the type hierarchy, so no browse
                    // is made and null is returned.
                    if (!OpcNodeId.IsNullOrEmpty(relatedId))
                    {
                        // The as cast yields null when the browsed node is not a type node, and
                        // that null is not cached.
                        this.baseType = Context.Client.BrowseNode(relatedId) as OpcTypeNodeInfo;
                    }
                }

                return this.baseType;
            }
        }

        /// <summary>
        /// Gets the ID of the base type of this object.
        /// </summary>
        /// 
        /// <remarks>
        /// Returns the null ID if both <see cref="OpcTypeNodeInfo.BaseTypeId"/> and
        /// <see cref="OpcNodeInfo.Id"/> describe the root of an OPC UA information model.
        /// </remarks>
        public OpcNodeId BaseTypeId
        {
            get
            {
                // The super type ID is looked up once from the session's type tree and kept,
                // including a null ID for the root.
                if (this.baseTypeId == null)
                {
                    ITypeTable typeTree = Context.Client.GetSession().TypeTree;
                    // The expanded ID form is tried first so that the lookup also covers nodes
                    // outside the local namespace table; the plain NodeId form is the fallback.
                    ExpandedNodeId expandedId = ObjectExtensions.Identity<IOpcContainer<ExpandedNodeId>>(this.NodeId)?.Content;
                    if (expandedId == null)
                    {
                        Opc.Ua.NodeId uaNodeId = ObjectExtensions.Identity<IOpcContainer<Opc.Ua.NodeId>>(this.NodeId)?.Content;
                        this.baseTypeId = (OpcNodeId)typeTree.FindSuperType(uaNodeId);
                    }
                    else
                    {
                        this.baseTypeId = (OpcNodeId)typeTree.FindSuperType(expandedId);
                    }
                }

                return this.baseTypeId;
            }
        }

        /// <summary>
        /// Gets a value that indicates whether this type is abstract.
        /// </summary>
        public bool IsAbstract
        {
            get
            {
                // A missing attribute or a value that does not convert to bool both count as not
                // abstract.
                bool isAbstract = this.Attribute(OpcAttribute.IsAbstract)?.Value.As<bool>(false) == true;
                return isAbstract;
            }
        }

        /// <summary>
        /// Gets a value that indicates whether this type is an enumeration type.
        /// </summary>
        public bool IsEnum => this.UnderlyingType == OpcDataType.Enumeration;

        /// <summary>
        /// Gets a value that indicates whether this type is part of the system's types
        /// defined in the OPC UA Specification.
        /// </summary>
        public bool IsSystemType
        {
            get
            {
                // Only IDs that map to a built-in type count as system types; any other type,
                // including a standard structured type, yields Null here and so false.
                BuiltInType type = TypeInfo.GetBuiltInType(ObjectExtensions.Identity<IOpcContainer<Opc.Ua.NodeId>>(this.NodeId)?.Content);
                return type != BuiltInType.Null;
            }
        }

        /// <summary>
        /// Gets the underlying system type to which this type is mapped to.
        /// </summary>
        public OpcDataType UnderlyingType
        {
            get
            {
                // The mapping is resolved once through the type tree and cached in the nullable
                // field, so a later change to the session's type tree is not seen.
                if (!this.underlyingType.HasValue)
                {
                    ITypeTable typeTree = Context.Client.GetSession().TypeTree;
                    this.underlyingType = (OpcDataType)TypeInfo.GetBuiltInType(ObjectExtensions.Identity<IOpcContainer<Opc.Ua.NodeId>>(this.NodeId)?.Content, typeTree);
                }

                return this.underlyingType.Value;
            }
        }

        /// <summary>
        /// Gets the list of enumeration members defined by this type.
        /// </summary>
        /// <returns>
        /// The list of <see cref="OpcEnumMember"/> instances that compose this enumeration or
        /// an empty array of <see cref="OpcEnumMember"/> instances if this type is no enumeration.
        /// </returns>
        public OpcEnumMember[] GetEnumMembers()
        {
            // Members are loaded at most once; a failed or empty lookup leaves the flag false, so
            // the next call asks the server again.
            if (this.IsEnum && !this.enumMembersLoaded)
            {
                OpcClient client = Context.Client;

                // Resolve the 'EnumStrings' or the 'EnumValues' property.
                OpcRelativePath stringsPath = new OpcRelativePath(new[] { new OpcRelativePathElement("EnumStrings", OpcReferenceType.HasProperty) });
                OpcRelativePath valuesPath = new OpcRelativePath(new[] { new OpcRelativePathElement("EnumValues", OpcReferenceType.HasProperty) });

                // Both browse paths go in one request, and the first resolved ID wins, so
                // EnumStrings takes precedence over EnumValues when both exist.
                OpcNodeId propertyId = EncodingSelector.SelectFirst<OpcNodeId>(client.TranslateBrowsePaths(new[] {
                    (this.NodeId, stringsPath),
                    (this.NodeId, valuesPath)
                }));

                if (propertyId != null)
                {
                    int index;
                    OpcValue propertyValue = client.ReadNode(propertyId);
                    // With EnumStrings, the member value is its position, e.g. {"Off","On"} gives
                    // Off = 0 and On = 1.
                    if (propertyValue.Value is OpcText[] enumStrings)
                    {
                        this.enumMembers = new OpcEnumMember[enumStrings.Length];

                        // Each string is an enum member and its value is its index.
                        for (index = 0; index < enumStrings.Length; index++)
                        {
                            OpcEnumMember member = new OpcEnumMember(enumStrings[index].Value, index);
                            this.enumMembers[index] = member;
                        }
                    }
                    else if (propertyValue.Value is Opc.Ua.EnumValueType[] enumValues)
                    {
                        this.enumMembers = new OpcEnumMember[enumValues.Length];

                        for (index = 0; index < enumValues.Length; index++)
                        {
                            Opc.Ua.EnumValueType enumValue = enumValues[index];
                            // With EnumValues, the value and texts come from each entry, so values
                            // can be sparse or unordered.
                            OpcEnumMember member = new OpcEnumMember(enumValue.DisplayName.Text, enumValue.Value, enumValue.Description.Text);
                            this.enumMembers[index] = member;
                        }
                    }
                    // A property whose value is neither form leaves the members null, and the
                    // lookup is tried again on the next call.
                    if (this.enumMembers != null)
                    {
                        this.enumMembersLoaded = true;
                    }
                }
            }

            if (this.enumMembers == null)
            {
                return Array.Empty<OpcEnumMember>();
            }

            // A copy is returned so callers cannot change the cached members.
            return this.enumMembers.ToArray();
        }

        /// <summary>
        /// Gets the IDs of types that are directly deriving from this type including types
        /// defined by the OPC UA Specification.
        /// </summary>
        /// <returns>
        /// The list of IDs describing types that are directly deriving from this type or an
        /// empty array if no type is deriving from this type.
        /// </returns>
        public OpcNodeId[] GetSubTypeIds()
        {
            // Prefer children if they're loaded already and use their type IDs...
            if (this.subTypes != null)
            {
                // Loaded child nodes take precedence over the type tree, so both methods report
                // the same set once GetSubTypes has run.
                return this.subTypes.Select(node => node.NodeId).ToArray();
            }

            // ... else use subtypes information from the type tree.
            if (this.subTypeIds == null)
            {
                ITypeTable typeTree = Context.Client.GetSession().TypeTree;
                IList<Opc.Ua.NodeId> uaSubTypeIds = typeTree.FindSubTypes(this.NodeId.ToExpandedNodeId());
                // Null and null-ID entries from the type tree are dropped so callers only get real
                // IDs.
                this.subTypeIds = uaSubTypeIds
                    .Where(elem => elem != null && !elem.IsNullNodeId)
                    .Select(elem => (OpcNodeId)elem)
                    .ToArray();
            }

            // A copy is returned so the cached array stays unchanged.
            return this.subTypeIds.ToArray();
        }

        /// <summary>
        /// Gets the types that are directly deriving from this type including types defined by the
        /// OPC UA Specification.
        /// </summary>
        /// <returns>
        /// The list of <see cref="OpcTypeNodeInfo"/> instances describing types that are directly
        /// deriving from this type or an empty array if no type is deriving from this type.
        /// </returns>
        public OpcTypeNodeInfo[] GetSubTypes()
        {
            if (this.subTypes == null)
            {
                // Only children that are type nodes are kept; others along HasSubtype are dropped.
                this.subTypes = this.Children(OpcReferenceType.HasSubtype)
                    .OfType<OpcTypeNodeInfo>()
                    .ToArray();
            }

            return this.subTypes.ToArray();
        }

        /// <summary>
        /// Determines whether a type is a subtype of the specified <see cref="OpcNodeId"/> instance.
        /// </summary>
        /// <param name="nodeId">The ID of the node to check the type's relationship with.</param>
        /// <returns>
        /// <c>true</c> if this type is a subtype of the node described by <paramref name="nodeId"/>;
        /// otherwise <c>false</c>.
        /// </returns>
        public bool IsSubTypeOf(OpcNodeId nodeId)
        {
            // The ID is validated before the session is touched so a bad argument fails with an
            // argument error.
            ArgumentGuard.ThrowIfNullDeep(nodeId, "nodeId", false);

            ITypeTable typeTree = Context.Client.GetSession().TypeTree;
            // IsTypeOf from the type tree also returns true when both IDs are the same type.
            return typeTree.IsTypeOf(this.NodeId.ToExpandedNodeId(), nodeId.ToExpandedNodeId());
        }
    }
}
