using System;
using System.Collections.Generic;
using System.Linq;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a OPC UA node that can be added.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Add.Node: {Category} as {Name} (Id = {NodeId})")]
    public abstract partial class OpcAddNode : OpcNodeServiceCommand
    {
        /// <summary>
        /// Gets the attribute container to be passed to the OPC UA server during the add node command.
        /// </summary>
        /// <returns>
        /// The container with the OPC UA attributes of this node to be passed during the add command.
        /// </returns>
        protected virtual IEnumerable<
            (string Name, OpcAttribute Attribute, object Value, Func<OpcNodeId, OpcAddNode> FormatValue)
            >OnGetAttributes()
            => Enumerable.Empty<(string, OpcAttribute, object, Func<OpcNodeId, OpcAddNode>)>();
    }
}
