using System.Diagnostics;
using System.Linq;
using Opc.Ua;
using Opc.DaldaNix.Client;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a <c>DataTypeSystem</c> reference of the OPC UA Information Model.
    /// </summary>
    public class OpcDataTypeSystemNodeInfo : OpcObjectNodeInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcDataTypeDictionaryNodeInfo[] dictionaries;

        internal OpcDataTypeSystemNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription referenceDescription) : base(context, referenceDescription)
        {
        }

        internal OpcDataTypeSystemNodeInfo(OpcNodeInfo context, OpcReferenceDescription referenceDescription) : base(context, referenceDescription)
        {
        }

        /// <summary>
        /// Gets the <see cref="OpcDataTypeDictionaryNodeInfo"/> nodes the
        /// <see cref="OpcDataTypeSystemNodeInfo"/> node.
        /// </summary>
        /// <remarks>
        /// The result is cached for subsequent calls.
        /// </remarks>
        public OpcDataTypeDictionaryNodeInfo[] GetDictionaries()
        {
            if (this.dictionaries == null)
            {
                this.dictionaries = this.Children(OpcReferenceType.HasComponent)
                    .OfType<OpcDataTypeDictionaryNodeInfo>()
                    .ToArray();

                // Loaded once, together with the cache, so reading NamespaceUri later needs no
                // request per dictionary.
                OpcDataTypeDictionaryNodeInfo.LoadNamespaceUris(this.dictionaries);
            }

            return this.dictionaries.ToArray();
        }
    }
}
