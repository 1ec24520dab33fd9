/*
 * Gives the dynamic type system its own dictionary type. Both constructors pass their arguments
 * unchanged to the base dictionary, and the second also supplies an explicit namespace.
 */
namespace Opc.DaldaNix
{
    internal class OpcDynamicDataTypeDictionary : OpcDataTypeDictionary
    {
        #region Constructors and Destructors

        public OpcDynamicDataTypeDictionary(OpcDynamicDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name)
            : base(typeSystem, nodeId, name)
        {
            // nop
        }

        public OpcDynamicDataTypeDictionary(OpcDynamicDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name, OpcNamespace @namespace)
            : base(typeSystem, nodeId, name, @namespace)
        {
            // nop
        }

        #endregion
    }
}
