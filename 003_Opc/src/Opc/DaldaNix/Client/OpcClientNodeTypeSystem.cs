/*
 * Builds type information for an OPC UA client by browsing the server's type hierarchy on demand.
 * Each public path starts from a root type node, browses its HasChild references, and then
 * recurses depth-first through HasSubtype children. Object type nodes and variable type nodes are
 * wrapped in client type info objects, each chained to the nearest type found above it. Event
 * types found under BaseEventType are also cached under a lock, so later lookups by id do not
 * browse again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix.Client {
    internal class OpcClientNodeTypeSystem : OpcNodeTypeSystem {

        private readonly OpcClient client;

        /// <summary>
        /// Cache of event types keyed by type id, filled on the first GetEventType call and guarded
        /// by eventTypesSyncRoot.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IDictionary<OpcNodeId, OpcNodeTypeInfo> eventTypes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly object eventTypesSyncRoot;

        public OpcClientNodeTypeSystem(OpcClient client) {
            this.client = client;
            this.eventTypesSyncRoot = new Object();
            // The comparer ignores namespace URIs, so two ids that differ only in their namespace
            // URI share one cache entry.
            this.eventTypes = new SortedDictionary<OpcNodeId, OpcNodeTypeInfo>(new OpcNodeIdComparer(OpcNodeIdComparison.IgnoreNamespaceUri));
        }
        
        public override OpcContext Context {
            get {
                return this.client.SystemContext;
            }
        }

        /// <summary>
        /// Returns the cached event type for typeId, or null when the id is unknown or its entry is
        /// not an object type.
        /// </summary>
        internal override OpcObjectTypeInfo GetEventType(OpcNodeId typeId) {
            lock (this.eventTypesSyncRoot) {
                // The cache is filled only while it is empty; if browsing finds no event types,
                // every call browses again.
                if (this.eventTypes.Count == 0) {
                    foreach (OpcNodeTypeInfo type in this.GetTypes(ObjectTypeIds.BaseEventType)) {
                        // A type id reached twice while filling keeps the last type found for it.
                        this.eventTypes[type.TypeId] = type;
                    }
                }
                if (this.eventTypes.TryGetValue(typeId, out OpcNodeTypeInfo value)) {
                    return value as OpcObjectTypeInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Yields the base class's types first, then the event, object and variable type subtrees,
        /// in that order and lazily, so each browse runs only when enumeration reaches it.
        /// </summary>
        protected override IEnumerable<OpcNodeTypeInfo> RetrieveTypesCore(IDictionary<OpcNodeId, OpcNodeTypeInfo> knownTypes) {
            foreach (OpcNodeTypeInfo type in base.RetrieveTypesCore(knownTypes)) {
                yield return type;
            }
            foreach (OpcNodeTypeInfo type in this.GetTypes(ObjectTypeIds.BaseEventType)) {
                yield return type;
            }
            foreach (OpcNodeTypeInfo type in this.GetTypes(ObjectTypeIds.BaseObjectType)) {
                yield return type;
            }
            foreach (OpcNodeTypeInfo type in this.GetTypes(VariableTypeIds.BaseVariableType)) {
                yield return type;
            }
        }

        /// <summary>
        /// Browsing is deferred until the result is enumerated; if the root does not come back as a
        /// type node, the sequence is empty.
        /// </summary>
        private IEnumerable<OpcNodeTypeInfo> GetTypes(OpcNodeId rootNodeId) {
            OpcBrowseNode node = new OpcBrowseNode(rootNodeId, OpcBrowseNodeDegree.Source, new OpcReferenceType[] { OpcReferenceType.HasChild }) {
                Options = OpcBrowseOptions.IncludeReferenceTypeId | OpcBrowseOptions.IncludeCategory 
                        | OpcBrowseOptions.IncludeBrowseName | OpcBrowseOptions.IncludeDisplayName
            };
            OpcTypeNodeInfo rootNode = client.BrowseNode(node) as OpcTypeNodeInfo;
            if (rootNode != null) {
                foreach (OpcNodeTypeInfo type in this.GetTypes(rootNode)) {
                    yield return type;
                }
            }
        }

        /// <summary>
        /// Walks one node and its subtypes depth-first; baseType is the nearest type info built
        /// above this node, or null at the root.
        /// </summary>
        private IEnumerable<OpcNodeTypeInfo> GetTypes(OpcTypeNodeInfo node, OpcNodeTypeInfo baseType = null) {
            // First return the current node (type)
            if (baseType == null) {
                // With no base type yet, the node becomes a root type; a node of neither kind
                // leaves baseType null and yields nothing.
                if (node is OpcObjectTypeNodeInfo nodeAsObject) {
                    baseType = new OpcClientObjectTypeInfo(nodeAsObject, this);
                }
                else if (node is OpcVariableTypeNodeInfo nodeAsVariable) {
                    baseType = new OpcClientVariableTypeInfo(nodeAsVariable, this);
                }
            }
            else {
                // Chains the new type to its parent's; a node of neither kind passes the parent's
                // type through unchanged.
                if (node is OpcObjectTypeNodeInfo nodeAsObject) {
                    baseType = new OpcClientObjectTypeInfo(nodeAsObject, baseType, this);
                }
                else if (node is OpcVariableTypeNodeInfo nodeAsVariable) {
                    baseType = new OpcClientVariableTypeInfo(nodeAsVariable, baseType, this);
                }
            }

            // We only return a type info set when we hit a node
            // that represents a designated type. This should trim
            // down the number of nodes returned.
            if (baseType != null) {
                yield return baseType;
            }

            // Now enumerate the current node's children
            IEnumerable<OpcTypeNodeInfo> children = node.Children()
                .Select(child => new { Child = child, Reference = child.Reference })
                .Select(o => new { o.Child, o.Reference, ReferenceType = o.Reference.ReferenceType })
                .Where(o => o.ReferenceType == OpcReferenceType.HasSubtype)
                .Select(o => new { o.Reference, Type = o.Child as OpcTypeNodeInfo })
                .Where(o => o.Type != null)
                .Select(o => o.Type);
            // Each subtype receives the type just built as its base. For example, root R with
            // subtype A, which has subtype B, yields R, A with base R, and B with base A.
            foreach (OpcTypeNodeInfo child in children) {
                foreach (OpcNodeTypeInfo type in this.GetTypes(child, baseType)) {
                    yield return type;
                }
            }
        }

    }

}
