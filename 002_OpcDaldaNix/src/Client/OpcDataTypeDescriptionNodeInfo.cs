/*
 * Holds the string value of a data type description node, read from the server only when first
 * needed. A single node reads itself on first access to Value; LoadValues lets a caller fill many
 * nodes with one ReadNodes request, setting the same fields so those nodes skip their own read
 * later. A read whose status is not Good caches nothing, so the next access tries again.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Client;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a <c>DataTypeDescription</c> reference of the OPC UA Information Model.
    /// </summary>
    public class OpcDataTypeDescriptionNodeInfo : OpcVariableNodeInfo
    {
        /// <summary>
        /// Becomes true only after a Good read; while false, every Value access sends a new
        /// single-node read.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Boolean asyncInternalsLoaded;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private String value;

        internal OpcDataTypeDescriptionNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription referenceDescription) : base(context, referenceDescription)
        {
        }

        internal OpcDataTypeDescriptionNodeInfo(OpcNodeInfo context, OpcReferenceDescription referenceDescription) : base(context, referenceDescription)
        {
        }

        /// <summary>
        /// Gets the value of the <see cref="OpcNodeInfo"/>.
        /// </summary>
        public String Value
        {
            get
            {
                this.PrivateLoadInternals();
                return this.value;
            }
        }

        #region Internals

        /// <summary>
        /// Results are paired with nodes by position, so nodes[i] takes results[i]. Nodes whose
        /// result is not Good stay unloaded and read themselves later.
        /// </summary>
        internal static void LoadValues(OpcDataTypeDescriptionNodeInfo[] nodes)
        {
            // Returns early because the client is taken from nodes[0].
            if (nodes.Length == 0) return;

            // Every node in the batch is read through the first node's client.
            var client = nodes[0].Context.Client;

            // Read the attributes with one single read request.
            var nodesToRead = new OpcReadNode[nodes.Length];
            for (var i = 0; i < nodes.Length; i++)
            {
                nodesToRead[i] = new OpcReadNode(nodes[i].NodeId);
            }

            var results = client.ReadNodes(nodesToRead).ToArray();
            for (var i = 0; i < nodes.Length; i++)
            {
                var node = nodes[i];
                var result = results[i];

                if (result.Status.IsGood)
                {
                    node.value = result.As<String>();
                    node.asyncInternalsLoaded = true;
                }
            }
        }

        private void PrivateLoadInternals()
        {
            if (this.asyncInternalsLoaded) return;

            // A bad status leaves both fields untouched, so value stays null and the flag stays
            // false.
            var result = this.Context.Client.ReadNode(this.NodeId);
            if (result.Status.IsGood)
            {
                this.value = result.As<String>();
                this.asyncInternalsLoaded = true;
            }
        }

        #endregion
    }
}
