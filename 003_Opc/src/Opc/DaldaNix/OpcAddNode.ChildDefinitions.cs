using System;
using System.Collections.Generic;
using System.Diagnostics;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a command that adds a node to the OPC UA server namespace.
    /// </summary>
    [DebuggerDisplay("Add.Node: {Category} as {Name} (Id = {NodeId})")]
    public abstract partial class OpcAddNode : OpcNodeServiceCommand
    {
        /// <summary>
        /// A plain added node yields no child entries; derived item nodes override this and chain
        /// to the base first.
        /// </summary>
        internal virtual IEnumerable<(string, OpcAttribute, object, Func<OpcNodeId, OpcAddNode>)> ChildDefinitions()
        {
            yield break;
        }
    }
}
