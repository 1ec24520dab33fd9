using System.Diagnostics;
using System.Linq;
using Opc.Ua;
using Opc.DaldaNix.Client;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a <c>DataTypeEncoding</c> reference of the OPC UA Information Model.
    /// </summary>
    public class OpcDataTypeEncodingNodeInfo : OpcObjectNodeInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcDataTypeDescriptionNodeInfo[] descriptions;

        internal OpcDataTypeEncodingNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription referenceDescription) : base(context, referenceDescription)
        {
        }

        internal OpcDataTypeEncodingNodeInfo(OpcNodeInfo context, OpcReferenceDescription referenceDescription) : base(context, referenceDescription)
        {
        }

        /// <summary>
        /// Gets the <see cref="OpcDataTypeDescriptionNodeInfo"/> nodes the
        /// <see cref="OpcDataTypeEncodingNodeInfo"/> node.
        /// </summary>
        /// <remarks>
        /// The result is cached for subsequent calls.
        /// </remarks>
        public OpcDataTypeDescriptionNodeInfo[] GetDescriptions()
        {
            if (this.descriptions == null)
            {
                // Unlike the dictionary, descriptions here are not batch-loaded; each one reads
                // its value on first access.
                this.descriptions = this.Children(OpcReferenceType.HasDescription)
                    .OfType<OpcDataTypeDescriptionNodeInfo>()
                    .ToArray();
            }

            return this.descriptions.ToArray();
        }
    }
}
