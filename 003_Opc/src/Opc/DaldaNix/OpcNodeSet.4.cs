/*
 * Extends the type system's type enumeration by scanning the exported node set's items after the
 * base types. Every node that is a type, apart from data types, is passed through RetrieveType.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    partial class OpcNodeSet
    {
        private sealed partial class NodeTypeSystemExportCache : OpcNodeTypeSystem
        {
            protected override IEnumerable<OpcNodeTypeInfo> RetrieveTypesCore(IDictionary<OpcNodeId, OpcNodeTypeInfo> knownTypes)
            {
                foreach (var inheritedType in base.RetrieveTypesCore(knownTypes))
                {
                    yield return inheritedType;
                }

                var entries = this.nodeSet.exportedNodeSet.Items;

                // When the exported node set has no items, only the inherited types are produced.
                if (entries != null)
                {
                    for (var i = 0; i < entries.Length; i++)
                    {
                        if (entries[i] is Opc.Ua.Export.UANode uaNode)
                        {
                            // Non-type nodes and data types are both skipped, so data types reach
                            // callers only by another route.
                            if (!(uaNode is Opc.Ua.Export.UAType uaType) ||
                                uaType is Opc.Ua.Export.UADataType)
                            {
                                continue;
                            }

                            yield return this.RetrieveType(uaType);
                        }
                    }
                }
            }
        }
    }
}
