/*
 * Type info for a browsed type that can map to several node ids; the base receives the first id,
 * and all ids and encodings are kept as arrays.
 */
using System.Collections.Generic;
using System.Linq;

using Opc.Ua;
using Opc.Ua.Schema.Binary;

namespace Opc.DaldaNix.Client
{
    internal class OpcBrowsedDataTypeInfo : OpcUaDataTypeInfo
    {
        public OpcBrowsedDataTypeInfo(TypeDescription content, OpcBrowsedDataTypeDictionary typeDictionary, IEnumerable<OpcNodeId> typeIds, OpcName name, IEnumerable<OpcEncoding> encodings)
            : base(content, typeDictionary, typeIds.First(), name)
        {
            this.Encodings = encodings.ToArray();
            this.TypeIds = typeIds.ToArray();
        }


        // PROPERTIES

        public override OpcEncoding[] Encodings { get; }

        public OpcNodeId[] TypeIds { get; }
    }
}
