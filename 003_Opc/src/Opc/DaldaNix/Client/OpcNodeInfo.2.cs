using System.Collections.Generic;
using System.Diagnostics;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents information about a node in the OPC UA server's <see cref="OpcAddressSpace"/>.
    /// </summary>
    [DebuggerDisplay("{Category}, Name = {Name}")]
    public partial class OpcNodeInfo : IOpcNodeInfo
    {
        /// <summary>
        /// Lazily yields only the direct children returned by Children(), one level deep; nothing
        /// below them is visited.
        /// </summary>
        IEnumerable<IOpcNodeInfo> Descend()
        {
            foreach (var node in this.Children())
                yield return node;
        }
    }
}
