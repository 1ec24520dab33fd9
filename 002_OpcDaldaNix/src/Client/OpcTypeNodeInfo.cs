using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides information about a type node defined within an OPC UA server's address space.
    /// </summary>
    public class OpcTypeNodeInfo : OpcNodeInfo
    {
        /// <summary>
        /// The private caches below are filled lazily on first access and hidden from the debugger,
        /// so inspecting an instance does not trigger server calls.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcTypeNodeInfo baseType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcNodeId baseTypeId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcEnumMember[] enumMembers;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool enumMembersIsRead;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcNodeId[] subTypeIds;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcTypeNodeInfo[] subTypes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcDataType? underlyingType;

        /// <summary>
        /// Built from a browse context when a node is found by browsing the server.
        /// </summary>
        internal OpcTypeNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription reference)
            : base(context, reference)
        { }
        /// <summary>
        /// Built from an existing node info, keeping its context.
        /// </summary>
        internal OpcTypeNodeInfo(OpcNodeInfo source, OpcReferenceDescription reference)
            : base(source, reference)
        { }

        /// <summary>Retrieves the base type information defined for the referenceable node.</summary>
        public OpcTypeNodeInfo BaseType
        {
            get
            {
                // The cache is set only when the lookup returns a type node, so a null result is
                // retried on every access.
                if (baseType is null)
                {
                    var id = BaseTypeId;

                    // A null or empty id means there is no super type to browse, and the property
                    // stays null.
                    if (!OpcNodeId.IsNullOrEmpty(id))
                    {
                        // The 'as' cast yields null when the browsed node is not a type node; that
                        // null is returned rather than thrown.
                        baseType = Context.Client.BrowseNode(id) as OpcTypeNodeInfo;
                    }
                }

                return baseType;
            }
        }

        /// <summary>
        /// Gets the id of the base type node received during the address space of an OPC UA server.
        /// </summary>
        public OpcNodeId BaseTypeId
        {
            get
            {
                // The super type id is resolved once from the session's type tree and then cached,
                // including a null result.
                if (baseTypeId == null)
                {
                    ITypeTable typeTable = Context.Client.GetSession().TypeTree;

                    // Expanded ids go to the overload that takes them; otherwise the plain node id
                    // is used.
                    ExpandedNodeId expandedNodeId = NodeId.GetUaExpandedNodeId();

                    if (expandedNodeId is null)
                    {
                        NodeId nodeId = NodeId.GetUaNodeId();

                        baseTypeId = (OpcNodeId)typeTable.FindSuperType(nodeId);
                    }
                    else
                    {
                        baseTypeId = (OpcNodeId)typeTable.FindSuperType(expandedNodeId);
                    }
                }

                return baseTypeId;
            }
        }

        /// <summary>Determines whether the type is declared abstract.</summary>
        /// <returns><c>true</c> if the type is declared absract; otherwise, <c>false</c>.</returns>
        public bool IsAbstract
        {
            get
            {
                // A missing attribute or value gives false through the null-conditional chain.
                OpcAttributeInfo attribute = Attribute(OpcAttribute.IsAbstract);
                OpcValue? value = attribute?.Value;
                bool? result = value?.As(false);

                return result.GetValueOrDefault();
            }
        }

        /// <summary>Determines whether the type is an enumerator type.</summary>
        /// <returns><c>true</c> if the type is an enumerator type; otherwise, <c>false</c>.</returns>
        public bool IsEnum => UnderlyingType == OpcDataType.Enumeration;

        /// <summary>Determines whether the type is a structure type.</summary>
        /// <returns><c>true</c> if the type is a structure type; otherwise, <c>false</c>.</returns>
        internal bool IsStructureType => UnderlyingType == OpcDataType.ExtensionObject;

        /// <summary>Determines whether the type is a system type.</summary>
        /// <returns><c>true</c> if the type is a system type; otherwise, <c>false</c>.</returns>
        public bool IsSystemType => TypeInfo.GetBuiltInType(NodeId.GetUaNodeId()) != BuiltInType.Null;

        /// <summary>Gets the type of the underlying as defined by the OPC UA server type system.</summary>
        public OpcDataType UnderlyingType
        {
            get
            {
                // The underlying type is computed once with the session type tree and then reused
                // for the life of this instance.
                if (underlyingType is null)
                {
                    var nodeId = NodeId.GetUaNodeId();
                    // Passing the type tree lets derived data types resolve to their built-in
                    // base, for example an enumeration subtype resolving to Enumeration.
                    var type = TypeInfo.GetBuiltInType(nodeId, Context.Client.GetSession().TypeTree);

                    underlyingType = (OpcDataType)type;
                }

                return underlyingType.Value;
            }
        }

        /// <summary>
        /// Returns an collection of all enumerator members defined in the type system for the underlying enumerator type if the type is an enumerator type.
        /// </summary>
        /// <returns>An array of enumerator members.</returns>
        public OpcEnumMember[] GetEnumMembers()
        {
            // Nothing is read when the type is not an enumeration; the result is then an empty
            // array.
            if (IsEnum && !enumMembersIsRead)
            {
                OpcClient client = Context.Client;

                // Both properties are requested in one call and only the first result is used.
                OpcNodeId enumStringsNodeId = ArrayHelpers.FirstElementOrDefault(client.TranslateBrowsePaths(new[] {
                    (NodeId, new OpcRelativePath(new[] { new OpcRelativePathElement("EnumStrings", OpcReferenceType.HasProperty) })),
                    (NodeId, new OpcRelativePath(new[] { new OpcRelativePathElement("EnumValues", OpcReferenceType.HasProperty) })) }));

                if (enumStringsNodeId != null)
                {
                    OpcValue value = client.ReadNode(enumStringsNodeId);

                    // A localized text array gives members numbered by position: for ["Off",
                    // "On"], Off is 0 and On is 1.
                    if (value.Value is OpcText[] ctMembers)
                    {
                        enumMembers = new OpcEnumMember[ctMembers.Length];

                        for (int i = 0; i < ctMembers.Length; i++)
                        {
                            var member = new OpcEnumMember(ctMembers[i].Value, i);
                            enumMembers[i] = member;
                        }
                    }
                    // An EnumValueType array carries explicit values and descriptions, so numbers
                    // need not be consecutive.
                    if (value.Value is EnumValueType[] evtMembers)
                    {
                        enumMembers = new OpcEnumMember[evtMembers.Length];

                        for (int i = 0; i < evtMembers.Length; i++)
                        {
                            EnumValueType info = evtMembers[i];
                            var member = new OpcEnumMember(info.DisplayName.Text, info.Value, info.Description.Text);
                            enumMembers[i] = member;
                        }
                    }

                    // The read flag is set only when members were built, so a failed or
                    // unrecognised read is tried again next time.
                    if (enumMembers != null)
                    {
                        enumMembersIsRead = true;
                    }
                }
            }

            if (enumMembers is null)
            {
                return Array.Empty<OpcEnumMember>();
            }
            else
            {
                // A copy is returned so callers cannot alter the cached array.
                return enumMembers.ToArray();
            }
        }

        /// <summary>
        /// Returns an collection of all sub type nodes ids defined in the the type system displayable for subscribers if the referenceable node is a type definition node.
        /// </summary>
        /// <returns>An array of sub type nodes as defined by the <see cref="OpcReferenceType.HasSubtype"/> relation.</returns>
        public OpcNodeId[] GetSubTypeIds()
        {
            // When sub type nodes have already been browsed, their ids are taken from them instead
            // of asking the type tree.
            if (subTypes != null)
            {
                IEnumerable<OpcNodeId> e = subTypes.Select(x => x.NodeId);

                return e.ToArray();
            }

            if (subTypeIds is null)
            {
                IList<NodeId> subTypeIds = Context.Client.GetSession().TypeTree.FindSubTypes(NodeId.GetExpandedNodeId());

                // Null and null-valued ids from the type tree are dropped.
                IEnumerable<NodeId> typeIdEnumerable = subTypeIds.Where(a => a != null && !a.IsNullNodeId);
                IEnumerable<OpcNodeId> e = typeIdEnumerable.Select(x => (OpcNodeId)x);

                this.subTypeIds = e.ToArray();
            }

            // Returns a copy to protect the cache.
            return subTypeIds.ToArray();
        }

        /// <summary>
        /// Returns an collection of all sub nodes defined in the the type system.
        /// </summary>
        /// <returns>An array of all sub nodes as defined by the <see cref="OpcReferenceType.HasSubtype"/> relation.</returns>
        public OpcTypeNodeInfo[] GetSubTypes()
        {
            if (subTypes is null)
            {
                // Only HasSubtype children that are type nodes are kept; the result is cached,
                // even when empty.
                subTypes = Children(OpcReferenceType.HasSubtype).OfType<OpcTypeNodeInfo>().ToArray();
            }

            return subTypes.ToArray();
        }

        /// <summary>Determines whether <see cref="OpcNodeInfo"/> is a subtype of the specified type node.</summary>
        /// <param name="nodeId">The node id of another type node.</param>
        /// <returns><c>true</c> if this node info is a subtype; otherwise, <c>false</c>.</returns>
        public bool IsSubTypeOf(OpcNodeId nodeId)
        {
            // Throws for a null id before touching the session.
            nodeId.CheckArgumentNull(nameof(nodeId));

            return Context.Client.GetSession().TypeTree.IsTypeOf(NodeId.GetExpandedNodeId(), nodeId.GetExpandedNodeId());
        }
    }
}
