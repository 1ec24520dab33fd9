using System.Collections.Generic;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    ///   Provides detail information about an OPC UA node.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay(@"{Category}, Name = {Name}")]
    public partial class OpcNodeInfo :
        IOpcNodeInfo
    {
        /// <summary>
        /// Wraps the children so that callers see them as an interface sequence and evaluation
        /// stays deferred.
        /// </summary>
        private IEnumerable<IOpcNodeInfo> GetChildren()
        {
            foreach (var node in this.Children())
                yield return node;
        }
    }
}
