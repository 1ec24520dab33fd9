/*
 * Builds type information for a remote server by browsing it through the client. Each root type is
 * browsed with its descendants, then walked along HasSubtype references, so each subtype wraps a
 * type info whose base is its parent's wrapper. GetEventType fills a locked cache from the event
 * tree the first time it is used. The walks are iterators, so the server is contacted only when
 * they are enumerated.
 */
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// A type system for a remote server.
    /// </summary>
    internal class OpcClientNodeTypeSystem : OpcNodeTypeSystem
    {
        /// <summary>
        /// Serves every browse in this class and supplies the context.
        /// </summary>
        private readonly OpcClient client;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IDictionary<OpcNodeId, OpcNodeTypeInfo> eventTypes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly object eventTypesSyncRoot;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcClientNodeTypeSystem"/> class.
        /// </summary>
        public OpcClientNodeTypeSystem(OpcClient client)
        {
            this.client = client;

            this.eventTypesSyncRoot = new object();
            // The comparer ignores the namespace URI, so two ids that differ only in it share one
            // entry.
            this.eventTypes = new SortedDictionary<OpcNodeId, OpcNodeTypeInfo>(new OpcNodeIdComparer(OpcNodeIdComparison.IgnoreNamespaceUri));
        }

        public override OpcContext Context
        {
            get { return client.SystemContext; }
        }

        internal override OpcObjectTypeInfo GetEventType(OpcNodeId typeId)
        {
            // The lock covers both the lazy fill and the lookup, so concurrent first calls browse
            // the server once. If the event tree yields nothing, the dictionary stays empty and
            // the next call browses again.
            lock (this.eventTypesSyncRoot)
            {
                if (this.eventTypes.Count == 0)
                {
                    foreach (var type in GetTypes(ObjectTypeIds.BaseEventType))
                    {
                        // A type id reached twice while filling keeps the last type found for it.
                        this.eventTypes[type.TypeId] = type;
                    }
                }

                // Returns null when the id is unknown or when its entry is not object type info.
                if (this.eventTypes.TryGetValue(typeId, out OpcNodeTypeInfo eventType))
                    return eventType as OpcObjectTypeInfo;
            }

            return null;
        }

        /// <summary>
        /// Creates the information of the type node with the specified identifier, browsed from the
        /// server of the client.
        /// </summary>
        /// <param name="typeId">The identifier of the type node.</param>
        /// <returns>The information of the type node, or <c>null</c> if the node is not a type node.</returns>
        internal OpcTypeNodeInfo Create(OpcNodeId typeId)
        {
            return this.client.BrowseNode(typeId) as OpcTypeNodeInfo;
        }

        /// <summary>
        /// Yields the base class's types first, then the trees under BaseEventType, BaseObjectType
        /// and BaseVariableType in that order; each tree is browsed only when enumeration reaches
        /// it.
        /// </summary>
        protected override IEnumerable<OpcNodeTypeInfo> RetrieveTypesCore(IDictionary<OpcNodeId, OpcNodeTypeInfo> knownTypes)
        {
            foreach (var type in base.RetrieveTypesCore(knownTypes))
                yield return type;

            var node = GetTypes(Opc.Ua.ObjectTypeIds.BaseEventType);
            foreach (var type in node)
                yield return type;

            node = GetTypes(Opc.Ua.ObjectTypeIds.BaseObjectType);
            foreach (var type in node)
                yield return type;

            node = GetTypes(Opc.Ua.VariableTypeIds.BaseVariableType);
            foreach (var type in node)
                yield return type;
        }

        /// <summary>
        /// Requests all HasChild descendants of the root with reference type, category and names
        /// included, because the walk below keeps children by their reference type. If the result
        /// is not a type node, nothing is yielded.
        /// </summary>
        private IEnumerable<OpcNodeTypeInfo> GetTypes(OpcNodeId rootNodeId)
        {
            var browseNode = new OpcBrowseNode(
                rootNodeId,
                OpcBrowseNodeDegree.Descendants,
                OpcReferenceType.HasChild
                )
            {
                Options = OpcBrowseOptions.IncludeReferenceTypeId
                        | OpcBrowseOptions.IncludeCategory
                        | OpcBrowseOptions.IncludeBrowseName
                        | OpcBrowseOptions.IncludeDisplayName
            };
            
            if (this.client.BrowseNode(browseNode) is OpcTypeNodeInfo node)
                foreach (var type in GetTypes(node))
                    yield return type;
        }

        private IEnumerable<OpcNodeTypeInfo> GetTypes(OpcTypeNodeInfo node, OpcNodeTypeInfo baseType = null)
        {
            // A root gets a type info with no base, and a child gets one whose base is its
            // parent's wrapper, which forms the chain up to the root. A root that is neither an
            // object type nor a variable type yields nothing.
            if (baseType == null)
            {
                if (node is OpcObjectTypeNodeInfo objectTypeNode)
                    baseType = new OpcClientObjectTypeInfo(objectTypeNode, this);
                else if (node is OpcVariableTypeNodeInfo variableTypeNode)
                    baseType = new OpcClientVariableTypeInfo(variableTypeNode, this);
            }
            else
            {
                if (node is OpcObjectTypeNodeInfo objectTypeNode)
                    baseType = new OpcClientObjectTypeInfo(objectTypeNode, baseType, this);
                else if (node is OpcVariableTypeNodeInfo variableTypeNode)
                    baseType = new OpcClientVariableTypeInfo(variableTypeNode, baseType, this);
            }

            if (baseType != null)
            {
                yield return baseType;

                // Only HasSubtype children that are type nodes are followed; other HasChild
                // results, such as components or properties, are dropped.
                var children = node.Children()
                                   .Select(child => new { child, reference = child.Reference })
                                   .Select(ar => new { ar, referenceType = ar.reference.ReferenceType })
                                   .Where(ar => ar.referenceType == OpcReferenceType.HasSubtype)
                                   .Select(ar => new { ar, type = ar.ar.child as OpcTypeNodeInfo })
                                   .Where(ar => ar.type != null)
                                   .Select(ar => ar.type);

                // Depth-first, so a type is always yielded before all of its subtypes.
                foreach (var child in children)
                    foreach (var childType in GetTypes(child, baseType))
                        yield return childType;
            }
        }
    }
}
