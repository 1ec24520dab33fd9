/*
 * Builds data type descriptions from the data type nodes of a node set model. Both constructors
 * pass the base an id parsed from the node's id string and its browse name. One constructor takes
 * the encodings from its caller; the other reads them from the node.
 */
using System.Linq;
using Opc.Ua.Schema.Binary;

namespace Opc.DaldaNix
{
    public partial class OpcNodeSet
    {
        private sealed partial class DataTypeInfoFromDefinition
        {
            /// <summary>
            /// The encodings array is stored as given, not copied.
            /// </summary>
            public DataTypeInfoFromDefinition(OpcDataTypeDictionary typeDictionary, NodeSetModelBuilder.DataTypeNode definitionWrapper, OpcEncoding[] encodings)
                : base(typeDictionary, OpcNodeId.Parse(definitionWrapper.GetNodeId()), definitionWrapper.GetBrowseName())
            {
                this.definitionWrapper = definitionWrapper;
                this.encodings = encodings;
            }
        }

        private sealed partial class OpaqueDataTypeInfo
        {
            /// <summary>
            /// The type takes the id, the browse name and the encodings of the data type node that
            /// the description belongs to.
            /// </summary>
            public OpaqueDataTypeInfo(TypeDescription description, OpcDataTypeDictionary typeDictionary, NodeSetModelBuilder.DataTypeNode dataType)
                : base(description, typeDictionary, OpcNodeId.Parse(dataType.GetNodeId()), dataType.GetBrowseName())
            {
                // An encoding with no type counts as binary. ToArray runs the query once, so later
                // reads see a fixed list.
                this.encodings = dataType.GetEncodings()
                    .Select(encoding => new OpcEncoding(OpcNodeId.Parse(encoding.GetNodeId()), encoding.GetEncodingType() ?? OpcEncodingType.Binary))
                    .ToArray();
            }
        }
    }
}
