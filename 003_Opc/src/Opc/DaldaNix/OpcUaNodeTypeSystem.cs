/*
 * Builds the library's node type system from the OPC UA stack's predefined node set.
 * RetrieveTypesCore first passes through the types the base type system yields. It then wraps each
 * predefined type state, except data types and reference types, through GetTypeCore. Each wrapped
 * type gets a lookup that finds member instances in the same predefined node collection. The
 * constructor creates a fresh context that the type system keeps.
 */
using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix
{
    internal class OpcUaNodeTypeSystem
        : OpcNodeTypeSystem
    {
        public OpcUaNodeTypeSystem()
        {
            Context = OpcContext.New();
        }

        #region OpcNodeTypeSystem Properties

        public override OpcContext Context { get; }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Overridable factory in which the state's node id and browse name become the type's id
        /// and name; a null result makes RetrieveTypesCore skip the item.
        /// </summary>
        protected virtual OpcNodeTypeInfo GetTypeCore(BaseTypeState item,
                                                      Func<ExpandedNodeId, BaseInstanceState> memberRetrieval)
        {
            return new OpcUaNodeTypeInfo(item,
                                         memberRetrieval,
                                         this,
                                         item.NodeId,
                (OpcName)item.BrowseName);
        }

        protected override IEnumerable<OpcNodeTypeInfo> RetrieveTypesCore(
            IDictionary<OpcNodeId, OpcNodeTypeInfo> knownTypes)
        {
            // Return the types provided by the base type system.
            foreach (var knownType in base.RetrieveTypesCore(knownTypes))
            {
                yield return knownType;
            }

            // Retrieve all predefined node types.
            var predefinedNodes = OpcUaPredefinedNodes.Nodes;

            // Drops the namespace URI and server index of the expanded id and compares only the
            // inner node id, with a linear search over all predefined nodes; it returns null when
            // nothing matches or the match is not an instance state.
            BaseInstanceState RetrieveMember(ExpandedNodeId expandedNodeId)
            {
                var nodeId = expandedNodeId.InnerNodeId;
                return predefinedNodes.Find(node => node.NodeId == nodeId) as BaseInstanceState;
            }

            foreach (var node in predefinedNodes)
            {
                // Data types and reference types are left out, so only the remaining type states
                // become node types here.
                if (node is DataTypeState
                    || node is ReferenceTypeState)
                {
                    continue;
                }

                // Instance nodes in the collection are not types and are skipped.
                var item = node as BaseTypeState;
                if (item == null)
                {
                    continue;
                }

                var @new = GetTypeCore(item, RetrieveMember);
                if (@new == null)
                {
                    continue;
                }

                yield return @new;
            }
        }

        #endregion
    }
}
