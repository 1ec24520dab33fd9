/*
 * Adds nothing to OpcDataTypeDictionary. The dynamic type system creates one per namespace index,
 * and type infos cast to this class when they create unknown placeholders.
 */
namespace Opc.DaldaNix
{
    internal class OpcDynamicDataTypeDictionary : OpcDataTypeDictionary
    {
        public OpcDynamicDataTypeDictionary(
            OpcDynamicDataTypeSystem typeSystem,
            OpcNodeId nodeId,
            OpcName name)
            : base(
                  typeSystem,
                  nodeId,
                  name)
        {
        }

        public OpcDynamicDataTypeDictionary(
            OpcDynamicDataTypeSystem typeSystem,
            OpcNodeId nodeId,
            OpcName name,
            OpcNamespace @namespace)
            : base(
                  typeSystem,
                  nodeId,
                  name,
                  @namespace)
        {
        }
    }
}
