/*
 * Holds a binary-schema type that can map to several node ids; the first id goes to the base
 * class, and all ids and encodings are kept as arrays.
 */
using System.Collections.Generic;
using System.Linq;
using Opc.Ua.Schema.Binary;

namespace Opc.DaldaNix.Client
{
    internal class OpcBrowsedDataTypeInfo : OpcUaDataTypeInfo
    {
        /// <summary>
        /// typeIds must not be empty, because First throws otherwise; ToArray materializes the
        /// deferred Distinct sequences.
        /// </summary>
        public OpcBrowsedDataTypeInfo(TypeDescription content, OpcBrowsedDataTypeDictionary typeDictionary, IEnumerable<OpcNodeId> typeIds, OpcName name, IEnumerable<OpcEncoding> encodings)
            : base(content, typeDictionary, typeIds.First(), name)
        {
            this.Encodings = encodings.ToArray();
            this.TypeIds = typeIds.ToArray();
        }

        public override OpcEncoding[] Encodings { get; }
        public OpcNodeId[] TypeIds { get; }
    }
}
