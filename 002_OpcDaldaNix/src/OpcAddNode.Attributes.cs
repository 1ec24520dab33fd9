using Opc.Ua;
using Opc.DaldaNix.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides access to a command that represents an <see cref="OpcService{TResponse, TResult}"/>,
    /// invoked and enqueued by an <see cref="OpcNodeServiceCommand{TResponse}"/>.
    /// </summary>
    [DebuggerDisplay("Add.Node: {Category} as {Name} (Id = {NodeId})")]
    public abstract partial class OpcAddNode : OpcNodeServiceCommand
    {
        /// <summary>
        /// Returns all attributes defined by the current node.
        /// </summary>
        protected virtual IEnumerable<(String name, OpcAttribute attribute, Object value, Func<OpcNodeId, OpcAddNode> createNode)> Attributes()
        {
            // The base node defines no attributes; subclasses append theirs after calling this.
            yield break;
        }
    }

}
