using System;
using System.Collections.Generic;
using System.Diagnostics;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents an OPC UA node for instantiation in the <see cref="OpcServer"/>
    ///   address space.
    /// </summary>
    /// <inheritdoc/>
    [DebuggerDisplay("Add.Node: {Category} as {Name} (Id = {NodeId})")]
    public abstract partial class OpcAddNode : OpcNodeServiceCommand
    {
        /// <inheritdoc />
        private protected virtual IEnumerable<(String, OpcAttribute, Object, Func<OpcNodeId, OpcAddNode>)> EnumerateCommands()
        {
            // Base node has no commands of its own; derived types extend this sequence by yielding
            // the base items first.
            yield break;
        }
    }
}
