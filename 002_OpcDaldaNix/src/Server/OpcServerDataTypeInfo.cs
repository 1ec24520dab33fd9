/*
 * Type info that keeps every type id and encoding gathered for a type, while the base class
 * receives only the first type id.
 */
using System.Collections.Generic;
using System.Linq;
using Opc.Ua.Schema.Binary;

namespace Opc.DaldaNix.Server
{
    internal class OpcServerDataTypeInfo : OpcUaDataTypeInfo
    {
        /// <summary>
        /// typeIds must hold at least one id, since First throws on an empty sequence.
        /// </summary>
        public OpcServerDataTypeInfo(TypeDescription content, OpcServerDataTypeDictionary typeDictionary, IEnumerable<OpcNodeId> typeIds, OpcName name, IEnumerable<OpcEncoding> encodings) : base(content, typeDictionary, typeIds.First(), name)
        {
            this.Encodings = encodings.ToArray();
            this.TypeIds = typeIds.ToArray();
        }

        public override OpcEncoding[] Encodings { get; }

        public OpcNodeId[] TypeIds { get; }
    }
}
