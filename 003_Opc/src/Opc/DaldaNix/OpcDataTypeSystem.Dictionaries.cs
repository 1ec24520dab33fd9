using Opc.Ua;

namespace Opc.DaldaNix
{
    public abstract partial class OpcDataTypeSystem
    {
        /// <summary>
        /// Returns the id of the supertype of the data type; the base knows no supertypes
        /// (null), the systems that browse or hold the type hierarchy override it.
        /// </summary>
        internal virtual OpcNodeId GetSupertypeId(OpcNodeId typeId)
        {
            return null;
        }

        /// <summary>
        /// Returns true for a dictionary of the OPC UA namespace (index 0), which every data type
        /// system already knows.
        /// </summary>
        internal static bool IsFoundationDictionary(NodeId nodeId)
        {
            return nodeId != null && nodeId.NamespaceIndex == 0;
        }

        internal static bool IsFoundationDictionary(OpcNodeId nodeId)
        {
            return nodeId != null && IsFoundationDictionary((NodeId)nodeId);
        }
    }
}
