namespace Opc.DaldaNix
{
    public partial class OpcNodeSet
    {
        private sealed partial class DataTypeInfoFromDefinition
        {
            public DataTypeInfoFromDefinition(OpcDataTypeDictionary typeDictionary, NodeSetModelBuilder.DataTypeNode definitionWrapper, OpcEncoding[] encodings)
                : base(typeDictionary, OpcNodeId.Parse(definitionWrapper.GetNodeId()), definitionWrapper.GetBrowseName())
            {
                this.definitionWrapper = definitionWrapper;
                this.encodings = encodings;
            }
        }
    }
}
