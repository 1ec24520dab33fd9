using System.Diagnostics;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Client;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a <c>DataType</c> reference of the OPC UA Information Model.
    /// </summary>
    public class OpcDataTypeNodeInfo : OpcTypeNodeInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcDataTypeEncodingNodeInfo[] encodings;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcNodeId[] encodingIds;

        internal OpcDataTypeNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription referenceDescription) : base(context, referenceDescription)
        {
        }

        internal OpcDataTypeNodeInfo(OpcNodeInfo context, OpcReferenceDescription referenceDescription) : base(context, referenceDescription)
        {
        }

        /// <summary>
        /// Gets the encoding node identifiers of the <see cref="OpcDataTypeEncodingNodeInfo"/> nodes.
        /// </summary>
        /// <remarks>
        /// The result is cached for subsequent calls.
        /// </remarks>
        public OpcNodeId[] GetEncodingIds()
        {
            // Encodings that were already browsed give the ids without asking the session's node
            // cache.
            if (this.encodings != null)
            {
                return this.encodings.Select(x => x.NodeId).ToArray();
            }
            else if (this.encodingIds == null)
            {
                // Assumes a session exists; without one this call fails.
                var session = this.Context.Client.GetSession();
                var nodes = session.NodeCache.Find(this.NodeId.GetExpandedNodeId(), ReferenceTypeIds.HasEncoding, false, true);

                this.encodingIds = nodes
                    .Select(x => new { Node = x, EncodingId = x.NodeId })
                    .Where(x => x.EncodingId is object)
                    .Select(x => (OpcNodeId)x.EncodingId)
                    .ToArray();
            }

            return this.encodingIds.ToArray();
        }

        /// <summary>
        /// Gets the <see cref="OpcDataTypeEncodingNodeInfo"/> nodes the
        /// <see cref="OpcDataTypeNodeInfo"/> node.
        /// </summary>
        /// <remarks>
        /// The result is cached for subsequent calls.
        /// </remarks>
        public OpcDataTypeEncodingNodeInfo[] GetEncodings()
        {
            if (this.encodings == null)
            {
                this.encodings = this.Children(OpcReferenceType.HasEncoding)
                    .OfType<OpcDataTypeEncodingNodeInfo>()
                    .ToArray();
            }

            return this.encodings.ToArray();
        }
    }
}
