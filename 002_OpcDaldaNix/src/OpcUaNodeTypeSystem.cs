/*
 * Builds type infos from the predefined node set. It first yields whatever the base type system
 * provides. Then it yields one OpcUaNodeTypeInfo for each BaseTypeState in
 * OpcUaPredefinedNodes.Nodes, skipping data types and reference types. Each instance creates its
 * own context in the constructor.
 */
using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix
{
    internal class OpcUaNodeTypeSystem : OpcNodeTypeSystem
    {
        public OpcUaNodeTypeSystem()
        {
            this.Context = OpcContext.New();
        }

        public override OpcContext Context { get; }

        /// <summary>
        /// Overridable factory; the type id and name come from the node's NodeId and BrowseName,
        /// and a null return makes the caller skip the node.
        /// </summary>
        protected virtual OpcNodeTypeInfo GetTypeCore(
            [NotNull] BaseTypeState item,
            [NotNull] Func<ExpandedNodeId, BaseInstanceState> memberRetrieval )
        {
            return new OpcUaNodeTypeInfo( item, memberRetrieval, this, item.NodeId, item.BrowseName );
        }

        protected override IEnumerable<OpcNodeTypeInfo> RetrieveTypesCore(
            IDictionary<OpcNodeId, OpcNodeTypeInfo> knownTypes )
        {
            foreach ( var type in base.RetrieveTypesCore( knownTypes ) )
            {
                yield return type;
            }

            var items = OpcUaPredefinedNodes.Nodes;

            // Drops the namespace URI and server index of the expanded id and compares only the
            // inner NodeId, scanning the whole collection on every lookup; a match that is not an
            // instance state yields null.
            Func<ExpandedNodeId, BaseInstanceState> memberRetrieval =
                expandedNodeId =>
                {
                    var nodeId = expandedNodeId.InnerNodeId;
                    return items.Find( node => node.NodeId == nodeId ) as BaseInstanceState;
                };

            for ( var index = 0; index < items.Count; index++ )
            {
                var node = items[index];

                // Both data type state classes and reference type states are excluded, so only
                // object, variable and other type states become type infos.
                if ( ( node is DataTypeState ) || ( node is Opc.Ua.v104.DataTypeState ) || ( node is ReferenceTypeState ) )
                {
                    continue;
                }

                if ( !( node is BaseTypeState type ) )
                {
                    continue;
                }

                var result = this.GetTypeCore( type, memberRetrieval );

                if ( result != null )
                {
                    yield return result;
                }
            }
        }
    }
}
